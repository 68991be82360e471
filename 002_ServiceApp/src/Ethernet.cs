/*
 * Wraps a TCP connection as a communication medium. The constructor or the Hostname setter
 * normalizes the address, and Open creates the client and stream. ReadByte and Write both use that
 * stream, so Open must run before either of them. A failed read triggers a reconnect and returns
 * -1.
 */
using System;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace ServiceApp
{
    class Ethernet : ICommunicationMedium
    {

      private TcpClient tcpClient;
      private NetworkStream stream;

      string hostname;
      int port;

      MainWindow parent;

      public Ethernet() 
      {
        tcpClient = new TcpClient();
      }

      public Ethernet(string server, int port, MainWindow parent)
      {
        server = Regex.Replace(server, "0*([0-9]+)", "${1}");

        this.hostname = server; 
        this.port = port;

        tcpClient = new TcpClient();

        this.parent = parent;
      }

      public AutoResetEvent InputEvent { get { return null; } }

      public string Hostname
      {
        get { return hostname; }
        set
        {
          hostname = value;
          hostname = Regex.Replace(hostname, "0*([0-9]+)", "${1}");
        }
      }
      public int Port
      {
        get { return port; }
        set { port = value; }
      }

      public int ReadByte()
      {
        try
        {
          return stream.ReadByte();
        }
        catch
        {
          // socket is probably closed 
          Open();
          // -1 is the same value Stream.ReadByte gives at end of stream. If Open fails, it
          // rethrows from inside this catch, so the exception leaves ReadByte and -1 is not
          // returned.
          return -1;
        }     
      }

      public void Write(byte[] buffer, int offset, int count)
      {
        stream.Write(buffer, offset, count);
      }

      public int BytesToRead 
      {  
        get { return tcpClient.Available; }
      }

      public bool IsOpen 
      { 
        get { return tcpClient.Connected; } 
      }

      public bool isEthernet
      {
        get { return true; }
      }

      public void Open() {
        try
        {
          // A closed TcpClient can't connect again, so each call builds a fresh one. Connect
          // failures show a message box and are then rethrown to the caller.
          tcpClient.Close();
          tcpClient = new TcpClient();

          tcpClient.Connect(hostname, port);
          stream = tcpClient.GetStream();
        }
        catch (Exception ex) //NETWORK_NOT_REACHABLE, CONNECT_REFUSED_EXCEPTION
        {
            System.Windows.MessageBox.Show(ex.Message, ServiceApp.Properties.Resources.EthernetOpenException,
            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            throw;
        }
        
      }
      public void Close()
      {
        if(tcpClient != null) tcpClient.Close();
      }
    }
}
