/*
 * Implements ICommunicationMedium over a System.IO.Ports serial port. Incoming data only signals
 * InputEvent, and bytes are pulled one at a time with ReadByte. Write and BytesToRead open the
 * port on demand. When the log is enabled, printable ASCII is recorded as text and other bytes as
 * bracketed names or hex. The shared wasWrite flag inserts a direction and time mark each time
 * traffic switches between sending and receiving.
 */
namespace ServiceApp
{
    using System;
    using System.Text;
    using System.IO.Ports;
    using System.Threading;

    internal class SerialPortDevice : ICommunicationMedium
    {
        private SerialPort m_SerialPort;
        private CommunicationLog serialPortLog;
        /// <summary>
        /// Auto-reset: one Set releases one waiter and then clears, so several DataReceived events
        /// before a wait collapse into one signal.
        /// </summary>
        private AutoResetEvent inputEvent;

        public AutoResetEvent InputEvent
        {
            get
            {
                return this.inputEvent;
            }
        }

        public string PortName
        {
            get
            {
                return this.m_SerialPort.PortName;
            }
        }

        public int PortBaudrate
        {
            get
            {
                return this.m_SerialPort.BaudRate;
            }
        }

        /// <summary>
        /// Starts false, so the first logged read gets no receive mark unless a write came before
        /// it.
        /// </summary>
        bool wasWrite=false;

        public SerialPortDevice()
        {
            this.m_SerialPort = new SerialPort();
            // Only this constructor sets the encoding explicitly; the others keep the SerialPort
            // default.
            this.m_SerialPort.Encoding = Encoding.ASCII;
            serialPortLog = new CommunicationLog();
            this.m_SerialPort.DataReceived += new SerialDataReceivedEventHandler(this.m_SerialPort_DataReceived);
            inputEvent = new AutoResetEvent(false); 
        }

        public SerialPortDevice(string portName)
        {
            this.m_SerialPort = new SerialPort(portName);
            serialPortLog = new CommunicationLog();
            this.m_SerialPort.DataReceived += new SerialDataReceivedEventHandler(this.m_SerialPort_DataReceived);
            inputEvent = new AutoResetEvent(false);
        }

        public SerialPortDevice(string portName, int baudRate)
        {
            this.m_SerialPort = new SerialPort(portName,baudRate);
            serialPortLog = new CommunicationLog();                       
            this.m_SerialPort.DataReceived += new SerialDataReceivedEventHandler(this.m_SerialPort_DataReceived);
            inputEvent = new AutoResetEvent(false);
        }

        public SerialPortDevice(string portName, int baudRate, string flow)
        {
            this.m_SerialPort = new SerialPort(portName, baudRate);
            // Flow control is only the literal text Checked, which raises the DTR and RTS lines;
            // any other value leaves them off.
            if (flow == "Checked")
            {
                this.m_SerialPort.DtrEnable = true;
                this.m_SerialPort.RtsEnable = true;
            }
            serialPortLog = new CommunicationLog();
            this.m_SerialPort.DataReceived += new SerialDataReceivedEventHandler(this.m_SerialPort_DataReceived);
            inputEvent = new AutoResetEvent(false);
        }

        private void m_SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Runs on a SerialPort worker thread and reads nothing; consumers wait on InputEvent
            // and then read.
            inputEvent.Set();
        }

        private string translateByte(int _byte)
        {
            string stringByte;
            // Names common control bytes. Any other value becomes uppercase hex without padding;
            // for example, 0x0A gives <A> and 0x1B gives <1B>.
            switch (_byte)
            {
                case 0x00: stringByte = "NUL"; break;
                case 0x02: stringByte = "STX"; break;
                case 0x03: stringByte = "ETX"; break;
                case 0x04: stringByte = "EOT"; break;
                case 0x05: stringByte = "ENQ"; break;
                case 0x06: stringByte = "ACK"; break;
                case 0x10: stringByte = "DLE"; break;
                case 0x15: stringByte = "NAK"; break;
                case 0x17: stringByte = "ETB"; break;

                default: stringByte = String.Format("{0:X}", _byte); break;
            }
            stringByte = "<" + stringByte + ">";
            return stringByte;
        }

        public int ReadByte()
        {
            // Blocks until a byte arrives or the port's read timeout expires; a timeout exception
            // passes through and nothing is logged.
            Int32 _byte = this.m_SerialPort.ReadByte();
            if (serialPortLog.EnableLog)
            {
                // A read after a write flips the direction. For example, write, write, read gives
                // one send mark and then one receive mark.
                if (wasWrite)
                {
                    serialPortLog.AddTimeMark(" <-- ");
                    wasWrite = false;
                }
                if (_byte > 31 && _byte < 128)
                    serialPortLog.Add(String.Format("{0}", (char)_byte));
                else
                    serialPortLog.Add(translateByte(_byte));
            }
            return _byte;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            // Opening is attempted, but Open swallows failures, so a port that stays closed then
            // fails in the write below.
            if (!this.IsOpen)
            {
                this.Open();
            }
            try
            {
                this.m_SerialPort.Write(buffer, offset, count);
            }
            catch (Exception e)
            {
                Console.Write(e);
                // The caught exception is printed to the console and replaced, so callers see only
                // InvalidOperationException.
                throw new System.InvalidOperationException("Port zamknięty");
            }
            // Logging happens only after a successful write, and one Add call records the whole
            // buffer slice as a single string.
            if (serialPortLog.EnableLog)
            {
                string s = "";
                if (!wasWrite)
                {
                    serialPortLog.AddTimeMark(" --> ");
                    wasWrite = true;
                }
                for (int i = 0; i < count; i++)
                {
                    if (buffer[offset + i] > 31 && buffer[offset + i] < 128)
                    {
                        s += String.Format("{0}", (char)buffer[offset + i]);
                    }
                    else
                    {
                        s += translateByte(buffer[offset + i]);
                    }
                }
                serialPortLog.Add(s);
            }
        }

        public int BytesToRead
        {
            get
            {
                if (!IsOpen)
                {
                    this.Open();
                }
                try
                {
                    return this.m_SerialPort.BytesToRead;
                }
                catch
                {
                    // -1 signals that the count could not be read, for example when the port is
                    // still closed.
                    return -1;
                }
            }
        }

        public bool IsOpen
        {
            get
            {
                return this.m_SerialPort.IsOpen;
            }
        }

        public bool isEthernet
        {
            get
            {
                // Always false, which makes FiscalDeviceCommunication close this medium when it is
                // replaced.
                return false;
            }
        }

        public void Open()
        {
            // Exceptions from opening are discarded; callers learn the outcome only through
            // IsOpen.
            if (!IsOpen)
            {
                try
                {
                    this.m_SerialPort.Open();
                }
                catch
                {
                }
            }
        }        

        public void Close()
        {
            this.m_SerialPort.Close();
            System.Threading.Thread.Sleep(100);
        }

        public string getPortName()
        {
            return m_SerialPort.PortName;
        }
        public int getBaudRate()
        {
            return m_SerialPort.BaudRate;
        }
        public void Dispose()
        {
            m_SerialPort.Dispose();
        }
    }
}
