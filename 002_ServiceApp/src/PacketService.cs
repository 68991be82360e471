/*
 * Encodes request packets from field definitions into framed bytes, exchanges them with a device
 * over an ICommunicationMedium on a background thread, and decodes the reply frames back into
 * named field values. Callers queue IOPacketOutput objects through the AddOutputPacket overloads.
 * Send encodes every queued packet with CreatePacket, which walks the matching Packet definition
 * and calls GetRawDataFromField for each field, and then starts the protocol loop chosen by
 * Device. That loop writes frames, answers control bytes, appends received bytes to inputPackets
 * under inputPacketSync and may post events to eventCollection. ParseAndGetPacket and ParseAll
 * then turn those frames into DataCollection fields through the per-device parsers and
 * parseObjectFromField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Collections.Concurrent;
using TypesLib;
using System.Globalization;
using System.Windows.Forms;

namespace ServiceApp
{

    /// <summary>
    /// One instance drives one conversation at a time. Send joins the previous protocol thread
    /// before starting another. Device decides three things together: the framing used by
    /// CreatePacket, the parser used by ParsePacket and the loop that Send starts. These stay
    /// consistent only if Device is not changed while a transmission runs.
    /// </summary>
    public class PacketService
    {

        /// <summary>
        /// NotDefined has no encoder. CreatePacket reports "NotDefined not supported", and Send
        /// returns false as soon as a queued packet is encoded.
        /// </summary>
        public enum DeviceType
        {
            NotDefined,
            CashRegister,
            Taxi,
            FiscalPrinter
        }

        /// <summary>
        /// Byte values of the control characters exchanged with the devices. Frames are delimited
        /// by STX and ETX or ETB, or by ESC pairs for the fiscal printer. ENQ, ACK, NAK, EOT and
        /// SYN drive the handshakes. WCK is answered by extending the timeout, and RVI moves the
        /// cash register and taxi loops into their RVI_ERROR handling.
        /// </summary>
        private enum ControlChar
        {
            EOF = 0,
            SOH = 1,
            STX = 2,
            ETX = 3,
            EOT = 4,
            ENQ = 5,
            ACK = 6,
            BEL = 7,
            BS = 8,
            WCK = 9,
            LF = 10,
            FF = 12,
            CR = 13,
            SO = 14,
            DLE = 16,
            DC1 = 17,
            DC3 = 19,
            DC4 = 20,
            NAK = 21,
            SYN = 22,
            ETB = 23,
            CAN = 24,
            ESC = 0x1b,
            FS = 28,
            RVI = 64,
        }

        /// <summary>
        /// Received frames. Each protocol loop appends a new IOPacketInput when it sees a frame
        /// start and keeps adding bytes to it. ParseAndGetPacket reads and removes entries. The
        /// cash register and taxi loops and that reader hold inputPacketSync while touching the
        /// list.
        /// </summary>
        private List<IOPacketInput> inputPackets;
        /// <summary>
        /// Requests queued for the next transmission. Send encodes every entry present when it is
        /// called, and the protocol loops walk the list by their local index i1, so entries are
        /// sent in insertion order.
        /// </summary>
        private List<IOPacketOutput> outputPackets;
        /// <summary>
        /// Device family, set by the constructors or the Device property and read by CreatePacket,
        /// ParsePacket and Send.
        /// </summary>
        private DeviceType device;
        /// <summary>
        /// Number of frames counted as sent or acknowledged during the current run; Send resets it
        /// to 0 and SendPacketCount exposes it.
        /// </summary>
        private int packetSended;
        /// <summary>
        /// Milliseconds without progress after which a protocol loop treats the device as silent.
        /// Each constructor sets it, and SetTimeOut can only replace it with a value from 1 to
        /// 10000.
        /// </summary>
        private int timeOut;
        private string multiPacketID;
        /// <summary>
        /// When true, the cash register and taxi loops keep the session open after the last queued
        /// packet and wait in WAIT_FOR_OUTPUT_PACKET for more. They end when
        /// SetDataCollectionComplete is called, or 60 seconds after the queue last ran empty.
        /// </summary>
        private bool multiSend;

        /// <summary>
        /// Message left by the last failed encode. The cash register and taxi encoders reset it to
        /// an empty string before they start, and several field types fail without setting it.
        /// </summary>
        public string LastPacketParserError
        {
            get { return lastPacketParserError; }
        }

        /// <summary>
        /// Name of the encoding used for "str" fields on the wire. A null value, or a name
        /// Encoding.GetEncoding rejects, falls back to ibm852; the other side of each conversion is
        /// always code page 1250.
        /// </summary>
        public string DeviceCodePage
        {
            get { return deviceCodePage; }
            set { deviceCodePage = value; }
        }

        private int timeout = 10000;

        /// <summary>
        /// Set by ParseAll only when every input frame parsed. InputPacketsComplete also requires
        /// at least one frame.
        /// </summary>
        private bool inputPacketsComplete = false;

        /// <summary>
        /// Set by the cash register and taxi loops when they stop without an error, and by the
        /// printer loop when it stops without a timeout; Send clears it.
        /// </summary>
        private bool transmisionComplete = false;
        /// <summary>
        /// Set when the timeout fires in a state where the loop gives up. Every loop pass without a
        /// timeout clears it again, so it is only meaningful once the thread has stopped.
        /// </summary>
        private bool comunicationTimeout = false;

        public string MultiPacketID
        {
            get { return multiPacketID; }
            set { multiPacketID = value; }
        }

        public bool MultiSend
        {
            get { return multiSend; }
            set { multiSend = value; }
        }

        /// <summary>
        /// The cash register and taxi loops set it to false on start and back to true when they
        /// reach COMUNICATION_STOP. StopTransmision sets it after an abort. ParseAndGetPacket keeps
        /// waiting while it is false.
        /// </summary>
        private bool transmisionEnd = true;
        private bool isTransmisionStart = false;

        /// <summary>
        /// Thread started by the last Send. It is kept so Send can join it before reusing the
        /// queues and StopTransmision can wait for or abort it.
        /// </summary>
        private Thread comunicationThread = null;

        public bool TransmisionComplete
        {
            get { return transmisionComplete; }
            set { transmisionComplete = value; }
        }
        public bool ComunicationTimeout
        {
            get { return comunicationTimeout; }
        }
        public bool TransmisionEnd
        {
            get { return transmisionEnd; }
            set { transmisionEnd = value; }
        }

        /// <summary>
        /// When set, a timeout closes the medium right away. In the cash register and taxi loops it
        /// also ends the session at once, instead of first sending EOT and waiting for the device's
        /// answer.
        /// </summary>
        private bool autodetectionMode = false;

        /// <summary>
        /// Packet definitions as a list. Lookups use it only when dOperatedPackets is null, except
        /// the fiscal printer encoder and parser, which always search this list.
        /// </summary>
        private List<Packet> operatedPackets = null;

        /// <summary>
        /// Packet definitions keyed by packet ID. When non-null it takes precedence over the list
        /// in AddOutputPacket, the cash register and taxi encoders and the cash register and taxi
        /// parsers. Received error frames are looked up under the key "E_".
        /// </summary>
        private Dictionary<string, Packet> dOperatedPackets = null;

        public List<Packet> OperatedPacketList
        {
            get { return operatedPackets; }
            set { operatedPackets = value; }
        }
        public Dictionary<string, Packet> dOperatedPacketList
        {
            get { return dOperatedPackets; }
            set { dOperatedPackets = value; }
        }
        public DeviceType Device
        {
            get { return device; }
            set { device = value; }
        }
        /// <summary>
        /// True only after one of the two constructors that receive definitions; the parameterless
        /// constructor leaves it false.
        /// </summary>
        public bool InitComplete
        {
            get { return initComplete; }
        }
        #region timeout

        /// <summary>
        /// Only values from 1 to 10000 milliseconds are accepted. SetTimeOut(5000) sets 5000, while
        /// SetTimeOut(0), SetTimeOut(-1) and SetTimeOut(30000) leave the current value. The 20000
        /// or 90000 chosen by a constructor can therefore be lowered but not raised.
        /// </summary>
        public void SetTimeOut(int timeOut)
        {
            if (timeOut <= 0)
            {
                return;
            }
            if (timeOut <= 10000)
            {
                this.timeOut = timeOut;
            }
        }

        public int GetTimeOut()
        {
            return timeOut;
        }

        public int TimeOutValue
        {
            get { return timeOut; }
        }
        #endregion

        public bool AutodetectionMode
        {
            get { return autodetectionMode; }
            set { autodetectionMode = value; }
        }

        /// <summary>
        /// Lock object shared by the protocol threads and ParseAndGetPacket around reads and
        /// changes of inputPackets and the ready flags of its entries.
        /// </summary>
        private object inputPacketSync = new object();
        private object stopTransSync = new object();
        private bool _stopTransmision = false;
        /// <summary>
        /// Stop request raised by StopTransmision. The cash register loop checks it in SEND_PACKET,
        /// READ_PACKET and READ_PACKET_COMPLETE, and the taxi loop checks it in READ_PACKET; both
        /// then finish with EOT. The lock makes the flag visible across threads.
        /// </summary>
        private bool stopTransmision
        {
            get
            {
                lock (stopTransSync)
                {
                    return _stopTransmision;
                }
            }
            set
            {
                lock (stopTransSync)
                {
                    _stopTransmision = value;
                }
            }
        }
        private object dataCompleteSync = new object();
        private bool _dataCollectionComplete = false;
        /// <summary>
        /// Set by SetDataCollectionComplete and cleared by Send. In multiSend mode it tells
        /// WAIT_FOR_OUTPUT_PACKET that no further packets will come.
        /// </summary>
        private bool dataCollectionComplete
        {
            get
            {
                lock (dataCompleteSync)
                {
                    return _dataCollectionComplete;
                }
            }
            set
            {
                lock (dataCompleteSync)
                {
                    _dataCollectionComplete = value;
                }
            }
        }
        /// <summary>
        /// Transport for all reads and writes. The cash register and taxi loops open it when it is
        /// closed, but the printer loop expects it to be open already.
        /// </summary>
        private ICommunicationMedium communicationMedium;
        private bool initComplete = false;
        private string lastPacketParserError = "";
        /// <summary>
        /// Read cursor of ParseAndGetPacket when it leaves frames in the buffer. Only that method
        /// changes it, and it stays put when frames are removed, so the next frame slides into the
        /// same index.
        /// </summary>
        private int getInputPacketPosition = 0;
        public int SendPacketCount { get { return packetSended; } }
        /// <summary>
        /// Counts queued packets whose state has the Acknowledged bit and whose ID does not start
        /// with 'S' or 'X'; packets whose IDs begin with those letters never count.
        /// </summary>
        public int AcknowledgedPacket { get { return outputPackets.FindAll(packet => { if ((packet.packetSentState & IOPacketOutput.PacketStateEnum.Acknowledged) == IOPacketOutput.PacketStateEnum.Acknowledged && packet.PacketID[0] != 'S' && packet.PacketID[0] != 'X') return true; else return false; }).Count; } }
        public ICommunicationMedium CommMedium
        {
            get { return communicationMedium; }
            set { communicationMedium = value; }
        }
        private string deviceCodePage = null;
        /// <summary>
        /// Optional sink for progress events. When it is set, the loops post ACK, DATA, EOT, NAK,
        /// ERROR_PACKET and INTERNAL_ERROR items. The write-failure paths return straight after
        /// posting instead of passing through COMUNICATION_STOP.
        /// </summary>
        public BlockingCollection<eventData> eventCollection = null;
        /// <summary>
        /// Signalled by AddOutputPacket and AddAndCreateOutputPacket, so a loop waiting in
        /// WAIT_FOR_OUTPUT_PACKET wakes before its 100 ms wait ends. An AutoResetEvent releases one
        /// waiter per signal.
        /// </summary>
        private AutoResetEvent outputPacketAdded = new AutoResetEvent(false);
        /// <summary>
        /// Signalled when a loop starts a new input frame, waking ParseAndGetPacket from its 500 ms
        /// wait.
        /// </summary>
        private AutoResetEvent inputPacketAdded = new AutoResetEvent(false);
        /// <summary>
        /// Characters that end the variable part of a fiscal printer reply ID.
        /// ParseFiscalPrinterPacket reads ID bytes until one equals the first character of an
        /// entry, then takes exactly one more byte, so the bytes 1, 2, #, A give the ID "12#A".
        /// </summary>
        private string[] FiscalPrinterIDMarker = { "#", "?", "^", "@" };
        /// <summary>
        /// Initializes a new instance of the <see cref="PacketService"/> class.
        /// </summary>
        /// <param name="packetList">The packet list.</param>
        /// <param name="commMedium">The comm medium.</param>
        /// <param name="deviceType">Type of the device.</param>
        public PacketService(List<Packet> packetList, ICommunicationMedium commMedium, DeviceType deviceType,String asociatedPacket)
        {
            // The list constructor leaves dOperatedPackets null, so every lookup goes through this
            // list.
            operatedPackets = packetList;
            inputPackets = new List<IOPacketInput>();
            outputPackets = new List<IOPacketOutput>();
            communicationMedium = commMedium;

            // Each event starts with the private no-op handler, so the protocol threads can raise
            // them without a null check even when nobody subscribed.
            TransmisionCompleteEvent = new EventHandler(_nullEvent);
            TimeOutEvent = new EventHandler(_nullEvent);
            SendProgressEvent = new EventHandler(_nullEvent);
            PacketError = new EventHandler(_nullEvent);

            device = deviceType;
            // Packets "B#10" and "F#04" get a 90 second timeout. Every other value, null included,
            // gets 20 seconds, because string == compares by value and null never matches.
            if(asociatedPacket=="B#10" || asociatedPacket=="F#04")
            {
                timeOut = 90000;
            }
            else
            {
                timeOut = 20000;
            }
            // Marks the instance as usable; the parameterless constructor never sets this.
            initComplete = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PacketService"/> class.
        /// </summary>
        /// <param name="dPacketList">The packet list.</param>
        /// <param name="commMedium">The comm medium.</param>
        /// <param name="deviceType">Type of the device.</param>
        public PacketService(Dictionary<string, Packet> dPacketList, ICommunicationMedium commMedium, DeviceType deviceType,String asociatedPacket)
        {
            // This constructor leaves operatedPackets null, so only code that checks
            // dOperatedPackets first uses these definitions. The fiscal printer encoder and parser
            // search operatedPackets only.
            dOperatedPackets = dPacketList;
            inputPackets = new List<IOPacketInput>();
            outputPackets = new List<IOPacketOutput>();
            communicationMedium = commMedium;

            TransmisionCompleteEvent = new EventHandler(_nullEvent);
            TimeOutEvent = new EventHandler(_nullEvent);
            SendProgressEvent = new EventHandler(_nullEvent);
            PacketError = new EventHandler(_nullEvent);

            device = deviceType;
            if (asociatedPacket == "B#10" || asociatedPacket == "F#04")
            {
                timeOut = 90000;
            }
            else
            {
                timeOut = 20000;
            }
            initComplete = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PacketService"/> class.
        /// </summary>
        public PacketService()
        {
            // No definitions are set here. Send returns false until OperatedPacketList or
            // dOperatedPacketList is assigned, and Device must be set before any packet can be
            // encoded.
            inputPackets = new List<IOPacketInput>();
            outputPackets = new List<IOPacketOutput>();
            TransmisionCompleteEvent = new EventHandler(_nullEvent);
            TimeOutEvent = new EventHandler(_nullEvent);
            SendProgressEvent = new EventHandler(_nullEvent);
            PacketError = new EventHandler(_nullEvent);

            device = DeviceType.NotDefined;
            timeOut = 15000;
        }

        /// <summary>
        /// Occurs when [transmision complete event].
        /// </summary>
        public event EventHandler TransmisionCompleteEvent;
        /// <summary>
        /// Occurs when [time out event].
        /// </summary>
        public event EventHandler TimeOutEvent;
        /// <summary>
        /// Occurs when [send progress event].
        /// </summary>
        public event EventHandler SendProgressEvent;
        /// <summary>
        /// Occurs when [packet error].
        /// </summary>
        public event EventHandler PacketError;

        /// <summary>
        /// _nulls the event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void _nullEvent(object sender, EventArgs e) { }

        /// <summary>
        /// Clears the output packets.
        /// </summary>
        public void ClearOutputPackets()
        {
            // Empties the request queue. The cash register and taxi loops also call it to replace
            // the queue with a single finalisation packet after an RVI reply.
            outputPackets.Clear();
        }

        /// <summary>
        /// Adds the output packet.
        /// </summary>
        /// <param name="outputPacket">The output packet.</param>
        /// <returns></returns>
        public bool AddOutputPacket(IOPacketOutput outputPacket)
        {
            // The packet type is copied from the definition with the same ID, so a packet whose ID
            // is unknown is rejected with false and nothing is queued.
            if (dOperatedPackets != null)
            {
                if (dOperatedPackets.ContainsKey(outputPacket.PacketID))
                {
                    outputPacket.PacketType = dOperatedPackets[outputPacket.PacketID].PacketType;

                }
                else
                    return false;
            }
            else
            {
                try
                {
                    // Find returns null for an unknown ID, so reading PacketType throws
                    // NullReferenceException, which the catch turns into false.
                    outputPacket.PacketType = operatedPackets.Find(packet => { if (packet.PacketID == outputPacket.PacketID) return true; else return false; }).PacketType;
                }
                catch
                {
                    return false;
                }
            }
            // Adding and then signalling lets a multiSend transmission that is already running
            // pick the packet up from WAIT_FOR_OUTPUT_PACKET.
            outputPackets.Add(outputPacket);
            outputPacketAdded.Set();
            return true;
        }

        /// <summary>
        /// Adds the output packet.
        /// </summary>
        /// <param name="packetID">The packet ID.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fieldValue">The field value.</param>
        /// <returns></returns>
        public bool AddOutputPacket(string packetID, string fieldName, object fieldValue)
        {
            IOPacketOutput actualOutputPacket = null;
            try
            {
                // The first queued packet with this ID is reused, so repeated calls with the same
                // ID fill one packet field by field instead of queuing duplicates.
                actualOutputPacket = outputPackets.Find(packet => { if (packet.PacketID == packetID) return true; else return false; });
            }
            catch
            {
                return false;
            }

            if (actualOutputPacket == null)
            {
                // A new packet gets its type from the definition. With the dictionary, an unknown
                // ID returns false. In the list branch, Find returns null and the PacketType read
                // throws to the caller.
                actualOutputPacket = new IOPacketOutput(packetID);
                string pType;
                if (dOperatedPackets != null)
                {
                    if (dOperatedPackets.ContainsKey(packetID))
                    {
                        pType = dOperatedPackets[packetID].PacketType;
                    }
                    else
                        return false;
                }
                else
                {
                    pType = operatedPackets.Find(packet => { if (packet.PacketID == packetID) return true; else return false; }).PacketType;
                }
                actualOutputPacket.PacketType = pType;
                // This overload queues without signalling outputPacketAdded, so a running loop
                // sees the packet on its next 100 ms poll rather than immediately.
                outputPackets.Add(actualOutputPacket);
            }
            // An existing field is updated and a missing one is added, so the last value given for
            // a field name wins.
            if (actualOutputPacket.GetField(fieldName) == null)
                return actualOutputPacket.AddField(fieldName, fieldValue);
            else
                return actualOutputPacket.UpdateField(fieldName, fieldValue);

        }

        /// <summary>
        /// Adds the output packet.
        /// </summary>
        /// <param name="packetID">The packet ID.</param>
        /// <param name="fieldCollection">The field collection.</param>
        /// <returns></returns>
        public bool AddOutputPacket(string packetID, DataCollection fieldCollection)
        {
            // Each call queues a new packet even when one with the same ID is already queued, and
            // no definition is checked here; CreatePacket looks the ID up when Send encodes it.
            IOPacketOutput actualOutputPacket = new IOPacketOutput(packetID);
            actualOutputPacket.AddField(fieldCollection);

            outputPackets.Add(actualOutputPacket);
            outputPacketAdded.Set();

            return true;
        }
        /// <summary>
        /// Encodes the packet before queuing it. Send encodes only the packets present when it is
        /// called, so packets added while a multiSend transmission runs need this overload to reach
        /// the loop with RawData filled. On an encode failure nothing is queued.
        /// </summary>
        public bool AddAndCreateOutputPacket(string packetID, DataCollection fieldCollection)
        {
            IOPacketOutput actualOutputPacket = new IOPacketOutput(packetID);
            actualOutputPacket.AddField(fieldCollection);

            if (!CreatePacket(actualOutputPacket))
                return false;

            outputPackets.Add(actualOutputPacket);
            outputPacketAdded.Set();

            return true;
        }

        /// <summary>
        /// Adds the output packet.
        /// </summary>
        /// <param name="packetID">The packet ID.</param>
        /// <param name="fieldCollectionTable">The field collection table.</param>
        /// <returns></returns>
        public bool AddOutputPacket(string packetID, DataCollection[] fieldCollectionTable)
        {
            // Queues one packet per collection, all with the same ID. The results of the inner
            // calls are not checked, and the method always returns true.
            foreach (DataCollection dc in fieldCollectionTable)
            {
                AddOutputPacket(packetID, dc);
            }
            return true;
        }

        /// <summary>
        /// Adds the output packet.
        /// </summary>
        /// <param name="packetID">The packet ID.</param>
        /// <param name="fieldCollectionTable">The field collection table.</param>
        /// <returns></returns>
        public bool AddOutputPacket(string packetID, List<DataCollection> fieldCollectionTable)
        {
            // Same as the array overload: one packet per entry, and always true.
            foreach (DataCollection dc in fieldCollectionTable)
            {
                AddOutputPacket(packetID, dc);
            }
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether [input packets complete].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [input packets complete]; otherwise, <c>false</c>.
        /// </value>
        public bool InputPacketsComplete
        {
            get
            {
                // Both conditions are needed because ParseAll on an empty buffer sets the flag
                // without parsing anything.
                if (inputPackets.Count > 0 && inputPacketsComplete)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Gets the input packets count.
        /// </summary>
        /// <value>
        /// The input packets count.
        /// </value>
        public int InputPacketsCount
        {
            get { return inputPackets.Count; }
        }

        /// <summary>
        /// Gets the input packets.
        /// </summary>
        /// <value>
        /// The input packets.
        /// </value>
        public List<IOPacketInput> InputPackets
        {
            // Returns the live list, not a copy. A caller iterating it while a protocol loop runs
            // can see it change.
            get { return inputPackets; }
        }

        /// <summary>
        /// Gets the input packet.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public IOPacketInput GetInputPacket(int index)
        {
            // Out-of-range indexes, negative ones included, give null instead of an exception.
            if (index >= inputPackets.Count || index < 0)
                return null;
            else
                return inputPackets[index];
        }

        /// <summary>
        /// Gets the input packet.
        /// </summary>
        /// <param name="packetID">The packet ID.</param>
        /// <returns></returns>
        public IOPacketInput GetInputPacket(string packetID)
        {
            List<IOPacketInput> ip = null;

            // Only an unambiguous match is returned: no frame, or two frames with this ID, both
            // give null.
            ip = inputPackets.FindAll(packet => { if (packet.PacketID == packetID) return true; else return false; });
            if (ip.Count == 1)
                return ip[0];
            else
                return null;
        }

        /// <summary>
        /// Gets the input packets name.
        /// </summary>
        /// <value>
        /// The input packets name.
        /// </value>
        public List<String> InputPacketsName
        {
            get
            {
                List<String> l = new List<string>();

                // Builds a new list of IDs in buffer order; later changes to the buffer do not
                // affect it.
                for (int i = 0; i < inputPackets.Count; i++)
                {
                    l.Add(inputPackets[i].PacketID);
                }
                return l;
            }
        }

        /// <summary>
        /// Gets the error packets.
        /// </summary>
        /// <value>
        /// The error packets.
        /// </value>
        public List<IOPacketInput> ErrorPackets
        {
            get
            {
                // Matches IDs equal to "E" exactly. The cash register parser builds four-character
                // IDs when the second byte is '#', and those do not match.
                List<IOPacketInput> l = inputPackets.FindAll(packet => { if (packet.PacketID == "E") return true; else return false; });

                return l;
            }
        }

        /// <summary>
        /// Sends this instance.
        /// </summary>
        /// <returns></returns>
        public bool Send()
        {
            // Waits without a time limit for the previous protocol thread, so a new run never
            // shares the queues and flags with a thread that is still active.
            if (comunicationThread != null)
                comunicationThread.Join();
            // Per-run flags are reset before the check below, so they are cleared even when Send
            // then fails.
            dataCollectionComplete = false;
            transmisionComplete = false;
            stopTransmision = false;
            packetSended = 0;

            // Nothing can be encoded without a definition source. The input frames of the previous
            // run are kept in that case.
            if (operatedPackets == null && dOperatedPackets == null)
                return false;
            // Frames from the previous run are dropped before encoding, so they are gone even if
            // an encode below fails.
            inputPackets.Clear();
            // Every queued packet is encoded again, replacing its RawData. The first failure
            // returns false before any thread starts, and for the cash register and taxi encoders
            // lastPacketParserError describes it.
            for(int i = 0;i<outputPackets.Count;i++)
            {
                if(!CreatePacket(outputPackets[i]))
                {
                    return false;
                }
            }

            ThreadStart threadAction = null;
            // Device picks the loop. Each loop runs until it reaches its stop state or returns
            // early after posting an error event.
            switch (device)
            {
                case DeviceType.CashRegister:
                    threadAction = new ThreadStart(CashRegisterProtocolThread);
                    break;
                case DeviceType.Taxi:
                    threadAction = new ThreadStart(TaxiProtocolThread);
                    break;
                case DeviceType.FiscalPrinter:
                    threadAction = new ThreadStart(PrinterProtocolThread);
                    break;
            }
            comunicationThread = new Thread(threadAction);
            // A background thread does not keep the process alive if the application exits
            // mid-transmission.
            comunicationThread.IsBackground = true;
            comunicationThread.Start();
            // Gives the new thread a short head start, for example to clear transmisionEnd before
            // a caller starts polling ParseAndGetPacket. It is a delay, not a handshake.
            Thread.Sleep(50);

            return true;
        }

        /// <summary>
        /// Stops the transmision.
        /// </summary>
        public void StopTransmision()
        {
            int count = 0;
            // Without a started thread there is nothing to stop.
            if (comunicationThread == null)
                return;
            // The loops only react at their checkpoints, so the flag is raised first and the
            // thread is given time to finish its EOT exchange.
            stopTransmision = true;
            // Polls every 50 ms and gives up after the eleventh sleep, about 550 ms in total,
            // because count must exceed 10.
            while (comunicationThread.ThreadState != ThreadState.Stopped)
            {
                Thread.Sleep(50);
                count++;
                if (count > 10)
                {
                    break;
                }
            }
            // A thread still running after the grace period is aborted and joined. transmisionEnd
            // is set here because the aborted loop never reaches COMUNICATION_STOP.
            if (comunicationThread.ThreadState != ThreadState.Stopped)
            {
                comunicationThread.Abort();
                comunicationThread.Join();
                transmisionEnd = true;
            }
            // Clears the request so it does not carry over into the next run; Send clears it as
            // well.
            stopTransmision = false;
        }

        public void SetDataCollectionComplete()
        {
            // Lets a multiSend loop leave WAIT_FOR_OUTPUT_PACKET on its next pass. The cash
            // register loop then sends EOT, and the taxi loop stops directly.
            dataCollectionComplete = true;
        }

        /// <summary>
        /// Parses the packet.
        /// </summary>
        /// <param name="packetIndex">Index of the packet.</param>
        /// <returns></returns>
        private bool ParsePacket(int packetIndex)
        {
            // Indexes at or beyond the end of the buffer give false.
            if (packetIndex >= InputPacketsCount)
                return false;

            // The parser matches Device, and NotDefined falls through to false. The fiscal printer
            // parser throws instead of returning false when the closing marker is missing, and
            // that exception reaches the caller.
            switch (device)
            {
                case DeviceType.CashRegister:
                    return ParseCashRegisterPacket(inputPackets[packetIndex]);
                case DeviceType.Taxi:
                    return ParseTaxiPacket(inputPackets[packetIndex]);
                case DeviceType.FiscalPrinter:
                    return ParseFiscalPrinterPacket(inputPackets[packetIndex]);
            }
            return false;
        }

        /// <summary>
        /// Parses all.
        /// </summary>
        /// <returns></returns>
        public bool ParseAll()
        {
            bool returnValue = true;

            // Every frame is parsed even after a failure, so all frames get their fields and flags
            // updated. The result is true only if none failed.
            for (int i = 0; i < inputPackets.Count; i++)
            {
                if (!ParsePacket(i))
                    returnValue = false;
            }

            // inputPacketsComplete is only ever set here and is not cleared anywhere in this
            // class.
            if (returnValue)
            {
                inputPacketsComplete = true;
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Waits for the frame at the read cursor to be completed by the protocol thread, parses it
        /// and returns a copy of its fields. It returns null when parsing fails, when abortReq is
        /// signalled, when masterWorker requests cancellation, or when transmisionEnd is true after
        /// a pass without a usable frame. With remoweFromBuffer the frame is removed and the cursor
        /// stays; otherwise the cursor advances and the frame stays for ParseAll or GetInputPacket.
        /// The protocol loops call it themselves with true and no cancellation sources once a frame
        /// is complete.
        /// </summary>
        public DataCollection ParseAndGetPacket(bool remoweFromBuffer, BackgroundWorker masterWorker, ManualResetEvent abortReq)
        {
            do
            {
                if (getInputPacketPosition < InputPacketsCount)
                {
                    DataCollection output;
                    IOPacketInput ipack;
                    lock (inputPacketSync)
                    {
                        // Only the lookup is locked. The wait below must not hold the lock, or the
                        // protocol thread could not append bytes or mark the frame ready.
                        ipack = inputPackets[getInputPacketPosition];
                    }
                    // Blocks up to 500 ms until the protocol thread marks this frame ready or
                    // broken. A timeout here falls through to the exit checks below.
                    ipack.packetStatusChanged.WaitOne(500);
                    // A frame cut off at COMUNICATION_STOP carries packetBreak and is never
                    // returned. The cursor does not move past it, so the loop keeps waiting until
                    // transmisionEnd ends it.
                    if (ipack.packetBreak==false && ipack.packetReady == true)
                    {
                        // A frame that fails to parse is removed so the next call does not retry
                        // it, and null is returned just as for the other exits.
                        if (!ParsePacket(getInputPacketPosition))
                        {
                            lock (inputPacketSync)
                            {
                                inputPackets.RemoveAt(getInputPacketPosition);
                            }
                            return null;
                        }
                        // A clone is returned so the caller's data stays usable after the frame is
                        // removed just below.
                        output = inputPackets[getInputPacketPosition].GetFields().Clone();
                        // Error frames, type E, get the collection name "ERROR" unless the
                        // application setting TaxiProtocol is on.
                        if (ServiceApp.Properties.Settings.Default.TaxiProtocol == false && (inputPackets[getInputPacketPosition].PacketType).ToUpper() == "E")
                        {
                            output.DataCollectionName = "ERROR";
                        }
                        // Removing keeps getInputPacketPosition pointing at the next frame, which
                        // slides down into the same index.
                        if (remoweFromBuffer)
                        {
                            lock (inputPacketSync)
                            {
                                inputPackets.RemoveAt(getInputPacketPosition);
                            }
                        }
                        else
                            getInputPacketPosition++;
                        return output;
                    }
                }
                else
                {
                    // No unread frame yet: wait up to 500 ms for the protocol thread to start one,
                    // then re-check the exit conditions.
                    inputPacketAdded.WaitOne(500);
                }
                // A signalled abortReq or a cancelled worker ends the wait. WaitOne(0) only tests
                // the event without blocking.
                if (abortReq != null)
                {
                    if (abortReq.WaitOne(0))
                    {
                        break;
                    }
                }
                if (masterWorker != null)
                {
                    if (masterWorker.CancellationPending)
                    {
                        break;
                    }
                }
            } while (!TransmisionEnd);
            return null;
        }

        /// <summary>
        /// Dispatches on Device, and the chosen encoder replaces packet.RawData. Any other device
        /// value stores "&lt;device&gt; not supported", for example "NotDefined not supported", and
        /// returns false.
        /// </summary>
        private bool CreatePacket(IOPacketOutput packet)
        {
            switch (device)
            {
                case DeviceType.CashRegister:
                    return CreateCashRegisterPacket(packet);
                case DeviceType.FiscalPrinter:
                    return CreateFiscalPrinterPacket(packet);
                case DeviceType.Taxi:
                    return CreateTaxiPacket(packet);
                default:
                    lastPacketParserError = device.ToString() + " not supported";
                    return false;
            }
        }

        /// <summary>
        /// Builds a cash register frame: STX, a header, each field as encoded by
        /// GetRawDataFromField, ETX, then four hex characters of the CalcECRCrc checksum. Types S
        /// and X get the header 'S'. Types W, B and R get 'D' followed by the packet ID. Other
        /// types get no header byte. For a packet "B#10" of type B the frame starts STX 'D' 'B' '#'
        /// '1' '0'.
        /// </summary>
        private bool CreateCashRegisterPacket(IOPacketOutput packet)
        {
            Packet actualPacket = null;
            PacketField actualField = null;

            // A fresh list each time, so encoding the same packet on every Send does not append to
            // old bytes.
            packet.RawData = new List<byte>();
            lastPacketParserError = "";
            Int16 CRC;
            string ArgsCRC;
            Int16 it = 1;

            if (dOperatedPackets != null)
            {
                Packet p;
                if (dOperatedPackets.ContainsKey(packet.PacketID))
                {
                    p = dOperatedPackets[packet.PacketID];
                    // Printer definitions and type E definitions are never encoded here. Type E
                    // describes received error frames, which the parsers look up under "E_".
                    if (p.FrameIDType.ToUpper() != "PRINTER".ToUpper() && p.PacketType.ToUpper() != "E")
                        actualPacket = p;
                }
            }
            else
            {
                try
                {
                    // The same filter as the dictionary branch, applied while searching the list;
                    // Find returns null when nothing matches.
                    actualPacket = operatedPackets.Find(_packet => { if (_packet.PacketID == packet.PacketID && _packet.FrameIDType.ToUpper() != "PRINTER" && _packet.PacketType.ToUpper() != "E") return true; else return false; });
                }
                catch
                {
                    return false;
                }
            }

            // The same message covers an unknown ID and a definition excluded by the filter above.
            if (actualPacket == null)
            {
                lastPacketParserError = "Packet not defined in actual packed definition list";
                return false;
            }

            packet.RawData.Add((byte)ControlChar.STX);
            switch (actualPacket.PacketType)
            {
                case "S":
                case "X":
                    packet.RawData.Add((byte)'S');
                    break;
                case "W":
                case "B":
                case "R":
                    packet.RawData.Add((byte)'D');
                    for (int k = 0; k < actualPacket.PacketID.Length; k++)
                    {
                        packet.RawData.Add((byte)actualPacket.PacketID[k]);
                    }
                    break;
            }

            // Parse all fields
            for (int i2 = 0; i2 < actualPacket.PacketFields.Count; i2++)
            {
                // Fields are written in definition order, and each value is looked up by the
                // definition's field name. A null result lets GetRawDataFromField fall back to the
                // definition's default value. The first failing field aborts the whole packet.
                actualField = actualPacket.PacketFields[i2];

                if (!GetRawDataFromField(DeviceCodePage, actualField, packet.GetField(actualField.Name), packet.RawData, ref lastPacketParserError))
                {
                    return false;
                }
            }

            // ETX is part of the checksum range below; STX is not.
            packet.RawData.Add((byte)ControlChar.ETX);

            ArgsCRC = "";
            // With it = 1 and len = Count - 1, the checksum covers indexes 1 to Count - 1, from
            // the byte after STX through ETX. For STX A B ETX (Count 4) it XORs A, B and ETX
            // shifted by 0, 1 and 2 bits. READ_PACKET_COMPLETE applies the same range to replies.
            CRC = CalcECRCrc(packet.RawData, (Int16)(packet.RawData.Count - 1), 0, it);
             
            // Four uppercase hex digits, most significant first, are appended as ASCII; the
            // receiver compares them as text.
            ArgsCRC = ShortToHexString(CRC);
            for (int i3 = 0; i3 < 4; i3++)
            {
                packet.RawData.Add((byte)ArgsCRC[i3]);
            }

            return true;
        }
        /// <summary>
        /// Builds a taxi frame: STX, the first three characters of the packet ID, CR, each field
        /// followed by CR, two hex characters of the XOR checksum, then ETX. The packet ID must
        /// have at least three characters. ID "100" is sent without a checksum, so its frame ends
        /// with the last field's CR and ETX.
        /// </summary>
        private bool CreateTaxiPacket(IOPacketOutput packet)
        {
            Packet actualPacket = null;
            PacketField actualField = null;

            packet.RawData = new List<byte>();
            lastPacketParserError = "";
            byte[] ArgsCRC;
            Int16 it = 1;

            if (dOperatedPackets != null)
            {
                Packet p;
                if (dOperatedPackets.ContainsKey(packet.PacketID))
                {
                    p = dOperatedPackets[packet.PacketID];
                    // Same exclusion as the cash register encoder: printer definitions and type E
                    // definitions are not encoded.
                    if (p.FrameIDType.ToUpper() != "PRINTER".ToUpper() && p.PacketType.ToUpper() != "E")
                        actualPacket = p;
                }
            }
            else
            {
                try
                {
                    actualPacket = operatedPackets.Find(_packet => { if (_packet.PacketID == packet.PacketID && _packet.FrameIDType.ToUpper() != "PRINTER" && _packet.PacketType.ToUpper() != "E") return true; else return false; });
                }
                catch
                {
                    return false;
                }
            }

            if (actualPacket == null)
            {
                lastPacketParserError = "Packet not defined in actual packed definition list";
                return false;
            }

            // Only three ID characters go on the wire; ParseTaxiPacket reads exactly three back
            // and skips the CR that follows.
            packet.RawData.Add((byte)ControlChar.STX);
            packet.RawData.Add((byte)actualPacket.PacketID[0]);
            packet.RawData.Add((byte)actualPacket.PacketID[1]);
            packet.RawData.Add((byte)actualPacket.PacketID[2]);
            packet.RawData.Add((byte)ControlChar.CR);

            // Parse all fields
            for (int i2 = 0; i2 < actualPacket.PacketFields.Count; i2++)
            {
                actualField = actualPacket.PacketFields[i2];

                if (!GetRawDataFromField(DeviceCodePage, actualField, packet.GetField(actualField.Name), packet.RawData, ref lastPacketParserError))
                {
                    return false;
                }
                // CR terminates every field, including the last, and ParseTaxiPacket measures each
                // field up to its CR.
                packet.RawData.Add((byte)ControlChar.CR);
            }

            ArgsCRC = null;
            // Frames with ID "100" carry no checksum bytes.
            if (packet.PacketID != "100")
            {
                // With len = Count - 1 and an inclusive loop, CalcTaxiCrc XORs every byte from STX
                // to the last CR. If the XOR is 0x3A, the characters '3' and 'A' are appended.
                ArgsCRC = CalcTaxiCrc(packet.RawData, (Int16)(packet.RawData.Count - 1), 0, it);

                packet.RawData.Add(ArgsCRC[0]);
                packet.RawData.Add(ArgsCRC[1]);
            }
            packet.RawData.Add((byte)ControlChar.ETX);

            return true;
        }

        /// <summary>
        /// Builds a fiscal printer frame: ESC 'P', the fields in definition order, then ESC and
        /// 0x5C. Only definitions from operatedPackets with FrameIDType PRINTER are used.
        /// </summary>
        private bool CreateFiscalPrinterPacket(IOPacketOutput packet)
        {
            Packet actualPacket = null;
            PacketField actualField = null;

            packet.RawData = new List<byte>();
            try
            {
                // FrameIDType is compared after upper-casing, so "printer" and "Printer" both
                // match.
                actualPacket = operatedPackets.Find(_packet => { if (_packet.PacketID == packet.PacketID && _packet.FrameIDType.ToUpper() == "PRINTER") return true; else return false; });
            }
            catch
            {
                return false;
            }

            // An unknown ID fails here without setting lastPacketParserError.
            if (actualPacket == null)
                return false;

            packet.RawData.Add((byte)ControlChar.ESC);
            packet.RawData.Add((byte)'P');

            for (int i = 0; i < actualPacket.PacketFields.Count; i++)
            {
                actualField = actualPacket.PacketFields[i];
                // A field of type CRC takes no value from the packet. GetRange(2, ...) skips ESC
                // and 'P', so the checksum covers only the bytes written after them so far. For
                // the bytes '1' (0x31) and '2' (0x32), the XOR starting at 0xFF gives 0xCE and
                // then 0xFC, written as "FC".
                if (actualField.Type.ToUpper() == "CRC")
                {
                    // CRC
                    string crcStr = ByteToHexString(CalcPrinterCRC(packet.RawData.GetRange(2, packet.RawData.Count - 2), packet.RawData.Count - 2));
                    for (int k = 0; k < 2; k++)
                    {
                        packet.RawData.Add((byte)crcStr[k]);
                    }
                    // continue skips GetRawDataFromField, so a value supplied for the CRC field is
                    // ignored.
                    continue;
                }

                if (!GetRawDataFromField(DeviceCodePage, actualField, packet.GetField(actualField.Name), packet.RawData, ref lastPacketParserError))
                {
                    return false;
                }
            }
            // The frame always ends with ESC 0x5C, which ParseFiscalPrinterPacket treats as its
            // end marker.
            packet.RawData.Add((byte)ControlChar.ESC);
            packet.RawData.Add(0x5C);

            return true;
        }
        /// <summary>
        /// Turns a separator definition into one byte. Anything that does not match yields 0x00,
        /// which every caller reads as "no separator". Text before '&lt;' is skipped. "&lt;;&gt;"
        /// gives the literal ';', because any character after '&lt;' other than '#' is taken as is
        /// and the rest ignored. "&lt;#13&gt;" gives decimal 13, and "&lt;#$0A&gt;" gives hex 0x0A.
        /// An empty string, a missing '&gt;', or digits that do not fit a byte give 0x00.
        /// </summary>
        private static byte GetSeparatorByte(string separator)
        {
            byte sep = 0x00;
            string hex = "";

            if (separator.Length > 0)
            {
                char sepChar;
                // State 0 waits for '<', 1 decides between a literal and a number, 2 collects
                // decimal digits, 3 collects hex digits after '$', and 10 ignores everything that
                // follows.
                int state = 0;

                for (int i = 0; i < separator.Length; i++)
                {
                    sepChar = separator[i];
                    switch (state)
                    {
                        case 0:
                            if (sepChar == '<') state++;
                            break;
                        case 1:
                            if (sepChar == '#')
                            {
                                state++;
                            }
                            else
                            {
                                sep = (byte)sepChar;
                                state = 10;
                            }
                            break;
                        case 2:
                            if (sepChar == '$')
                            {
                                state = 3;
                                break;
                            }
                            if (sepChar == '>')
                            {
                                try
                                {
                                    // byte.TryParse leaves sep at 0 when the collected text is
                                    // empty or out of range, for example "<#300>".
                                    byte.TryParse(hex, out sep);
                                }
                                catch
                                {
                                    sep = 0x00;
                                }
                                state = 10;
                                break;
                            }
                            hex += sepChar;
                            break;
                        case 3:
                            if (sepChar == '>')
                            {
                                try
                                {
                                    // Hex digits are parsed without a prefix, so "<#$1B>" gives
                                    // 0x1B.
                                    byte.TryParse(hex, NumberStyles.HexNumber, null, out sep);
                                }
                                catch
                                {
                                    sep = 0x00;
                                }
                                state = 10;
                                break;
                            }
                            hex += sepChar;
                            break;
                    }
                }
            }
            return sep;
        }
        /// <summary>
        /// Appends the wire bytes of one field to rawData according to its definition, and returns
        /// false when the value or default cannot be used. A null value means "use the definition's
        /// default", held in packetField.Value; for curr and tax that same Value also serves as a
        /// multiplier. Unknown types append nothing and return true.
        /// </summary>
        public static bool GetRawDataFromField(string DeviceCodePage, PacketField packetField, object value, List<byte> rawData, ref string lastPacketParserError)
        {
            // int.Parse throws FormatException for a non-numeric Length. Nothing here catches it,
            // so it propagates out of CreatePacket and Send.
            int length = int.Parse(packetField.Length);
            // For the selected device name tested here, a zero-length definition takes its length
            // from the value's text, except for the value "201". For "str" fields the length is
            // overridden again further down.
            if(length == 0 && GlobalSettings.selectedDeviceName == "TXe / Interfejs Taxi" && value != null && value.ToString()!="201")
            {
                length = value.ToString().Length;
            }
            int pFlags;
            bool flagLeftJustify = false;
            bool flagRightJustify = false;
            bool flagUseShortDate = false;
            bool flagFixedFieldSize = false;
            bool flagStringTerminated = false;
            bool flagHex = false;
            bool flagBitsFlags = false;
            bool flagHidden = false;
            // The Flags texts "Start", "Stop" and "Type" stand for right justification only. Any
            // other non-empty text must be a decimal number of PacketFlags bits, for example "320"
            // for RightJustify plus StringTerminated.
            if (packetField.Flags == "Start" || packetField.Flags == "Stop" || packetField.Flags == "Type")
            {
                flagRightJustify = true;
                pFlags = (int)PacketFlags.odpldcRightJustify;
            }
            else if (packetField.Flags.Length > 0)
            {
                pFlags = int.Parse(packetField.Flags);
                flagRightJustify = (pFlags & (int)(PacketFlags.odpldcRightJustify)) > 0;
                flagLeftJustify = (pFlags & (int)(PacketFlags.odpldcLeftJustify)) > 0;
                flagUseShortDate = (pFlags & (int)(PacketFlags.odpldcShortDate)) > 0;
                flagStringTerminated = (pFlags & (int)(PacketFlags.odpldcStringTerminated)) > 0;
                // AnotherFieldSize is used as a fixed-field-size switch. String values are then
                // written unpadded and closed by the separator. Numeric values require a separator
                // and always get it when StringTerminated is also set.
                flagFixedFieldSize = (pFlags & (int)(PacketFlags.odpldcAnotherFieldSize)) > 0;
                flagHex = (pFlags & (int)(PacketFlags.odpldcHex)) > 0;
                flagBitsFlags = (pFlags & (int)(PacketFlags.odpldcBitsFlags)) > 0;
                flagHidden = (pFlags & (int)(PacketFlags.odpldcHidden)) > 0;
            }
            else
                pFlags = 0;

            // Zero means no separator; string, char and numeric types append it only when
            // StringTerminated is set.
            Byte separator = GetSeparatorByte(packetField.Separator);

            switch (packetField.Type)
            {
                case "str":
                    {
                        bool stringTerminationAdded = false;
                        string valString = "";
                        // A missing value takes the definition default, and an empty default is an
                        // error. A field named "_reserved" skips this and is encoded from an empty
                        // string, which becomes padding.
                        if (value == null && packetField.Name != "_reserved")
                        {
                            if (packetField.Value.Length > 0)
                            {
                                try
                                {
                                    valString = packetField.Value;
                                }
                                catch
                                {
                                    lastPacketParserError = packetField.Name + " default value parse error";
                                    return false;
                                }
                            }
                            else
                            {
                                lastPacketParserError = packetField.Name + " default string value null";
                                return false;
                            }
                        }
                        else
                        {
                            try
                            {
                                // Values may arrive wrapped in DataCollection.DataField; its inner
                                // Value is converted to text.
                                if(value is DataCollection.DataField)
                                {
                                    valString = ((DataCollection.DataField)value).Value.ToString();
                                    if (valString == null)
                                        valString = "";
                                }
                                else if (value != null)
                                {
                                    valString = value.ToString();
                                }
                                else
                                {
                                    valString = (string)value;
                                }

                                if (valString == null)
                                    valString = "";

                                // odleglosc do pola length w TXe
                                if(GlobalSettings.selectedDeviceName == "TXe / Interfejs Taxi")
                                {
                                    // For this device name the length follows the value, so the
                                    // text is neither padded nor truncated to the definition
                                    // length.
                                    length = valString.Length;
                                }
                            }
                            catch
                            {
                                lastPacketParserError = packetField.Name + " parse string value error";
                                return false;
                            }
                        }

                        // Text is first encoded as code page 1250 and then converted to the device
                        // encoding, which is ibm852 unless DeviceCodePage names a valid one.
                        // Characters missing from either page come out as the encoder's
                        // replacement character.
                        Encoding srcEncoding = Encoding.GetEncoding(1250);
                        Encoding dstEncodeing = Encoding.GetEncoding("ibm852");

                        if (DeviceCodePage != null)
                        {
                            Encoding _dstEncodeing;
                            try
                            {
                                _dstEncodeing = Encoding.GetEncoding(DeviceCodePage);
                            }
                            catch
                            {
                                _dstEncodeing = null;
                            }
                            if (_dstEncodeing != null)
                                dstEncodeing = _dstEncodeing;
                        }

                        byte[] bytesToConvert = srcEncoding.GetBytes(valString);
                        bytesToConvert = Encoding.Convert(srcEncoding, dstEncodeing, bytesToConvert);
                        int realLength = bytesToConvert.Length;

                        // The byte count is capped at the field length, so length 5 with "ABCDEFG"
                        // writes "ABCDE".
                        if (realLength > length)
                        {
                            realLength = length;
                        }

                        // Without the fixed-size flag, the loop walks exactly length positions.
                        // Right justification pads spaces in front: length 6 with "AB" gives four
                        // spaces, then "AB". Otherwise the value comes first and the rest is
                        // padding. A terminated field with a separator, say ';', gets ';' once and
                        // then spaces: "AB;   ".
                        if (flagFixedFieldSize == false)
                        {
                            int i = 0;
                            int wI = 0;
                            while (i < length)
                            {
                                if (flagRightJustify && (length - i) > realLength)
                                {
                                    rawData.Add((byte)' ');
                                }
                                else
                                {
                                    // Once the first value byte is due, right justification is
                                    // switched off for this call, so the remaining positions go to
                                    // the value bytes.
                                    flagRightJustify = false;
                                    // Positions after the value are padded only when the
                                    // TaxiProtocol setting is off. With it on they add nothing, so
                                    // "AB" in a length 6 left-justified field stays two bytes
                                    // long.
                                    if (wI < realLength)
                                    {
                                        rawData.Add(bytesToConvert[wI]);
                                        wI++;
                                    }
                                    else
                                    {
                                        // TXe Fix
                                        if (ServiceApp.Properties.Settings.Default.TaxiProtocol == false)
                                        {
                                            if (!stringTerminationAdded && flagStringTerminated && separator != 0)
                                            {
                                                rawData.Add(separator);
                                                stringTerminationAdded = true;
                                            }
                                            else
                                            {
                                                rawData.Add((byte)' ');
                                            }
                                        }
                                    }
                                }
                                i++;
                            }
                        }
                        else
                        {
                            // The fixed-size form needs both StringTerminated and a separator:
                            // "AB" with ';' becomes "AB;". Without them the field fails with "STR,
                            // stringTerminated".
                            if (flagStringTerminated && separator != 0)
                            {
                                for (int i = 0; i < realLength; i++)
                                {
                                    rawData.Add(bytesToConvert[i]);
                                }
                                rawData.Add(separator);
                            }
                            else
                            {
                                lastPacketParserError = "STR, stringTerminated";
                                return false;
                            }
                        }
                        break;
                    }

                case "char":
                    {
                        // For char, a missing value uses the first character of the default. A
                        // supplied value must be exactly one character for char.Parse. Only the
                        // low byte of the character is written.
                        char val;
                        if (value == null)
                        {
                            if (packetField.Value.Length > 0)
                            {
                                try
                                {
                                    val = packetField.Value[0];
                                }
                                catch
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {

                            try
                            {
                                if(value is DataCollection.DataField)
                                {
                                    val = char.Parse(((DataCollection.DataField)value).Value.ToString());
                                }
                                else
                                    val = char.Parse(value.ToString());
                            }
                            catch
                            {
                                return false;
                            }
                        }

                        rawData.Add((byte)val);

                        // A terminated char field is followed by the separator byte.
                        if(flagStringTerminated && separator!=0)
                        {
                            rawData.Add(separator);
                        }

                        break;
                    }
                
                case "int":
                    {
                        int val = 0;
                        // For int, a null or empty-text value falls back to the default, parsed as
                        // an integer. The name-based adjustments below apply only to supplied
                        // values, not to defaults.
                        if (value == null || value.ToString() == "") {
                            if (packetField.Value.Length > 0)
                            {
                                if (!int.TryParse(packetField.Value, out val))
                                {
                                    lastPacketParserError = packetField.Name + " default value parse error";
                                    return false;
                                }
                            }
                            else
                            {
                                lastPacketParserError = packetField.Name + " default value null";
                                return false;
                            }
                        }
                        else
                        {
                            try
                            {
                                if (value is DataCollection.DataField)
                                {
                                    // Convert.ToInt32 accepts numeric types and numeric strings;
                                    // text such as "abc" throws, and the field fails with an int
                                    // parse message.
                                    val = Convert.ToInt32(((DataCollection.DataField)value).Value);
                                }
                                else
                                    val = Convert.ToInt32(value.ToString());

                                // Some fields are offset by one between the caller's value and the
                                // wire. IndexCriteriumTxe and IndexCriterium add one. Code
                                // subtracts one, and TaxID subtracts one when positive, while
                                // GlobalSettings.packetId is "D#10". TariffNumber adds one for the
                                // device name tested below. The decoders reverse some of these
                                // names, so a caller's IndexCriterium 0 goes out as "1" and comes
                                // back as 0.
                                if (packetField.Name == "IndexCriteriumTxe")
                                {
                                    val = val + 1;
                                }
                                if (packetField.Name == "Code" && GlobalSettings.packetId == "D#10")
                                {
                                    val = val - 1;
                                }
                                if(packetField.Name == "TaxID" && GlobalSettings.packetId == "D#10" && val > 0)
                                {
                                    val--;
                                }
                                if (packetField.Name == "IndexCriterium")
                                {
                                    val = val + 1;
                                }
                                if(packetField.Name == "TariffNumber" && GlobalSettings.selectedDeviceName.Equals("TXe + Vega Taxi E 2.0"))
                                {
                                    val++;
                                }
                            }
                            catch
                            {
                                lastPacketParserError = packetField.Name + " int value parse error";
                                return false;
                            }
                        }
                        // Numeric fixed-size fields need a separator; without one the field fails
                        // without a message.
                        if (flagFixedFieldSize && separator == 0x00)
                        {
                            return false;
                        }

                        string valToConvert;
                        // Picks the text form: BitsFlags gives binary, Hex gives uppercase hex,
                        // Hidden gives empty text, and otherwise decimal. The value 10 becomes
                        // "1010", "A" or "10".
                        if (flagBitsFlags)
                        {
                            valToConvert = Convert.ToString(val, 2);
                        }
                        else if(flagHex)
                        {
                            valToConvert = String.Format("{0:x}", val);
                            valToConvert = valToConvert.ToUpper();
                        }
                        else if(flagHidden)
                        {
                            valToConvert = "";
                        }
                        else
                        {
                            valToConvert = val.ToString();
                        }
                        // Left justification writes the digits, then '0' padding: length 4 with
                        // "12" gives "1200". The default writes the padding first, giving "0012".
                        // Terminated fields get no padding. A Hidden value in a length 3
                        // unterminated field therefore goes out as "000". Text longer than the
                        // length is written whole, because the padding loops run zero times.
                        if (flagLeftJustify)
                        {
                            for (int i = 0; i < valToConvert.Length; i++)
                            {
                                rawData.Add((byte)valToConvert[i]);
                            }
                            if (!flagStringTerminated)
                            {
                                for (int i = 0; i < (length - valToConvert.Length); i++)
                                {
                                    rawData.Add((byte)'0');
                                }
                            }
                        }
                        else
                        {
                            if (!flagStringTerminated)
                            {
                                for (int i = 0; i < (length - valToConvert.Length); i++)
                                {
                                    rawData.Add((byte)'0');
                                }
                            }
                            for (int i = 0; i < valToConvert.Length; i++)
                            {
                                rawData.Add((byte)valToConvert[i]);
                            }
                        }
                        // The separator follows a terminated field when the text is shorter than
                        // the length or the fixed-size flag is set. Length 4 with "12" gets "12"
                        // plus the separator, while "1234" without the fixed flag gets none. The
                        // single | evaluates both sides but gives the same result as ||.
                        if (flagStringTerminated && (valToConvert.Length < length | flagFixedFieldSize))
                            rawData.Add(separator);
                        break;
                    }
                case "float":
                    {
                        double val;
                        // For float, a supplied value must be a boxed double, directly or inside a
                        // DataField. Unboxing a boxed int or a string throws InvalidCastException,
                        // and the field fails. Defaults are parsed with the current culture.
                        if (value == null)
                        {
                            if (packetField.Value.Length > 0)
                            {
                                if (!double.TryParse(packetField.Value, out val))
                                {
                                    lastPacketParserError = packetField.Name + " default value parse error";
                                    return false;
                                }
                            }
                            else
                            {
                                lastPacketParserError = packetField.Name + " default value null"; 
                                return false;
                            }
                        }
                        else
                        {

                            try
                            {
                                if (value is DataCollection.DataField)
                                {
                                    val = (double)((DataCollection.DataField)value).Value;
                                }
                                else
                                    val = (double)value;
                            }
                            catch
                            {
                                lastPacketParserError = packetField.Name + " float value parse error";
                                return false;
                            }
                        }
                        if (flagFixedFieldSize && separator == 0x00)
                        {
                            return false;
                        }
                        // Always two decimals in the current culture, so 3.5 gives "3.50". A comma
                        // decimal separator is written as '.' below, so the wire text is the same
                        // in every culture. Padding here uses spaces, not zeros.
                        string valToConvert = String.Format("{0:0.00}",val);

                        if (flagLeftJustify)
                        {
                            for (int i = 0; i < valToConvert.Length; i++)
                            {
                                if (valToConvert[i] == ',')
                                    rawData.Add((byte)'.');
                                else
                                    rawData.Add((byte)valToConvert[i]);
                            }
                            if (!flagStringTerminated)
                            {
                                for (int i = 0; i < (length - valToConvert.Length); i++)
                                {
                                    rawData.Add((byte)' ');
                                }
                            }
                        }
                        else
                        {
                            if (!flagStringTerminated)
                            {
                                for (int i = 0; i < (length - valToConvert.Length); i++)
                                {
                                    rawData.Add((byte)' ');
                                }
                            }

                            for (int i = 0; i < valToConvert.Length; i++)
                            {
                                if (valToConvert[i] == ',')
                                    rawData.Add((byte)'.');
                                else
                                    rawData.Add((byte)valToConvert[i]);
                            }
                        }
                        if (flagStringTerminated && (valToConvert.Length < length | flagFixedFieldSize))
                            rawData.Add(separator);
                        break;
                    }
                case "curr":
                    {
                        decimal decVal;
                        double val;
                        if (value == null)
                        {
                            if (packetField.Value.Length > 0)
                            {
                                if (!double.TryParse(packetField.Value, out val))
                                {
                                    lastPacketParserError = packetField.Name + " default value parse error";
                                    return false;
                                }
                            }
                            else
                            {
                                lastPacketParserError =packetField.Name + " default value null";
                                return false;
                            }
                        }
                        else
                        {

                            try
                            {
                                if (value is DataCollection.DataField)
                                {
                                    val = Convert.ToDouble(((DataCollection.DataField)value).Value);
                                }
                                else
                                    val = Convert.ToDouble(value);
                            }
                            catch
                            {
                                lastPacketParserError = packetField.Name + " curr value parse error";
                                return false;
                            }
                        }
                        // Scaling order: Tens (x10) first, then Hundredths (x100) except for the
                        // device name tested here, then Thousands (x1000). Otherwise the
                        // definition's Value is the multiplier when it is a positive integer, or
                        // 1. So 2.5 with Hundredths becomes 250. When the value was null, Value
                        // has just served as the default as well, so a default of "3" is also the
                        // multiplier and encodes 9.
                        if ((pFlags & (int)(PacketFlags.odpldcTens)) == (int)(PacketFlags.odpldcTens))
                        {
                            decVal = (decimal)(val * 10);
                        }
                        else
                        if ((pFlags & (int)(PacketFlags.odpldcHundredths)) == (int)(PacketFlags.odpldcHundredths) && GlobalSettings.selectedDeviceName != "TXe / Interfejs Taxi")
                        {
                            decVal = (decimal)(val * 100);
                        }
                        else
                        {
                            if ((pFlags & (int)(PacketFlags.odpldcThousands)) == (int)(PacketFlags.odpldcThousands))
                            {
                                decVal = (decimal)(val * 1000);
                            }
                            else
                            {
                                int multiplier;
                                if (int.TryParse(packetField.Value, out multiplier))
                                {
                                    if (multiplier <= 0)
                                        multiplier = 1;
                                }
                                else
                                {
                                    multiplier = 1;
                                }
                                decVal = (decimal)(val * multiplier);
                            }
                        }

                        string valToConvert;
                        // ZeroPadded truncates to a whole number and pads with zeros to the field
                        // length, so 250 in a length 6 field becomes "000250". Otherwise the
                        // decimal is printed in the current culture, with a comma turned into '.'
                        // only for the device name tested here.
                        if ((pFlags & (int)PacketFlags.odpldcZeroPadded) == (int)PacketFlags.odpldcZeroPadded)
                        {
                            valToConvert = string.Format("{0:D" + length.ToString() + "}", (long)decVal);
                        }
                        else
                        {
                            valToConvert = decVal.ToString();
                            if (GlobalSettings.selectedDeviceName == "TXe / Interfejs Taxi")
                            {
                                if (valToConvert.Contains(","))
                                    valToConvert = valToConvert.Replace(',', '.');
                            }
                        }

                        // Other forms are padded with spaces on the left, or on the right with
                        // LeftJustify. Terminated fields are not padded and take the separator
                        // under the same rule as int.
                        if (flagLeftJustify)
                        {
                            for (int i = 0; i < valToConvert.Length; i++)
                            {
                                rawData.Add((byte)valToConvert[i]);
                            }
                            if (!flagStringTerminated)
                            {
                                for (int i = 0; i < (length - valToConvert.Length); i++)
                                {
                                    rawData.Add((byte)' ');
                                }
                            }
                        }
                        else
                        {
                            if (!flagStringTerminated)
                            {
                                for (int i = 0; i < (length - valToConvert.Length); i++)
                                {
                                    rawData.Add((byte)' ');
                                }
                            }

                            for (int i = 0; i < valToConvert.Length; i++)
                            {
                                rawData.Add((byte)valToConvert[i]);
                            }
                        }
                        if (flagStringTerminated && (valToConvert.Length < length | flagFixedFieldSize))
                            rawData.Add(separator);
                        break;
                    }
                case "tax":
                    {
                        decimal decVal;
                        double val;
                        // tax works like curr with three differences. Failures return false
                        // without a message. A tax object is also accepted and its Value is used.
                        // Hundredths applies for every device.
                        if (value == null)
                        {
                            if (packetField.Value.Length > 0)
                            {
                                if (!double.TryParse(packetField.Value, out val))
                                {                                    
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {

                            try
                            {
                                if (value is DataCollection.DataField)
                                {
                                    val = Convert.ToDouble(((DataCollection.DataField)value).Value);
                                }
                                else if (value is tax)
                                {
                                    val = (double)((tax)value).Value;
                                }
                                else
                                {
                                    val = Convert.ToDouble(value);
                                }
                            }
                            catch
                            {
                                return false;
                            }
                        }
                        if ((pFlags & (int)(PacketFlags.odpldcTens)) == (int)(PacketFlags.odpldcTens))
                        {
                            decVal = (decimal)(val * 10);
                        }
                        else
                        {
                            if ((pFlags & (int)(PacketFlags.odpldcHundredths)) == (int)(PacketFlags.odpldcHundredths))
                            {
                                decVal = (decimal)(val * 100);
                            }
                            else
                            {
                                if ((pFlags & (int)(PacketFlags.odpldcThousands)) == (int)(PacketFlags.odpldcThousands))
                                {
                                    decVal = (decimal)(val * 1000);
                                }
                                else
                                {
                                    int multiplier;
                                    if (int.TryParse(packetField.Value, out multiplier))
                                    {
                                        if (multiplier <= 0)
                                            multiplier = 1;
                                    }
                                    else
                                    {
                                        multiplier = 1;
                                    }
                                    decVal = (decimal)(val * multiplier);
                                }
                            }
                        }

                        string valToConvert;
                        if ((pFlags & (int)PacketFlags.odpldcZeroPadded) == (int)PacketFlags.odpldcZeroPadded)
                        {
                            valToConvert = string.Format("{0:D" + length.ToString() + "}", (long)decVal);
                        }
                        else
                        {
                            valToConvert = decVal.ToString();
                        }

                        if (flagLeftJustify)
                        {
                            for (int i = 0; i < valToConvert.Length; i++)
                            {
                                rawData.Add((byte)valToConvert[i]);
                            }
                            if (!flagStringTerminated)
                            {
                                for (int i = 0; i < (length - valToConvert.Length); i++)
                                {
                                    rawData.Add((byte)' ');
                                }
                            }
                        }
                        else
                        {
                            if (!flagStringTerminated)
                            {
                                for (int i = 0; i < (length - valToConvert.Length); i++)
                                {
                                    rawData.Add((byte)' ');
                                }
                            }

                            for (int i = 0; i < valToConvert.Length; i++)
                            {
                                rawData.Add((byte)valToConvert[i]);
                            }
                        }
                        if (flagStringTerminated && (valToConvert.Length < length | flagFixedFieldSize))
                            rawData.Add(separator);
                        break;
                    }
                case "date":
                    {
                        string valToConvert = "";
                        DateTime val;

                        // A date needs a value that is a DateTime, directly or inside a DataField;
                        // there is no default. A failed cast shows the exception's stack trace in
                        // a message box before failing.
                        if (value == null)
                        {
                            return false;
                        }
                        try
                        {
                            if(value is DataCollection.DataField)
                                val = (DateTime)((DataCollection.DataField)value).Value;
                            else
                                val = (DateTime)value;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.StackTrace);
                            return false;
                        }
                        // ShortDate writes yyMMdd and needs a length of 6 or more. Otherwise
                        // yyyyMMdd is written, needing 8 or more. Shorter lengths fail. A
                        // long-format date in a length 10 field gets two spaces: before the digits
                        // when RightJustify is set, after them otherwise.
                        if (flagUseShortDate)
                        {
                            if (length >= 6)
                                valToConvert = string.Format("{0:yyMMdd}", val);
                            else
                                return false;
                        }
                        else
                        {
                            if (length >= 8)
                                valToConvert = string.Format("{0:yyyyMMdd}", val);
                            else
                                return false;
                        }

                        if (valToConvert.Length < length)
                        {
                            if (flagRightJustify)
                            {
                                valToConvert = new string(' ', length - valToConvert.Length) + valToConvert;
                            }
                            else
                            {
                                valToConvert += new string(' ', length - valToConvert.Length);
                            }
                        }

                        for (int i = 0; i < valToConvert.Length; i++)
                        {
                            rawData.Add((byte)valToConvert[i]);
                        }
                        break;
                    }
                case "time":
                    {
                        string valToConvert = "";
                        DateTime val;

                        // A time needs a DateTime, and only a length of exactly 4 writes HHmm. Any
                        // other length writes nothing and still returns true.
                        if (value == null)
                        {
                            return false;
                        }
                        try
                        {
                            if (value is DataCollection.DataField)
                                val = (DateTime)((DataCollection.DataField)value).Value;
                            else
                                val = (DateTime)value;
                        }
                        catch
                        {
                            return false;
                        }
                        if (length == 4)
                        {

                            valToConvert = string.Format("{0:HHmm}", val);
                        }
                        for (int i = 0; i < valToConvert.Length; i++)
                        {
                            rawData.Add((byte)valToConvert[i]);
                        }
                        break;
                    }
                case "bool":
                    {
                        bool val = false;
                        // For bool, a missing value uses the default: TRUE in any case or 1 means
                        // true, and FALSE or 0 means false. Any other default fails, and an empty
                        // default leaves false. A supplied value must be a boxed bool. The wire
                        // form is '1' or '0'.
                        if (value == null)
                        {
                            if (packetField.Value.Length > 0)
                            {
                                if (packetField.Value.ToUpper() == "TRUE" || packetField.Value == "1")
                                {
                                    val = true;
                                }
                                else if (packetField.Value.ToUpper() == "FALSE" || packetField.Value == "0")
                                {
                                    val = false;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                if (value is DataCollection.DataField)
                                {
                                    val = (bool)((DataCollection.DataField)value).Value;
                                }
                                else
                                    val = (bool)value;
                            }
                            catch
                            {
                                return false;
                            }
                        }
                        if (val)
                            rawData.Add((byte)'1');
                        else
                            rawData.Add((byte)'0');
                        break;
                    }
                case "command":
                    {
                        // command writes the definition's fixed Value, not the packet value. It is
                        // padded with spaces to the length, or right-justified when that flag is
                        // set. An empty Value fails, and a Value longer than the length writes
                        // nothing but still returns true.
                        string command = packetField.Value;
                        int commandLength = command.Length;

                        if (commandLength <= 0)
                            return false;
                        if (commandLength > length)
                            break;

                        int commandIndex = 0;
                        for (int i = 0; i < length; i++)
                        {
                            if (flagRightJustify && (length - i) > commandLength)
                            {
                                rawData.Add((byte)' ');
                            }
                            else
                            {
                                flagRightJustify = false;
                                if (commandIndex < commandLength)
                                {
                                    rawData.Add((byte)command[commandIndex]);
                                    commandIndex++;
                                }
                                else
                                {
                                    rawData.Add((byte)' ');
                                }
                            }
                        }
                        break;
                    }
                // Unknown types write nothing and count as success.
                default:
                    {
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Decodes a cash register reply held in packet.RawData into packet's fields using a state
        /// machine. State 0 skips to STX, 1 reads the type character, 2 and 3 read the ID, 4 finds
        /// the definition, 5 decodes the fields in definition order and 6 expects ETX or ETB. The
        /// method returns true, marking the frame ready and parsed, only when that final byte is
        /// found. Running out of data, an unknown definition or a short field ends with false. The
        /// four checksum characters after ETX were already checked by READ_PACKET_COMPLETE.
        /// </summary>
        private bool ParseCashRegisterPacket(IOPacketInput packet)
        {
            List<byte> data = packet.RawData;
            int state = 0;
            int pos = 0;
            byte b;
            string actualPacketIDType = "";
            bool end = false;

            Packet actualPacket = null;
            PacketField actualField = null;
            int i = 0;
            int len = 0;
            List<byte> fieldData;
            bool endlineFind = false;

            // Fields from an earlier parse of the same frame are dropped, so parsing twice does
            // not duplicate them.
            packet.ClearFields();

            while (!end)
            {
                if (pos == data.Count)
                {
                    break;
                }
                switch (state)
                {
                    case 0:
                        b = data[pos++];
                        if (b == (byte)ControlChar.STX)
                            state = 1;
                        break;
                    case 1:
                        b = data[pos++];
                        actualPacketIDType = new String((char)b, 1);
                        state++;
                        packet.PacketType = actualPacketIDType;

                        // For an error frame the type byte 'E' is read again as the first ID
                        // character, so error IDs begin with 'E'.
                        if (actualPacketIDType == "E")
                            pos--;

                        break;
                    case 2:
                        b = data[pos++];
                        packet.PacketID = "";
                        packet.PacketID += ((char)b);
                        // A '#' after the first ID byte means a four-character ID such as "B#10",
                        // read in state 3. Otherwise the ID is that single character.
                        if (data[pos] == '#')
                            state = 3;
                        else
                            state = 4;

                        break;
                    case 3:
                        b = data[pos++];
                        packet.PacketID += ((char)b);
                        // Each pass adds one byte, so after "B", "#", "1" and "0" the ID "B#10" is
                        // complete and the lookup follows.
                        if (packet.PacketID.Length >= 4)
                        {
                            if (packet.PacketID.Length == 4)
                                state = 4;
                            else
                                end = true;
                        }
                        break;
                    case 4:
                        {

                            i = 0;
                            actualField = null;

                            if (dOperatedPackets != null)
                            {
                                // Error frames use the shared definition under "E_". Other frames
                                // must match both ID and type. The exception is a frame of type
                                // 'D', which matches definitions of type B, R or W, the types
                                // CreateCashRegisterPacket sends with the header 'D'.
                                if (packet.PacketType.ToUpper() == "E")
                                {
                                    dOperatedPackets.TryGetValue("E_", out actualPacket);
                                }
                                else
                                {
                                    dOperatedPackets.TryGetValue(packet.PacketID, out actualPacket);
                                    if (actualPacket != null)
                                    {
                                        if (actualPacket.PacketType.ToUpper() != packet.PacketType.ToUpper())
                                        {
                                            if (packet.PacketType.ToUpper() == "D")
                                            {
                                                if (actualPacket.PacketType != "B" && actualPacket.PacketType != "R" && actualPacket.PacketType != "W")
                                                    actualPacket = null;
                                            }
                                            else
                                            {
                                                actualPacket = null;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                    // The same matching rule, written as a list search.
                                    actualPacket = operatedPackets.Find(_packet => { if (_packet.PacketID == packet.PacketID){ if (_packet.PacketType.ToUpper() == packet.PacketType.ToUpper()) { return true; } else { if (packet.PacketType.ToUpper() == "D"){ if (_packet.PacketType == "B" || _packet.PacketType == "R" || _packet.PacketType == "W") return true;else return false;}else{return false;}}} else {return false;}});
                                }
                                catch
                                {
                                    return false;
                                }
                            }

                            // An unknown frame ends the parse; no ETX was seen, so the result is
                            // false.
                            if (actualPacket == null)
                            {
                                end = true;
                                break;
                            }

                            // A ParentPacket definition only extends the ID. As many bytes as the
                            // length of its PacketType field are appended to the ID, and the break
                            // without state++ runs state 4 again to look up the longer ID. With a
                            // PacketType length of 2, "B#10" followed by "AB" is looked up as
                            // "B#10AB".
                            if (actualPacket.FrameIDType.ToUpper() == "ParentPacket".ToUpper())
                            {
                                actualField = null;
                                int varLength = 0;
                                for (int fi = 0; fi < actualPacket.PacketFields.Count; fi++)
                                {
                                    if (actualPacket.PacketFields[fi].Name.ToUpper() == "PacketType".ToUpper())
                                    {
                                        actualField = actualPacket.PacketFields[fi];
                                        break;
                                    }
                                }
                                if (actualField != null &&
                                    int.TryParse(actualField.Length, out varLength))
                                {
                                    for (int fi = 0; fi < varLength; fi++)
                                    {
                                        b = data[pos++];
                                        packet.PacketID += ((char)b);
                                    }
                                    break;
                                }
                            }

                            // Any fields added while resolving the ID are cleared before decoding
                            // starts.
                            packet.PacketDescription = actualPacket.PacketDescription;
                            packet.ClearFields();
                            state++;
                            break;
                        }
                    case 5:
                        // Fields are read in definition order at the current position. A length of
                        // 0 takes everything left, and fewer remaining bytes than the length end
                        // the parse.
                        if (i < actualPacket.PacketFields.Count)
                        {
                            actualField = actualPacket.PacketFields[i];

                            len = int.Parse(actualField.Length);

                            if ((data.Count - pos) < len)
                            {
                                end = true;
                                break;
                            }
                            if (len == 0)
                            {
                                fieldData = data.GetRange(pos, data.Count - pos);
                            }
                            else
                            {
                                fieldData = data.GetRange(pos, len);
                            }
                            object value;
                            // The application setting TaxiProtocol selects the decoder. Both
                            // decoders add the field to packet as a side effect and return its
                            // value.
                            if(ServiceApp.Properties.Settings.Default.TaxiProtocol == false)
                                value= parseObjectFromField(DeviceCodePage, actualField, fieldData, packet);
                            else
                                value = parseObjectFromFieldTaxi(DeviceCodePage, actualField, fieldData, packet);

                            // A field flagged Signed whose decoded value is negative ends the
                            // parse with false. The Flags text "Start" is excluded because it is
                            // not a number.
                            if (actualField.Flags.Length > 0 && !actualField.Flags.Equals("Start") && (int.Parse(actualField.Flags) & (int)PacketFlags.odpldcSigned) > 0 && Convert.ToInt32(value) < 0)
                            {
                                end = true;
                                break;
                            }

                            if (actualField.IsKey)
                                packet.MarkAsKey(actualField.Name);

                            // Flags "4096" is UseRemainingData, so the field was decoded up to ETX
                            // or ETB. The position therefore advances by the decoded text's length
                            // instead of the definition length.
                            if (actualField.Flags == "4096")
                            {
                                len = packet.FieldData.Get(packet.FieldData.Count - 1).Value.ToString().Length;
                            }

                            pos += len;
                            i++;
                        }
                        else
                        {
                            state = 6;
                        }
                        break;
                    case 6:
                        {
                            b = data[pos++];

                            // Only the byte right after the last field is checked; anything else
                            // there leaves the frame unparsed.
                            if (b == (int)ControlChar.ETX || b == (int)ControlChar.ETB)
                                endlineFind = true;
                            
                        } 
                        end = true;
                        break;
                }
            }

            bool rv = true;
            try
            {
                if (endlineFind == true)
                {
                    packet.packetReady = true;
                    packet.packetParsed = true;
                    rv = true;
                }
                else
                {
                    packet.packetReady = false;
                    packet.packetParsed = false;
                    rv = false;
                }
            }
            catch
            {
                Console.WriteLine("-> Critical problem in parsing packet: Check xml packet definition and raw communication data");
                rv = false;
            }
            return rv;
        }
        /// <summary>
        /// Decodes a taxi reply: STX, a three-character ID, CR, then fields each closed by CR, and
        /// finally two checksum characters and ETX. Field lengths are measured from the data up to
        /// each CR. Success requires the last byte of the buffer to be ETX or ETB; the checksum is
        /// not verified. This parser does not set PacketType.
        /// </summary>
        private bool ParseTaxiPacket(IOPacketInput packet)
        {
            List<byte> data = packet.RawData;
            int state = 0;
            int pos = 0;
            byte b;
            bool end = false;

            Packet actualPacket = null;
            PacketField actualField = null;
            int i = 0;
            int len = 0;
            List<byte> fieldData;
            int offset = 0;
            bool endlineFind = false;

            packet.ClearFields();

            while (!end)
            {
                if (pos == data.Count)
                {
                    break;
                }
                switch (state)
                {
                    case 0:
                        b = data[pos++];
                        if (b == (int)ControlChar.STX)
                            state = 1;
                        break;
                    case 1:
                        b = data[pos++];
                        packet.PacketID = "";
                        packet.PacketID += ((char)b);
                        b = data[pos++];
                        packet.PacketID += ((char)b);
                        b = data[pos++];
                        packet.PacketID += ((char)b);
                        // The extra pos++ skips the CR that follows the three ID characters.
                        pos++;
 
                        state = 4;
                        break;
                    case 2:
                        b = data[pos++];
                        packet.PacketID = "";
                        packet.PacketID += ((char)b);
                        if (data[pos] == '#')
                            state = 3;
                        else
                            state = 4;

                        break;
                    case 3:
                        b = data[pos++];
                        packet.PacketID += ((char)b);
                        if (packet.PacketID.Length >= 4)
                        {
                            if (packet.PacketID.Length == 4)
                                state = 4;
                            else
                                end = true;
                        }
                        break;
                    case 4:
                        {

                            i = 0;
                            actualField = null;

                            if (dOperatedPackets != null)
                            {
                                // The type may be unset for taxi frames, hence the null check
                                // before testing for an error frame.
                                if (packet.PacketType!=null && packet.PacketType.ToUpper() == "E")
                                {
                                    dOperatedPackets.TryGetValue("E_", out actualPacket);
                                }
                                else
                                {
                                    dOperatedPackets.TryGetValue(packet.PacketID, out actualPacket);
                                }
                            }
                            else
                            {
                                try
                                {
                                    actualPacket = operatedPackets.Find(_packet => { if (_packet.PacketID == packet.PacketID) { if (_packet.PacketType.ToUpper() == packet.PacketType.ToUpper()) { return true; } else { if (packet.PacketType.ToUpper() == "D") { if (_packet.PacketType == "B" || _packet.PacketType == "R" || _packet.PacketType == "W") return true; else return false; } else { return false; } } } else { return false; } });
                                }
                                catch
                                {
                                    return false;
                                }
                            }

                            if (actualPacket == null)
                            {
                                end = true;
                                break;
                            }

                            if (actualPacket.FrameIDType.ToUpper() == "ParentPacket".ToUpper())
                            {
                                actualField = null;
                                int varLength = 0;
                                for (int fi = 0; fi < actualPacket.PacketFields.Count; fi++)
                                {
                                    if (actualPacket.PacketFields[fi].Name.ToUpper() == "PacketType".ToUpper())
                                    {
                                        actualField = actualPacket.PacketFields[fi];
                                        break;
                                    }
                                }
                                if (actualField != null &&
                                    int.TryParse(actualField.Length, out varLength))
                                {
                                    for (int fi = 0; fi < varLength; fi++)
                                    {
                                        b = data[pos++];
                                        packet.PacketID += ((char)b);
                                    }
                                    break;
                                }
                            }

                            packet.PacketDescription = actualPacket.PacketDescription;
                            packet.ClearFields();
                            state++;
                            break;
                        }
                    case 5:
                        if (i < actualPacket.PacketFields.Count)
                        {
                            actualField = actualPacket.PacketFields[i];

                            len = int.Parse(actualField.Length);
                            offset = 0;
 
                            // The field length is the distance to the next CR. The search stops
                            // three bytes before the end, so the checksum and ETX are never taken
                            // as data. If no CR is found, the definition's length stays. For "12"
                            // followed by CR, the length becomes 2.
                            for(int fi = pos; fi<data.Count-3;fi++)
                            {
                                if (data[fi] == (byte)ControlChar.CR)
                                {
                                    len = offset;
                                    break;
                                }
                                offset++;
                            }
                            if ((data.Count - pos) < len)
                            {
                                end = true;
                                break;
                            }
                            if (len == 0)
                            {
                                fieldData = data.GetRange(pos, data.Count - pos);
                            }
                            else
                            {
                                fieldData = data.GetRange(pos, len);
                            }
                            object value;
                            // The measured length is written back into the definition object
                            // itself. This changes the shared Packet definition that later encodes
                            // and parses of this ID use.
                            actualField.Length = len.ToString();
                            if (ServiceApp.Properties.Settings.Default.TaxiProtocol == false)
                                value = parseObjectFromField(DeviceCodePage, actualField, fieldData, packet);
                            else
                                value = parseObjectFromFieldTaxi(DeviceCodePage, actualField, fieldData, packet);

                            if (actualField.Flags.Length > 0 && !actualField.Flags.Equals("Start") && (int.Parse(actualField.Flags) & (int)PacketFlags.odpldcSigned) > 0 && Convert.ToInt32(value) < 0)
                            {
                                end = true;
                                break;
                            }

                            if (actualField.IsKey)
                                packet.MarkAsKey(actualField.Name);

                            if (actualField.Flags == "4096")
                            {
                                len = packet.FieldData.Get(packet.FieldData.Count - 1).Value.ToString().Length;
                            }

                            // Skips the field and its CR.
                            pos += len+1;
                            i++;
                        }
                        else
                        {
                            state = 6;
                        }
                        break;
                    case 6:
                        {
                            // Only the last byte of the whole buffer is checked.
                            b = data[data.Count-1];

                            if (b == (int)ControlChar.ETX || b == (int)ControlChar.ETB)
                                endlineFind = true;

                        }
                        end = true;
                        break;
                }
            }

            bool rv = true;
            try
            {
                if (endlineFind == true)
                {
                    packet.packetReady = true;
                    packet.packetParsed = true;
                    rv = true;
                }
                else
                {
                    packet.packetReady = false;
                    packet.packetParsed = false;
                    rv = false;
                }
            }
            catch
            {
                Console.WriteLine("-> Critical problem in parsing packet: Check xml packet definition and raw communication data");
                rv = false;
            }
            return rv;
        }

        /// <summary>
        /// Decodes a fiscal printer reply: ESC 'P', an ID ended by a FiscalPrinterIDMarker
        /// character plus one more byte, the fields of the R or V PRINTER definition, and the end
        /// pair ESC 0x5C. Fields are cut at their separator, at ESC, or at their length. A missing
        /// end marker throws an Exception rather than returning false, so callers see that kind of
        /// failure as an exception.
        /// </summary>
        private bool ParseFiscalPrinterPacket(IOPacketInput packet)
        {
            List<byte> data = packet.RawData;
            int state = 0;
            int pos = 0;
            byte b;
            bool end = false;

            Packet actualPacket = null;
            PacketField actualField = null;
            int i = 0;
            int len = 0;
            List<byte> fieldData;
            bool endlineFind = false;

            while (!end)
            {
                if (pos == data.Count)
                {
                    break;
                }

                switch (state)
                {
                    case 0:
                        b = data[pos++];
                        if (b == (byte)ControlChar.ESC)
                        {
                            state = 1;
                        }
                        break;
                    case 1:
                        b = data[pos++];
                        // Anything but 'P' after ESC is rejected at once with false.
                        if (b == (byte)'P')
                        {
                            state = 2;
                            packet.PacketID = "";
                        }
                        else
                            return false;
                        break;
                    case 2:
                        b = data[pos++];
                        packet.PacketID += ((char)b);
                        for (int fIiMi = 0; fIiMi < FiscalPrinterIDMarker.Length; fIiMi++)
                        {
                            if (b == (byte)FiscalPrinterIDMarker[fIiMi][0])
                            {
                                state = 3;
                                break;
                            }
                        }
                        break;
                    case 3:
                        b = data[pos++];
                        packet.PacketID += ((char)b);
                        state = 4;
                        break;
                    case 4:
                        {
                            i = 0;
                            actualField = null;

                            try
                            {
                                // Only reply definitions of type R or V with FrameIDType PRINTER
                                // are considered.
                                actualPacket = operatedPackets.Find(_packet => { if (_packet.PacketID == packet.PacketID && (_packet.PacketType == "R" || _packet.PacketType == "V") && _packet.FrameIDType.ToUpper() == "PRINTER") { return true; } else { return false; } });
                            }
                            catch
                            {
                                return false;
                            }

                            if (actualPacket == null)
                            {
                                end = true;
                                break;
                            }
                            packet.ClearFields();
                            state++;
                            break;
                        }
                    case 5:
                        if (i < actualPacket.PacketFields.Count)
                        {
                            actualField = actualPacket.PacketFields[i];

                            // COMMAND fields describe the request and consume no bytes of the
                            // reply.
                            if (actualField.Name.ToUpper() == "COMMAND")
                            {
                                i++;
                                break;
                            }

                            Byte separator = GetSeparatorByte(actualField.Separator);

                            // A length of 0 takes the rest of the data. With a separator the
                            // length grows by one so the separator byte can be consumed: a length
                            // 4 field with ';' reads up to 5 bytes and stops at ';'.
                            len = int.Parse(actualField.Length);
                            if (len == 0)
                            {
                                len = data.Count - pos;
                            }
                            else
                            {
                                if (separator > 0x00)
                                    len++;
                            }

                            // Near the end of the data, a separated field may be shorter than its
                            // definition and takes whatever is left. An unseparated field ends the
                            // parse instead.
                            if ((data.Count - pos) < len)
                            {
                                if (separator > 0x00)
                                {
                                    len = data.Count - pos;
                                }
                                else
                                {
                                    end = true;
                                    break;
                                }
                            }

                            fieldData = new List<byte>();
                            // The separator is consumed but not stored. An ESC ends the field and
                            // jumps to the end-marker check in state 7.
                            for (int fi = 0; fi < len; fi++)
                            {
                                b = data[pos++];
                                if (separator > 0x00)
                                {
                                    if (b == separator)
                                    {
                                        break;
                                    }
                                }
                                if (b == (int)ControlChar.ESC)
                                {
                                    state = 7;
                                    break;
                                }
                                fieldData.Add(b);
                            }
                            // The definition is copied before its Length, Separator and Flags are
                            // changed, so the shared definition stays intact. The decoders then
                            // see exactly the bytes collected.
                            actualField = actualField.Copy();
                            actualField.Separator = "";
                            actualField.Length = fieldData.Count.ToString();
                            int fieldFlags;
                            if (int.TryParse(actualField.Flags, out fieldFlags))
                            {
                                // Flags above 256 lose 256, which clears the StringTerminated bit
                                // when it is set: 320 becomes 64. The decoder then no longer
                                // applies its 0xFF stop to the field that was already cut.
                                if (fieldFlags > 256)
                                {
                                    fieldFlags = fieldFlags - 256;
                                    actualField.Flags = fieldFlags.ToString();
                                }
                            }

                            // The decoded value is not used here; the decoder adds it to packet.
                            if(ServiceApp.Properties.Settings.Default.TaxiProtocol == false)
                                parseObjectFromField(DeviceCodePage, actualField, fieldData, packet);
                            else
                                parseObjectFromFieldTaxi(DeviceCodePage, actualField, fieldData, packet);
                            i++;
                        }
                        else
                        {
                            state = 6;
                        }
                        break;
                    case 6:
                        // After the last field, bytes are skipped until ESC.
                        b = data[pos++];
                        if (b == (int)ControlChar.ESC)
                            state = 7;
                        break;
                    case 7:
                        {
                            // Only ESC followed by 0x5C marks the end. The loop ends here either
                            // way, so any other byte leaves endlineFind false and the method
                            // throws.
                            b = data[pos];

                            if (b == 0x5C)
                                endlineFind = true;
                            else
                            {
                                state = 5;
                            }

                        }
                        end = true;
                        break;
                }
            }

            if (endlineFind == true)
            {
                packet.packetReady = true;
                packet.packetParsed = true;

                return true;
            }
            else
            {
                packet.packetReady = false;
                packet.packetParsed = false;
                throw new Exception("-> Critical problem in parsing packet: Check xml packet definition and raw communication data");
            }
        }

        /// <summary>
        /// Parses the object from field.
        /// </summary>
        /// <param name="DeviceCodePage">The device code page.</param>
        /// <param name="actualField">The actual field.</param>
        /// <param name="actualFieldRawData">The actual field raw data.</param>
        /// <param name="packet">The packet.</param>
        /// <returns></returns>
        public static object parseObjectFromField(string DeviceCodePage, PacketField actualField, List<byte> actualFieldRawData, IOPacketInput packet)
        {
            object value = null;

            // Decodes one field's raw bytes by type and adds the value to packet under the field's
            // name when packet is not null, returning it. An unlisted type, or a date that does
            // not parse, returns null and adds nothing. len comes from the definition. With a
            // length of 0 most types read nothing.
            int len = int.Parse(actualField.Length);
            int flags;
            bool flagRightJustify = false;
            bool flagUseShortDate = false;
            bool flagStringTerminated = false;
            bool flagDontAddLastChar = false;
            bool flagHex = false;
            bool flagBitsFlags = false;
            // Flags "Start" counts as no flags. Any other non-empty text must be a decimal
            // bitmask, or int.Parse throws.
            if (actualField.Flags == "Start")
            {
                flags = 0;
            }
            else if (actualField.Flags.Length > 0)
            {
                flags = int.Parse(actualField.Flags);
                flagRightJustify = (flags & (int)(PacketFlags.odpldcRightJustify)) > 0;
                flagUseShortDate = (flags & (int)(PacketFlags.odpldcShortDate)) > 0;
                flagStringTerminated = (flags & (int)(PacketFlags.odpldcStringTerminated)) > 0;
                flagDontAddLastChar = (flags & (int)(PacketFlags.odpldcUseRemainingData)) > 0;
                flagHex = (flags & (int)(PacketFlags.odpldcHex)) > 0;
                flagBitsFlags = (flags & (int)(PacketFlags.odpldcBitsFlags)) > 0;
            }
            else
                flags = 0;


            switch (actualField.Type)
            {
                case "str":
                    {
                        string strVal = "";
                        List<byte> tmpData = new List<byte>();
                        // Right-justified text drops its leading bytes up to 32, which are spaces
                        // and control characters; trailing padding is kept.
                        if (flagRightJustify)
                        {
                            bool strip = true;
                            for (int i = 0; i < len; i++)
                            {
                                if (strip == true)
                                {
                                    if (actualFieldRawData[i] <= 32)
                                        continue;
                                    else
                                        strip = false;
                                }
                                strVal += (char)actualFieldRawData[i];
                                tmpData.Add(actualFieldRawData[i]);
                            }
                        }
                        else
                        {
                            // UseRemainingData reads until ETX or ETB regardless of len. The cash
                            // register parser then advances by the decoded text's length.
                            if (flagDontAddLastChar)
                            {
                                int i = 0;
                                while (actualFieldRawData[i] != (byte)ControlChar.ETX && actualFieldRawData[i] != (byte)ControlChar.ETB)
                                {
                                    strVal += (char)actualFieldRawData[i];
                                    tmpData.Add(actualFieldRawData[i]);
                                    i++;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < len; i++)
                                {
                                    // A terminated field stops at the first 0xFF byte.
                                    if (flagStringTerminated)
                                    {
                                        if (actualFieldRawData[i] == 0xff)
                                        {
                                            break;
                                        }
                                    }
                                    strVal += (char)actualFieldRawData[i];
                                    tmpData.Add(actualFieldRawData[i]);
                                }
                            }
                        }

                        // Bytes are converted from the device code page to code page 1250 and
                        // decoded there, reversing the conversion in GetRawDataFromField. The
                        // device page is ibm852 unless DeviceCodePage names a valid encoding.
                        Encoding srcEncoding = Encoding.GetEncoding(1250);
                        Encoding dstEncodeing = Encoding.GetEncoding("ibm852");

                        if (DeviceCodePage != null)
                        {
                            Encoding _dstEncodeing;
                            try
                            {
                                _dstEncodeing = Encoding.GetEncoding(DeviceCodePage);
                            }
                            catch
                            {
                                _dstEncodeing = null;
                            }
                            if (_dstEncodeing != null)
                                dstEncodeing = _dstEncodeing;
                        }

                        byte[] bytesToConvert = tmpData.ToArray();
                        bytesToConvert = Encoding.Convert(dstEncodeing, srcEncoding, bytesToConvert);
                        strVal = srcEncoding.GetString(bytesToConvert);

                        value = strVal;
                        if (packet != null)
                            packet.AddField(actualField.Name, strVal);
                        break;
                    }

                case "char":
                    {
                        char val;
                        // char takes the first byte as a character.
                        val = (char)actualFieldRawData[0];
                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, val);
                        break;
                    }
                case "cashID":
                    {
                        // cashID is the first byte minus 47, so '0' (48) gives 1 and '1' gives 2.
                        int val = 0;

                        val = Convert.ToByte(actualFieldRawData[0]);
                        if (val.ToString() != "")
                        {
                            val = val-47;
                        }
                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, val);
                        break;
                    }

                case "int":
                    {
                        string valString = "";
                        // Keeps only digits, uppercase A to F, and a leading '-'. Spaces and other
                        // padding are dropped, and a '-' after the first kept character is
                        // skipped. " 0012" gives 12, and with Hex "1A" gives 26. No kept
                        // characters give 0.
                        for (int i = 0; i < len; i++)
                        {
                            if ((actualFieldRawData[i] >= 0x30 &&
                                actualFieldRawData[i] <= 0x39) || actualFieldRawData[i] == 0x2D || ((actualFieldRawData[i] >= 0x41 && actualFieldRawData[i] <= 0x46)))
                            {
                                if (actualFieldRawData[i] == 0x2D && valString.Length > 0)
                                    continue;

                                valString += (char)actualFieldRawData[i];
                            }
                        }
                        long val;
                        if (valString != "")
                        {
                            // BitsFlags parses binary text, Hex parses hexadecimal, and otherwise
                            // the text is decimal; "1010" with BitsFlags gives 10.
                            if (flagBitsFlags)
                            {
                                val = Convert.ToInt64(valString, 2);
                            }
                            else if (flagHex)
                            {
                                val = long.Parse(valString, System.Globalization.NumberStyles.AllowHexSpecifier);
                            }
                            else
                            {
                                val = long.Parse(valString);
                            }
                        }
                        else
                        {
                            val = 0;
                        }
                        // Name-based offsets, partly reversing GetRawDataFromField. TaxiID and
                        // TaxID add one. Code adds one while GlobalSettings.packetId is "D#10".
                        // IndexCriterium subtracts one. The result is a long even for short
                        // fields.
                        if (actualField.Name == "TaxiID")
                        {
                            val++;
                        }
                        if (actualField.Name == "TaxID")
                        {
                            val++;
                        }
                        if (actualField.Name == "Code" && GlobalSettings.packetId == "D#10")
                        {
                            val++;
                        }
                        if (actualField.Name == "IndexCriterium")
                        {
                            val--;
                        }
                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, val);
                        break;
                    }
                case "curr":
                    {
                        // For curr, digits and a leading '-' are kept and the decimal point is
                        // dropped, so "12.50" is read as 1250. No digits give 0.
                        string valString = "";
                        for (int i = 0; i < len; i++)
                        {
                            if ((actualFieldRawData[i] >= 0x30 &&
                                actualFieldRawData[i] <= 0x39) || actualFieldRawData[i] == 0x2D)
                            {
                                if (actualFieldRawData[i] == 0x2D && valString.Length > 0)
                                    continue;

                                valString += (char)actualFieldRawData[i];
                            }
                        }
                        if (valString == "")
                            valString = "0";
                        long valLong = long.Parse(valString);
                        decimal val;
                        // Scaled back in the same flag order as encoding: Tens /10, Hundredths
                        // /100, Thousands /1000. Otherwise the definition Value is the divider
                        // when positive, or 1. "1250" with Hundredths gives the decimal 12.5.
                        if ((flags & (int)(PacketFlags.odpldcTens)) == (int)(PacketFlags.odpldcTens))
                        {
                            val = (decimal)(valLong) / 10;
                        }
                        else
                        {
                            if ((flags & (int)(PacketFlags.odpldcHundredths)) == (int)(PacketFlags.odpldcHundredths))
                            {
                                val = (decimal)(valLong) / 100;
                            }
                            else
                            {
                                if ((flags & (int)(PacketFlags.odpldcThousands)) == (int)(PacketFlags.odpldcThousands))
                                {
                                    val = (decimal)(valLong) / 1000;
                                }
                                else
                                {
                                    int divider;
                                    if (int.TryParse(actualField.Value, out divider))
                                    {
                                        if (divider <= 0)
                                            divider = 1;
                                    }
                                    else
                                    {
                                        divider = 1;
                                    }
                                    val = (decimal)(valLong) / divider;
                                }
                            }
                        }
                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, val);
                        break;
                    }
                case "newfloat":
                    {
                        // newfloat reads digits and a leading '-' as a number and divides it by
                        // 10, so "125" gives 12.5. At least one digit is needed, because
                        // double.Parse throws on empty text.
                        string valString = "";
                        for (int i = 0; i < len; i++)
                        {
                            if ((actualFieldRawData[i] >= 0x30 &&
                                actualFieldRawData[i] <= 0x39) || actualFieldRawData[i] == 0x2D)
                            {
                                if (actualFieldRawData[i] == 0x2D && valString.Length > 0)
                                    continue;

                                valString += (char)actualFieldRawData[i];
                            }
                        }
                        double valDouble = double.Parse(valString);
                        double val;

                        val = (double)(valDouble)/10;

                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, val);
                        break;
                    }
                case "tax":
                    {
                        string valString = "";
                        for (int i = 0; i < len; i++)
                        {
                            if ((actualFieldRawData[i] >= 0x30 &&
                                actualFieldRawData[i] <= 0x39) || actualFieldRawData[i] == 0x2D)
                            {
                                if (actualFieldRawData[i] == 0x2D && valString.Length > 0)
                                    continue;

                                valString += (char)actualFieldRawData[i];
                            }
                        }
                        long val;
                        // A field made only of 'F' bytes is stored as 0xFFFF (65535) instead of a
                        // number. Otherwise the digits are parsed, and no digits give 0. The field
                        // receives a tax object while the method returns the long.
                        bool TaxFlag = true;
                        for (int i = 0; i < len; i++)
                        {
                            if (actualFieldRawData[i] != 0x46)
                            {
                                TaxFlag = false;
                                break;

                            }
                        }
                        if (TaxFlag == true)
                        {
                            val = 0xFFFF;
                        }
                        else
                        {
                            if (valString == "")
                                valString = "0";
                            val = long.Parse(valString);
                        }
                        value = val;
                        tax converseTax = new tax(val);
                        if (packet != null)
                            packet.AddField(actualField.Name, converseTax);
                        break;
                    }
                case "date":
                    {
                        string dateString = "";
                        // For date, all len bytes form the text. It is parsed exactly with the
                        // invariant culture, as yyMMdd with ShortDate or yyyyMMdd otherwise. Text
                        // that does not match leaves the field out and returns null.
                        for (int i = 0; i < len; i++)
                        {
                            dateString += (char)actualFieldRawData[i];
                        }
                        DateTime dateValue;
                        if (flagUseShortDate)
                        {
                            string format = "yyMMdd";
                            if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                            {
                                value = dateValue;
                                if (packet != null)
                                    packet.AddField(actualField.Name, dateValue);
                            }
                        }
                        else
                        {
                            string format = "yyyyMMdd";
                            if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                            {
                                value = dateValue;
                                if (packet != null)
                                    packet.AddField(actualField.Name, dateValue);
                            }
                        }
                        break;
                    }
                case "datetime":
                    {
                        string dateString = "";
                        DateTime dateValue = DateTime.MinValue;

                        for (int i = 0; i < len; i++)
                        {
                            dateString += (char)actualFieldRawData[i];
                        }
                        // datetime needs exactly twelve characters in the form yyyyMMddHHmm.
                        string format = "yyyyMMddHHmm";
                        if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                        {
                            value = dateValue;
                            if (packet != null)
                                packet.AddField(actualField.Name, dateValue);
                        }
                        break;
                    }
                case "time":
                    {
                        string dateString = "";
                        DateTime dateValue = DateTime.MinValue;

                        for (int i = 0; i < len; i++)
                        {
                            dateString += (char)actualFieldRawData[i];
                        }
                        // time needs exactly HHmm. TryParseExact fills the date part with the
                        // current date.
                        string format = "HHmm";
                        if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                        {
                            value = dateValue;
                            if (packet != null)
                                packet.AddField(actualField.Name, dateValue);
                        }
                        break;
                    }
                case "bool":
                    {
                        bool val;
                        // For bool, only '1' in the first byte is true.
                        if (actualFieldRawData[0] == (byte)'1')
                            val = true;
                        else
                            val = false;
                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, val);
                        break;
                    }
                case "amount":
                    {
                        // amount parses digits as curr does. The scaled decimal is returned, while
                        // the field receives an amount object built from the unscaled number.
                        string valString = "";
                        for (int i = 0; i < len; i++)
                        {
                            if ((actualFieldRawData[i] >= 0x30 &&
                                actualFieldRawData[i] <= 0x39) || actualFieldRawData[i] == 0x2D)
                            {
                                if (actualFieldRawData[i] == 0x2D && valString.Length > 0)
                                    continue;

                                valString += (char)actualFieldRawData[i];
                            }
                        }
                        // At least one digit is required here: long.Parse throws on empty text,
                        // whereas curr falls back to 0.
                        long valLong = long.Parse(valString);
                        decimal val;
                        if ((flags & (int)(PacketFlags.odpldcTens)) == (int)(PacketFlags.odpldcTens))
                        {
                            val = (decimal)(valLong) / 10;
                        }
                        else
                        {
                            if ((flags & (int)(PacketFlags.odpldcHundredths)) == (int)(PacketFlags.odpldcHundredths))
                            {
                                val = (decimal)(valLong) / 100;
                            }
                            else
                            {
                                if ((flags & (int)(PacketFlags.odpldcThousands)) == (int)(PacketFlags.odpldcThousands))
                                {
                                    val = (decimal)(valLong) / 1000;
                                }
                                else
                                {
                                    int divider;
                                    if (int.TryParse(actualField.Value, out divider))
                                    {
                                        if (divider <= 0)
                                            divider = 1;
                                    }
                                    else
                                    {
                                        divider = 1;
                                    }
                                    val = (decimal)(valLong) / divider;
                                }
                            }
                        }
                        amount converseAmount = new amount(valLong);

                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, converseAmount);
                        break;
                    }
                case "totaltax":
                    {
                        // totaltax works the same as amount, with a totaltax object stored in the
                        // field.
                        string valString = "";
                        for (int i = 0; i < len; i++)
                        {
                            if ((actualFieldRawData[i] >= 0x30 &&
                                actualFieldRawData[i] <= 0x39) || actualFieldRawData[i] == 0x2D)
                            {
                                if (actualFieldRawData[i] == 0x2D && valString.Length > 0)
                                    continue;

                                valString += (char)actualFieldRawData[i];
                            }
                        }
                        long valLong = long.Parse(valString);
                        decimal val;
                        if ((flags & (int)(PacketFlags.odpldcTens)) == (int)(PacketFlags.odpldcTens))
                        {
                            val = (decimal)(valLong) / 10;
                        }
                        else
                        {
                            if ((flags & (int)(PacketFlags.odpldcHundredths)) == (int)(PacketFlags.odpldcHundredths))
                            {
                                val = (decimal)(valLong) / 100;
                            }
                            else
                            {
                                if ((flags & (int)(PacketFlags.odpldcThousands)) == (int)(PacketFlags.odpldcThousands))
                                {
                                    val = (decimal)(valLong) / 1000;
                                }
                                else
                                {
                                    int divider;
                                    if (int.TryParse(actualField.Value, out divider))
                                    {
                                        if (divider <= 0)
                                            divider = 1;
                                    }
                                    else
                                    {
                                        divider = 1;
                                    }
                                    val = (decimal)(valLong) / divider;
                                }
                            }
                        }
                        totaltax converseTotaltax = new totaltax(valLong);
                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, converseTotaltax);
                        break;
                    }
            }
            return value;
        }

        public static object parseObjectFromFieldTaxi(string DeviceCodePage, PacketField actualField, List<byte> actualFieldRawData, IOPacketInput packet)
        {
            // Same decoding as parseObjectFromField, used when the application setting
            // TaxiProtocol is on. int fields differ: they stop at CR and apply other name offsets.
            // tax fields also differ: there is no fallback to 0 when no digits are found.
            object value = null;

            int len = int.Parse(actualField.Length);
            int flags;
            bool flagRightJustify = false;
            bool flagUseShortDate = false;
            bool flagStringTerminated = false;
            bool flagDontAddLastChar = false;
            bool flagHex = false;
            bool flagBitsFlags = false;
            if (actualField.Flags == "Start")
            {
                flags = 0;
            }
            else if (actualField.Flags.Length > 0)
            {
                flags = int.Parse(actualField.Flags);
                flagRightJustify = (flags & (int)(PacketFlags.odpldcRightJustify)) > 0;
                flagUseShortDate = (flags & (int)(PacketFlags.odpldcShortDate)) > 0;
                flagStringTerminated = (flags & (int)(PacketFlags.odpldcStringTerminated)) > 0;
                flagDontAddLastChar = (flags & (int)(PacketFlags.odpldcUseRemainingData)) > 0;
                flagHex = (flags & (int)(PacketFlags.odpldcHex)) > 0;
                flagBitsFlags = (flags & (int)(PacketFlags.odpldcBitsFlags)) > 0;
            }
            else
                flags = 0;


            switch (actualField.Type)
            {
                case "str":
                    {
                        string strVal = "";
                        List<byte> tmpData = new List<byte>();
                        if (flagRightJustify)
                        {
                            bool strip = true;
                            for (int i = 0; i < len; i++)
                            {
                                if (strip == true)
                                {
                                    if (actualFieldRawData[i] <= 32)
                                        continue;
                                    else
                                        strip = false;
                                }
                                strVal += (char)actualFieldRawData[i];
                                tmpData.Add(actualFieldRawData[i]);
                            }
                        }
                        else
                        {
                            if (flagDontAddLastChar)
                            {
                                int i = 0;
                                while (actualFieldRawData[i] != (byte)ControlChar.ETX && actualFieldRawData[i] != (byte)ControlChar.ETB)
                                {
                                    strVal += (char)actualFieldRawData[i];
                                    tmpData.Add(actualFieldRawData[i]);
                                    i++;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < len; i++)
                                {
                                    if (flagStringTerminated)
                                    {
                                        if (actualFieldRawData[i] == 0xff)
                                        {
                                            break;
                                        }
                                    }
                                    strVal += (char)actualFieldRawData[i];
                                    tmpData.Add(actualFieldRawData[i]);
                                }
                            }
                        }

                        Encoding srcEncoding = Encoding.GetEncoding(1250);
                        Encoding dstEncodeing = Encoding.GetEncoding("ibm852");

                        if (DeviceCodePage != null)
                        {
                            Encoding _dstEncodeing;
                            try
                            {
                                _dstEncodeing = Encoding.GetEncoding(DeviceCodePage);
                            }
                            catch
                            {
                                _dstEncodeing = null;
                            }
                            if (_dstEncodeing != null)
                                dstEncodeing = _dstEncodeing;
                        }

                        byte[] bytesToConvert = tmpData.ToArray();
                        bytesToConvert = Encoding.Convert(dstEncodeing, srcEncoding, bytesToConvert);
                        strVal = srcEncoding.GetString(bytesToConvert);

                        value = strVal;
                        if (packet != null)
                            packet.AddField(actualField.Name, strVal);
                        break;
                    }

                case "char":
                    {
                        char val;
                        val = (char)actualFieldRawData[0];
                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, val);
                        break;
                    }
                case "cashID":
                    {
                        int val = 0;

                        val = Convert.ToByte(actualFieldRawData[0]);
                        if (val.ToString() != "")
                        {
                            val = val - 47;
                        }
                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, val);
                        break;
                    }

                case "int":
                    {
                        string valString = "";
                        // A CR ends the number, so a field read past its CR still yields only its
                        // own digits.
                        for (int i = 0; i < len; i++)
                        {
                            if (actualFieldRawData[i] == (byte)ControlChar.CR)
                                break;
                            if ((actualFieldRawData[i] >= 0x30 &&
                                actualFieldRawData[i] <= 0x39) || actualFieldRawData[i] == 0x2D || ((actualFieldRawData[i] >= 0x41 && actualFieldRawData[i] <= 0x46)))
                            {
                                if (actualFieldRawData[i] == 0x2D && valString.Length > 0)
                                    continue;

                                valString += (char)actualFieldRawData[i];
                            }
                        }
                        long val;
                        if (valString != "")
                        {
                            if (flagBitsFlags)
                            {
                                val = Convert.ToInt64(valString, 2);
                            }
                            else if (flagHex)
                            {
                                val = long.Parse(valString, System.Globalization.NumberStyles.AllowHexSpecifier);
                            }
                            else
                            {
                                val = long.Parse(valString);
                            }
                        }
                        else
                        {
                            val = 0;
                        }
                        // Offsets for taxi data: TaxiID adds one, IndexCriteriumTxe subtracts one,
                        // and Code subtracts one while GlobalSettings.packetId is "D#10".
                        if (actualField.Name == "TaxiID")
                        {
                            val++;
                        }
                        if (actualField.Name == "IndexCriteriumTxe")
                        {
                            val--;
                            // A wire IndexCriteriumTxe of 0 becomes -1 and sets
                            // GlobalSettings.isTxeCriteriumActive. The CriteriumActive field reads
                            // that flag later, so the order of these two fields in the definition
                            // matters.
                            if (val == -1)
                                GlobalSettings.isTxeCriteriumActive = true;

                        }

                        if (actualField.Name == "Code" && GlobalSettings.packetId == "D#10")
                        {
                            val--;
                        }

                        // CriteriumActive is not read from the data at all. It becomes 0 and
                        // clears the global flag when the flag was set; otherwise it becomes 1.
                        if (actualField.Name == "CriteriumActive")
                        {
                            if (GlobalSettings.isTxeCriteriumActive)
                            {
                                val = 0;
                                GlobalSettings.isTxeCriteriumActive = false;
                            }
                            else
                                val = 1;
                        }
                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, val);
                        break;
                    }
                case "curr":
                    {
                        string valString = "";
                        for (int i = 0; i < len; i++)
                        {
                            if ((actualFieldRawData[i] >= 0x30 &&
                                actualFieldRawData[i] <= 0x39) || actualFieldRawData[i] == 0x2D)
                            {
                                if (actualFieldRawData[i] == 0x2D && valString.Length > 0)
                                    continue;

                                valString += (char)actualFieldRawData[i];
                            }
                        }
                        if (valString == "")
                            valString = "0";
                        long valLong = long.Parse(valString);
                        decimal val;
                        if ((flags & (int)(PacketFlags.odpldcTens)) == (int)(PacketFlags.odpldcTens))
                        {
                            val = (decimal)(valLong) / 10;
                        }
                        else
                        {
                            if ((flags & (int)(PacketFlags.odpldcHundredths)) == (int)(PacketFlags.odpldcHundredths))
                            {
                                val = (decimal)(valLong) / 100;
                            }
                            else
                            {
                                if ((flags & (int)(PacketFlags.odpldcThousands)) == (int)(PacketFlags.odpldcThousands))
                                {
                                    val = (decimal)(valLong) / 1000;
                                }
                                else
                                {
                                    int divider;
                                    if (int.TryParse(actualField.Value, out divider))
                                    {
                                        if (divider <= 0)
                                            divider = 1;
                                    }
                                    else
                                    {
                                        divider = 1;
                                    }
                                    val = (decimal)(valLong) / divider;
                                }
                            }
                        }
                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, val);
                        break;
                    }
                case "newfloat":
                    {
                        string valString = "";
                        for (int i = 0; i < len; i++)
                        {
                            if ((actualFieldRawData[i] >= 0x30 &&
                                actualFieldRawData[i] <= 0x39) || actualFieldRawData[i] == 0x2D)
                            {
                                if (actualFieldRawData[i] == 0x2D && valString.Length > 0)
                                    continue;

                                valString += (char)actualFieldRawData[i];
                            }
                        }
                        double valDouble = double.Parse(valString);
                        double val;

                        val = (double)(valDouble) / 10;

                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, val);
                        break;
                    }
                case "tax":
                    {
                        string valString = "";
                        for (int i = 0; i < len; i++)
                        {
                            if ((actualFieldRawData[i] >= 0x30 &&
                                actualFieldRawData[i] <= 0x39) || actualFieldRawData[i] == 0x2D)
                            {
                                if (actualFieldRawData[i] == 0x2D && valString.Length > 0)
                                    continue;

                                valString += (char)actualFieldRawData[i];
                            }
                        }
                        long val;
                        bool TaxFlag = true;
                        for (int i = 0; i < len; i++)
                        {
                            if (actualFieldRawData[i] != 0x46)
                            {
                                TaxFlag = false;
                                break;

                            }
                        }
                        // The all-'F' form gives 0xFFFF. Otherwise long.Parse needs at least one
                        // digit and throws on none.
                        if (TaxFlag == true)
                        {
                            val = 0xFFFF;
                        }
                        else
                        {
                            val = long.Parse(valString);
                        }
                        value = val;
                        tax converseTax = new tax(val);
                        if (packet != null)
                            packet.AddField(actualField.Name, converseTax);
                        break;
                    }
                case "date":
                    {
                        string dateString = "";
                        for (int i = 0; i < len; i++)
                        {
                            dateString += (char)actualFieldRawData[i];
                        }
                        DateTime dateValue;
                        if (flagUseShortDate)
                        {
                            string format = "yyMMdd";
                            if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                            {
                                value = dateValue;
                                if (packet != null)
                                    packet.AddField(actualField.Name, dateValue);
                            }
                        }
                        else
                        {
                            string format = "yyyyMMdd";
                            if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                            {
                                value = dateValue;
                                if (packet != null)
                                    packet.AddField(actualField.Name, dateValue);
                            }
                        }
                        break;
                    }
                case "datetime":
                    {
                        string dateString = "";
                        DateTime dateValue = DateTime.MinValue;

                        for (int i = 0; i < len; i++)
                        {
                            dateString += (char)actualFieldRawData[i];
                        }
                        string format = "yyyyMMddHHmm";
                        if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                        {
                            value = dateValue;
                            if (packet != null)
                                packet.AddField(actualField.Name, dateValue);
                        }
                        break;
                    }
                case "time":
                    {
                        string dateString = "";
                        DateTime dateValue = DateTime.MinValue;

                        for (int i = 0; i < len; i++)
                        {
                            dateString += (char)actualFieldRawData[i];
                        }
                        string format = "HHmm";
                        if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                        {
                            value = dateValue;
                            if (packet != null)
                                packet.AddField(actualField.Name, dateValue);
                        }
                        break;
                    }
                case "bool":
                    {
                        bool val;
                        if (actualFieldRawData[0] == (byte)'1')
                            val = true;
                        else
                            val = false;
                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, val);
                        break;
                    }
                case "amount":
                    {
                        string valString = "";
                        for (int i = 0; i < len; i++)
                        {
                            if ((actualFieldRawData[i] >= 0x30 &&
                                actualFieldRawData[i] <= 0x39) || actualFieldRawData[i] == 0x2D)
                            {
                                if (actualFieldRawData[i] == 0x2D && valString.Length > 0)
                                    continue;

                                valString += (char)actualFieldRawData[i];
                            }
                        }
                        long valLong = long.Parse(valString);
                        decimal val;
                        if ((flags & (int)(PacketFlags.odpldcTens)) == (int)(PacketFlags.odpldcTens))
                        {
                            val = (decimal)(valLong) / 10;
                        }
                        else
                        {
                            if ((flags & (int)(PacketFlags.odpldcHundredths)) == (int)(PacketFlags.odpldcHundredths))
                            {
                                val = (decimal)(valLong) / 100;
                            }
                            else
                            {
                                if ((flags & (int)(PacketFlags.odpldcThousands)) == (int)(PacketFlags.odpldcThousands))
                                {
                                    val = (decimal)(valLong) / 1000;
                                }
                                else
                                {
                                    int divider;
                                    if (int.TryParse(actualField.Value, out divider))
                                    {
                                        if (divider <= 0)
                                            divider = 1;
                                    }
                                    else
                                    {
                                        divider = 1;
                                    }
                                    val = (decimal)(valLong) / divider;
                                }
                            }
                        }
                        amount converseAmount = new amount(valLong);

                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, converseAmount);
                        break;
                    }
                case "totaltax":
                    {
                        string valString = "";
                        for (int i = 0; i < len; i++)
                        {
                            if ((actualFieldRawData[i] >= 0x30 &&
                                actualFieldRawData[i] <= 0x39) || actualFieldRawData[i] == 0x2D)
                            {
                                if (actualFieldRawData[i] == 0x2D && valString.Length > 0)
                                    continue;

                                valString += (char)actualFieldRawData[i];
                            }
                        }
                        long valLong = long.Parse(valString);
                        decimal val;
                        if ((flags & (int)(PacketFlags.odpldcTens)) == (int)(PacketFlags.odpldcTens))
                        {
                            val = (decimal)(valLong) / 10;
                        }
                        else
                        {
                            if ((flags & (int)(PacketFlags.odpldcHundredths)) == (int)(PacketFlags.odpldcHundredths))
                            {
                                val = (decimal)(valLong) / 100;
                            }
                            else
                            {
                                if ((flags & (int)(PacketFlags.odpldcThousands)) == (int)(PacketFlags.odpldcThousands))
                                {
                                    val = (decimal)(valLong) / 1000;
                                }
                                else
                                {
                                    int divider;
                                    if (int.TryParse(actualField.Value, out divider))
                                    {
                                        if (divider <= 0)
                                            divider = 1;
                                    }
                                    else
                                    {
                                        divider = 1;
                                    }
                                    val = (decimal)(valLong) / divider;
                                }
                            }
                        }
                        totaltax converseTotaltax = new totaltax(valLong);
                        value = val;
                        if (packet != null)
                            packet.AddField(actualField.Name, converseTotaltax);
                        break;
                    }
            }
            return value;
        }

        /// <summary>
        /// Rolling checksum for cash register frames. Byte number cnt, read from IndexInPacket +
        /// cnt, is shifted left by cnt % 9 bits and XORed into a 16-bit value. For 0x41 then 0x42
        /// the result is 0x41 ^ 0x84 = 0xC5. Shifts reach at most 8 bits, so each term fits in 16
        /// bits. The Int16 may turn negative, which ShortToHexString handles by masking nibbles.
        /// </summary>
        private Int16 CalcECRCrc(List<byte> rawData, Int16 len, Int16 InitValue, Int16 IndexInPacket)
        {
            Int16 Crc;
            byte a;

            Int16 cnt = 0;
            Crc = InitValue;
            for (cnt = 0; cnt < len; cnt++)
            {
                a = rawData[IndexInPacket + cnt];
                Crc = (Int16)(Crc ^ (a << (cnt % 9)));

            }
            IndexInPacket = cnt;
            return Crc;
        }
        /// <summary>
        /// Checksum for taxi frames: the XOR of rawData[0] through rawData[len] inclusive,
        /// formatted as two uppercase hex characters. The bytes 0x02 and 0x31 give 0x33, returned
        /// as '3' and '3'.
        /// </summary>
        private byte[] CalcTaxiCrc(List<byte> rawData, Int16 len, Int16 InitValue, Int16 IndexInPacket)
        {
            byte p;
            byte[] ch = new byte[2];
            string crc;
            int xor = 0;

            for (Int16 i = 0;i<=len; i++)
            {
                p = rawData[i];

                xor ^= p;
            }
            crc = "";
            crc = string.Format("{0:X2}",xor);
            ch[0] = (byte)(crc[0]);
            ch[1] = (byte)(crc[1]);
            return ch;
        }

        /// <summary>
        /// Writes the low 16 bits as four uppercase hex digits, most significant first. Nibble i
        /// goes to position 3 - i, so 0x00C5 gives "00C5" and -1 gives "FFFF".
        /// </summary>
        private string ShortToHexString(Int16 liczba)
        {
            int i = 0;
            byte ch;
            char c = ' ';
            char[] crc_wyj = new char[4];
            for (i = 0; i < 4; i++)
            {
                ch = ((byte)((liczba >> (i * 4)) & 0xF));
                switch (ch)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        {
                            c = (char)(0x30 + ch);
                            break;
                        }
                    case 0x0A:
                    case 0x0B:
                    case 0x0C:
                    case 0x0D:
                    case 0x0E:
                    case 0x0F:
                        {
                            c = (char)(0x41 + (ch - 0x0A));
                            break;
                        }
                }
                crc_wyj[(3 - i)] = c;
            }
            return new string(crc_wyj);
        }

        /// <summary>
        /// XOR of the first length bytes, starting from 0xFF; an empty range returns 0xFF.
        /// </summary>
        private byte CalcPrinterCRC(List<byte> rawData, int length)
        {
            byte crc = 0xFF;
            byte val;

            for (int i = 0; i < length; i++)
            {
                val = rawData[i];

                crc ^= val;
            }
            return crc;
        }
        /// <summary>
        /// Two uppercase hex digits, high nibble first: 0xFC gives "FC".
        /// </summary>
        private string ByteToHexString(byte liczba)
        {
            Int16 i = 0;
            byte ch;
            char c = ' ';
            char[] wyj = new char[2];
            for (i = 0; i < 2; i++)
            {
                ch = ((byte)((liczba >> (i * 4)) & 0xF));
                switch (ch)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        {
                            c = (char)(0x30 + ch);
                            break;
                        }
                    case 0x0A:
                    case 0x0B:
                    case 0x0C:
                    case 0x0D:
                    case 0x0E:
                    case 0x0F:
                        {
                            c = (char)(0x41 + (ch - 0x0A));
                            break;
                        }
                }
                wyj[(1 - i)] = c;
            }
            return new string(wyj);
        }

        /// <summary>
        /// Cash register session, run by Send on its own thread. It sends ENQ and waits for ACK,
        /// writes each queued frame and waits for its ACK, retrying on NAK, then sends EOT. If the
        /// device answers with ENQ instead of EOT, reply frames follow. Each one is read up to ETX
        /// or ETB plus four checksum characters, checked, and answered with ACK or NAK, until the
        /// device sends EOT, which is confirmed with EOT. The timeout check at the top runs before
        /// every step.
        /// </summary>
        private void CashRegisterProtocolThread()
        {
            ProtocolState state = ProtocolState.SEND_ENQ;
            int ret = 0;
            int packetsLeft = 0;
            int i1 = 0; // licznik wysłanych / odebranych ramek
            int packetSendRetry = 0;
            // timeoutStart is reset whenever the device shows progress. The check at the top of
            // each pass measures silence against timeOut.
            int timeoutStart = System.Environment.TickCount;
            bool timeoutInc = false;
            // Moment the queue last ran empty in multiSend mode; WAIT_FOR_OUTPUT_PACKET gives up
            // 60 seconds after it.
            int getOutputPacketTime = System.Environment.TickCount;

            bool ex = false;
            bool break_comunication = false;
            bool mess_uart_broken = false;
            bool breakComunicationEnd = false;

            transmisionEnd = false;
            isTransmisionStart = false;
            // Without a medium there is nothing to do, and the thread returns before any state is
            // entered.
            if (communicationMedium == null)
                return;
            // A medium that fails to open ends the run with transmisionEnd set back to true and no
            // event posted.
            if (!communicationMedium.IsOpen)
            {
                try
                {
                    communicationMedium.Open();
                }
                catch
                {
                    transmisionEnd = true;
                    return;
                }
            }

            isTransmisionStart = true;
            while (true)
            {
                // Handles TickCount having gone below timeoutStart, which happens after the
                // counter wraps around.
                if (System.Environment.TickCount < timeoutStart)
                {
                    if (int.MaxValue - timeoutStart + System.Environment.TickCount > timeOut)
                        timeoutInc = true;
                }
                else
                {
                    if (System.Environment.TickCount - timeoutStart > timeOut)
                    {
                        timeoutInc = true;
                    }
                }
                // On a timeout, autodetection closes the medium and stops at once. Otherwise the
                // first timeout sends EOT and moves timeoutStart 1000 ms ahead. That leaves about
                // one second for the device's EOT before the next check stops with
                // comunicationTimeout set. With timeOut 20000 the session thus ends roughly 21
                // seconds after the device went silent.
                if (timeoutInc)
                {
                    timeoutInc = false;
                    if (autodetectionMode)
                    {
                        communicationMedium.Close();
                        comunicationTimeout = true;
                        state = ProtocolState.COMUNICATION_STOP;
                    }
                    else
                    {
                        if (state != ProtocolState.WAIT_FOR_EOT)
                        {
                            state = ProtocolState.SEND_EOT_TIME_OUT;
                            timeoutStart += 1000;
                        }
                        else
                        {
                            comunicationTimeout = true;
                            state = ProtocolState.COMUNICATION_STOP;
                        }
                    }
                }
                else
                {
                    comunicationTimeout = false;
                }

                switch (state)
                {
                    case ProtocolState.SEND_ENQ:
                        {
                            // Opens the session. If the write fails and eventCollection is set,
                            // INTERNAL_ERROR is posted and the thread returns straight away,
                            // skipping COMUNICATION_STOP; without a sink it stops through
                            // COMUNICATION_STOP.
                            byte[] e = { (byte)ControlChar.ENQ };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = ProtocolState.WAIT_FOR_BEGIN_ACK;
                                timeoutStart = System.Environment.TickCount;

                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = ProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case ProtocolState.WAIT_FOR_BEGIN_ACK:
                        {
                            if (communicationMedium.BytesToRead > 0)
                            {
  
                                switch (communicationMedium.ReadByte())
                                {

                                    // ACK opens the way for the first frame. WCK only restarts the
                                    // timeout so the wait continues, and any other byte repeats
                                    // ENQ.
                                    case (int)ControlChar.ACK:
                                        {
                                            state = ProtocolState.SEND_PACKET;

                                            break;
                                        }
                                    case (int)ControlChar.WCK:
                                        {
                                            timeoutStart = System.Environment.TickCount;

                                            break;
                                        }
                                    default:
                                        {
                                            state = ProtocolState.SEND_ENQ;
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                // Nothing to read: wait up to 500 ms for the medium's input event,
                                // or sleep 50 ms when it has none.
                                if (communicationMedium.InputEvent != null)
                                    communicationMedium.InputEvent.WaitOne(500);
                                else
                                    Thread.Sleep(50);
                            }
                            break;
                        }
                    case ProtocolState.WAIT_FOR_ACK:
                        {  
                            if (communicationMedium.BytesToRead > 0)
                            {
                                switch (communicationMedium.ReadByte())
                                {
                                    // An ACK confirms frame i1: it is marked Acknowledged and
                                    // counted, the next frame is due, and retries restart at zero.
                                    case (int)ControlChar.ACK:
                                        {
                                            outputPackets[i1].packetSentState |= IOPacketOutput.PacketStateEnum.Acknowledged;
                                            i1++;
                                            packetSendRetry = 0;
                                            packetSended++;
                                            state = ProtocolState.SEND_PACKET;
                                            if (eventCollection != null)
                                            {
                                                eventData eData;
                                                eData.eventType = CommunicationEvenType.ACK;
                                                eData.data = null;
                                                eData.param = null;
                                                eventCollection.Add(eData);
                                            }
                                            break;
                                        }
                                    case (int)ControlChar.WCK:
                                        {
                                            state = ProtocolState.WAIT_WACK;
                                            timeoutStart = System.Environment.TickCount;
                                            break;
                                        }
                                    // NAK resends the same frame. packetSendRetry counts resends,
                                    // so after the original and seven resends, the eighth NAK
                                    // marks the frame Nak and ends the session through NAK_ERROR.
                                    case (int)ControlChar.NAK:
                                        {
                                            if (packetSendRetry < 7)
                                            {
                                                state = ProtocolState.SEND_PACKET;
                                                packetSendRetry++;
                                            }
                                            else
                                            {
                                                state = ProtocolState.NAK_ERROR;
                                                outputPackets[i1].packetSentState |= IOPacketOutput.PacketStateEnum.Nak;
                                                packetSendRetry = 0;
                                            }
                                            break;
                                        }
                                    // RVI marks the frame and ends with EOT through RVI_ERROR. Any
                                    // frame the device sends afterwards is treated as its error
                                    // report in COMUNICATION_STOP.
                                    case (int)ControlChar.RVI:
                                        {
                                            state = ProtocolState.RVI_ERROR;
                                            outputPackets[i1].packetSentState |= IOPacketOutput.PacketStateEnum.Rvi;
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                if (communicationMedium.InputEvent != null)
                                    communicationMedium.InputEvent.WaitOne(500);
                                else
                                    Thread.Sleep(50);
                            }

                            break;
                        }
                    case ProtocolState.SEND_PACKET:
                        {
                            // A stop request ends the session with EOT before the next frame is
                            // written.
                            if (stopTransmision)
                            {
                                state = ProtocolState.SEND_EOT;
                            }
                            else
                            {
                                if (i1 < outputPackets.Count)
                                {
                                    // The bytes come from the RawData built by CreatePacket during
                                    // Send or AddAndCreateOutputPacket.
                                    byte[] packetRawData = outputPackets[i1].RawData.ToArray();

                                    try
                                    {
                                        communicationMedium.Write(packetRawData, 0, packetRawData.Length);
                                        state = ProtocolState.WAIT_FOR_ACK;
                                        // Sent is recorded only after a successful write. The bits
                                        // accumulate, so a resent frame keeps Sent and later also
                                        // gets Acknowledged or Nak.
                                        outputPackets[i1].packetSentState |= IOPacketOutput.PacketStateEnum.Sent;
                                    }
                                    catch
                                    {
                                        ex = true;
                                        if (eventCollection != null)
                                        {
                                            eventData eData;
                                            eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                            eData.param = "Comunication port closed";
                                            eData.data = null;
                                            eventCollection.Add(eData);
                                            return;
                                        }
                                        state = ProtocolState.COMUNICATION_STOP;
                                    }

                                }
                                else
                                {
                                    // After the last frame, multiSend keeps the session open for
                                    // packets added later; otherwise the session moves on to EOT.
                                    if (multiSend)
                                    {
                                        timeoutStart = System.Environment.TickCount;
                                        getOutputPacketTime = System.Environment.TickCount;
                                        state = ProtocolState.WAIT_FOR_OUTPUT_PACKET;
                                    }
                                    else
                                        state = ProtocolState.SEND_EOT;
                                }
                                // Every pass through SEND_PACKET restarts the timeout, so the
                                // device has the full timeOut to answer each frame.
                                timeoutStart = System.Environment.TickCount;
                            }
                            break;
                        }
                    case ProtocolState.WAIT_FOR_OUTPUT_PACKET:
                        {
                            // Ends with EOT when the caller signals completion, or 60 seconds
                            // after the queue ran empty; otherwise a newly queued frame resumes
                            // sending. Restarting timeoutStart on every poll keeps the main
                            // timeout from firing while waiting for the caller.
                            if (dataCollectionComplete)
                            {
                                state = ProtocolState.SEND_EOT;
                            }
                            else if ((System.Environment.TickCount - getOutputPacketTime) > 60000)
                            {
                                state = ProtocolState.SEND_EOT;
                            }
                            else
                            {
                                timeoutStart = System.Environment.TickCount;
                                if (i1 < outputPackets.Count)
                                {
                                    state = ProtocolState.SEND_PACKET;
                                }
                                else
                                    outputPacketAdded.WaitOne(100);
                            }
                            break;
                        }
                    // Second wait after WCK. ACK confirms the frame as in WAIT_FOR_ACK, a further
                    // WCK extends the wait, and NAK or RVI now end the session with no retry.
                    case ProtocolState.WAIT_WACK:
                        {
                            if (communicationMedium.BytesToRead > 0)
                            {
                               
                                switch (communicationMedium.ReadByte())
                                {
                                    case (int)ControlChar.ACK:
                                        {
                                            outputPackets[i1].packetSentState |= IOPacketOutput.PacketStateEnum.Acknowledged;
                                            i1++;
                                            packetSendRetry = 0;
                                            packetSended++;
                                            state = ProtocolState.SEND_PACKET;
                                            if (eventCollection != null)
                                            {
                                                eventData eData;
                                                eData.eventType = CommunicationEvenType.ACK;
                                                eData.data = null;
                                                eData.param = null;
                                                eventCollection.Add(eData);
                                            }
                                            break;
                                        }
                                    case (int)ControlChar.WCK:
                                        {
                                            state = ProtocolState.WAIT_WACK;
                                            timeoutStart = System.Environment.TickCount;
                                            break;
                                        }
                                    case (int)ControlChar.NAK:
                                        {
                                            state = ProtocolState.NAK_ERROR;
                                            break;
                                        }
                                    case (int)ControlChar.RVI:
                                        {
                                            state = ProtocolState.NAK_ERROR;
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                if (communicationMedium.InputEvent != null)
                                    communicationMedium.InputEvent.WaitOne(500);
                                else
                                    Thread.Sleep(50);
                            }
                            break;
                        }
                    case ProtocolState.NAK_ERROR:
                        {
                            // NAK_ERROR and RVI_ERROR set ex, so COMUNICATION_STOP neither reports
                            // completion nor raises TransmisionCompleteEvent. mess_uart_broken
                            // leads to PacketError and a NAK event.
                            mess_uart_broken = true;
                            ex = true;
                            state = ProtocolState.SEND_EOT;
                            break;
                        }
                    case ProtocolState.RVI_ERROR:
                        {
                            // break_comunication keeps the medium open at stop so a finalisation
                            // packet can still be sent, and it selects the ERROR_PACKET or
                            // finalisation path there.
                            break_comunication = true;
                            ex = true;
                            state = ProtocolState.SEND_EOT;
                            break;
                        }
                    case ProtocolState.SEND_EOT:
                        {
                            // Normal end of sending: EOT, then a wait for the device in
                            // WAIT_FOR_EOT with a fresh timeout.
                            byte[] e = { (byte)ControlChar.EOT };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = ProtocolState.WAIT_FOR_EOT;
                                timeoutStart = System.Environment.TickCount;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = ProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case ProtocolState.SEND_EOT_TIME_OUT:
                        {
                            // Timeout variant. timeoutStart is not reset, so the one-second grace
                            // set by the timeout handling applies.
                            byte[] e = { (byte)ControlChar.EOT };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = ProtocolState.WAIT_FOR_EOT;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = ProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case ProtocolState.SEND_EOT_AND_STOP:
                        {
                            // Used when a stop is requested right after a good reply frame: EOT is
                            // sent and the session ends without waiting for an answer.
                            byte[] e = { (byte)ControlChar.EOT };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = ProtocolState.COMUNICATION_STOP;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = ProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case ProtocolState.CONFIRM_EOT:
                        {
                            // Answers the device's closing EOT with EOT and ends normally, which
                            // later posts the EOT event.
                            byte[] e = { (byte)ControlChar.EOT };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = ProtocolState.COMUNICATION_STOP;
                                timeoutStart = System.Environment.TickCount;
                                breakComunicationEnd = true;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = ProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case ProtocolState.WAIT_FOR_EOT:
                        {
                            // After EOT the device either closes with EOT or starts sending
                            // replies with ENQ, and WCK goes to the second wait. Other bytes are
                            // ignored.
                            if (communicationMedium.BytesToRead > 0)
                            {
                            
                                switch (((ControlChar)communicationMedium.ReadByte()))
                                {
                                    case ControlChar.EOT:
                                        {
                                            state = ProtocolState.COMUNICATION_STOP;
                                            breakComunicationEnd = true;
                                            break;
                                        }
                                    case ControlChar.ENQ:
                                        {
                                            state = ProtocolState.SEND_ACK;

                                            break;
                                        }
                                    case ControlChar.WCK:
                                        {
                                            state = ProtocolState.WAIT_WACK;
                                            timeoutStart = System.Environment.TickCount;

                                            break;
                                        }
                                }
                            }
                            else
                            {
                                if (communicationMedium.InputEvent != null)
                                    communicationMedium.InputEvent.WaitOne(500);
                                else
                                    Thread.Sleep(50);
                            }
                            break;
                        }
                    case ProtocolState.SEND_ACK:
                        {
                            // ACK either accepts the device's ENQ or confirms a good frame. ret
                            // returns to 0, so the next byte read is the start of a frame or the
                            // final EOT.
                            byte[] e = { (byte)ControlChar.ACK };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = ProtocolState.READ_PACKET;
                                ret = 0;

                                timeoutStart = System.Environment.TickCount;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = ProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case ProtocolState.SEND_NAK:
                        {
                            // NAK asks for the last frame again. READ_PACKET collects the resend
                            // as a new entry because the bad frame was removed.
                            byte[] e = { (byte)ControlChar.NAK };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = ProtocolState.READ_PACKET;
                                ret = 0;

                                timeoutStart = System.Environment.TickCount;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = ProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case ProtocolState.READ_PACKET:
                        {
                            byte b;
                            bool loop = false;

                            // A stop request while waiting for replies ends with EOT.
                            if (stopTransmision)
                            {
                                state = ProtocolState.SEND_EOT;
                            }
                            else
                            {

                                if (communicationMedium.BytesToRead > 0)
                                {
                                    // Bytes are drained one by one. The loop flag stops the drain
                                    // when a frame or the session ends, so later bytes stay in the
                                    // medium for the next state.
                                    while (communicationMedium.BytesToRead > 0)
                                    {
                                        b = (byte)communicationMedium.ReadByte();

                                        switch (ret)
                                        {
                                            // With ret 0 the loop waits for EOT, which it
                                            // confirms, or STX, which starts a new frame appended
                                            // under the lock and announced to ParseAndGetPacket.
                                            // WCK restarts the timeout, and other bytes are
                                            // dropped.
                                            case 0:
                                                {
                                                    if (b == (int)ControlChar.EOT)
                                                    {
                                                        state = ProtocolState.CONFIRM_EOT;
                                                        loop = true;
                                                    }
                                                    if (b == (int)ControlChar.STX)
                                                    {
                                                        lock (inputPacketSync)
                                                        {
                                                            inputPackets.Add(new IOPacketInput());
                                                            inputPackets[inputPackets.Count - 1].RawData.Add(b);
                                                            inputPackets[inputPackets.Count - 1].packetReady = false;
                                                            inputPacketAdded.Set();
                                                        }
                                                        ret++;
                                                    }
                                                    if (b == (int)ControlChar.WCK)
                                                    {
                                                        timeoutStart = System.Environment.TickCount;
                                                    }
                                                    break;
                                                }
                                            case 1:
                                                {
                                                    lock (inputPacketSync)
                                                    {
                                                        inputPackets[inputPackets.Count - 1].RawData.Add(b);
                                                    }
                                                    // ETX or ETB switches to collecting the checksum
                                                    // characters that follow.
                                                    if (b == (int)ControlChar.ETX || b == (int)ControlChar.ETB)
                                                    {
                                                        ret++;
                                                        // packetsLeft counts the four checksum characters
                                                        // still to come.
                                                        packetsLeft = 4;
                                                    }
                                                    timeoutStart = System.Environment.TickCount;

                                                    break;
                                                }
                                            case 2:
                                                {
                                                    lock (inputPacketSync)
                                                    {
                                                        inputPackets[inputPackets.Count - 1].RawData.Add(b);
                                                    }
                                                    // After the fourth checksum byte the frame is
                                                    // complete.
                                                    packetsLeft--;
                                                    if (packetsLeft <= 0)
                                                    {
                                                        state = ProtocolState.READ_PACKET_COMPLETE;
                                                        loop = true;
                                                    }
                                                    timeoutStart = System.Environment.TickCount;

                                                    break;
                                                }
                                        }
                                        if (loop)
                                            break;
                                    }
                                }
                                else
                                {
                                    if (communicationMedium.InputEvent != null)
                                        communicationMedium.InputEvent.WaitOne(500);
                                    else
                                        Thread.Sleep(50);
                                }
                            }
                            break;
                        }
                    case ProtocolState.READ_PACKET_COMPLETE:
                        {
                            string CRCrxs;
                            string CRCtxs;
                            Int16 it = 1;
                            // Checks the last four characters against CalcECRCrc over the bytes
                            // between STX and ETX inclusive (indexes 1 to Count - 5), the same
                            // range the encoder uses. The hex text is compared case-insensitively.
                            List<byte> rawData = inputPackets[inputPackets.Count - 1].RawData;
                            CRCrxs = "";
                            CRCrxs += (char)rawData[rawData.Count - 4];
                            CRCrxs += (char)rawData[rawData.Count - 3];
                            CRCrxs += (char)rawData[rawData.Count - 2];
                            CRCrxs += (char)rawData[rawData.Count - 1];

                            Int16 CRC = CalcECRCrc(rawData, (Int16)(rawData.Count - 5), 0, it);
                            timeoutStart = System.Environment.TickCount;
                            CRCtxs = ShortToHexString(CRC);
                            if (CRCrxs.ToUpper() == CRCtxs.ToUpper())
                            {
                                // A good frame is marked ready and its event set, releasing a
                                // ParseAndGetPacket waiting on it.
                                lock (inputPacketSync)
                                {
                                    inputPackets[inputPackets.Count - 1].packetReady = true;
                                    inputPackets[inputPackets.Count - 1].packetStatusChanged.Set();
                                }
                                if (stopTransmision)
                                    state = ProtocolState.SEND_EOT_AND_STOP;
                                else
                                    state = ProtocolState.SEND_ACK;
                                // With an event sink the frame is parsed and posted at once as
                                // DATA, which also removes it from the buffer. This is skipped
                                // after RVI, so the frame stays for the error path at stop.
                                if (eventCollection != null && !break_comunication)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.DATA;
                                    eData.data = ParseAndGetPacket(true, null, null);
                                    eData.param = null;
                                    if (eData.data != null)
                                        eventCollection.Add(eData);
                                }
                            }
                            else
                            {
                                // A bad frame is discarded before NAK, so the resend starts a
                                // clean entry.
                                lock (inputPacketSync)
                                {
                                    inputPackets.RemoveAt(inputPackets.Count - 1);
                                }
                                if (stopTransmision)
                                    state = ProtocolState.SEND_EOT;
                                else
                                    state = ProtocolState.SEND_NAK;
                            }
                            timeoutStart = System.Environment.TickCount;
                            break;
                        }
                    case ProtocolState.COMUNICATION_STOP:
                        {
                            // The medium is closed, except when it is Ethernet or after RVI, when
                            // the session may continue with the finalisation packet.
                            if (!communicationMedium.isEthernet && !break_comunication)
                            {
                                communicationMedium.Close();
                            }

                            // An unfinished last frame is marked broken and signalled, so a
                            // ParseAndGetPacket waiting on it stops waiting.
                            lock (inputPacketSync)
                            {
                                if (InputPacketsCount > 0)
                                {
                                    if (inputPackets[inputPackets.Count - 1].packetReady == false)
                                    {
                                        inputPackets[inputPackets.Count - 1].packetBreak = true;
                                        inputPackets[inputPackets.Count - 1].packetStatusChanged.Set();
                                    }
                                }
                            }

                            // A timeout raises TimeOutEvent. With an event sink it also posts
                            // INTERNAL_ERROR and returns before the completion flags below are
                            // set.
                            if (comunicationTimeout)
                            {
                                TimeOutEvent(this, new System.EventArgs());
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication TimeOut";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                            }

                            // Completion is reported only for a run without errors; transmisionEnd
                            // is set in either case.
                            if (!ex)
                            {
                                transmisionComplete = true;
                                TransmisionCompleteEvent(this, new EventArgs());
                            }

                            transmisionEnd = true;

                            // A final NAK raises PacketError and, with an event sink, posts NAK
                            // and returns.
                            if (mess_uart_broken)
                            {
                                PacketError(this, new EventArgs());
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.NAK;
                                    eData.param = null;
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                            }
                            // After RVI the device's error frame is taken from the buffer. If its
                            // ErrorCode field reads "4F", the queue is replaced by a single "X_"
                            // packet built from fixed fields, encoded and sent in a new session
                            // from ENQ; the break leaves the switch and the while loop continues.
                            // Any other error closes the medium and posts the frame as
                            // ERROR_PACKET.
                            if (break_comunication)
                            {
                                if (eventCollection != null)
                                {
                                    DataCollection errorPacket = ParseAndGetPacket(true, null, null);

                                    // Get("ErrorCode") is dereferenced directly, so the error
                                    // frame must contain that field.
                                    if (errorPacket != null && errorPacket.Get("ErrorCode").Value.ToString().ToUpper().Equals("4F") == true)
                                    {
                                        DataCollection finalizacja = new DataCollection();
                                        finalizacja.DataCollectionName = "S_";
                                        finalizacja.Clear();
                                        finalizacja.Add("TaskType", "#00");
                                        finalizacja.Add("DataPacketName", "E#00");
                                        finalizacja.Add("Task", 'E');
                                        finalizacja.Add("Type", 0);
                                        finalizacja.Add("Start", "");
                                        finalizacja.Add("Stop", "");
                                        finalizacja.Add("StartPacketType", "X_");
                                        finalizacja.Add("FrameIdType", "FrameR");
                                        // i1 restarts at zero so the new single packet is the one
                                        // sent.
                                        i1 = 0;
                                        ClearOutputPackets();
                                        AddOutputPacket("X_", finalizacja);
                                        // If the finalisation packet cannot be encoded, the thread
                                        // ends here without posting anything.
                                        if (!CreatePacket(outputPackets[0]))
                                            return;
                                        state = ProtocolState.SEND_ENQ;
                                        break;
                                    }

                                    if (!communicationMedium.isEthernet)
                                    {
                                        communicationMedium.Close();
                                    }

                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.ERROR_PACKET;
                                    eData.param = null;
                                    eData.data = errorPacket;
                                    eventCollection.Add(eData);
                                    return;
                                }
                            }
                            // A session closed by EOT posts the EOT event.
                            if (breakComunicationEnd)
                            {
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.EOT;
                                    eData.param = null;
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                            }
                            return;
                        }
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Taxi session. It starts by writing the first queued frame without a handshake, and
        /// SEND_SYN is entered only for a finalisation packet after RVI. With
        /// GlobalSettings.ReadFromTaxi the last queued request is sent repeatedly, and each reply
        /// frame, ended by ETX or ETB, is read before the next request. Otherwise each frame is
        /// written and acknowledged in turn. Timeouts and NAKs also show a modal message box, which
        /// blocks this thread until it is closed.
        /// </summary>
        private void TaxiProtocolThread()
        {
            TaxiProtocolState state = TaxiProtocolState.SEND_PACKET;
            int ret = 0;
            int packetsLeft = 0;
            int i1 = 0; // licznik wysłanych / odebranych ramek
            int timeoutStart = System.Environment.TickCount;
            bool timeoutInc = false;
            int getOutputPacketTime = System.Environment.TickCount;
            int readCounter = 0;

            bool ex = false;
            bool break_comunication = false;
            bool mess_uart_broken = false;
            bool breakComunicationEnd = false;

            transmisionEnd = false;
            isTransmisionStart = false;
            if (communicationMedium == null)
                return;
            if (!communicationMedium.IsOpen)
            {
                try
                {
                    communicationMedium.Open();
                }
                catch
                {
                    transmisionEnd = true;
                    return;
                }
            }

            isTransmisionStart = true;
            while (true)
            {
                if (System.Environment.TickCount < timeoutStart)
                {
                    if (int.MaxValue - timeoutStart + System.Environment.TickCount > timeOut)
                        timeoutInc = true;
                }
                else
                {
                    if (System.Environment.TickCount - timeoutStart > timeOut)
                    {
                        timeoutInc = true;
                    }
                }
                if (timeoutInc)
                {
                    // The message box appears on every timeout, before the state change, so the
                    // session pauses until the user closes it.
                    MessageBox.Show("Przekroczono czas na odpowiedź !!", "Timeout", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    timeoutInc = false;
                    if (autodetectionMode)
                    {
                        communicationMedium.Close();
                        comunicationTimeout = true;
                        state = TaxiProtocolState.COMUNICATION_STOP;
                    }
                    else
                    {
                        if (state != TaxiProtocolState.WAIT_FOR_EOT)
                        {
                            state = TaxiProtocolState.SEND_EOT_TIME_OUT;
                            timeoutStart += 1000;
                        }
                        else
                        {
                            comunicationTimeout = true;
                            state = TaxiProtocolState.COMUNICATION_STOP;
                        }
                    }
                }
                else
                {
                    comunicationTimeout = false;
                }

                switch (state)
                {
                    case TaxiProtocolState.SEND_SYN:
                        {
                            byte[] e = { (byte)ControlChar.SYN };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = TaxiProtocolState.WAIT_FOR_BEGIN_ACK;
                                timeoutStart = System.Environment.TickCount;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = TaxiProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case TaxiProtocolState.WAIT_FOR_BEGIN_ACK:
                        {
                            if (communicationMedium.BytesToRead > 0)
                            {
                                switch (communicationMedium.ReadByte())
                                {
                                    // SYN and ACK both open the session. NAK only restarts the
                                    // timeout, and any other byte repeats SYN.
                                    case (int)ControlChar.SYN:
                                        {
                                            state = TaxiProtocolState.SEND_PACKET;
                                            break;
                                        }
                                    case (int)ControlChar.ACK:
                                        {
                                            state = TaxiProtocolState.SEND_PACKET;
                                            break;
                                        }
                                    case (int)ControlChar.NAK:
                                        {
                                            timeoutStart = System.Environment.TickCount;
                                            break;
                                        }
                                    default:
                                        {
                                            state = TaxiProtocolState.SEND_SYN;
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                if (communicationMedium.InputEvent != null)
                                    communicationMedium.InputEvent.WaitOne(500);
                                else
                                    Thread.Sleep(50);
                            }
                            break;
                        }
                    case TaxiProtocolState.WAIT_FOR_ACK:
                        {
                            if (communicationMedium.BytesToRead > 0)
                            {
                                switch (communicationMedium.ReadByte())
                                {
                                    // ACK for a written frame: it marks the last queued frame
                                    // Acknowledged, sets the sent count to i1 - 1 and returns to
                                    // SEND_PACKET for the next frame.
                                    case (int)ControlChar.ACK:
                                        {
                                            outputPackets[outputPackets.Count - 1].packetSentState |= IOPacketOutput.PacketStateEnum.Acknowledged;
                                            packetSended = i1 - 1;
                                            state = TaxiProtocolState.SEND_PACKET;
                                            if (eventCollection != null)
                                            {
                                                eventData eData;
                                                eData.eventType = CommunicationEvenType.ACK;
                                                eData.data = null;
                                                eData.param = null;
                                                eventCollection.Add(eData);
                                            }
                                            break;
                                        }
                                    case (int)ControlChar.WCK:
                                        {
                                            state = TaxiProtocolState.WAIT_WACK;
                                            timeoutStart = System.Environment.TickCount;
                                            break;
                                        }
                                    // A NAK is not retried: a message box is shown and the session
                                    // stops.
                                    case (int)ControlChar.NAK:
                                        {
                                            MessageBox.Show("Operacja się nie udała !!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                            state = TaxiProtocolState.COMUNICATION_STOP;
                                            break;
                                        }
                                    case (int)ControlChar.RVI:
                                        {
                                            state = TaxiProtocolState.RVI_ERROR;
                                            // RVI marks frame i1 and ends through RVI_ERROR, as in
                                            // the cash register loop.
                                            outputPackets[i1].packetSentState |= IOPacketOutput.PacketStateEnum.Rvi;
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                if (communicationMedium.InputEvent != null)
                                    communicationMedium.InputEvent.WaitOne(500);
                                else
                                    Thread.Sleep(50);
                            }
                            break;
                        }
                    case TaxiProtocolState.SEND_PACKET:
                        {
                            try
                            {
                                if (i1 < outputPackets.Count)
                                {
                                    byte[] packetRawData;
                                    // Read mode resends the last queued request each time. After
                                    // the write, readCounter's decimal digits are copied into
                                    // RawData right-aligned at index 14, so the next request
                                    // carries the new count: readCounter 12 puts '1' at 13 and '2'
                                    // at 14. The first request goes out unchanged.
                                    if (GlobalSettings.ReadFromTaxi)
                                    {
                                        packetRawData = outputPackets[outputPackets.Count - 1].RawData.ToArray();
                                        communicationMedium.Write(packetRawData, 0, packetRawData.Length);
                                        readCounter++;
                                        // write the read counter into the request for the next reading
                                        byte[] counterBytes = Encoding.Default.GetBytes(readCounter.ToString());
                                        for (int k = 0; k < counterBytes.Length; k++)
                                        {
                                            outputPackets[outputPackets.Count - 1].RawData[14 - k] = counterBytes[counterBytes.Length - 1 - k];
                                        }
                                        ret = 0;
                                        // Read mode has no ACK wait: the request counts as
                                        // acknowledged and the reply is read directly.
                                        outputPackets[i1].packetSentState |= IOPacketOutput.PacketStateEnum.Acknowledged;
                                        state = TaxiProtocolState.READ_PACKET;
                                        // i1 is not advanced in read mode, so this posts an ACK
                                        // event for every request.
                                        if (i1 == 0)
                                        {
                                            if (eventCollection != null)
                                            {
                                                eventData eData;
                                                eData.eventType = CommunicationEvenType.ACK;
                                                eData.data = null;
                                                eData.param = null;
                                                eventCollection.Add(eData);
                                            }
                                            break;
                                        }
                                    }
                                    else if (outputPackets[outputPackets.Count - 1].PacketID != "100")
                                    {
                                        // Write mode: frame i1 is written and the loop waits for
                                        // its ACK. This branch runs while the last queued packet
                                        // is not "100".
                                        packetRawData = outputPackets[i1++].RawData.ToArray();
                                        Console.WriteLine(i1);
                                        packetSended++;
                                        communicationMedium.Write(packetRawData, 0, packetRawData.Length);
                                        state = TaxiProtocolState.WAIT_FOR_ACK;
                                        outputPackets[outputPackets.Count - 1].packetSentState |= IOPacketOutput.PacketStateEnum.Sent;
                                        if (eventCollection != null)
                                        {
                                            eventData eData;
                                            eData.eventType = CommunicationEvenType.ACK;
                                            eData.data = null;
                                            eData.param = null;
                                            eventCollection.Add(eData);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // When the last queued packet is "100" and read mode is
                                        // off, nothing is written: the frame is counted as
                                        // acknowledged and skipped.
                                        state = TaxiProtocolState.SEND_PACKET;
                                        outputPackets[outputPackets.Count - 1].packetSentState |= IOPacketOutput.PacketStateEnum.Acknowledged;
                                        packetSended++;
                                        i1++;
                                    }
                                    if (eventCollection != null)
                                    {
                                        eventData eData;
                                        eData.eventType = CommunicationEvenType.ACK;
                                        eData.data = null;
                                        eData.param = null;
                                        eventCollection.Add(eData);
                                        break;
                                    }
                                }
                                else
                                {
                                    // After the last frame, multiSend waits for more packets;
                                    // otherwise the session stops directly, without EOT.
                                    if (multiSend)
                                    {
                                        getOutputPacketTime = System.Environment.TickCount;
                                        state = TaxiProtocolState.WAIT_FOR_OUTPUT_PACKET;
                                    }
                                    else
                                        state = TaxiProtocolState.COMUNICATION_STOP;
                                }
                            }
                            catch (Exception)
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = TaxiProtocolState.COMUNICATION_STOP;
                            }
                            timeoutStart = System.Environment.TickCount;
                            break;
                        }
                    case TaxiProtocolState.WAIT_FOR_OUTPUT_PACKET:
                        {
                            // Completion signalled by the caller stops at once, while the 60
                            // second limit ends with EOT instead.
                            if (dataCollectionComplete)
                            {
                                state = TaxiProtocolState.COMUNICATION_STOP;
                            }
                            else if ((System.Environment.TickCount - getOutputPacketTime) > 60000)
                            {
                                state = TaxiProtocolState.SEND_EOT;
                            }
                            else
                            {
                                timeoutStart = System.Environment.TickCount;
                                if (i1 < outputPackets.Count)
                                {
                                    state = TaxiProtocolState.SEND_PACKET;
                                }
                                else
                                    outputPacketAdded.WaitOne(100);
                            }
                            break;
                        }
                    case TaxiProtocolState.WAIT_WACK:
                        {
                            if (communicationMedium.BytesToRead > 0)
                            {
                                // Second wait after WCK, as in the cash register loop: ACK
                                // confirms frame i1 and advances.
                                switch (communicationMedium.ReadByte())
                                {
                                    case (int)ControlChar.ACK:
                                        {
                                            outputPackets[i1].packetSentState |= IOPacketOutput.PacketStateEnum.Acknowledged;
                                            i1++;
                                            packetSended++;
                                            state = TaxiProtocolState.SEND_PACKET;
                                            if (eventCollection != null)
                                            {
                                                eventData eData;
                                                eData.eventType = CommunicationEvenType.ACK;
                                                eData.data = null;
                                                eData.param = null;
                                                eventCollection.Add(eData);
                                            }
                                            break;
                                        }
                                    case (int)ControlChar.WCK:
                                        {
                                            state = TaxiProtocolState.WAIT_WACK;
                                            timeoutStart = System.Environment.TickCount;
                                            break;
                                        }
                                    case (int)ControlChar.NAK:
                                        {
                                            state = TaxiProtocolState.NAK_ERROR;
                                            break;
                                        }
                                    case (int)ControlChar.RVI:
                                        {
                                            state = TaxiProtocolState.NAK_ERROR;
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                if (communicationMedium.InputEvent != null)
                                    communicationMedium.InputEvent.WaitOne(500);
                                else
                                    Thread.Sleep(50);
                            }
                            break;
                        }
                    case TaxiProtocolState.NAK_ERROR:
                        {
                            // Besides setting the flags, this raises TimeOutEvent. With an event
                            // sink it also posts INTERNAL_ERROR and returns without passing
                            // COMUNICATION_STOP.
                            mess_uart_broken = true;
                            ex = true;
                            state = TaxiProtocolState.SEND_EOT;
                            TimeOutEvent(this, new EventArgs());
                            if (eventCollection != null)
                            {
                                eventData eData;
                                eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                eData.param = "Operacja się nie udała";
                                eData.data = null;
                                eventCollection.Add(eData);
                                return;
                            }
                            break;
                        }
                    case TaxiProtocolState.RVI_ERROR:
                        {
                            break_comunication = true;
                            ex = true;
                            state = TaxiProtocolState.SEND_EOT;
                            break;
                        }
                    // EOT after an error or after the 60 second multiSend limit; WAIT_FOR_EOT then
                    // waits for the device's answer.
                    case TaxiProtocolState.SEND_EOT:
                        {
                            byte[] e = { (byte)ControlChar.EOT };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = TaxiProtocolState.WAIT_FOR_EOT;
                                timeoutStart = System.Environment.TickCount;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = TaxiProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case TaxiProtocolState.SEND_EOT_TIME_OUT:
                        {
                            byte[] e = { (byte)ControlChar.EOT };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = TaxiProtocolState.WAIT_FOR_EOT;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = TaxiProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case TaxiProtocolState.SEND_EOT_AND_STOP:
                        {
                            byte[] e = { (byte)ControlChar.EOT };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = TaxiProtocolState.COMUNICATION_STOP;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = TaxiProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case TaxiProtocolState.CONFIRM_EOT:
                        {
                            byte[] e = { (byte)ControlChar.EOT };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = TaxiProtocolState.COMUNICATION_STOP;
                                timeoutStart = System.Environment.TickCount;
                                breakComunicationEnd = true;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = TaxiProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case TaxiProtocolState.WAIT_FOR_EOT:
                        {
                            if (communicationMedium.BytesToRead > 0)
                            {
                                // In the taxi session ACK, not EOT, closes the exchange after EOT.
                                switch (communicationMedium.ReadByte())
                                {
                                    case (int)ControlChar.ACK:
                                        {
                                            state = TaxiProtocolState.COMUNICATION_STOP;
                                            breakComunicationEnd = true;
                                            break;
                                        }
                                    case (int)ControlChar.ENQ:
                                        {
                                            state = TaxiProtocolState.SEND_ACK;
                                            break;
                                        }
                                    case (int)ControlChar.WCK:
                                        {
                                            state = TaxiProtocolState.WAIT_WACK;
                                            timeoutStart = System.Environment.TickCount;
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                if (communicationMedium.InputEvent != null)
                                    communicationMedium.InputEvent.WaitOne(500);
                                else
                                    Thread.Sleep(50);
                            }
                            break;
                        }
                    // ACK answers an ENQ seen while waiting after EOT and leads into READ_PACKET.
                    case TaxiProtocolState.SEND_ACK:
                        {
                            byte[] e = { (byte)ControlChar.ACK };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = TaxiProtocolState.READ_PACKET;
                                ret = 0;
                                timeoutStart = System.Environment.TickCount;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = TaxiProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case TaxiProtocolState.SEND_NAK:
                        {
                            byte[] e = { (byte)ControlChar.NAK };
                            try
                            {
                                communicationMedium.Write(e, 0, 1);
                                state = TaxiProtocolState.READ_PACKET;
                                ret = 0;
                                timeoutStart = System.Environment.TickCount;
                            }
                            catch
                            {
                                ex = true;
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication port closed";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                                state = TaxiProtocolState.COMUNICATION_STOP;
                            }
                            break;
                        }
                    case TaxiProtocolState.READ_PACKET:
                        {
                            byte b;
                            bool loop = false;

                            if (stopTransmision)
                            {
                                state = TaxiProtocolState.SEND_EOT;
                            }
                            else
                            {
                                if (communicationMedium.BytesToRead > 0)
                                {
                                    while (communicationMedium.BytesToRead > 0)
                                    {
                                        b = (byte)communicationMedium.ReadByte();

                                        switch (ret)
                                        {
                                            case 0:
                                                {
                                                    // EOT ends the reading and sets
                                                    // GlobalSettings.startReadCount to -1.
                                                    if (b == (int)ControlChar.EOT)
                                                    {
                                                        GlobalSettings.startReadCount = -1;
                                                        state = TaxiProtocolState.COMUNICATION_STOP;
                                                        loop = true;
                                                    }
                                                    if (b == (int)ControlChar.STX)
                                                    {
                                                        lock (inputPacketSync)
                                                        {
                                                            inputPackets.Add(new IOPacketInput());
                                                            inputPackets[inputPackets.Count - 1].RawData.Add(b);
                                                            inputPackets[inputPackets.Count - 1].packetReady = false;
                                                            inputPacketAdded.Set();
                                                        }
                                                        ret++;
                                                    }
                                                    if (b == (int)ControlChar.WCK)
                                                    {
                                                        timeoutStart = System.Environment.TickCount;
                                                    }
                                                    break;
                                                }
                                            // Bytes are added to the first frame in the buffer,
                                            // which is created if the buffer is empty. ETX or ETB
                                            // completes it, because taxi frames carry their
                                            // checksum before ETX.
                                            case 1:
                                                {
                                                    lock (inputPacketSync)
                                                    {
                                                        if (inputPackets.Count == 0)
                                                            inputPackets.Add(new IOPacketInput());
                                                        inputPackets[0].RawData.Add(b);
                                                    }
                                                    if (b == (int)ControlChar.ETX || b == (int)ControlChar.ETB)
                                                    {
                                                        state = TaxiProtocolState.READ_PACKET_COMPLETE;
                                                        loop = true;
                                                    }
                                                    timeoutStart = System.Environment.TickCount;
                                                    break;
                                                }
                                            case 2:
                                                {
                                                    lock (inputPacketSync)
                                                    {
                                                        inputPackets[inputPackets.Count - 1].RawData.Add(b);
                                                    }
                                                    packetsLeft--;
                                                    if (packetsLeft <= 0)
                                                    {
                                                        state = TaxiProtocolState.READ_PACKET_COMPLETE;
                                                        loop = true;
                                                    }
                                                    timeoutStart = System.Environment.TickCount;
                                                    break;
                                                }
                                        }
                                        if (loop)
                                            break;
                                    }
                                }
                                else
                                {
                                    if (communicationMedium.InputEvent != null)
                                        communicationMedium.InputEvent.WaitOne(500);
                                    else
                                        Thread.Sleep(50);
                                }
                            }
                            break;
                        }
                    case TaxiProtocolState.READ_PACKET_COMPLETE:
                        {
                            // Marks the newest frame ready without any checksum check.
                            lock (inputPacketSync)
                            {
                                inputPackets[inputPackets.Count - 1].packetReady = true;
                                inputPackets[inputPackets.Count - 1].packetStatusChanged.Set();
                            }
                            // A "100" request whose DataID field reads 201, 202, 204, 207 or 208
                            // is repeated with its Start field increased by one, so Start 3
                            // becomes 4. Other requests end the session after one reply.
                            IOPacketOutput lastOutputPacket = outputPackets[outputPackets.Count - 1];
                            if (lastOutputPacket.PacketID == "100" &&
                                (lastOutputPacket.GetField("DataID").ToString() == "201" ||
                                 lastOutputPacket.GetField("DataID").ToString() == "202" ||
                                 lastOutputPacket.GetField("DataID").ToString() == "204" ||
                                 lastOutputPacket.GetField("DataID").ToString() == "208" ||
                                 lastOutputPacket.GetField("DataID").ToString() == "207"))
                            {
                                int start = Convert.ToInt32(lastOutputPacket.GetField("Start").ToString());
                                lastOutputPacket.UpdateField("Start", start + 1);
                                state = TaxiProtocolState.SEND_PACKET;
                            }
                            else
                                state = TaxiProtocolState.COMUNICATION_STOP;
                            // As in the cash register loop, the frame is parsed, removed and
                            // posted as DATA when an event sink is set.
                            if (eventCollection != null && !break_comunication)
                            {
                                eventData eData;
                                eData.eventType = CommunicationEvenType.DATA;
                                eData.data = ParseAndGetPacket(true, null, null);
                                eData.param = null;
                                if (eData.data != null)
                                    eventCollection.Add(eData);
                            }
                            break;
                        }
                    case TaxiProtocolState.COMUNICATION_STOP:
                        {
                            // Set on every stop, so with an event sink a run that gets this far
                            // always ends with an EOT event.
                            breakComunicationEnd = true;
                            if (!communicationMedium.isEthernet && !break_comunication)
                            {
                                communicationMedium.Close();
                            }

                            lock (inputPacketSync)
                            {
                                if (InputPacketsCount > 0)
                                {
                                    if (inputPackets[inputPackets.Count - 1].packetReady == false)
                                    {
                                        inputPackets[inputPackets.Count - 1].packetBreak = true;
                                        inputPackets[inputPackets.Count - 1].packetStatusChanged.Set();
                                    }
                                }
                            }

                            // Same timeout reporting as the cash register loop.
                            if (comunicationTimeout)
                            {
                                TimeOutEvent(this, new System.EventArgs());
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.INTERNAL_ERROR;
                                    eData.param = "Comunication TimeOut";
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                            }

                            if (!ex)
                            {
                                transmisionComplete = true;
                                TransmisionCompleteEvent(this, new EventArgs());
                            }

                            transmisionEnd = true;

                            if (mess_uart_broken)
                            {
                                PacketError(this, new EventArgs());
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.NAK;
                                    eData.param = null;
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                            }
                            if (break_comunication)
                            {
                                if (eventCollection != null)
                                {
                                    DataCollection errorPacket = ParseAndGetPacket(true, null, null);

                                    if (errorPacket != null && errorPacket.Get("ErrorCode").Value.ToString().ToUpper().Equals("4F"))
                                    {
                                        DataCollection finalizacja = new DataCollection();
                                        finalizacja.DataCollectionName = "S_";
                                        finalizacja.Clear();
                                        finalizacja.Add("TaskType", "#00");
                                        finalizacja.Add("DataPacketName", "E#00");
                                        finalizacja.Add("Task", 'E');
                                        finalizacja.Add("Type", 0);
                                        finalizacja.Add("Start", "");
                                        finalizacja.Add("Stop", "");
                                        finalizacja.Add("StartPacketType", "X_");
                                        finalizacja.Add("FrameIdType", "FrameR");
                                        i1 = 0;
                                        ClearOutputPackets();
                                        AddOutputPacket("X_", finalizacja);
                                        // The finalisation packet restarts the session from
                                        // SEND_SYN.
                                        if (!CreatePacket(outputPackets[0]))
                                            return;
                                        state = TaxiProtocolState.SEND_SYN;
                                        break;
                                    }

                                    if (!communicationMedium.isEthernet)
                                    {
                                        communicationMedium.Close();
                                    }

                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.ERROR_PACKET;
                                    eData.param = null;
                                    eData.data = errorPacket;
                                    eventCollection.Add(eData);
                                    return;
                                }
                            }
                            if (breakComunicationEnd)
                            {
                                if (eventCollection != null)
                                {
                                    eventData eData;
                                    eData.eventType = CommunicationEvenType.EOT;
                                    eData.param = null;
                                    eData.data = null;
                                    eventCollection.Add(eData);
                                    return;
                                }
                            }
                            return;
                        }
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Fiscal printer session. Each pass first drains waiting bytes into the local queue, then
        /// checks the timeout, then runs one state. SEND_PACKET writes frame i1, then either sends
        /// the next one straight away for type W or waits in READ_PACKET for a reply framed by ESC
        /// 'P' and ESC 0x5C. The medium must already be open. This loop does not use
        /// eventCollection or the input lock and leaves transmisionEnd unchanged.
        /// </summary>
        private void PrinterProtocolThread()
        {
            PrinterProtocolState state = PrinterProtocolState.SEND_PACKET;
            int ret = 0;
            int i1 = 0;
            LinkedList<byte> input = new LinkedList<byte>();
            int timeoutStart = System.Environment.TickCount;

            while (true)
            {
                // readCount caps a single drain at 1024 bytes, so the timeout check and the state
                // step still run while data streams in.
                int readCount = 0;
                while (communicationMedium.BytesToRead > 0)
                {
                    input.AddLast((byte)communicationMedium.ReadByte());
                    readCount++;
                    if (readCount > 1023)
                    {
                        break;
                    }
                }

                // A timeout stops the session; the medium is closed at once only in autodetection
                // mode.
                if (System.Environment.TickCount - timeoutStart > timeOut)
                {
                    comunicationTimeout = true;
                    state = PrinterProtocolState.COMUNICATION_STOP;
                    if (autodetectionMode)
                        communicationMedium.Close();
                }
                else
                {
                    comunicationTimeout = false;
                }

                switch (state)
                {
                    case PrinterProtocolState.SEND_PACKET:
                        {
                            if (i1 < outputPackets.Count)
                            {
                                byte[] packetRawData = outputPackets[i1].RawData.ToArray();
                                communicationMedium.Write(packetRawData, 0, packetRawData.Length);
                                // Type W frames expect no reply, so the next frame is written on
                                // the next pass.
                                if (outputPackets[i1].PacketType == "W")
                                    state = PrinterProtocolState.SEND_PACKET;
                                else
                                    state = PrinterProtocolState.READ_PACKET;
                                packetSended++;
                                i1++;
                            }
                            else
                            {
                                state = PrinterProtocolState.COMUNICATION_STOP;
                            }
                            // Each write restarts the timeout, and READ_PACKET restarts it again
                            // for every byte received inside a frame.
                            timeoutStart = System.Environment.TickCount;
                            break;
                        }
                    case PrinterProtocolState.READ_PACKET:
                        {
                            byte b;
                            bool loop = false;
                            if (input.Count > 0)
                            {
                                while (input.Count > 0)
                                {
                                    b = input.First.Value;
                                    input.RemoveFirst();
                                    // With ret 0 the loop looks for ESC. With 1 it needs 'P' to
                                    // start a frame, storing ESC and 'P' as the frame's first
                                    // bytes. With 2 it collects bytes up to ESC. With 3 it
                                    // finishes on 0x5C, or returns to 2 for any other byte, which
                                    // is kept as data.
                                    switch (ret)
                                    {
                                        case 0:
                                            if (b == (byte)ControlChar.ESC)
                                            {
                                                ret++;
                                            }
                                            break;
                                        case 1:
                                            if (b == (byte)'P')
                                            {
                                                inputPackets.Add(new IOPacketInput());
                                                inputPackets[inputPackets.Count - 1].RawData.Add((byte)ControlChar.ESC);
                                                inputPackets[inputPackets.Count - 1].RawData.Add(b);
                                                ret++;
                                            }
                                            break;
                                        case 2:
                                            inputPackets[inputPackets.Count - 1].RawData.Add(b);
                                            if (b == (byte)ControlChar.ESC)
                                            {
                                                ret++;
                                            }
                                            timeoutStart = System.Environment.TickCount;
                                            break;
                                        case 3:
                                            inputPackets[inputPackets.Count - 1].RawData.Add(b);
                                            // After the end marker the next queued frame is sent;
                                            // bytes still queued stay in input for the next read.
                                            if (b == 0x5C)
                                            {
                                                loop = true;
                                                state = PrinterProtocolState.SEND_PACKET;
                                            }
                                            else
                                            {
                                                ret--;
                                            }
                                            timeoutStart = System.Environment.TickCount;
                                            break;
                                    }
                                    if (loop)
                                        break;
                                }
                            }
                            break;
                        }
                    case PrinterProtocolState.COMUNICATION_STOP:
                        {
                            // Without a timeout the run counts as complete and the medium is
                            // closed; after a timeout TimeOutEvent is raised first.
                            // TransmisionCompleteEvent is raised in both cases.
                            if (!comunicationTimeout)
                            {
                                transmisionComplete = true;
                                communicationMedium.Close();
                            }
                            else
                                TimeOutEvent(this, new EventArgs());
                            TransmisionCompleteEvent(this, new EventArgs());
                            return;
                        }
                }
            }
        }

        /// <summary>
        /// Bit values of the numeric Flags text in packet definitions, shared by
        /// GetRawDataFromField and both decoders; "320" is RightJustify (64) plus StringTerminated
        /// (256). The encoder multiplies by 10, 100 or 1000 for Tens, Hundredths or Thousands, and
        /// the decoders divide by the same factor.
        /// </summary>
        private enum PacketFlags
        {
            odpldcNone = 0x00, //                 No flag
            odpldcShortDate = 0x01, //          Short date format
            odpldcHundredths = 0x02, //         We'll multiply the variable by 100
            odpldcThousands = 0x04, //          We'll multiply the variable by 1000
            odpldcSigned = 0x08, //             We'll add a sign before the variable
            odpldcZeroPadded = 0x0010, //         We'll add the '0' character before the variable
            odpldcLeftJustify = 0x0020, //        The variable will be justified to the left
            odpldcRightJustify = 0x0040, //        The variable will be justified to the right
            odpldcHex = 0x0080, //        The variable will be received as 'hex -> decimal'
            odpldcStringTerminated = 0x0100, //    The variable ends with a known ASCII character
            odpldcFitFieldToData = 0x0200, //        Fit the length of the field to the length of the data
            odpldcHidden = 0x0400, //        The value of the field is not sent
            /// <summary>
            /// GetRawDataFromField uses this bit as its fixed-field-size flag.
            /// </summary>
            odpldcAnotherFieldSize = 0x0800,
            odpldcUseRemainingData = 0x1000, //    Use remaining data (used for strings)
            odpldcBitsFlags = 0x2000, //         Indicate if the command is about setting or getting bits
            odpldcHUCurrency = 0x4000, //         Indicate if the command is about a currency field
            odpldcTens = 0x8000, //          We'll devide variable by 10
        }

        /// <summary>
        /// States of TaxiProtocolThread. NOT_USED has no case there and would end the thread
        /// through the default branch.
        /// </summary>
        private enum TaxiProtocolState
        {
            NOT_USED,
            SEND_SYN,
            WAIT_FOR_BEGIN_ACK,
            WAIT_FOR_ACK,
            SEND_PACKET,
            WAIT_WACK,
            NAK_ERROR,
            RVI_ERROR,
            SEND_EOT,
            SEND_EOT_TIME_OUT,
            SEND_EOT_AND_STOP,
            CONFIRM_EOT,
            WAIT_FOR_EOT,
            SEND_ACK,
            SEND_NAK,
            READ_PACKET,
            READ_PACKET_COMPLETE,
            COMUNICATION_STOP,
            WAIT_FOR_OUTPUT_PACKET
        }
        /// <summary>
        /// States of CashRegisterProtocolThread. They have the same names as the taxi states, with
        /// SEND_ENQ as the opening step.
        /// </summary>
        private enum ProtocolState
        {
            NOT_USED,
            SEND_ENQ,
            WAIT_FOR_BEGIN_ACK,
            WAIT_FOR_ACK,
            SEND_PACKET,
            WAIT_WACK,
            NAK_ERROR,
            RVI_ERROR,
            SEND_EOT,
            SEND_EOT_TIME_OUT,
            SEND_EOT_AND_STOP,
            CONFIRM_EOT,
            WAIT_FOR_EOT,
            SEND_ACK,
            SEND_NAK,
            READ_PACKET,
            READ_PACKET_COMPLETE,
            COMUNICATION_STOP,
            WAIT_FOR_OUTPUT_PACKET
        }
        /// <summary>
        /// States of PrinterProtocolThread; only SEND_PACKET, READ_PACKET and COMUNICATION_STOP
        /// have cases there.
        /// </summary>
        private enum PrinterProtocolState
        {
            NOT_USED,
            SEND_ENQ,
            SEND_PACKET,
            READ_PACKET,
            READ_PACKET_COMPLETE,
            COMUNICATION_STOP
        }
    }
}
