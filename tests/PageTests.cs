/*
 * Tests a page on a local server against a blob in the storage emulator's development account. One
 * test uploads EUC-KR bytes and expects the original text back. The other deletes the blob and
 * expects a 500 with an error message. Both tests share one blob, so each sets the blob's state
 * before requesting the page.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Xunit;

public class PageTests
{
    const string Page = "http://127.0.0.1:8080/test.aspx";
    static readonly HttpClient http = new HttpClient();
    static readonly CloudBlockBlob blob = CloudStorageAccount.DevelopmentStorageAccount.CreateCloudBlobClient()
        .GetContainerReference("fileroot").GetBlockBlobReference("DC/계약서/samplefile/계약내역.xls");

    [Fact]
    public async Task ShowsTheBlobDecodedWithItsCharset()
    {
        const string text = "계약 금액은 일금 삼백만원으로 한다.";
        // Without this provider, .NET Core has no euc-kr encoding and GetEncoding throws.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        byte[] bytes = Encoding.GetEncoding("euc-kr").GetBytes(text);
        await blob.Container.CreateIfNotExistsAsync();
        await blob.UploadFromByteArrayAsync(bytes, 0, bytes.Length);

        var response = await http.GetAsync(Page);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // This passes only if the page decodes the stored bytes as EUC-KR.
        Assert.Equal(text, await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ShowsAnErrorWhenTheBlobIsAbsent()
    {
        await blob.DeleteIfExistsAsync();

        var response = await http.GetAsync(Page);

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("파일이 존재하지 않습니다.", await response.Content.ReadAsStringAsync());
    }
}
