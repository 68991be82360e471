/*
 * A WPF progress window that runs one or more transfers with a device through a PacketServiceEvent
 * and buffers packets between the device side and an application-side feeder. AddStartPacket
 * queues transfers, and SendNextStartPacket starts them one at a time on the dispatcher thread;
 * each EOT from the device either starts the next queued transfer or ends the run. For sending,
 * DataFeeder fills a bounded queue that the ACK handler drains; for receiving, the DATA handler
 * fills the same queue and GetNextData drains it. A payload with null data marks the end of a
 * transmission. The shared m_TerminateReq event tells every waiting loop to stop. Log entries are
 * marshalled to the UI thread, where device errors open a retry/ignore/abort dialog and the final
 * status decides whether the window closes or stays open.
 */
using System;
using System.Threading;
using static ServiceApp.ControlsDataExchange;
using TypesLib;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ServiceApp.fiscalDeviceIO;
using System.Collections.Concurrent;
using static ServiceApp.PacketService;
using Direction = TypesLib.CommunicationDir;

namespace ServiceApp
{
    public partial class CommunicationProgressWindow : Window
    {
        /// <summary>
        /// Manual-reset flag that abort, NAK, internal error, user termination and the dialog's
        /// Abort set. Every wait loop polls it with a zero or short timeout so the loop can exit.
        /// SendNextStartPacket resets it when each new transfer begins.
        /// </summary>
        private ManualResetEvent m_TerminateReq = new ManualResetEvent(false);

        /// <summary>
        /// Signature used to re-invoke LocalCommunicationLogEvent on the dispatcher thread when a
        /// log entry arrives from another thread.
        /// </summary>
        public delegate void CommunicationLogEvent(LogItem data, DataCollection adnotationData);

        /// <summary>
        /// Callback type; the constructor stores one, together with its context object, in
        /// m_DataExchangeEvent.
        /// </summary>
        public delegate bool DataExchangeEvent(Object c);

        /// <summary>
        /// Text of the log entry that was selected when the context menu opened. The menu's
        /// mouse-down handler copies it to the system clipboard.
        /// </summary>
        string clipboard = "";

        /// <summary>
        /// Only IN is ever tested in this class, so OUT and OUT_DELETE both take the sending path
        /// and pass Direction.OUT to the device service.
        /// </summary>
        public enum CommunicationDir
        {
            IN,     // device->PC (Comm)
            OUT,    // PC->device (Comm)
            OUT_DELETE  // PC->device (Comm)
        }



        /// <summary>
        /// One queued transfer: the label shown above the progress bar, the start packet sent to
        /// the device, and the expected data packet count that sizes the progress bar (zero or less
        /// makes the bar indeterminate).
        /// </summary>
        private struct StartPacket
        {
            public string TransmisionType;
            public DataCollection StartPacketData;
            public Int64 ExceptedDataPacketCount;
        }

        #region Packet payload wrapper

        /// <summary>
        /// Queue element that lets a null DataCollection travel through the queues. An element
        /// whose data is null is read as end of transmission by both the ACK handler and
        /// GetNextData.
        /// </summary>
        private class ComunicationPayload
        {
            public DataCollection data;

            public ComunicationPayload()
            {

            }
        }

        #endregion

        /// <summary>
        /// True while no transfer is running, which lets the window close without aborting.
        /// SendNextStartPacket and the dialog's Ignore/Retry clear it; FormToClose and an
        /// error-free DONE set it again. The close handlers and EOT() test it.
        /// </summary>
        private bool formToClose = false;

        #region Log list control

        /// <summary>
        /// Log list control class
        /// </summary>
        public class LogItem
        {
            private LogEntryType m_EntryType;
            private string m_EntryInfo;

            /// <summary>
            /// Log type
            /// </summary>
            public enum LogEntryType
            {
                INFO,
                WARNING,
                ERROR,
                OK,
                /// <summary>
                /// DONE is never added to the list itself; LocalCommunicationLogEvent uses it only
                /// to trigger the final status check.
                /// </summary>
                DONE,
                /// <summary>
                /// Never added to the list; LocalCommunicationLogEvent sends it, with the device's
                /// packet, to the error decision dialog.
                /// </summary>
                ERROR_RECEIVED_FROM_DEVICE
            }

            #region XAML props

            /// <summary>
            /// PictureID in imageList
            /// </summary>
            public int PictureID
            {
                get;
                set;
            }

            public LogEntryType EntryType
            {
                get { return m_EntryType; }
            }

            public string EntryInfo
            {
                get { return m_EntryInfo; }
            }
            #endregion

            /// <param name="type">Log type</param>
            /// <param name="info">Log short description</param>
            public LogItem(LogEntryType type, string info)
            {
                m_EntryType = type;
                m_EntryInfo = info;

                // Types not listed here keep PictureID at its default 0, the same value INFO uses.
                switch (type)
                {
                    case (LogEntryType.ERROR):
                        PictureID = 2; break;
                    case (LogEntryType.INFO):
                        PictureID = 0; break;
                    case (LogEntryType.WARNING):
                        PictureID = 1; break;
                }
            }
            public override string ToString()
            {
                string sErrString = "";
                // Used as the text copied from the context menu. Types without a case get an empty
                // prefix, so their text begins with ": ".
                switch (EntryType)
                {
                    case (LogEntryType.ERROR):
                        sErrString = "Błąd"; break;
                    case (LogEntryType.INFO):
                        sErrString = "Informacja"; break;
                    case (LogEntryType.WARNING):
                        sErrString = "Ostrzeżenie"; break;
                }

                return sErrString + ": " + EntryInfo;
            }
        }

        #endregion

        /// <summary>
        /// Bounded to 100 entries and shared by both directions. When sending, DataFeeder adds and
        /// the ACK handler takes. When receiving, the DATA handler adds and GetNextData takes.
        /// </summary>
        private BlockingCollection<ComunicationPayload> m_CommunicationQueue = new BlockingCollection<ComunicationPayload>(new ConcurrentQueue<ComunicationPayload>(), 100);
        private DataExchangeEvent m_DataExchangeEvent = null;
        private Object m_EventHandler = null;
        /// <summary>
        /// The device protocol service. It reports every event through onCommunicationEvent, and
        /// the close handlers set it to null once they end the session.
        /// </summary>
        private PacketServiceEvent m_CommunicationWithDevice = null;

        /// <summary>
        /// Packets moved through the queue in the current transfer. SendNextStartPacket sets it to
        /// -1, so the first counted packet brings it to 0. While it is negative the label shows
        /// "0".
        /// </summary>
        private int m_ExchangedPacketCounter = 0;
        public int ExchangedPacketCounter
        {
            get { return m_ExchangedPacketCounter; }
        }
        /// <summary>
        /// Last payload with non-null data that the ACK handler gave to the device. The error
        /// dialog shows it, and Retry re-queues it.
        /// </summary>
        private ComunicationPayload m_LastSendedPacket = null;
        /// <summary>
        /// Start packet of the current transfer. Ignore and Retry send it again to restart the
        /// device session.
        /// </summary>
        private DataCollection m_LastSendedStartPacket = null;

        /// <summary>
        /// Checked before the main queue on every ACK, so a packet the user chose to retry is sent
        /// before any new data.
        /// </summary>
        private BlockingCollection<ComunicationPayload> m_PacketsToRetry = new BlockingCollection<ComunicationPayload>(new ConcurrentQueue<ComunicationPayload>(), 100);
        /// <summary>
        /// Set when the device reports an error packet.
        /// </summary>
        private AutoResetEvent m_ignoreNextEot = new AutoResetEvent(false);

        /// <summary>
        /// Changes WPF controls, so it must be set on the dispatcher thread. Example: setting 250
        /// gives the bar a maximum of 250, shows "250" and the divider, and makes the bar
        /// determinate. Setting 0 or a negative value makes the bar indeterminate and hides the
        /// total.
        /// </summary>
        public int ExceptedPacketCount
        {
            set
            {
                m_ExceptedPacketCount = value;

                if (m_ExceptedPacketCount > 0)
                {
                    ProgressLabelPacketCountTotal.Content = m_ExceptedPacketCount.ToString();
                    ProgressLabelPacketCountTotal.Visibility = Visibility.Visible;
                    ProgressDividerChar.Visibility = Visibility.Visible;

                    ProgressBarSend.Maximum = m_ExceptedPacketCount;
                    ProgressBarSend.Value = m_ExchangedPacketCounter;

                    ProgressBarSend.IsIndeterminate = false;
                }
                else
                {
                    ProgressBarSend.IsIndeterminate = true;
                    ProgressLabelPacketCountTotal.Visibility = Visibility.Hidden;
                    ProgressDividerChar.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Its Tick handler refreshes the progress display through updateInfo_Tick.
        /// </summary>
        private DispatcherTimer m_Timer = new DispatcherTimer();

        /// <summary>
        /// Baseline for the speed label: the counter value and the tick count at the first refresh
        /// of a transfer. A tick count of -1 means no baseline has been stored yet.
        /// </summary>
        private Int32 m_PrevPacketCounter = -1;
        private Int64 m_PrevPacketCOunterStoreTickCount = -1;

        /// <summary>
        /// Tick count of the last UI refresh that onCommunicationEvent triggered. It limits those
        /// refreshes to one per 50 ms.
        /// </summary>
        private Int32 prevCommunicationEventTickCount = -1;

        #region Communication queue
        /// <summary>
        /// Transfers waiting to start, up to 100. Add blocks when the queue is full.
        /// </summary>
        private BlockingCollection<StartPacket> m_StartPacketQueue = new BlockingCollection<StartPacket>(new ConcurrentQueue<StartPacket>(), 100);
        /// <summary>
        /// Signalled when no transfer is running. StartCommunication starts a transfer only while
        /// it is signalled; SendNextStartPacket resets it, and FormToClose sets it.
        /// </summary>
        private ManualResetEvent mCommunicationIsNotPending = new ManualResetEvent(true);
        /// <summary>
        /// Guards StartCommunication's test-and-reset of the pending event against FormToClose
        /// setting it at the same time.
        /// </summary>
        private Mutex mCommunicationPendingInfo = new Mutex();
        #endregion

        private DataCollection m_startPacket;
        /// <summary>
        /// Built from the same packet list and medium as the PacketServiceEvent.
        /// </summary>
        private FiscalDeviceCommunication m_FiscalDeviceCommunication;

        private Int32 m_ReceivedPacketCount;
        private Int32 m_ExceptedPacketCount;

        private CommunicationDir m_CommunicationDir;
        private MainWindow mainWindow;
        /// <summary>
        /// Lookup table of device error codes that the two ErrorCodeTo methods use.
        /// </summary>
        private List<ErrorCode> m_deviceErrorsList;
        /// <summary>
        /// eventContext must be a non-null CommunicationContext; otherwise the cast or the .value
        /// access throws. No transfer starts here: callers add start packets with AddStartPacket,
        /// and the window shows itself on the first refresh.
        /// </summary>
        public CommunicationProgressWindow(CommunicationDir communicationDir, DataExchangeEvent eventH, Object eventContext, Dictionary<string, Packet> packetList, ICommunicationMedium commMedium, List<ErrorCode> deviceErrorsList, MainWindow mWindow)
        {            
            this.InitializeComponent();

            this.mainWindow = mWindow;
            #region Init labels
            TransferedPacketCounter.Content = Properties.Resources.TransferedPacketCounter;
            TransferedPacketSpeed.Content = Properties.Resources.TransferedPacketSpeed;
            packets.Content = Properties.Resources.packets;
            CloseButton.Content = Properties.Resources.Close;
            #endregion

            // Lets the window close normally until the first transfer starts.
            formToClose = true;

            m_CommunicationDir = communicationDir;

            m_ReceivedPacketCount = 0;

            m_DataExchangeEvent = eventH;
            m_EventHandler = eventContext;

            m_deviceErrorsList = deviceErrorsList;

            string sEventContext = "";
            // The name of the context's data collection becomes the label passed to
            // PacketServiceEvent; without a value the label is empty.
            if (((CommunicationContext)eventContext).value != null)
            {
                sEventContext = string.Format("{0}", ((CommunicationContext)eventContext).value.DataCollectionName);
            }

            m_FiscalDeviceCommunication = new FiscalDeviceCommunication(packetList);
            m_FiscalDeviceCommunication.SetCommunicationMedium(commMedium);

            // The TaxiProtocol setting chooses the device type the packet service talks to. EOT()
            // checks the same setting when it waits for completion.
            if (!Properties.Settings.Default.TaxiProtocol)
                m_CommunicationWithDevice = new PacketServiceEvent(packetList, commMedium,  DeviceType.CashRegister, sEventContext);
            else
                m_CommunicationWithDevice = new PacketServiceEvent(packetList, commMedium,  DeviceType.Taxi, sEventContext);

            // Device events can arrive off the dispatcher thread, which is why the handlers below
            // marshal UI work through the Dispatcher.
            m_CommunicationWithDevice.CommunicationEvent = onCommunicationEvent;
         
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
        }

        private void m_Timer_Tick(object sender, EventArgs e)
        {
            updateInfo_Tick();
        }

        /// <summary>
        /// The main window stays disabled while this window is showing a transfer and is enabled
        /// again on every close path.
        /// </summary>
        private void enableMainWindow(bool enable)
        {
            this.mainWindow.enableWindow(enable);
        }

        private delegate void updateInfo_TickDelegate();

        /// <summary>
        /// Must run on the dispatcher thread. The first call shows the window and disables the main
        /// window. Any exception from Show is swallowed so that the counters still update.
        /// </summary>
        private void updateInfo_Tick()
        {
            try
            {
                if (this.Visibility != System.Windows.Visibility.Visible)
                {
                    enableMainWindow(false);
                    this.Show();
                }
            }
            catch { }

            // Sets the bar's value only while the counter is within Maximum; if the counter goes
            // past it, the bar stays where it is.
            if (ProgressBarSend.Maximum >= m_ExchangedPacketCounter)
                ProgressBarSend.Value = m_ExchangedPacketCounter;
            ProgressLabelPacketCount.Content = m_ExchangedPacketCounter >= 0 ? m_ExchangedPacketCounter.ToString() : "0";

            // Packets per second since the baseline. Example: baseline counter 10 at tick 1000 and
            // counter 30 at tick 3000 gives (30-10)/(3000-1000)*1000 = 10.00. With no new packets
            // and no elapsed time the result is NaN, which is shown as 0.00.
            if( m_PrevPacketCOunterStoreTickCount > 0 )
            {
                Double packetSpeed = Math.Round((Double)(m_ExchangedPacketCounter - m_PrevPacketCounter) / (Environment.TickCount - m_PrevPacketCOunterStoreTickCount) * 1000, 2);
                if (Double.IsNaN(packetSpeed)) packetSpeed = 0;
                ProgressLabelPacketSpeed.Content = packetSpeed.ToString("0.00");
            }

            // The baseline is stored only once per transfer, so the speed is the average over the
            // whole transfer, not a recent rate.
            if( m_PrevPacketCOunterStoreTickCount == -1 )
            {
                m_PrevPacketCounter = m_ExchangedPacketCounter;
                m_PrevPacketCOunterStoreTickCount = Environment.TickCount;
            }
        }

        /// <summary>
        /// Codes of 8 characters lose their leading zeros before lookup. Example: "0000012A"
        /// becomes "12A" and matches the entry whose Code is "12Ah", which gives "description
        /// (12A)". Without a match, the (possibly trimmed) code is returned as it is.
        /// </summary>
        private string ErrorCodeToString(string errorCode)
        {
            #region Txtart packet backward compatibility hack (cut leading zeros in problem with Txtart packet)
            if (errorCode.Length == 8)
            {
                errorCode = errorCode.TrimStart('0');
            }
            #endregion

            for (int i = 0; i < m_deviceErrorsList.Count; i++)
            {
                if (m_deviceErrorsList[i].Code == errorCode + "h")
                    return m_deviceErrorsList[i].Description + " (" + errorCode + ")";
            }

            return errorCode;
        }

        /// <summary>
        /// Uses the same trimming and matching as ErrorCodeToString, but returns the entry's
        /// additional description, or an empty string when nothing matches.
        /// </summary>
        private string ErrorCodeToAdditionalDescription(string errorCode)
        {
            #region Txtart packet backward compatibility hack (cut leading zeros in problem with Txtart packet)
            if (errorCode.Length == 8)
            {
                errorCode = errorCode.TrimStart('0');
            }
            #endregion

            for (int i = 0; i < m_deviceErrorsList.Count; i++)
            {
                if (m_deviceErrorsList[i].Code == errorCode + "h")
                    return m_deviceErrorsList[i].AdditionalDescription;
            }

            return "";
        }

        /// <summary>
        /// Handler for PacketServiceEvent. Only the ACK branch returns data, namely the next packet
        /// to send; every other branch returns null. It can block for up to about a minute while it
        /// waits on the queues.
        /// </summary>
        public DataCollection onCommunicationEvent(Object sender, CommunicationEvenType eventType, DataCollection data, string param)
        {
            #region Notify this window about changes in communication status

            // The first event only records the time. Later events refresh the UI synchronously on
            // the dispatcher when more than 50 ms have passed since the last refresh.
            if( prevCommunicationEventTickCount == -1)
            {
                prevCommunicationEventTickCount = Environment.TickCount;
            }
            else if( Math.Abs(Environment.TickCount - prevCommunicationEventTickCount) > 50 )
            {
                this.Dispatcher.Invoke(new updateInfo_TickDelegate(this.updateInfo_Tick));
                prevCommunicationEventTickCount = Environment.TickCount;
            }
            #endregion
            
            ComunicationPayload queueData;
            ComunicationPayload packet;

            switch (eventType)
            {
                case (CommunicationEvenType.ACK):
                    // The device wants the next outgoing packet. There are up to 600 attempts,
                    // each waiting 100 ms on the main queue, so about 60 s pass before
                    // SenderFeederTimeout is logged.
                    for (int j = 0; j < 100 * 6; j++)
                    {
                        if (m_TerminateReq.WaitOne(0))
                            return null; // END_OF_TRANSMISION

                        // Drains the retry queue first, without waiting. A null element, queued
                        // when Retry had no last packet, is skipped. The first real element is
                        // returned, and its null data, if any, ends the transmission.
                        while( true )
                        {
                            if( m_PacketsToRetry.TryTake(out queueData, 0))
                            {
                                if( queueData != null )
                                {
                                    if (queueData.data != null)
                                        m_LastSendedPacket = queueData;
                                    return queueData.data;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }

                        // Each element taken here is counted. An element whose data is null is an
                        // end marker from DataFeeder or EOT(); returning null ends the exchange,
                        // and that element does not replace m_LastSendedPacket.
                        if (m_CommunicationQueue.TryTake(out queueData, 100))
                        {
                            if (queueData != null)
                            {
                                m_ExchangedPacketCounter++;
                            }

                            if (queueData.data != null)
                                m_LastSendedPacket = queueData;

                            if (queueData == null)
                                return null; // END_OF_TRANSMISION

                            return queueData.data;
                        }
                    }
                    LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.ERROR, Properties.Resources.SenderFeederTimeout), null);
                    return null;

                // Incoming packet from the device. It is queued for GetNextData with up to 600
                // tries of 100 ms each. DoEvents pumps WinForms messages between tries. Null data
                // is still queued, as an end marker, but it is not counted.
                case (CommunicationEvenType.DATA):

                    packet = new ComunicationPayload();
                    packet.data = data;

                    for (int j = 0; j < 100 * 6; j++)
                    {
                        // On termination the device service is stopped as well, so it sends
                        // nothing more.
                        if(m_TerminateReq.WaitOne(0))
                        {
                            if (m_CommunicationWithDevice != null)
                            {
                                m_CommunicationWithDevice.TerminateCommunication();
                            }
                            return null; // TRANSMISION_TERMINATED
                        }

                        if (m_CommunicationQueue.TryAdd(packet, 100))
                        {
                            if (data != null)
                            {
                                m_ExchangedPacketCounter++;
                            }

                            return null;
                        }
                        System.Windows.Forms.Application.DoEvents();
                    }
                    LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.ERROR, Properties.Resources.SendTimeout), null);
                    return null;

                // A queued start packet begins the next transfer in the same window. Otherwise the
                // run is finished: DONE triggers the status check and the window is marked
                // closable. When receiving, an end marker lets GetNextData report
                // END_OF_TRANSMISION. When sending, leftover queued payloads are discarded until a
                // 100 ms take times out.
                case CommunicationEvenType.EOT:
                    if (m_StartPacketQueue.Count > 0)
                    {
                        SendNextStartPacket();
                    }
                    else
                    {
                        LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.DONE, ""), null);
                        FormToClose();

                        if (m_CommunicationDir == CommunicationDir.IN)
                        {
                            ComunicationPayload eofInfo = new ComunicationPayload();
                            eofInfo.data = null;

                            if (!m_CommunicationQueue.TryAdd(eofInfo, 10000))
                            {
                                LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.ERROR, Properties.Resources.FifoOverloaded), null);
                            }
                        }
                        else
                        {
                            while (m_CommunicationQueue.TryTake(out queueData, 100))
                            {
                            }
                        }
                    }
                    break;

                // The device rejected a packet with an error code. The session is ended first,
                // then the log path opens the decision dialog with the device's packet. The dialog
                // may restart the session.
                case (CommunicationEvenType.ERROR_PACKET):
                    m_ignoreNextEot.Set();
                    m_CommunicationWithDevice.EndOfCommunication();
                    LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.ERROR_RECEIVED_FROM_DEVICE, ""), data);
                    break;

                // The param text is quoted in the log, and termination stops every waiting loop.
                case (CommunicationEvenType.INTERNAL_ERROR):
                    m_CommunicationWithDevice.EndOfCommunication();
                    LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.ERROR, Properties.Resources.InternalError + "'" + param + "'"), null);
                    m_TerminateReq.Set();
                    FormToClose();
                    break;

                case (CommunicationEvenType.NAK):
                    LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.ERROR, Properties.Resources.PacketRejected), null);
                    m_TerminateReq.Set();
                    FormToClose();
                    break;

                // User cancellation also queues an end marker, waiting up to 10 s. Whichever side
                // reads the queue then sees end of transmission instead of waiting for data.
                case (CommunicationEvenType.TERMINATED):
                    LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.WARNING, Properties.Resources.CanceledByUser), null);
                    m_TerminateReq.Set();
                    FormToClose();
                    
                    // Terminate data feeder
                    ComunicationPayload eofInfo2 = new ComunicationPayload();
                    eofInfo2.data = null;
                    if (!m_CommunicationQueue.TryAdd(eofInfo2, 10000))
                    {
                        LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.ERROR, Properties.Resources.FifoOverloaded), null);
                    }

                    break;

                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Add blocks once 100 transfers are pending. When an immediate start is requested but a
        /// transfer is already running, StartCommunication does nothing, and the packet waits for
        /// the EOT handler to start it.
        /// </summary>
        public void AddStartPacket(string transmisionName, DataCollection startPacket, bool startCommunitationImidetly, Int32 exceptetPacketCount)
        {
            StartPacket p = new StartPacket();

            p.TransmisionType = transmisionName;
            p.StartPacketData = startPacket;

            p.ExceptedDataPacketCount = exceptetPacketCount;

            m_StartPacketQueue.Add(p);

            if (startCommunitationImidetly)
            {
                StartCommunication();
            }
        }

        /// <summary>
        /// Starts the next queued transfer only if none is pending, waiting 10 ms for the pending
        /// event. Otherwise it leaves the packet queued for the EOT handler.
        /// </summary>
        public void StartCommunication()
        {
            // Two phase wait -> wait() and wait()
            mCommunicationPendingInfo.WaitOne(500); // Wait for other thread pending info
            if (mCommunicationIsNotPending.WaitOne(10)) // Wait for other communication closing
            {
                // The transfer is marked pending before SendNextStartPacket, which may only post
                // itself to the dispatcher. A second caller holding the mutex then sees it as
                // busy.
                mCommunicationIsNotPending.Reset();
                SendNextStartPacket();
            }
            mCommunicationPendingInfo.ReleaseMutex();
        }

        private delegate void SendNextStartPacketFromOtherThread();

        /// <summary>
        /// Expects at least one queued start packet; Take would otherwise block the dispatcher
        /// thread. A call from another thread posts itself with BeginInvoke and returns at once, so
        /// the start happens later on the UI thread.
        /// </summary>
        private void SendNextStartPacket()
        {
            if ((Dispatcher.Thread != System.Threading.Thread.CurrentThread))
            {
                Dispatcher.BeginInvoke(new SendNextStartPacketFromOtherThread(SendNextStartPacket), null);
            }
            else
            {
                StartPacket p = m_StartPacketQueue.Take();

                formToClose = false;

                m_startPacket = p.StartPacketData;
                m_LastSendedStartPacket = p.StartPacketData;

                m_ExchangedPacketCounter = 0;

                ProgressLabelWhat.Content = p.TransmisionType;

                ProgressBarSend.IsIndeterminate = true;
                ProgressLabelPacketCountTotal.Visibility = Visibility.Hidden;
                ProgressDividerChar.Visibility = Visibility.Hidden;

                m_TerminateReq.Reset();

                if (m_CommunicationDir == CommunicationDir.IN)
                {
                    // The start packet must contain a "DataPacketName" field; its value is logged
                    // as the transfer's name.
                    LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.INFO, Properties.Resources.Receiving + ": " + m_startPacket.Get("DataPacketName").Value), null);
                    m_CommunicationWithDevice.StartCommunication(m_startPacket, Direction.IN);
                    ProgressLabelDirection.Content = Properties.Resources.Receiving;
                }
                else
                {
                    LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.INFO, Properties.Resources.Sending + ": " + m_startPacket.Get("DataPacketName").Value), null);
                    m_CommunicationWithDevice.StartCommunication(m_startPacket, Direction.OUT);
                    ProgressLabelDirection.Content = Properties.Resources.Sending;
                }

                // Resets the progress state for the new transfer. The -1 baseline makes the next
                // refresh store a fresh speed baseline.
                ProgressBarSend.Value = 0;

                m_PrevPacketCOunterStoreTickCount = -1;
                m_ExchangedPacketCounter = -1;
                m_PrevPacketCounter = -1;

                // Narrows the stored Int64 to Int32 and lets the property setter configure the
                // bar.
                ExceptedPacketCount = (Int32)p.ExceptedDataPacketCount;

                // Reset again here because the EOT handler reaches this method directly, without
                // going through StartCommunication.
                mCommunicationIsNotPending.Reset();
                // The immediate refresh also shows the window when the first transfer starts.
                updateInfo_Tick();
            }
        }

        public delegate void PrepareFormToClose();

        /// <summary>
        /// Marks no transfer pending under the mutex, so StartCommunication can start another. It
        /// then sets formToClose on the UI thread, re-invoking itself synchronously when called
        /// from another thread. That inner call sets the manual-reset event again, which changes
        /// nothing.
        /// </summary>
        private void FormToClose()
        {
            mCommunicationPendingInfo.WaitOne(500); 
            mCommunicationIsNotPending.Set();
            mCommunicationPendingInfo.ReleaseMutex();

            if (Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                Dispatcher.Invoke(new PrepareFormToClose(FormToClose));
            }
            else
            {
                formToClose = true;
            }
        }

        public enum CommunicationFeedResult
        {
            WAIT_FOR_DATA,              // 0 no data available. Wait some time per feed again
            DATA,                       // 1 data available, data are in out_Data param
            END_OF_TRANSMISION,         // 2 there is no additional data for transmision.
            FIFO_OVERFLOW,              // 3 The sendder is very fast but communication not... then FIFO overflow happend and data must be feeded latter or lost....
            TRANSMISION_TERMINATED      // 4 This means that transmision of data Was terminated by the main thread.
        }

        /// <summary>
        /// Reader side when receiving from the device; it returns within a few milliseconds. It
        /// only ever returns WAIT_FOR_DATA, DATA or END_OF_TRANSMISION. An empty queue gives END
        /// when termination was requested and WAIT_FOR_DATA otherwise.
        /// </summary>
        public CommunicationFeedResult GetNextData(out DataCollection out_Data)
        {
            ComunicationPayload packet;

            if (!m_CommunicationQueue.TryTake(out packet, 1)) // we must return ASAP if queue is empty
            {
                if (m_TerminateReq.WaitOne(1))
                {
                    out_Data = null;
                    return CommunicationFeedResult.END_OF_TRANSMISION;
                }
                else
                {
                    out_Data = null;
                    return CommunicationFeedResult.WAIT_FOR_DATA;
                }
            }
            else
            {
                // A queued null element or an element with null data both count as the end marker.
                if (packet == null)
                {
                    out_Data = null;
                }
                else
                {
                    out_Data = packet.data;
                }

                if (out_Data == null)
                {
                    return CommunicationFeedResult.END_OF_TRANSMISION;
                }
                else
                {
                    return CommunicationFeedResult.DATA;
                }
            }
        }

        /// <summary>
        /// Writer side when sending to the device. It returns TRANSMISION_TERMINATED after a
        /// termination request. Otherwise the data is cleaned and queued with a 1 ms wait;
        /// FIFO_OVERFLOW tells the caller to feed the same data again later.
        /// </summary>
        public CommunicationFeedResult DataFeeder(DataCollection data, bool GetNextStartPacket)
        {
            if (m_TerminateReq.WaitOne(0))
                return CommunicationFeedResult.TRANSMISION_TERMINATED;

            ComunicationPayload packet = new ComunicationPayload();

            if (data != null)
                data.CleanDBNulls();

            packet.data = data;

            // 01. Dla startowego pakietu z PDA

            if (GetNextStartPacket && m_CommunicationQueue.Count > m_CommunicationQueue.BoundedCapacity - 3)
            {
                // przepełniła się kolejka FIFO (albo za szybko dodano składową albo pojedyncza składowa ma rozmiar tej kolejki ;) )
                return CommunicationFeedResult.FIFO_OVERFLOW;
            }

            // This path adds two elements, so the check above keeps three slots free: with 98 of
            // 100 queued it reports overflow, with 97 it proceeds. The end marker goes first, so
            // the ACK handler closes the current device exchange before this packet, which the
            // next exchange takes.
            if (GetNextStartPacket)
            {
                ComunicationPayload nextStartPacket = new ComunicationPayload();
                nextStartPacket.data = null;

                m_CommunicationQueue.TryAdd(nextStartPacket, 1000);
                m_CommunicationQueue.TryAdd(packet, 1000);

                return CommunicationFeedResult.DATA;
            }

            if (!m_CommunicationQueue.TryAdd(packet, 1))
            {
                return CommunicationFeedResult.FIFO_OVERFLOW;
            }

            return CommunicationFeedResult.DATA;
        }

        /// <summary>
        /// Called by the feeder when it has no more data; it must run on the dispatcher thread. It
        /// waits until both queues are empty, pumping the dispatcher at Background priority so that
        /// UI work queued at higher priority runs. It then queues the end marker and waits for the
        /// run to become closable. A termination request breaks out of each wait.
        /// </summary>
        public void EOT()
        {
            ComunicationPayload eofInfo = new ComunicationPayload();
            eofInfo.data = null;

            while (m_StartPacketQueue.Count > 0 || m_CommunicationQueue.Count > 0)
            {
                if (m_TerminateReq.WaitOne(100))
                {
                    break;
                }

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, 
                    new System.Threading.ThreadStart(delegate { }));
            }

            while (!m_CommunicationQueue.TryAdd(eofInfo, 100))
            {
                if (m_TerminateReq.WaitOne(100))
                {
                    break;
                }

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, 
                    new System.Threading.ThreadStart(delegate { }));
            }

            Thread.Sleep(10); // let thread terminate

            // Under the taxi protocol this loop marks the run closable itself, without waiting.
            // Otherwise it waits until the EOT handler or a DONE without errors sets formToClose
            // and no start packets remain.
            while (!formToClose || m_StartPacketQueue.Count > 0)
            {
                if (Properties.Settings.Default.TaxiProtocol)
                {
                    if (m_TerminateReq.WaitOne(0))
                    {
                        break;
                    }

                    FormToClose();
                }
                else
                {
                    if (m_TerminateReq.WaitOne(10))
                    {
                        break;
                    }

                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(delegate { }));
                }
            }

            if (m_CommunicationWithDevice != null)
            {
                m_CommunicationWithDevice.EndOfCommunication();
            }

            ProgressBarSend.Visibility = Visibility.Hidden;
            Log.ScrollIntoView(Log.Items[Log.Items.Count - 1]);

            // Any ERROR or WARNING in the log leaves the window open so the user can read it. The
            // user then closes it through the Close button or Escape.
            for (int i = 0; i < Log.Items.Count; i++)
            {
                if(((LogItem)(Log.Items[i])).EntryType == LogItem.LogEntryType.ERROR)
                {
                    return;
                }

                if (((LogItem)(Log.Items[i])).EntryType == LogItem.LogEntryType.WARNING)
                {
                    return;
                }
            }

            if (m_CommunicationWithDevice != null)
            {
                m_CommunicationWithDevice.Dispose();
            }

            enableMainWindow(true);
            this.Close();
        }

        /// <summary>
        /// Stops the device service, then sets the terminate flag so every waiting loop exits, and
        /// marks the window closable.
        /// </summary>
        public void Abort()
        {
            m_CommunicationWithDevice.TerminateCommunication();
            
            m_TerminateReq.Set();
            FormToClose();
        }

        /// <summary>
        /// <para>Show a decision Window and if needed push an event to retry / ignore / abort sending packet</para>
        /// </summary>
        private void OnCommunicationError(DataCollection data)
        {
            // Logging the ERROR first makes the later DONE status check count this failure. The
            // code must be read from the packet's "ErrorCode" field. An 8-character code sets the
            // dialog's final argument.
            LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.ERROR, 
             ErrorCodeToString(data.Get("ErrorCode").Value.ToString())), null);

            #region Find packet which contains error
            FormShowErrorAtPacket errInfo = new FormShowErrorAtPacket(ErrorCodeToString(data.Get("ErrorCode").Value.ToString()), 
                ErrorCodeToAdditionalDescription(data.Get("ErrorCode").Value.ToString()),
                (m_LastSendedPacket == null) ? null : m_LastSendedPacket.data, 
                data.Get("ErrorCode").Value.ToString().Length == 8);
            errInfo.TopMost = true;

            // The dialog is a WinForms form shown modally on the UI thread. Results other than the
            // three handled here leave the session ended without a restart.
            switch (errInfo.ShowDialog())
            {
                // Ignore restarts the same transfer from its start packet, and the packet the
                // device rejected is not sent again.
                case (System.Windows.Forms.DialogResult.Ignore):
                    formToClose = false;

                    LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.WARNING, Properties.Resources.Ignore), null);

                    if (m_CommunicationDir == CommunicationDir.IN)
                    { 
                       m_CommunicationWithDevice.StartCommunication(m_LastSendedStartPacket, Direction.IN);
                    }
                    else
                    {
                       m_CommunicationWithDevice.StartCommunication(m_LastSendedStartPacket, Direction.OUT);
                    }
                    break;

                // Retry queues the last sent packet so the ACK handler returns it first after the
                // restart. If it cannot be queued within 10 s, the run is terminated instead.
                case (System.Windows.Forms.DialogResult.Retry):
                    formToClose = false;
                    LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.INFO, Properties.Resources.Retry), null);
                    if (m_PacketsToRetry.TryAdd(m_LastSendedPacket, 10000))
                    {
                        if (m_CommunicationDir == CommunicationDir.IN)
                        {
                            m_CommunicationWithDevice.StartCommunication(m_LastSendedStartPacket, Direction.IN);
                        }
                        else
                        {
                            m_CommunicationWithDevice.StartCommunication(m_LastSendedStartPacket, Direction.OUT);
                        }
                    }
                    else
                    {
                        m_TerminateReq.Set();
                        FormToClose();
                    }
                    break;

                // Abort terminates the run and runs the final status check. When receiving, it
                // also queues an end marker, waiting up to 5 s, so GetNextData stops.
                case (System.Windows.Forms.DialogResult.Abort):
                    m_TerminateReq.Set();
                    FormToClose();
                    LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.DONE, ""), null);

                    if (m_CommunicationDir == CommunicationDir.IN)
                    {
                        ComunicationPayload queueEnd = new ComunicationPayload();
                        queueEnd.data = null;

                        if (!m_CommunicationQueue.TryAdd(queueEnd, 5000))
                        {
                            LocalCommunicationLogEvent(new LogItem(LogItem.LogEntryType.ERROR, Properties.Resources.FifoOverloaded), null);
                        }
                    }

                    break;
            }
            #endregion
            
        }

        /// <summary>
        /// Calls from other threads are re-invoked synchronously, so the caller waits for the whole
        /// handling, including any modal dialog it opens. The UI is refreshed before and after the
        /// entry is handled.
        /// </summary>
        private void LocalCommunicationLogEvent(LogItem data, DataCollection adnotationData)
        {
            #region Log event thread hack
            if ((Dispatcher.Thread != System.Threading.Thread.CurrentThread))
            {
                Dispatcher.Invoke(new CommunicationLogEvent(LocalCommunicationLogEvent), data, adnotationData);
            }
            else
            {
                updateInfo_Tick();
                #endregion

                switch (data.EntryType)
                {
                    #region Error received from device
                    case (LogItem.LogEntryType.ERROR_RECEIVED_FROM_DEVICE):
                        OnCommunicationError(adnotationData);
                        break;
                    #endregion

                    #region overall operation status ok/failed
                    case (LogItem.LogEntryType.ERROR):
                    case (LogItem.LogEntryType.DONE):

                        // An ERROR entry is added before the count, so it counts itself. DONE is
                        // not added, so it only triggers the count.
                        if( data.EntryType == LogItem.LogEntryType.ERROR )
                        {
                            LogContainer.IsExpanded = true;
                            Log.Items.Add(data);
                        }

                        // Get state form log list
                        int error_count = 0;
                        int warning_count = 0;
                        for (int i = 0; i < Log.Items.Count; i++)
                        {
                            if (((LogItem)Log.Items[i]).EntryType == LogItem.LogEntryType.ERROR)
                                error_count++;
                            if (((LogItem)Log.Items[i]).EntryType == LogItem.LogEntryType.WARNING)
                                warning_count++;
                        }

                        // The check runs for every ERROR as well as for DONE. When errors or
                        // warnings exist, the window is made topmost and ShowDialog is tried, with
                        // its exceptions swallowed. Only DONE adds the summary line.
                        if (error_count > 0)
                        {
                            if(data.EntryType == LogItem.LogEntryType.DONE)
                            {
                                Log.Items.Add(new LogItem(LogItem.LogEntryType.WARNING, Properties.Resources.CommunicationWithError));
                            }
                            try
                            {
                                Topmost = true;
                                this.ShowDialog();
                            }
                            catch { }
                        }
                        else if( warning_count > 0 )
                        {
                            if (data.EntryType == LogItem.LogEntryType.DONE)
                            {
                                Log.Items.Add(new LogItem(LogItem.LogEntryType.ERROR, Properties.Resources.CommunicationWithWarning));
                            }
                            try
                            {
                                Topmost = true;
                                this.ShowDialog();
                            }
                            catch { }
                        }
                        else
                        {
                            // No errors or warnings: the summary reports the processed packet
                            // count, and the window becomes closable.
                            Log.Items.Add(new LogItem(LogItem.LogEntryType.OK, Properties.Resources.CommunicationNoError + ", " + Properties.Resources.Processed + ": " + m_ExchangedPacketCounter + Properties.Resources.Packet));
                            formToClose = true;
                        }
                        break;
                    #endregion

                    #region Concrete operation informations
                    case (LogItem.LogEntryType.WARNING):
                        LogContainer.IsExpanded = true;
                        Log.Items.Add(data);
                        break;

                    default:
                        Log.Items.Add(data);
                        break;
                    #endregion
                }

                #region Notify view about changes
                updateInfo_Tick();
            }
            #endregion
        }

        #region Window Events
        /// <summary>
        /// Closing during a transfer aborts it and cancels the close, so the user closes again once
        /// the abort has marked the window closable. An allowed close ends the device session and
        /// drops the reference.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            updateInfo_Tick();
            if (!formToClose)
            {
                Abort();
                e.Cancel = true;
                return;
            }
                if (m_CommunicationWithDevice != null)
                {
                    m_CommunicationWithDevice.EndOfCommunication();
                    m_CommunicationWithDevice = null;
                }
            
        }

        /// <summary>
        /// Escape behaves like the Close button: it closes when no transfer is running and aborts
        /// otherwise.
        /// </summary>
        private void Window_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                updateInfo_Tick();
                if (formToClose)
                {
                    enableMainWindow(true);
                    Close();
                }
                else
                {
                    Abort();
                    return;
                }
                if (m_CommunicationWithDevice != null)
                {
                    m_CommunicationWithDevice.EndOfCommunication();
                    m_CommunicationWithDevice = null;
                }
            }
        }

        /// <summary>
        /// Aborts a running transfer instead of closing. Once the window is closable, it re-enables
        /// the main window and closes.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            updateInfo_Tick();
            if (formToClose)
            {
                enableMainWindow(true);
                this.Close();
            }
            else
            {
                this.Abort();
                return;
            }
                if (m_CommunicationWithDevice != null)
                {
                    m_CommunicationWithDevice.EndOfCommunication();
                    m_CommunicationWithDevice = null;
                }
            
        }
        #endregion

        private void openingContextMenu(object sender, ContextMenuEventArgs e)
        {
            // With no selected entry the text is empty; the text is kept for the copy
            // handler.
            clipboard = ((ListBox)sender).SelectedItem != null ? ((ListBox)sender).SelectedItem.ToString() : "";
            // A new menu with one item is built on every opening, so handlers are attached to the
            // new menu and do not pile up on the old one.
            System.Windows.Controls.ContextMenu cm = new System.Windows.Controls.ContextMenu();
            cm.Items.Add("Kopiuj");
            Log.ContextMenu = cm;
            this.Log.ContextMenu.Visibility = System.Windows.Visibility.Visible;

            this.Log.ContextMenu.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(ContextMenu_PreviewMouseDown);
            this.Log.ContextMenu.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(ContextMenu_PreviewMouseLeftButtonUp);
        }

        private void ContextMenu_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Copies on any mouse-down inside the menu, before an item click completes. The text is
        /// the one stored when the menu opened.
        /// </summary>
        private void ContextMenu_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.MenuItem item = sender as System.Windows.Controls.MenuItem;
            System.Windows.Clipboard.SetText(clipboard);
        }

        /// <summary>
        /// Re-enables the main window however the window was closed, including closes that EOT()
        /// started.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            enableMainWindow(true);
        }

        /// <summary>
        /// Read-only holder pairing an event type with its data and an info text, all set once in
        /// the constructor.
        /// </summary>
        public class CommunicationEventData
        {
            public enum EventType
            {
                NEXT_DATA_REQ,
                COMMUNICATION_FINISH,
                COMMUNICATIKON_DONE,
                DATA
            }

            private EventType m_eventType;
            private DataCollection m_data;
            private string m_info;

            public CommunicationEventData(EventType eventType, DataCollection data, string info)
            {
                m_eventType = eventType;
                m_data = data;
                m_info = info;
            }

            public EventType GetEventType
            {
                get { return m_eventType; }
            }

            public string Info
            {
                get { return m_info; }
            }

            public DataCollection Data
            {
                get { return m_data; }
            }
        }
    }
}
