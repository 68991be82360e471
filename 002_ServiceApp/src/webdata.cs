/*
 * Downloads one file over HTTP or HTTPS, buffering the whole body in memory, writes it to disk and
 * reports progress through the static bytesDownloaded event. Before each request it sets TLS 1.2
 * and a certificate check on ServicePointManager, which applies process-wide to later requests as
 * well.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.IO;

namespace ServiceApp
{
    class webdata
    {
        public static event BytesDownloadedEventHandler bytesDownloaded;
        //додав властивість щоб можна було відслідковувати події в уже запущеному застосунку
        public static bool downloadFromWeb(string URL, string file, string targetFolder)
        {


            try
            {

                byte[] body = new byte[0];

                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                    delegate(object sender, X509Certificate certificate, 
                    X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { 
                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; 
                };


                // URL and file are joined with no separator, as are targetFolder and file below,
                // so URL and targetFolder must end with one; the local file takes the same name as
                // the remote one.
                WebRequest w = WebRequest.Create(URL + file);
                WebResponse r = w.GetResponse();
                Stream s = r.GetResponseStream();
                byte[] buffer = new byte[1024];
                // ContentLength is -1 when the server sends no length, so total can be -1.
                int TotalBytes = (int)r.ContentLength;
                //ДОДАВ ВИКЛИК ПОДІЙ
                ByteArgs ea = new ByteArgs();
                // A single ByteArgs object is reused for every raise, so handlers see the same
                // instance changed. It fires once at the start with 0, after each read with the
                // running count, and once at the end with downloaded set to TotalBytes.
                ea.downloaded = 0;
                ea.total = TotalBytes; 
                if(bytesDownloaded!=null)
                    bytesDownloaded(ea);
                MemoryStream ms = new MemoryStream();

                while (true)
                {
                    int read = s.Read(buffer, 0, buffer.Length);
                    if (read == 0)
                    {
                        //ДОДАВ ВИКЛИК ПОДІЙ - повідомлення про завершення
                        ea.downloaded = TotalBytes;
                        ea.total = TotalBytes;
                        if(bytesDownloaded!=null)
                            bytesDownloaded(ea);
                        break;
                    }

                    ms.Write(buffer, 0, read);
                    //ДОДАВ ВИКЛИК ПОДІЙ
                    ea.downloaded += read;
                    ea.total = TotalBytes;
                    if(bytesDownloaded!=null)
                        bytesDownloaded(ea);
                }

                body = ms.ToArray();
                s.Close();
                ms.Close();

                FileStream fs = new FileStream(targetFolder + file, FileMode.Create);
                fs.Write(body, 0, body.Length);
                fs.Close();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
