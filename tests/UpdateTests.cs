/*
 * Serves a two-record update list from a temporary folder on a free loopback port and asks
 * update.getUpdateInfo for one of its records. It then checks the returned fields and the copy of
 * the list left in the download folder. The server runs on a background thread, and the finally
 * block stops it and deletes the folder whatever the asserts do.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ServiceApp;
using UpdateServer;
using Xunit;

namespace Tests
{
    /// <summary>update.getUpdateInfo, as the About window and the check at start call it, against the
    /// update server stand-in on a loopback port.</summary>
    public class UpdateTests
    {
        [Fact]
        public void UpdateInfoGivesTheRecordAskedForAndLeavesTheFileInTheDownloadFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string served = Directory.CreateDirectory(Path.Combine(root, "served")).FullName;
            string download = Directory.CreateDirectory(Path.Combine(root, "download")).FullName + Path.DirectorySeparatorChar;
            // Port 0 lets the system pick a free port, and the listener is stopped at once so the
            // server can bind the same port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string address = "http://127.0.0.1:" + port + "/";
            // Each record is name, version, date, base address and file name, separated by
            // semicolons.
            string[] records = {
                "ServiceApp;2.1.0;2024-05-06;" + address + ";setup_210.exe",
                "ServiceApp;2.0.3;2024-01-15;" + address + "old/;setup_203.exe" };
            File.WriteAllLines(Path.Combine(served, "update_txe.txt"), records);

            UpdateServerStandIn server = new UpdateServerStandIn(port, served);
            new Thread(server.Run) { IsBackground = true }.Start();
            try
            {
                // The last argument picks the record counted from one, so 2 returns the second
                // line.
                var info = update.getUpdateInfo(address, "update_txe.txt", download, 2);
                Assert.Equal(new[] { "ServiceApp", "2.0.3", "2024-01-15", address + "old/", "setup_203.exe" }, info);
                Assert.Equal(records, File.ReadAllLines(download + "update_txe.txt"));
            }
            finally
            {
                server.Stop();
                Directory.Delete(root, true);
            }
        }
    }
}
