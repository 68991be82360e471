/*
 * Wraps a COM comm hub server as an ICommunicationMedium. Each constructor first attaches to a
 * running hub through Marshal.GetActiveObject and otherwise creates a new OICCommHubClass. If both
 * fail, a warning box is shown and Hub stays null, and both Open methods then do nothing. A
 * connection exists only while Link is set: Open creates it with Hub.Connect, the Close methods
 * disconnect and clear it, and reads, writes and counts go through it. Open, Write(string) and
 * Clear report success as 1 and failure as 0.
 */
using System;
using OICCommHubSrv;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ServiceApp
{
    class HubDevice : ICommunicationMedium
    {
        /// <summary>
        /// Public, so callers can use the hub object directly; it is null when neither attaching
        /// nor creating succeeded.
        /// </summary>
        public OICCommHub Hub;
        private OICCommLink Link;

        private Int32 linkID;

        private bool masterMode;

        private string channelName;

        private string username;

        public Int32 LinkID
        {
            get { return linkID; }
        }

        public bool MasterMode
        {
            get { return masterMode; }
        }

        public string ChannelName
        {
            get { return channelName; }
        }

        public string Username
        {
            get { return username; }
        }

		public System.Threading.AutoResetEvent InputEvent
		{
			get { return null; }
		}

        /// <summary>
        /// This constructor leaves linkID, masterMode, channelName and username at 0, false, null
        /// and null, and the parameterless Open passes those values to Hub.Connect.
        /// </summary>
        public HubDevice()
        {
            try
            {
                Hub = (OICCommHub)Marshal.GetActiveObject("OICCommHubSrv.OICCommHub");
            }
            catch (Exception ex)
            {
                string m=ex.Message;
                try
                {
                    Hub = new OICCommHubClass();
                }
                catch(Exception ex_int)
                {
                    MessageBox.Show(ex_int.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Sprawdza istniejnie Hubserwera
        /// </summary>
        /// <returns>false jesli hub nie istnieje</returns>
        public static bool IsCommHubExist()
        {
             // Returns true only if a new OICCommHubClass can be created and a running instance
             // can then be found; any exception is written to the console and gives false.
             OICCommHub Hub = null;
                try
                {
                   Hub = new OICCommHubClass();
                   Hub = (OICCommHub)Marshal.GetActiveObject("OICCommHubSrv.OICCommHub");
                   
                   return true;
                            
                }
                catch(Exception ex_int)
                {
                    Console.Write(ex_int);
                    return false;
                }
        }

        /// <summary>
        /// Stores the connection settings that the parameterless Open uses later; the hub lookup is
        /// the same as in the other constructor.
        /// </summary>
        public HubDevice(Int32 id, bool masterMode, string chName, string username)
        {
            linkID = id;

            this.masterMode = masterMode;

            channelName = chName;

            this.username = username;

            try
            {
                Hub = (OICCommHub)Marshal.GetActiveObject("OICCommHubSrv.OICCommHub");
            }
            catch (Exception ex)
            {
                string m = ex.Message;
                try
                {
                    Hub = new OICCommHubClass();
                }
                catch (Exception ex_int)
                {
                    MessageBox.Show(ex_int.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        #region ICommunicationMedium Members

        //И на выходе закрыть порт
        public Int32 Close()
        {
            // Disconnecting clears Link, so a second Close skips the disconnect; the result is 1
            // either way.
            if (Link != null)
            {
                Hub.Disconnect(Link);
                Link = null;
            }

            return 1;
        }

        /// <summary>
        /// Открывает порт и устанавливает соединение т. е. Connect
        /// </summary>
        /// <param name="aPortName">Имя порта для открытия может задаватьизначально</param>
        /// <param name="aSpeed">Скорость порта, для данного конкретного случая не имеет значения.</param>
        /// <param name="ID">Идентификатор соединения</param>
        /// <returns></returns>
        public Int32 Open(string aPortName, Int32 aSpeed, Int32 ID)
        {
            if (Hub == null)
                return 0;

            // aPortName serves as both channel name and user name, and master mode is always on.
            this.Link = Hub.Connect(ID, aPortName, true, aPortName);

            if (Link != null)
                return 1;
            else
                return 0;
        }

        public string Read(Int32 Length)
        {  
            // A null result means no link, as distinct from any string the link fills in.
            if (Link==null)
                return null;
            string res = "";
            Link.ReadString(ref res, Length);
            return res;
        }

        public Int32 ReadB()
        {
            // -1 marks no link, outside the 0 to 255 range a byte read can return.
            if (Link == null)
                return -1;
            byte res=0;
            Link.ReadByte(ref res);
            return res;
        }

        public Int32 Write(string aBuffer)
        {
            if (Link == null)
                return 0;
            if (Link.WriteString(aBuffer))
                return 1;
            else
                return 0;
        }

        public Int32 Clear()
        {
            if (Link == null)
                return 0;
            Link.Reset();
            return 1;
        }

        protected Int32 InBufferCount()
        {
            if (Link != null)
            {
                // The count comes from the channel's SMQueueLen, reached by casting Link.Channel
                // to IOICCommChannel; BytesToRead reports this value.
                return ((IOICCommChannel)Link.Channel).SMQueueLen;
            }

            return 0;
        }

        protected Boolean IsDeviceOpen()
        {
            // Open means both a hub and a live link; IsOpen reports this.
            if (Link == null || Hub == null)
                return false;

            return true;
        }
        #endregion

        #region ICommunicationMedium Members

        public int ReadByte()
        {
            return ReadB();
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            try
            {
                // Only count bytes starting at offset are sent, and any failure is
                // shown in a message box instead of being thrown.
                byte[] data = buffer;
                // With offset 2 and count 3 on a 10-byte buffer, buffer[2] to buffer[4] are copied
                // into a new array; a full-range call sends the original array without copying.
                if (offset != 0 || count != buffer.Length)
                {
                    data = new byte[count];
                    Array.Copy(buffer, offset, data, 0, count);
                }
                Link.Write(data);
            }
            catch (Exception ex)
            {
                // Failures, including a NullReferenceException when no link is open, are not
                // rethrown, so callers cannot detect a failed write.
                MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }

        public int BytesToRead
        {
            get { return InBufferCount(); }
        }

        public bool IsOpen
        {
            get { return IsDeviceOpen(); }
        }

        public bool isEthernet
        {
            get { return false; }
        }

        public void Open()
        {
           if (Hub == null)
                return;

            // Uses the settings stored by the four-argument constructor; a null result leaves Link
            // null, so IsOpen stays false.
            this.Link = Hub.Connect(linkID, channelName, masterMode, username);
        }

        /// <summary>
        /// Does the same disconnect as the public Int32 Close, but returns nothing.
        /// </summary>
        void ICommunicationMedium.Close()
        {
            if (Link != null)
            {
                Hub.Disconnect(Link);
                Link = null;
            }
        }

        #endregion
    }
}
