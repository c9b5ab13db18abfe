<%@ Page Language="C#" AutoEventWireup="true" Inherits="Service.test" %>
<form id="form1" runat="server"></form>
