// A plain stand-in for the program's update server, not the server: it lets the update jobs
// (update.getUpdateInfo and update.installUpdateRestart, as the About window and the check at start
// call them) run against this machine. It serves the files of a folder over HTTP on the loopback
// port given on its command line (UpdateServer.exe 8080 folder): a request for /name answers the
// file name in that folder, or 404 when there is none. It makes up nothing: update_txe.txt and the
// installer it names are the files put in the folder.
using System;
using System.IO;
using System.Net;

namespace UpdateServer
{
    public class UpdateServerStandIn
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder;

        public UpdateServerStandIn(int port, string folder)
        {
            this.folder = Path.GetFullPath(folder);
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
        }

        public int Port { get; }

        public static void Main(string[] args)
        {
            UpdateServerStandIn server = new UpdateServerStandIn(int.Parse(args[0]), args[1]);
            Console.WriteLine("Update server stand-in serving " + server.folder + " on http://127.0.0.1:" + server.Port + "/");
            server.Run();
        }

        /// <summary>Answers one request after another until the listener is stopped.</summary>
        public void Run()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                try
                {
                    Serve(context.Request, context.Response);
                }
                catch (Exception)
                {
                    // the client went away
                }
            }
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve(HttpListenerRequest request, HttpListenerResponse response)
        {
            using (response)
            {
                string path = Path.Combine(folder, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/'));
                if (!File.Exists(path))
                {
                    response.StatusCode = 404;
                    return;
                }
                byte[] body = File.ReadAllBytes(path);
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
        }
    }
}
