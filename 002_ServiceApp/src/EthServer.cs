/*
 * Acts as an ICommunicationMedium over TCP: a background thread listens on the given port on all
 * interfaces, and for each accepted client a short thread makes that client and its stream the
 * current ones. ReadByte, Write and BytesToRead then work on whichever client was accepted last. A
 * status label switches between a listening text and a connected text on the UI thread. Close
 * drops the client and stops the listener, which ends the accept loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace ServiceApp
{
    class EthServer : ICommunicationMedium
    {
        int port;
        IPAddress localAddr;
        Thread listenThread;
        TcpClient tcpClient;
        NetworkStream stream;
        Label statusLabel;
        TcpListener server = null;
        volatile bool _shouldStop;

        /// <summary>
        /// Always null, so no event is signalled when data arrives.
        /// </summary>
        public AutoResetEvent InputEvent
        {
            get { return null; }
        }

        public EthServer(Label label, int port)
        {
            this.port = port;
            localAddr = IPAddress.Parse("127.0.0.1");

            server = new TcpListener(IPAddress.Any, port);
            this.statusLabel = label;
            // Listening begins before the constructor returns.
            listenThread = new Thread(new ThreadStart(ListenForClients));
            listenThread.Start();
        }

        public void RequestStop()
        {
            _shouldStop = true;
        }

        private void ListenForClients()
        {
            try
            {
                // If the port cannot be bound, the thread ends silently and the label never shows
                // the listening text.
                server.Start();
            }
            catch
            {
                return;
            }

            setListeningStatus();

            // _shouldStop is only checked between accepts; a blocked AcceptTcpClient is ended by
            // server.Stop in Close, which makes it throw and leave through the catch.
            while (!_shouldStop)
            {
                try
                {
                    TcpClient client = server.AcceptTcpClient();
                    Thread t = new Thread(new ParameterizedThreadStart(HandleClientComm));
                    t.Start(client);
                }
                catch
                {
                    return;
                }
            }
        }

        public delegate void SetListeningStatusDelegate();

        private void setListeningStatus()
        {
            // Called from listener and client threads, so it re-runs itself on the label's UI
            // thread through Invoke and then returns.
            if (statusLabel.InvokeRequired)
            {
                statusLabel.Invoke(new SetListeningStatusDelegate(setListeningStatus));
                return;
            }
            if (TypesLib.GlobalSettings.language == "pl")
            {
                statusLabel.Text = "Oczekiwanie";
                statusLabel.ForeColor = System.Drawing.Color.Gray;
            }
            else
            {
                statusLabel.Text = "Listening";
                statusLabel.ForeColor = System.Drawing.Color.Gray;
            }
        }

        public delegate void SetConnectedStatusDelegate();

        private void setConnectedStatus()
        {
            if (statusLabel.InvokeRequired)
            {
                statusLabel.Invoke(new SetConnectedStatusDelegate(setConnectedStatus));
                return;
            }
            if (TypesLib.GlobalSettings.language == "pl")
            {
                statusLabel.Text = "Połączono";
                statusLabel.ForeColor = System.Drawing.Color.Green;
            }
            else
            {
                statusLabel.Text = "Connected";
                statusLabel.ForeColor = System.Drawing.Color.Green;
            }
        }

        private void HandleClientComm(object client)
        {
            // Each new client overwrites tcpClient and stream, so the latest connection becomes
            // the one all reads and writes use.
            tcpClient = (TcpClient)client;
            stream = tcpClient.GetStream();
            setConnectedStatus();
        }

        public int ReadByte()
        {
            try
            {
                // Returns -1 when the peer has closed the stream; on an exception it fetches the
                // stream again from the current client and also returns -1.
                return stream.ReadByte();
            }
            catch
            {
                this.Open();
                return -1;
            }
        }

        /// <summary>
        /// Write and BytesToRead need an accepted client, since stream and tcpClient stay null
        /// until HandleClientComm runs.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
        }

        public int BytesToRead
        {
            get
            {
                return tcpClient.Available;
            }
        }

        public bool IsOpen
        {
            get
            {
                // False until a first client has been accepted.
                if (tcpClient != null)
                {
                    return tcpClient.Connected;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool isEthernet
        {
            get
            {
                return true;
            }
        }

        public void Open()
        {
            stream = tcpClient.GetStream();
        }

        public void Close()
        {
            if (tcpClient != null)
            {
                tcpClient.Close();
            }
            // This ends the accept loop, so this instance accepts no further clients.
            server.Stop();
            setListeningStatus();
        }
    }
}
