/*
 * A WinForms dialog that scans serial ports for a device, lists the identified device and returns
 * the choice through SelectedDevice. DeviceScanner reports each port through PortFound, which
 * sends a request packet on that port through a PacketServiceEvent registered in m_ScanDevices.
 * The reply arrives in onCommunicationEvent, which passes it to OnDeviceFound on the UI thread.
 * OnDeviceFound matches it against the list given to AvailableSetDeviceList. Scanner callbacks may
 * come from other threads, so control updates go through BeginInvoke. The user confirms with a
 * double-click or Enter; Escape closes with SelectedDevice left null.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Direction = TypesLib.CommunicationDir;

namespace ServiceApp
{
    public partial class DeviceScannerForm : Form
    {
        /// <summary>
        /// Passed on unchanged to every PacketServiceEvent this form creates.
        /// </summary>
        protected Dictionary<string, Packet> m_PacketDictionary;
        PacketService.DeviceType m_DeviceType;

        private DeviceScanner m_DeviceScaner = null;
        private DeviceScannerForm.DeviceFoundDelegate m_DeviceFound;
        List<object> m_AvailableDevicesList;

        /// <summary>
        /// Maps each communicator opened during a scan to the port and baud rate it was opened
        /// with, so a reply can be traced back to its port. Entries are added and never removed.
        /// </summary>
        private Dictionary<PacketServiceEvent, DeviceScanerResult> m_ScanDevices;

        /// <summary>
        /// Set only on confirmation by double-click or Enter just before closing.
        /// </summary>
        private DeviceScanerResult m_SelectedResult = null;

        private TypesLib.CallCallback multicastCallback = null;

        private delegate void DeviceFoundDelegate(TypesLib.DataCollection data, DeviceScanerResult result);
        private delegate void FinishDelegate();
        private delegate void UpdateTextBoxDelegate(string port, int speed);

        /// <summary>
        /// The scan starts inside the constructor, so a caller's AvailableSetDeviceList call has to
        /// happen before any reply is handled on the UI thread.
        /// </summary>
        public DeviceScannerForm(Dictionary<string, Packet> packetDictionary, PacketService.DeviceType deviceType)
        {


            InitializeComponent();
            m_PacketDictionary = packetDictionary;
            m_DeviceType = deviceType;

           
            m_DeviceScaner = new DeviceScanner();
            m_ScanDevices = new Dictionary<PacketServiceEvent, DeviceScanerResult>();


            // These events are handled off the UI thread where needed: PortFound re-invokes itself
            // and FinishSearch posts FinishSearchSync.
            m_DeviceScaner.OnDeviceFind += PortFound;
            m_DeviceScaner.OnFinish += FinishSearch;

            m_DeviceFound = new DeviceFoundDelegate(OnDeviceFound);

            // Creating the handle now lets BeginInvoke work for callbacks that arrive before the
            // form is shown.
            if (!this.IsHandleCreated)
            {
                this.CreateHandle();
            }


            StartScan();
        }

        /// <summary>
        /// Called once per port the scanner reports. When called off the UI thread it posts itself
        /// back with the same port and speed and does nothing else.
        /// </summary>
        private void PortFound(string port, int speed)
        {
            ListViewItem lvItem = new ListViewItem();
            if (DeviceListView.InvokeRequired)
            {
                this.DeviceListView.BeginInvoke(new UpdateTextBoxDelegate(PortFound), new object[] {port, speed});
            }
            else
            {

                // The scanner's done value tracks progress against the Maximum set from its count
                // in StartScan.
                progressBar1.Value = m_DeviceScaner.done;

                // When this global flag is set, no packet is sent; the list is replaced by one
                // fixed entry on the configured port, which has no Tag.
                if (TypesLib.GlobalSettings.TXE_PROTOCOL)
                {

                    DeviceListView.Items.Clear();
                    lvItem.ImageKey = DeviceNameToKey("TXe / Interfejs Taxi");
                    lvItem.SubItems.Add(TypesLib.GlobalSettings.TXE_PORT);
                    lvItem.Text = "TXe / Interfejs Taxi";

                    DeviceListView.Items.Add(lvItem);
                    if (DeviceListView.Items.Count > 0)
                    {
                        DeviceListView.Items[0].Selected = true;
                        DeviceListView.HideSelection = false;
                    }
                } 
                else
                {
                    // Each reported port gets its own communicator. Its result starts with no
                    // Device; OnDeviceFound fills it in once the reply is matched.
                    SerialPortDevice deviceSerial = new SerialPortDevice(port, speed);
                    PacketServiceEvent communicatorSelect = new PacketServiceEvent(m_PacketDictionary, deviceSerial, m_DeviceType, "p");
                    communicatorSelect.CommunicationEvent = new PacketServiceEvent.onCommunicationEvent(onCommunicationEvent);

                    // The entry is added before the request is sent so the reply handler can
                    // always find it.
                    m_ScanDevices.Add(communicatorSelect, new DeviceScanerResult(null, port, speed));

                    TypesLib.DataCollection dataPacketDesc = new TypesLib.DataCollection();
                    dataPacketDesc.DataCollectionName = "S_";
                    dataPacketDesc.Add("DataPacketName", "p");
                    dataPacketDesc.Add("Task", 'p');
                    dataPacketDesc.Add("Type", '0');
                    dataPacketDesc.Add("Start", "");
                    dataPacketDesc.Add("Stop", "");
                    dataPacketDesc.Add("StartPacketType", "S_");
                    dataPacketDesc.Add("FrameIdType", "FRAMEB");

                    // The reply is not awaited here; it comes back through onCommunicationEvent.
                    communicatorSelect.StartCommunication(dataPacketDesc, Direction.IN);
                }
            }
        }
        /// <summary>
        /// BeginInvoke needs a window handle, which the constructor creates on the UI thread before
        /// the scan starts.
        /// </summary>
        private void FinishSearch()
        {
            if (!this.IsHandleCreated)
            {
                this.CreateHandle();
            }

            // Posts the UI update instead of touching controls from the scanner's thread.
            this.BeginInvoke(new FinishDelegate(FinishSearchSync));

        }

        /// <summary>
        /// Runs on the UI thread. It fills the progress bar to the full count and re-enables
        /// refresh, which also makes Space rescan again.
        /// </summary>
        private void FinishSearchSync()
        {
            this.Cursor = Cursors.Default;
            this.Text = Properties.Resources.Device_scanner + " - " + Properties.Resources.Finished;
            progressBar1.Value = m_DeviceScaner.count;
            refreshButton.Enabled = true;
        }

        /// <summary>
        /// Clears the list and disables refresh until FinishSearchSync runs, so a second scan
        /// cannot start from the button or Space while one is running.
        /// </summary>
        private void StartScan()
        {
            progressBar1.Value = 0;
            refreshButton.Enabled = false;

            DeviceListView.Items.Clear();
            this.Text = Properties.Resources.Device_scanner + " - " + Properties.Resources.Scanning;
            this.Cursor = Cursors.WaitCursor;
            m_DeviceScaner.Start();
            // Maximum is read after Start returns, so it uses the count the scanner holds by then.
            progressBar1.Maximum = m_DeviceScaner.count;
        }

        /// <summary>
        /// Stops the scanner on every close path, including after a selection.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            this.Text = Properties.Resources.Device_scanner + " - " + Properties.Resources.Closing;
            m_DeviceScaner.Stop();
        }

        /// <summary>
        /// Runs on the UI thread with a reply's fields and the result of the port it came from. The
        /// four fields must be present, because Get(...).Value is read directly.
        /// </summary>
        private void OnDeviceFound(TypesLib.DataCollection data, DeviceScanerResult result)
        {
            string ecrType = data.Get("ECRType").Value.ToString();
            string antenna = data.Get("SystemOptions").Value.ToString().Trim();
            string printerType = data.Get("PrinterType").Value.ToString();
            string appVer = data.Get("ApplicationModuleVer").Value.ToString();

            ListViewItem item = new ListViewItem();

           
            
            int appVerI = 0;
            // A non-numeric version leaves appVerI at 0, which then fails any range whose minimum
            // is above 0.
            int.TryParse(appVer, out appVerI);

            
            List<TypesLib.DataCollection> pipeData = new List<TypesLib.DataCollection>();
            int antennaI;

            // For this type a second request goes out on the same port through a new communicator.
            // Its reply calls this method again with a fresh result for that port.
            if (ecrType.Equals("VegaTaxiE"))
            {
                SerialPortDevice deviceSerial = new SerialPortDevice(result.PortName, result.BaudRate);
                PacketServiceEvent communicatorSelect = new PacketServiceEvent(m_PacketDictionary, deviceSerial, m_DeviceType, "p");
                communicatorSelect.CommunicationEvent = new PacketServiceEvent.onCommunicationEvent(onCommunicationEvent); 

                // The new communicator gets its own entry, so its reply is handled separately from
                // the one that led here.
                m_ScanDevices.Add(communicatorSelect, new DeviceScanerResult(null, result.PortName, result.BaudRate));

                TypesLib.DataCollection dataPacketDesc = new TypesLib.DataCollection();
                dataPacketDesc.DataCollectionName = "S_";
                dataPacketDesc.Add("DataPacketName", "A#24");
                dataPacketDesc.Add("Task", 'A');
                dataPacketDesc.Add("Type", '#');
                dataPacketDesc.Add("Start", "240");
                dataPacketDesc.Add("Stop", "");
                dataPacketDesc.Add("StartPacketType", "S_");
                dataPacketDesc.Add("FrameIdType", "FRAMEB");

                communicatorSelect.StartCommunication(dataPacketDesc, Direction.IN);
            }
            // SystemOptions must be an integer string, otherwise Convert throws. Any value above 0
            // selects the first display name, used as a second name to match device names against.
            antennaI = Convert.ToInt32(antenna);
            if (antennaI > 0) antenna = "TXe + Vega Taxi E 2.0";
            else antenna = "Vega Taxi E 2.0";
            
            // For this type the antenna string becomes "0", so it matches only a device named "0".
            if (ecrType.Equals("VegaTaxi O"))
                antenna = "0";

            // Takes the first device in list order that matches, storing it in the result and
            // tagging the list item with it. m_AvailableDevicesList must already be set, because
            // iterating a null list throws.
            foreach (Device device in m_AvailableDevicesList)
            {
                if (DeviceNameToKey(device.Name) == DeviceNameToKey(ecrType) ||
                    DeviceNameToKey(device.Name) == DeviceNameToKey(antenna) ||
                    DeviceNameToKey(device.SendName) == DeviceNameToKey(ecrType))
                   
                {
                    // && binds tighter than ||, so the version must be in [Min, Max) unless
                    // antennaI > 0, which skips the range. For example, with Min 100 and Max 200,
                    // version 150 matches and version 200 does not.
                    if (device.ApplicationModuleMax > appVerI &&
                        device.ApplicationModuleMin <= appVerI || antennaI > 0)
                    {

                        // This renames the Device object held in the available list, so later
                        // scans and keys see the new name.
                        if (device.Name.Equals("Sento LAN E") && appVerI == 200)
                            device.Name = "Sento LAN E 2.0";

                        result.ScanDevice = device;
                        item.Tag = result;
                        break;
                    }
                }
                // These fixed pairs match a device name key to a reported type key even when the
                // names differ.
                if (DeviceNameToKey(device.Name) == "MAŁAE" && DeviceNameToKey(ecrType) == "MAŁAPLUS" &&
                   DeviceNameToKey(printerType) == "MBL15")
                {
                    result.ScanDevice = device;
                    item.Tag = result;
                    break;
                }
                if (DeviceNameToKey(device.Name) == "MG500" && DeviceNameToKey(ecrType) == "MALAPLUS")
                {
                    result.ScanDevice = device;
                    item.Tag = result;
                    break;
                }
                if (DeviceNameToKey(device.Name) == "TAXIE" && DeviceNameToKey(ecrType) == "TAXIEFIS")
                {
                    result.ScanDevice = device;
                    item.Tag = result;
                    break;
                }
            }

            // An unmatched reply adds nothing and leaves the list as it was.
            if (result.ScanDevice == null)
                return;

            item.Font = new Font(DeviceListView.Font.FontFamily, 13);
            item.ImageKey = DeviceNameToKey(result.ScanDevice.Name);
            item.SubItems.Add(result.PortName);
            item.Text = result.ScanDevice.Name + " " +  result.ScanDevice.Version;

           



            // The list shows only the most recent match, selected and kept highlighted when the
            // list loses focus, so Enter and double-click act on it.
            DeviceListView.Items.Clear();
            DeviceListView.Items.Add(item);
            if (DeviceListView.Items.Count > 0)
            {
                DeviceListView.Items[0].Selected = true;
                DeviceListView.HideSelection = false;
            }
        }

        /// <summary>
        /// Called by PacketServiceEvent on its own thread. Only DATA events are handled; the data
        /// is returned unchanged for every event type.
        /// </summary>
        public TypesLib.DataCollection onCommunicationEvent(object sender, CommunicationEvenType eventType, TypesLib.DataCollection data, string param)
        {
            if(eventType == CommunicationEvenType.DATA) {
                PacketServiceEvent packetService = (PacketServiceEvent)sender;
                // Replies from communicators not registered by this form are ignored.
                if (m_ScanDevices.ContainsKey(packetService))
                    this.BeginInvoke(m_DeviceFound, new object[] { data, m_ScanDevices[packetService] });

            }
            else if (eventType == CommunicationEvenType.EOT) {
            }

            return data;
        }

        /// <summary>
        /// Set device list
        /// </summary>
        /// <param name="list">object list</param>
        public void AvailableSetDeviceList(List<object> list)
        {

            // The same list is kept for matching in OnDeviceFound, and every entry must be a
            // Device because of the typed foreach.
            m_AvailableDevicesList = list;

            //setting view
            DeviceListView.SmallImageList = new ImageList();
            // A new ImageList replaces the old one on each call, holding one image per device
            // keyed by its normalised name, which list items reference through ImageKey.
            DeviceListView.SmallImageList.ImageSize = new Size(80, 64);

            foreach (Device device in list)
            {
                // ImageList keys are not checked for uniqueness here, so two device names with the
                // same key both add an image.
                DeviceListView.SmallImageList.Images.Add(DeviceNameToKey(device.Name), device.DeviceImage);
            }

            
        }

        /// <summary>
        /// Convert name of device to key for dictionary
        /// </summary>
        /// <param name="name">device name</param>
        /// <returns>key for dictionary</returns>
        private string DeviceNameToKey(string name)
        {
            // Upper-cases and removes spaces, so "Device A 2" and "devicea2" both give "DEVICEA2".
            // A null name throws.
            string retVal = name.ToUpper();
            retVal = retVal.Replace(" ", "");
            return retVal;
        }

        /// <summary>
        /// Read by the caller after the dialog closes. It is null unless the user confirmed a row.
        /// </summary>
        public DeviceScanerResult SelectedDevice
        {
            get { return m_SelectedResult; }
        }

        /// <summary>
        /// Nothing happens without a selected row.
        /// </summary>
        private void DeviceListView_DoubleClick(object sender, EventArgs e)
        {
            if (!(((ListView)sender).SelectedItems.Count > 0))
                return;

            // In this mode the result is built fresh with a Device that has only a name, the
            // configured port and baud rate 9600, instead of coming from a list item's Tag.
            if (TypesLib.GlobalSettings.TXE_PROTOCOL)
            {

               Device device = new Device();
               device.Name = "TXe / Interfejs Taxi";


                    DeviceScanerResult result = new DeviceScanerResult(device, TypesLib.GlobalSettings.TXE_PORT, 9600);
                    m_SelectedResult = result;
                    Properties.Settings.Default.GlobalOffline = false;
                    Close();
	 

            }
            else
            {
                // Rows are added only after a match sets their Tag, so the Tag here is a
                // DeviceScanerResult with a Device.
                m_SelectedResult = (DeviceScanerResult)((ListView)sender).SelectedItems[0].Tag;
                Properties.Settings.Default.GlobalOffline = false;
                Close();
            }
          
                
            
        }

        private void button1_Click(object sender, EventArgs e)
        {
            StartScan();
        }

        /// <summary>
        /// KeyPreview is enabled on the form, so these keys reach it even while the list has focus.
        /// </summary>
        private void DeviceScannerForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Space rescans only when refresh is enabled, that is, when no scan is in
                // progress.
                case Keys.Space:
                    if (refreshButton.Enabled)
                        StartScan();
                    break;
                case Keys.Return:
                    // Enter confirms the first row, not the selection; the list only ever holds
                    // one row.
                    if (DeviceListView.Items.Count > 0)
                    {
                        if (TypesLib.GlobalSettings.TXE_PROTOCOL)
                        {
                            Device device = new Device();
                            device.Name = "TXe / Interfejs Taxi";
                            m_SelectedResult = new DeviceScanerResult(device, TypesLib.GlobalSettings.TXE_PORT, 9600);
                        }
                        else
                            m_SelectedResult = (DeviceScanerResult)DeviceListView.Items[0].Tag;
                        Properties.Settings.Default.GlobalOffline = false;
                        Close();
                    }
                    break;
                case Keys.Escape:
                    Close();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Links a port and baud rate with the Device identified there. ScanDevice is null until
    /// OnDeviceFound finds a match.
    /// </summary>
    public class DeviceScanerResult
    {
        public Device ScanDevice;
        public string PortName;
        public int BaudRate;

        public DeviceScanerResult(Device device, string port, int baudRate)
        {
            ScanDevice = device;
            PortName = port;
            BaudRate = baudRate;
        }
    }
}
