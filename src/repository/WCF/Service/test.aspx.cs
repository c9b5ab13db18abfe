/*
 * Serves one fixed file from Azure Blob Storage as text. On page load it builds a storage account
 * from configured settings, makes sure the container exists and downloads the blob into memory. It
 * detects the blob's character encoding with Ude and writes the decoded text to the response. If
 * the blob is absent it throws a FaultException.
 */
using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Text;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Ude;


namespace Service
{

    public partial class test : System.Web.UI.Page
    {
        
        /// <summary>
        /// These settings are read once, when the class is initialized; storage_conn is a format
        /// string that receives the name as {0} and the key as {1}.
        /// </summary>
        private static string storage_name = ConfigurationManager.AppSettings["storage_name"];
        private static string storage_key = ConfigurationManager.AppSettings["storage_key"];
        private static string storage_conn = ConfigurationManager.AppSettings["storage_conn"];
        private const string ContainerName = "fileroot";
        
        protected void Page_Load(object sender, EventArgs e)
        {
            string savefileDir = "DC/계약서/samplefile/";
            // Turns backslashes into slashes and collapses one level of doubled slashes; the
            // literal above has neither, so it passes through unchanged.
            savefileDir = savefileDir.Replace("\\", "/").Replace("//", "/");
          

            //스토리지 계정 생성
            var storageAccount = CreateStorageAccountFromConnectionString(storage_name, storage_key);

            //Blob Service 클라이언트 생성
            CloudBlobClient blobClient = storageAccount.CreateCloudBlobClient();

            //Container 레퍼런스 검색
            CloudBlobContainer container = blobClient.GetContainerReference(ContainerName);

            //컨테이너 생성
            container.CreateIfNotExists();

            // Retrieve reference to the sample blob.
            string BlobfileName = Path.Combine(savefileDir, "계약내역.xls");
            // The directory already ends with a slash, so Path.Combine adds no separator and the
            // blob name is just the directory followed by the file name.
            CloudBlockBlob blockBlob = container.GetBlockBlobReference(BlobfileName);


            if (blockBlob.Exists())
            {
                MemoryStream str = new MemoryStream();
                blockBlob.DownloadToStream(str);

                // Rewinds after the download so the detector reads from the first byte.
                str.Position = 0;

                CharsetDetector cdet = new CharsetDetector();
                cdet.Feed(str);
                // Finishes detection; Charset stays null when no encoding was recognized, which
                // sends decoding to the default encoding.
                cdet.DataEnd();

                string xml = "";

                if (cdet.Charset != null)
                {
                    xml = StreamToString(str, Encoding.GetEncoding(cdet.Charset));
                }
                else
                {
                    xml = StreamToString(str, Encoding.Default);
                }

                Response.Write(xml);
                // Ends the response here so nothing else is written after the text.
                Response.End();
            }
            else
            {
                throw new FaultException("파일이 존재하지 않습니다.");
            }
        }

        public static string StreamToString(Stream stream, Encoding encoding)
        {
            // Rewinds first because Feed has already read the stream to its end.
            stream.Position = 0;

            // Disposing the reader also closes the stream it wraps.
            using (StreamReader reader = new StreamReader(stream, encoding))
            {
                return reader.ReadToEnd();
            }
        }

        
        //azure 부분
        private static CloudStorageAccount CreateStorageAccountFromConnectionString(string name, string key)
        {

            string storageConnectionString = string.Format(storage_conn, name, key);
            CloudStorageAccount storageAccount;
            try
            {
                storageAccount = CloudStorageAccount.Parse(storageConnectionString);
            }
            catch (FormatException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }

            return storageAccount;
        }
        
    }
}
