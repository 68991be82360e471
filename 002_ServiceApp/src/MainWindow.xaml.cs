/*
 * Runs the main window of a desktop tool that edits device configuration packets, keeps them in
 * local database files and moves them between those files, on-screen forms, a connected device and
 * text files. Startup sets the UI culture from the stored language and loads the packet, device,
 * port and error-code catalogs. It then restores the last device, communication medium, window
 * bounds and database. Choosing a device builds menu expanders from a menu XML file; choosing a
 * menu entry creates an edit or report form by reflection, together with a ControlsDataExchange
 * over its controls, and the toolbar handlers run ordered DoDataExchange steps on that exchange.
 * Shared state lives in SelectedMenuItemField, dataExchange, dbDataExchange, the static
 * commMedium, the GlobalSettings statics and AppSettings, which reaches disk only through Save.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using ComponentsLib;
using ComponentsLib.DesignUserControls;
using CustomMessageBox;
using ComponentsLib.DesignUserControls.ReportUCs;
using TypesLib;
using System.Collections.Specialized;
using ServiceApp.DatabaseAccess;
using System.IO;

namespace ServiceApp
{
    /// <summary>
    /// Interaction logic for MainWindow
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Reference to the shared default settings object. Assignments through it change in-memory
        /// values that only Save writes to disk. Several handlers call Save at once, while others,
        /// such as the window bounds and the last selected device, wait for the Save in
        /// Window_Closed.
        /// </summary>
        private Properties.Settings AppSettings = Properties.Settings.Default;
        /// <summary>
        /// Device catalog read once by LoadAvailableDevices; each entry also rides on its device
        /// combo item as AsignedData, which DevicesComboBox_SelectionChanged casts back to Device.
        /// </summary>
        private List<Device> AvailableDevices;
        /// <summary>
        /// Packet definitions keyed by packet id. LoadDeviceMenu, bachAccepted and every
        /// ControlsDataExchange look packets up here, so it must be filled before any device menu
        /// is built; a menu entry whose id is missing throws at lookup.
        /// </summary>
        private Dictionary<string, Packet> AvailablePackets;
        /// <summary>
        /// The menu entry whose form is currently hosted, or the help page's own entry built by
        /// LoadStartupHelp. Toolbar handlers read it to choose between the report and edit paths,
        /// and CreateEditForm reads it instead of its parameter for the keyboard and help cases, so
        /// callers assign it first.
        /// </summary>
        private IndexPacIDListBoxField SelectedMenuItemField;
        /// <summary>
        /// Controls of the hosted edit form in exchange order: master-data-source controls are
        /// inserted at the front and the rest appended. It is set to null while a report criteria
        /// form is shown.
        /// </summary>
        private List<ControlInformation> controlsList;
        /// <summary>
        /// Exchange object for the hosted form. CreateEditForm and CreateReaportForm rebuild it,
        /// and RunBatchTasks creates a packet-less one when it is still null. Key events and
        /// communication-medium changes are forwarded to it.
        /// </summary>
        private ControlsDataExchange dataExchange;
        /// <summary>
        /// Database access for the file chosen in the database combo. It is null when no database
        /// is open or an open/create dialog was cancelled, which makes CreateEditForm,
        /// Settings_Click and RunBatchTasks refuse to go on.
        /// </summary>
        private DBDataExchange dbDataExchange;
        /// <summary>
        /// Static, so the open port or socket is shared by every window instance;
        /// ApplyCommMediaSettings closes the old one before replacing it.
        /// </summary>
        private static ICommunicationMedium commMedium;
        /// <summary>
        /// Criteria form shown for report menu entries; ReceiveFromFiscalDevice_Click reads the
        /// start, stop and sequence values from it.
        /// </summary>
        private ReportCriteriaUC reaportParamsEdit = null;
        /// <summary>
        /// Error code table in the current language, read before the start page is built and handed
        /// to each ControlsDataExchange.
        /// </summary>
        private List<ErrorCode> errors;
        /// <summary>
        /// Number of group "all" check boxes currently ticked; the batch send and receive buttons
        /// are switched off when it falls back to zero.
        /// </summary>
        private int noOfCheckboxes = 0;
        /// <summary>
        /// Tracks offline mode next to AppSettings.GlobalOffline; set at startup from the setting
        /// and updated by reloadFromSettings and ComMediaComboBox_SelectionChanged.
        /// </summary>
        private bool workingOffline = false;
        /// <summary>
        /// Single keyboard editor reused for packet J#00 so its contents survive leaving and
        /// reopening it; every dispose check excludes it.
        /// </summary>
        private KeyBoardUC keyboardUC;
        private UserControlComboBoxItem lastSelectedDB;
        /// <summary>
        /// Single report viewer reused for every report. The dispose checks skip it so it can be
        /// hosted again after another form was shown.
        /// </summary>
        private ReportUC report = new ReportUC();
        /// <summary>
        /// Content windows. Each reference stays non-null while its window is open, and
        /// onContentWindowClose clears all three, so the next click creates a fresh window.
        /// </summary>
        public AboutWindow m_NewWindow = null;
        public ServiceApp.wizard.wizard WizardWindow = null;
        public ProgramSettings ProgramSettingsWindow = null;
        /// <summary>
        /// Folder for database files and report templates, taken from the DBPath setting or a
        /// default under Documents; also the starting folder of the database dialogs.
        /// </summary>
        private string savePath = null;

        public MainWindow()
        {
            // An empty Language means the setting was never written, so PL is stored. The checks
            // below map PL to pl-PL, RU to ru and any other value to en, and mirror the short code
            // into GlobalSettings.language, which the error-code reader receives.
            if (AppSettings.Language.Equals(""))//first time run on computer
            {
                AppSettings.Language = "PL";
            }
            CultureInfo ci;
            if (AppSettings.Language.Equals("PL"))
            {
                ci = new CultureInfo("pl-PL");
                GlobalSettings.language = "pl";
            }
            else
                if (AppSettings.Language.Equals("RU"))
                {
                    ci = new CultureInfo("ru");
                    GlobalSettings.language = "ru";
                }
            else
            {
                    ci = new CultureInfo("en");
                    GlobalSettings.language = "en";
            }
            // Both cultures are set before InitializeComponent and InitializeApplication, so
            // resource strings used for tooltips, help labels and messages resolve in the chosen
            // language.
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;            
            InitializeComponent();
            InitializeApplication();
            statusBarText.Text = AppSettings.Language;

            System.Reflection.Assembly assembly = this.GetType().Assembly;
            
            this.MainWindowT.Title = assembly.GetName().Name + " - " + FileVersionInfo.GetVersionInfo(
                        System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
            // Runs before any database dialog can open, so savePath and the report template
            // folders exist by the time they are needed.
            dirToSaveDB();//**************nazwa i sciezka bazy sprawdzanie prob zapisu
            // Batch buttons start disabled; only CheckBoxAllGroup_Checked enables them, once a
            // group box is ticked while online.
            this.SendAllFromPCToDevice.IsEnabled = false;
            this.ReceiveAllFromFiscalDevice.IsEnabled = false;
            if (this.AppSettings.GlobalOffline)
                this.workingOffline = true;

            dropTable = this.AppSettings.DeleteDbOnRead;
            // The check runs on its own thread so the window can finish loading; the
            // CurrentVersion it compares against was already refreshed by LoadProgramSettings
            // inside InitializeApplication.
            if (this.AppSettings.CheckForUpdateOnStartup)
            {
                System.Threading.Thread t = new System.Threading.Thread(checkForUpdate);
                t.Start();
            }
        }

        /// <summary>
        /// Every key press goes to the hosted form's exchange before normal routing; nothing is
        /// forwarded until a form has been opened.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (dataExchange != null)
                dataExchange.OnGlobalKey(e.Key);

            base.OnKeyDown(e);
        }
        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

//*************************directory settings*******************************************************************
        public void dirToSaveDB()
        {
            // A non-empty DBPath setting wins. Otherwise a fixed folder under the user's Documents
            // is created if missing. If creation throws, the error goes to the console and
            // savePath keeps whatever it held before, null on the first call.
            if (AppSettings.DBPath != "")
            {
                savePath = AppSettings.DBPath;
            }
            else
            {
                string documents = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                string defaultPath = documents + "\\NSerwis bazy";

                // Determine whether the directory exists.
                try
                {
                    // Try to create the directory.
                    if (!Directory.Exists(defaultPath))
                    {
                        DirectoryInfo di = Directory.CreateDirectory(defaultPath);
                        Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(defaultPath));
                    }
                    savePath = defaultPath;
                }
                catch (Exception e)
                {
                    Console.WriteLine("The process failed: {0}", e.ToString());
                }
            }
            //report - template files
            try
            {
                // Seven XSLT templates go to savePath\report\ and two style sheets to
                // savePath\report\css\. Both steps share one try block, so a failure while copying
                // the templates also skips the style sheets.
                String destinationPath = savePath + "\\report\\";
                List<String> fileTypes = new List<String>();
                fileTypes.Add("e_copy_report.xslt");
                fileTypes.Add("general.xslt");
                fileTypes.Add("general_mixed_row.xslt");
                fileTypes.Add("general_multi_row.xslt");
                fileTypes.Add("general_single_row.xslt");
                fileTypes.Add("periodicalReport.xslt");
                fileTypes.Add("raportTowarow.xslt");
                // CreateDirectory also creates missing parent folders; both branches end in the
                // same copy call.
                if (Directory.Exists(destinationPath))
                {
                    copyReportTypeFiles(destinationPath, fileTypes, false);
                }
                else
                {
                    DirectoryInfo di = Directory.CreateDirectory(destinationPath);
                    Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(destinationPath));
                    copyReportTypeFiles(destinationPath, fileTypes, false);
                }
                
                destinationPath = savePath + "\\report\\css\\";
                fileTypes = new List<String>();
                fileTypes.Add("report.css");
                fileTypes.Add("general.css");
                if (Directory.Exists(destinationPath))
                {
                    copyReportTypeFiles(destinationPath, fileTypes, true);
                }
                else
                {
                    DirectoryInfo di = Directory.CreateDirectory(destinationPath);
                    Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(destinationPath));
                    copyReportTypeFiles(destinationPath, fileTypes, true);

                }
            }
            catch (Exception e)
            {
                Console.WriteLine("The process failed: {0}", e.ToString());
            }
        }
        /// <summary>
        /// Copies each named file from the data folder next to the executable, or from its css
        /// subfolder when css is true, into destinationPath. Files already present are skipped, so
        /// edited copies survive restarts. File.Copy throws for a missing source, which ends the
        /// loop and hands the exception to dirToSaveDB's catch.
        /// </summary>
        private static void copyReportTypeFiles(String destinationPath, List<String> fileTypes, bool css) 
        {
                foreach (String filetype in fileTypes)
                {
                    String source;
                    if (css)
                    {
                        source = System.Windows.Forms.Application.StartupPath + "\\" + "data" +
                                "\\css\\" + filetype;
                    }
                    else
                    {
                        source = System.Windows.Forms.Application.StartupPath + "\\" + "data" +
                                "\\" + filetype;

                    }
                    if (!File.Exists(destinationPath + filetype))
                    {
                        File.Copy(source, destinationPath + filetype);
                    }
                }
        }
        //*************************- END - directory settings*******************************************************************

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The hosted child is disposed before closing, then the window bounds are stored in
            // the settings; Window_Closed later writes them to disk with Save.
            if (this.UserControlArea.Child != null)
                this.UserControlArea.Child.Dispose();
            SaveWindowSettings();
            base.OnClosing(e);
        }
        /// <summary>
        /// Order matters here. Packets load before devices because building a device menu looks
        /// packets up. The device combo handler is attached before LoadApplicationSettings restores
        /// the last device, so that restoring it can build the menu.
        /// </summary>
        private void InitializeApplication()
        {
            this.DevicesComboBox.SelectionChanged += DevicesComboBox_SelectionChanged;

            LoadProgramSettings();
            LoadAvailablePackets();
            LoadAvailableDevices();
            LoadAvaliableComMedia();
            // The error codes are read before LoadApplicationSettings and LoadStartupHelp build the
            // start page's ControlsDataExchange, which is handed them.
            ErrorCodesXMLReader errorReader = new ErrorCodesXMLReader(GlobalSettings.language);
            this.errors = errorReader.getErrorCodes();
            LoadApplicationSettings();
            LoadStartupHelp();
            LoadTooltip();

            // Created once here and reused by CreateEditForm whenever packet J#00 is opened.
            keyboardUC = new KeyBoardUC();

        }

        /// <summary>
        /// Waits a second, then fetches an update description list. Index 1 holds the offered
        /// version, which is compared with CurrentVersion in invariant culture. Index 2 is shown as
        /// the release date, and indices 3 and 4 go to installUpdateRestart if the user answers
        /// Yes. Any exception, including a list too short for these indices, ends in one error
        /// message box.
        /// </summary>
        private void checkForUpdate()
        {
            try
            {
                System.Threading.Thread.Sleep(1000);
                String resourcePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                String app = "TSerwis";
                String newVersionPath = Path.GetTempPath() + "Tserwis_setup.exe";
                String updatePath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\update.exe";
                String correntAppFolder = Path.GetTempPath();

                String newAdress = AppSettings.UpdateURL;
                String nextServerUpdateFileName = @"update_txe.txt";

                List<String> updateInfo = new List<String>();
                updateInfo = update.getUpdateInfo(newAdress, nextServerUpdateFileName, correntAppFolder, 1);

                CultureInfo enUS = System.Globalization.CultureInfo.InvariantCulture;

                // A positive result means the offered version is newer; equal or older versions
                // end the check without any message.
                if (update.CompareVersionStrings(updateInfo[1], AppSettings.CurrentVersion, enUS) > 0)
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show(Properties.Resources.NewVersionAvailable + "\n" +
                        Properties.Resources.DoYouWantToUpdateNow + "\n\n" +
                        Properties.Resources.StopCheckingInSettings + "\n"
                        , Properties.Resources.NewVersion + ": " + updateInfo[1] + " "
                        + Properties.Resources.ReleseDate + ": " + updateInfo[2]
                        , MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

                    if (result == MessageBoxResult.Yes)
                    {
                        update.installUpdateRestart(updateInfo[3], updateInfo[4], correntAppFolder, app, newVersionPath, "updated", updatePath);
                    }
                }
            }
            catch (Exception x)
            {
                System.Windows.MessageBox.Show(Properties.Resources.Error + ": \n" + Properties.Resources.ErrorWithChechkingUpdate + "\n" + x.Message + "\n\n" +
                        Properties.Resources.StopCheckingInSettings + "\n", x.Source, MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }

        }

        /// <summary>
        /// Refreshes dropTable from DeleteDbOnRead and overwrites the stored CurrentVersion with
        /// the running file version, so checkForUpdate compares against the executable actually
        /// started.
        /// </summary>
        public void LoadProgramSettings()
        {
            dropTable = AppSettings.DeleteDbOnRead;
            AppSettings.CurrentVersion = FileVersionInfo.GetVersionInfo(
                        System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
            GlobalSettings.appVersion = AppSettings.CurrentVersion;
        }

        /// <summary>
        /// The menu is cleared first, so a selection without device data leaves an empty menu.
        /// Device properties are copied into GlobalSettings before LoadDeviceMenu runs, because
        /// LoadDeviceMenu reads selectedDeviceName to pick the menu file and filter entries.
        /// </summary>
        private void DevicesComboBox_SelectionChanged(object sender, EventArgs e)
        {
            this.MenuDeviceArea.Children.Clear();
            UserControlComboBoxItem item = DevicesComboBox.SelectedItemData;
            if (item.AsignedData != null)
            {
                Device device = (Device)item.AsignedData;
                GlobalSettings.selectedDeviceName = DevicesComboBox.SelectedItemData.Title;
                GlobalSettings.selectedDeviceOptionsConfigFilename = device.OptionsConfigFilename;
                GlobalSettings.selectedDeviceNotActiveRightsIndices = device.RightsIndicesNotActive;
                GlobalSettings.selectedDeviceNotActiveKeyFunctionsIndices = device.KeyFunctionsNotActiveList;
                GlobalSettings.selectedDeviceNumberOfUsers = device.NumberOfUsers;
                GlobalSettings.selectedDeviceNumberOfDepartments = device.NumberOfDepartments;
                GlobalSettings.selectedDeviceGraphicLogoHeight = device.GraphicLogoHeight;
                GlobalSettings.selectedDeviceGraphicLogoWidth = device.GraphicLogoWidth;
                GlobalSettings.selectedDeviceNumberOfDiscounts_Markups = device.NumberOfDiscounts_Markups;
                GlobalSettings.selectedDeviceNumberOfRoles = device.NumberOfRoles;
                GlobalSettings.selectedDeviceNumberOfArticleDescriptions = device.NumberOfArticleDescriptions;
                GlobalSettings.selectedDeviceKeyboardFilename = device.KeyboardFilename;
                GlobalSettings.selectedDeviceLineLength = device.LineLength;
                GlobalSettings.defaultDataForSelectedDevice = device.DefaultDataForDevice;
                GlobalSettings.selectedDeviceRoleRightsFile = device.RightsFilename;
                GlobalSettings.advertType = device.AdvertType;
                // TryParse writes 0 when the text is not a number, so a missing or malformed value
                // means zero items.
                Int32.TryParse(device.NumberOfHaloTableItems, out GlobalSettings.selectedDeviceNumberOfHaloItems);
                LoadDeviceMenu(device);
                // The warning appears only when the title differs from the stored last device and
                // the user has not ticked its checkbox before. With a single Continue button the
                // result is not used, and ticking the box saves that choice at once.
                if (AppSettings.LastSelectedDevice != DevicesComboBox.SelectedItemData.Title && AppSettings.WarningChangeDevice != true)
                {
                    CustomMessageBox.MsgBox mb = new MsgBox(ServiceApp.Properties.Resources.ChangeDeviceWarning, ServiceApp.Properties.Resources.Warning);
                    mb.SetButtons(new string[] { ServiceApp.Properties.Resources.Continue });
                    mb.SetCheckbox(ServiceApp.Properties.Resources.DSTMACheckbox);

                    mb.ShowDialog();
                    CustomMessageBox.DialogBoxResult result = mb.DialogBoxResult;
                    if (mb.CheckboxChecked)
                    {
                        AppSettings.WarningChangeDevice = true;
                        AppSettings.Save();
                    }
                }
                // Stored without Save, so it reaches disk with the next Save, at the latest in
                // Window_Closed. The help page then replaces any form that belonged to the
                // previous device.
                AppSettings.LastSelectedDevice = DevicesComboBox.SelectedItemData.Title;
                LoadStartupHelp();
            }
        }
        /// <summary>
        /// Fills the packet dictionary from the packets XML; the return value is always true.
        /// </summary>
        private bool LoadAvailablePackets()
        {
            PacketsXMLReader newReader = new PacketsXMLReader();
            this.AvailablePackets = newReader.getPacketsDictionary();
            return true;
        }
        /// <summary>
        /// Each combo item is labelled with the device name, plus a space and the version when the
        /// version is non-empty. LastSelectedDevice and DeviceScannerButton_Click select devices by
        /// this exact label.
        /// </summary>
        private bool LoadAvailableDevices()
        {
            DevicesXMLReader newReader = new DevicesXMLReader();
            this.AvailableDevices = newReader.getDevices();

            foreach (Device device in AvailableDevices)
            {

                if (device.Version != "")//wyświetlenie czy wersję kasy
                    DevicesComboBox.AddItem(device.ImagePath, device.Name + " " + device.Version, device);
                else
                    DevicesComboBox.AddItem(device.ImagePath, device.Name, device);

            }

            return true;
        }
        /// <summary>
        /// Rebuilds the list from the serial ports present now: one entry per port, then a single
        /// TCP/IP entry, each with fresh default settings. The handler is detached during the
        /// rebuild, so clearing and adding items neither applies settings nor leaves offline mode.
        /// </summary>
        private bool LoadAvaliableComMedia()
        {
            ComMediaComboBox.SelectionChanged -= ComMediaComboBox_SelectionChanged;

            string[] AvailablePorts = System.IO.Ports.SerialPort.GetPortNames();
            ComMediaComboBox.Clear();

            foreach (string portName in AvailablePorts)
            {
                CommunicationSettings item = new CommunicationSettings();
                item.setSerialPortDefaults(portName);
                ComMediaComboBox.AddItem(@"data\appImages\serial_port_64X64.png", portName, item);
            }

            CommunicationSettings item2 = new CommunicationSettings();
            item2.setEthernetDefaults("TCP/IP");
            ComMediaComboBox.AddItem(@"data\appImages\ethernet_64x64.png", "TCP/IP", item2);

            ComMediaComboBox.SelectionChanged += ComMediaComboBox_SelectionChanged;
            return true;
        }
        /// <summary>
        /// Tooltips come from culture-resolved resources, so they follow the language chosen in the
        /// constructor.
        /// </summary>
        private bool LoadTooltip()
        {
            this.DatabasesComboBox.ToolTip = ServiceApp.Properties.Resources.DatabasesComboBoxTT;
            this.CommMediaSettings.ToolTip = ServiceApp.Properties.Resources.CommMediaSettingsTT;
            this.Import.ToolTip = ServiceApp.Properties.Resources.Import;
            this.ComMediaComboBox.ToolTip = ServiceApp.Properties.Resources.ComMediaComboBoxTT;
            this.DevicesComboBox.ToolTip = ServiceApp.Properties.Resources.DevicesComboBoxTT;
            this.DeviceScannerButton.ToolTip = ServiceApp.Properties.Resources.DeviceScannerButtonTT;
            this.About.ToolTip = ServiceApp.Properties.Resources.About;
            this.SettingButton.ToolTip = ServiceApp.Properties.Resources.ProgramSettings;
            this.OfflineButton.ToolTip = ServiceApp.Properties.Resources.WorkOffline;
            this.DeleteInDevice.ToolTip = ServiceApp.Properties.Resources.DeleteInDeviceTT;
            this.SendFromPCToDevice.ToolTip = ServiceApp.Properties.Resources.SendFromPCToDeviceTT;
            this.ReceiveFromFiscalDevice.ToolTip = ServiceApp.Properties.Resources.ReceiveFromFiscalDeviceTT;
            this.SendAllFromPCToDevice.ToolTip = ServiceApp.Properties.Resources.SendAllFromPCToDeviceTT;
            this.ReceiveAllFromFiscalDevice.ToolTip = ServiceApp.Properties.Resources.ReceiveAllFromFiscalDeviceTT;
            this.SaveButton.ToolTip = ServiceApp.Properties.Resources.SaveButtonTT;
            this.PrintButton.ToolTip = ServiceApp.Properties.Resources.PrintButtonTT;
            return true;
        }
        /// <summary>
        /// Stores the bounds only; Window_Closed persists them and LoadApplicationSettings restores
        /// them at the next start.
        /// </summary>
        private bool SaveWindowSettings()
        {
            AppSettings.WindowTop = this.Top;
            AppSettings.WindowLeft = this.Left;
            AppSettings.WindowHeight = this.Height;
            AppSettings.WindowWidth = this.Width;
            return true;
        }
        /// <summary>
        /// The last database is selected by name before the handler is attached, so that selection
        /// alone does not open it. The handler is then called directly, with the selected item as
        /// sender, only when the file still exists. Any exception shows a message and returns
        /// false.
        /// </summary>
        private bool LoadDatabseInfo()
        {
            //*************DATABASE**********************
            try
            {
                    this.LoadDatabaseList();
                    DBNamePathTouple dbItem = new DBNamePathTouple();
                    dbItem.LoadSettings(AppSettings.LastOpenDatabase);
                    this.DatabasesComboBox.SelectedItem = dbItem.DbName;
                    DatabasesComboBox.SelectionChanged += DatabasesComboBox_SelectionChanged;
                    if (!File.Exists(dbItem.DbPath))
                        return false;
                    DatabasesComboBox_SelectionChanged(this.DatabasesComboBox.SelectedItemData, new EventArgs());
            }
            catch(Exception x){
                    System.Windows.MessageBox.Show(x.Message, "Uwaga", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
            }
            return true;
        }
        /// <summary>
        /// The first two entries are the Open and Create-new actions, which the selection handler
        /// recognises by their titles. Known databases follow; blank setting strings and entries
        /// whose file no longer exists are skipped.
        /// </summary>
        private void LoadDatabaseList()
        {
            DatabasesComboBox.Clear();
            this.DatabasesComboBox.AddItem(@"data\appImages\database_open_64x64.png", ServiceApp.Properties.Resources.Open, new DBNamePathTouple());
            this.DatabasesComboBox.AddItem(@"data\appImages\database_add_64x64.png", ServiceApp.Properties.Resources.Create_new, new DBNamePathTouple());
            if (AppSettings.KnowDatabaseList != null)
            {
                foreach (string item in AppSettings.KnowDatabaseList)
                {
                    if (item.Length == 0)
                        continue;

                    DBNamePathTouple dbItem = new DBNamePathTouple();
                    dbItem.LoadSettings(item);

                    if (dbItem.DbPath.Length > 0)
                        if (System.IO.File.Exists(dbItem.DbPath))
                            this.DatabasesComboBox.AddItem(@"data\appImages\database_64x64.png", dbItem.DbName, dbItem);
                }
            }
        }

        /// <summary>
        /// The previous connection is closed first. The sender is the chosen item: the Create-new
        /// title opens a save dialog, the Open title an open dialog, and any other item reuses its
        /// own stored path.
        /// </summary>
        private void DatabasesComboBox_SelectionChanged(object sender, EventArgs e)
        {
            if (dbDataExchange != null)
                dbDataExchange.DbConnection.Close();
            UserControlComboBoxItem controlItem = (UserControlComboBoxItem)sender;
            lastSelectedDB = controlItem;
            DBNamePathTouple dbItem = (DBNamePathTouple)controlItem.AsignedData;
            DBNamePathTouple dbItem2 = null;
            bool item_found=false;
            try
            {
                if (controlItem.Title == ServiceApp.Properties.Resources.Create_new)
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.InitialDirectory = savePath;
                    saveFileDialog.Filter = ServiceApp.Properties.Resources.DB_filter;

                    saveFileDialog.ShowDialog();
                    if (saveFileDialog.FileName != "")
                    {
                        dbItem2 = new DBNamePathTouple();
                        dbItem2.DbPath = saveFileDialog.FileName;
                        // Any existing file at the chosen path is deleted, so the new database is
                        // not opened over an earlier file of the same name.
                        System.IO.File.Delete(dbItem2.DbPath);
                        dbItem2.DbName = dbItem2.DbName.Replace(".db", "");
                    }
                }
                else
                    if (controlItem.Title == ServiceApp.Properties.Resources.Open)
                    {
                        OpenFileDialog openFileDialog1 = new OpenFileDialog();

                        openFileDialog1.Filter = ServiceApp.Properties.Resources.DB_filter;
                        openFileDialog1.InitialDirectory = savePath;
                        openFileDialog1.FilterIndex = 1;

                        if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            dbItem2 = new DBNamePathTouple();
                            dbItem2.DbPath = openFileDialog1.FileName;
                            dbItem2.DbName = dbItem2.DbName.Replace(".db", "");
                        }
                    }
                    else dbItem2 = dbItem;

                // A cancelled dialog clears the combo selection, the default database path and
                // dbDataExchange, leaving no database open.
                if (dbItem2 == null)
                {
                    DatabasesComboBox.SelectedItem = null;
                    GlobalSettings.defaultDBlocationAndName = null;
                    dbDataExchange = null;
                    return;
                }
                dbItem2.DbUsed = DateTime.Now;
                GlobalSettings.defaultDBlocationAndName = dbItem2.DbPath;

                // The display name is rebuilt from the path. For C:\data\shop.db the last
                // backslash-separated fragment is shop.db, and removing ".db" leaves shop.
                string[] dbPathFrag = dbItem2.DbPath.Split(new char[] { '\\' });
                dbItem2.DbName = dbPathFrag[dbPathFrag.Length - 1];
                dbItem2.DbName = dbItem2.DbName.Replace(".db", "");
                AppSettings.LastOpenDatabase = dbItem2.GetSettings();

                dbDataExchange = new DBDataExchange(dbItem2.DbPath);

                // A database already in the list only gets its last-use time refreshed; a new one
                // is appended so it takes part in the sort below.
                foreach (object item in DatabasesComboBox.ItemDataList)
                {
                    DBNamePathTouple dbt = (DBNamePathTouple)item;
                    if (dbt == null)
                        continue;
                    if (dbt.DbPath == dbItem2.DbPath)
                    {
                        dbt.DbUsed = DateTime.Now;
                        item_found = true;
                        break;
                    }
                }
                if (!item_found)
                    DatabasesComboBox.AddItem(@"data\appImages\database_64x64.png", dbItem2.DbName, dbItem2);
                // Sorting a copy by DbUsed in descending order puts the most recent first: uses at
                // 09:00, 11:00 and 10:00 become 11:00, 10:00, 09:00. At most five entries with a
                // non-empty path are written back as the known list.
                object[] dbitems = DatabasesComboBox.ItemDataList.ToArray();
                Array.Sort(dbitems, delegate(object o1, object o2)
                {
                    DBNamePathTouple dbp1 = (DBNamePathTouple)o1, dbp2 = (DBNamePathTouple)o2;
                    return dbp2.DbUsed.CompareTo(dbp1.DbUsed);

                }
                );

                if (AppSettings.KnowDatabaseList == null)
                    AppSettings.KnowDatabaseList = new StringCollection();
                else AppSettings.KnowDatabaseList.Clear();
                for (int i = 0; i < dbitems.Length && AppSettings.KnowDatabaseList.Count < 5; i++)
                {
                    DBNamePathTouple dbt = (DBNamePathTouple)dbitems[i];
                    if (dbt.DbPath.Length > 0)
                        AppSettings.KnowDatabaseList.Add(dbt.GetSettings());
                }
                AppSettings.Save();
                // LoadDatabaseList checks File.Exists again, so a newly created database appears
                // in the combo only if its file exists by now.
                LoadDatabaseList();

                // The open menu form is rebuilt so it shows data from the newly opened database,
                // using the report or edit path as its entry requires.
                if (SelectedMenuItemField != null)
                {
                    if (SelectedMenuItemField.ReportUsed)
                    {
                        CreateReaportForm(SelectedMenuItemField);
                    }
                    else
                    {
                        CreateEditForm(SelectedMenuItemField, true);
                    }
                }
                // The handler is detached while the new name is selected, so the selection does
                // not re-enter this method.
                DatabasesComboBox.SelectionChanged -= DatabasesComboBox_SelectionChanged;
                this.DatabasesComboBox.SelectedItem = dbItem2.DbName;
                DatabasesComboBox.SelectionChanged += DatabasesComboBox_SelectionChanged;
                // checkUpdated is skipped for a database that was created just now.
                if (controlItem.Title != ServiceApp.Properties.Resources.Create_new)//bez sprawdzania w przypadku bazy nowo utworzonej
                    checkUpdated(dbItem2);
            }
            catch (Exception)
            {
                throw;
            }
        }
        bool firstDBCheck = true;
        bool breakLoop = false;
        /// <summary>
        /// While firstDBCheck is set, constructs a dbUpdater for the opened database with the
        /// current dbDataExchange; any exception is only written to the console.
        /// </summary>
        void checkUpdated(DBNamePathTouple newDBItem)
        {
            try
            {
                if (firstDBCheck)
                {
                    dbUpdater updater = new dbUpdater(newDBItem, dbDataExchange);
                    breakLoop = true;
                }
            }
            catch (Exception ee)
            {
                Console.WriteLine(ee.Message);
            }
        }
        /// <summary>
        /// Two specific device names load MenuConfig.xml; every other device uses the file named by
        /// GlobalSettings.MENU_XML_FILENAME. Each MenuPanel becomes one expander. Each Packet
        /// element inside it becomes a report, checkbox or label entry when the device's supported
        /// id list contains it.
        /// </summary>
        private bool LoadDeviceMenu(Device device)
        {
            Packet AvailablePoolItemTemp = null;
           
            XmlDocument MenuConfig = new XmlDocument();
            
            if (GlobalSettings.selectedDeviceName == "Taxi e" ||
                GlobalSettings.selectedDeviceName == "TXe + Vega Taxi E 2.0")
                MenuConfig.Load(System.Windows.Forms.Application.StartupPath + "\\" + GlobalSettings.FOLDER_OF_CONFIG_FILES +
                            "\\MenuConfig.xml");
            else
                MenuConfig.Load(System.Windows.Forms.Application.StartupPath + "\\" + GlobalSettings.FOLDER_OF_CONFIG_FILES +
                            "\\" + GlobalSettings.MENU_XML_FILENAME);
            
            XmlNodeList MenuPoolItems = MenuConfig.GetElementsByTagName("MenuPanel");

            foreach (XmlNode menuPoolNode in MenuPoolItems)
            {
                System.Windows.Controls.Image menuHeaderLabelImage = new System.Windows.Controls.Image();
                // Each panel needs a label whose lang attribute equals the lowercased language
                // setting, such as pl for PL; without one the indexing here throws.
                String MenuCaption = ((XmlElement)menuPoolNode).SelectNodes("label[@lang='" + AppSettings.Language.ToLower() + "']")[0].InnerText;
                String MenuImagePath = "";
                String MenuImageFullPath = "";
                bool MenuVNew = false;//informacja w menu jako Nowość
                // The panel is flagged as new when the XML of its first visual element contains
                // the text NO.
                if (((XmlElement)menuPoolNode).SelectNodes("visual")[0] != null)
                    if (((XmlElement)menuPoolNode).SelectNodes("visual")[0].OuterXml.Contains("NO"))
                        MenuVNew = true;

                if (((XmlElement)menuPoolNode).SelectNodes("icon").Count > 0)
                    MenuImagePath = ((XmlElement)menuPoolNode).SelectNodes("icon")[0].Attributes["src"].Value;

                MenuImageFullPath = System.Windows.Forms.Application.StartupPath + "\\" + GlobalSettings.DATA_FOLDER + "\\icons\\" + MenuImagePath;

                // The expander's events are wired here: item clicks open forms, group checkboxes
                // drive the batch button counter, and item checkbox changes toggle the file import
                // and export buttons.
                UserControlExpander menuExpander = new UserControlExpander(MenuVNew);
                menuExpander.ItemClicked += this.menuExpander_ItemClicked;
                menuExpander.CheckBoxAllGroup.Checked += CheckBoxAllGroup_Checked;
                menuExpander.CheckBoxAllGroup.Unchecked += CheckBoxAllGroup_Unchecked;
                menuExpander.onCheckBoxStateChange += CheckBoxStateChange;
                if (MenuImagePath.Length > 0)
                    menuExpander.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(MenuImageFullPath));
                menuExpander.Text = MenuCaption;
                menuHeaderLabelImage.Source = menuExpander.Image;
                XmlNodeList MenuItems = ((XmlElement)menuPoolNode).SelectNodes("Packet");
                foreach (XmlNode menuItem in MenuItems)
                {
                    string packetId = ((XmlElement)menuItem).Attributes["id"].Value;
                    string MenuItemCaption = "";
                    string MenuItemReportXslt = "general";
                    bool ReportUsed = false;
                    bool VisualiseInMenu = true;// atrybut w przypadku false pakiet nie pokaże się w Menu
                    bool newFormModel = false;
                    string buttonsVisibility = "";
                    XmlNodeList MenuItemCaptions;
                    bool CanBeImpExpByFs = false; //gdy true pakiet może być importowany i eksportowany z plików .txt zawierających definicje .ini taxi bądź konfigurację ftp
                    MenuItemCaptions = ((XmlElement)menuItem).SelectNodes("lang[@value='" + AppSettings.Language.ToLower() + "']");
                    // The packet is looked up before the support check, so every id in the menu
                    // file must exist in AvailablePackets, even for devices that do not support
                    // it.
                    AvailablePoolItemTemp = AvailablePackets[((XmlElement)menuItem).Attributes["id"].Value];

                    if (device.ListOfSupportedPacketIDs.Contains(((XmlElement)menuItem).Attributes["id"].Value))
                    {
                        // A report attribute makes the entry a report whose XSLT name is read from
                        // the language node, so report entries need a lang child for the current
                        // language. Without the attribute the XSLT name stays general.
                        if (((XmlElement)menuItem).Attributes["report"] != null)
                        {
                            ReportUsed = Boolean.Parse(((XmlElement)menuItem).Attributes["report"].Value);
                            MenuItemReportXslt = MenuItemCaptions[0].SelectNodes("reportXslFile")[0].InnerText;
                        }
                        if (((XmlElement)menuItem).Attributes["formName"] != null)
                            MenuItemCaption = ((XmlElement)menuItem).Attributes["formName"].Value;
                        if (((XmlElement)menuItem).Attributes["buttons"] != null)
                            buttonsVisibility = ((XmlElement)menuItem).Attributes["buttons"].Value;
                        if (((XmlElement)menuItem).Attributes["newFormModel"] != null)
                            newFormModel = bool.Parse(((XmlElement)menuItem).Attributes["newFormModel"].Value);
                        // check set to false keeps the entry in the menu as a plain label instead
                        // of a checkbox.
                        if (((XmlElement)menuItem).Attributes["check"] != null)
                            VisualiseInMenu = bool.Parse(((XmlElement)menuItem).Attributes["check"].Value);

                        string ItemName = AvailablePoolItemTemp.PacketDescription;
                        // A displayName in the language node overrides the packet's own
                        // description.
                        XmlNodeList itemDisplayName = MenuItemCaptions[0].SelectNodes("displayName");
                        if (itemDisplayName.Count > 0)
                            ItemName = itemDisplayName[0].InnerText;

                        // Each ShowReport attribute set to true adds one flag. With
                        // ShowReportDateRanges and ShowReportType true, flags become DateRange |
                        // ReportType, and CreateReaportForm later shows exactly those criteria
                        // sections.
                        IndexPacIDListBoxField.ReaportOption flags = IndexPacIDListBoxField.ReaportOption.None;

                        if (((XmlElement)menuItem).Attributes["ShowReportDateRanges"] != null)
                            flags |= (bool.Parse(((XmlElement)menuItem).Attributes["ShowReportDateRanges"].Value) ?
                                            IndexPacIDListBoxField.ReaportOption.DateRange : 0);
                        if (((XmlElement)menuItem).Attributes["ShowReportNumRanges"] != null)
                            flags |= (bool.Parse(((XmlElement)menuItem).Attributes["ShowReportNumRanges"].Value) ?
                                            IndexPacIDListBoxField.ReaportOption.NumRange : 0);
                        if (((XmlElement)menuItem).Attributes["ShowReportType"] != null)
                            flags |= (bool.Parse(((XmlElement)menuItem).Attributes["ShowReportType"].Value) ?
                                            IndexPacIDListBoxField.ReaportOption.ReportType : 0);
                        if (((XmlElement)menuItem).Attributes["ShowReportSequence"] != null)
                            flags |= (bool.Parse(((XmlElement)menuItem).Attributes["ShowReportSequence"].Value) ?
                                            IndexPacIDListBoxField.ReaportOption.Sequence : 0);
                        if (((XmlElement)menuItem).Attributes["canBeImpExpByFs"] != null)
                            CanBeImpExpByFs = bool.Parse(((XmlElement)menuItem).Attributes["canBeImpExpByFs"].Value);

                        // Entries are skipped in two cases: the deposits form for one specific
                        // device name, and the taxi services form for any device outside a fixed
                        // list of five names.
                        if ((GlobalSettings.selectedDeviceName.Equals("Taxi e")
                            && MenuItemCaption.Equals("UC_Deposits"))
                            ||
                            !(GlobalSettings.selectedDeviceName.Equals("Taxi e")
                            || GlobalSettings.selectedDeviceName.Equals("Vega Taxi E")
                            || GlobalSettings.selectedDeviceName.Equals("Vega Taxi E 2.0")
                            || GlobalSettings.selectedDeviceName.Equals("Vega Taxi Online 3.0")
                            || GlobalSettings.selectedDeviceName.Equals("TXe + Vega Taxi E 2.0"))
                            && MenuItemCaption.Equals("UC_TaxiServices"))
                        {
                            continue;
                        }

                        IndexPacIDListBoxField MenuItemField = new IndexPacIDListBoxField(
                                AvailablePoolItemTemp.PacketID,
                                Convert.ToBoolean(ReportUsed),
                                MenuItemReportXslt,
                                MenuItemCaption,
                                ItemName,
                                newFormModel,
                                buttonsVisibility,
                                MenuCaption,
                                menuHeaderLabelImage,
                                flags,
                                CanBeImpExpByFs);

                        // Report entries go through AddReport whatever the check attribute says;
                        // only non-report entries choose between checkbox and label.
                        if (ReportUsed)
                            menuExpander.AddReport(ItemName, MenuItemField);
                        else
                            if (VisualiseInMenu)
                                menuExpander.AddCheckBox(ItemName, MenuItemField);
                            else
                                menuExpander.AddLabel(ItemName, MenuItemField);

                    }
                }
                // Panels left with no entries for this device are not added to the menu.
                if (menuExpander.ItemsData.Count > 0)
                {
                    this.MenuDeviceArea.Children.Add(menuExpander);
                }
            }

            return true;
        }
        /// <summary>
        /// Shows the file import and export buttons while the expander that raised the change
        /// reports any checked entry that can go to files. Other expanders are not consulted.
        /// </summary>
        private void CheckBoxStateChange(UserControlExpander control, IndexPacIDListBoxField item, bool check)
        {
            if (control.AnyImpExpByFsIsChecked)
            {
                ExportToFileButton.Visibility = Visibility.Visible;
                ImportFromFileButton.Visibility = Visibility.Visible;
            }
            else
            {
                ExportToFileButton.Visibility = Visibility.Hidden;
                ImportFromFileButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Ticking two group boxes brings the counter to 2. Unticking one leaves 1 and the buttons
        /// on; unticking the second reaches 0 and disables them.
        /// </summary>
        void CheckBoxAllGroup_Unchecked(object sender, RoutedEventArgs e)
        {
            noOfCheckboxes--;
            if (noOfCheckboxes == 0)
            {
                this.SendAllFromPCToDevice.IsEnabled = false;
                this.ReceiveAllFromFiscalDevice.IsEnabled = false;
            }
        }
        /// <summary>
        /// Ticking always increments the counter, even offline, but enables the batch buttons only
        /// when GlobalOffline is false.
        /// </summary>
        void CheckBoxAllGroup_Checked(object sender, RoutedEventArgs e)
        {
            noOfCheckboxes++;
            if (AppSettings.GlobalOffline == false)
            {
                this.SendAllFromPCToDevice.IsEnabled = true;
                this.ReceiveAllFromFiscalDevice.IsEnabled = true;
            }
        }
        //Settings
        private bool LoadApplicationSettings()
        {
            DevicesComboBox.SelectedItem = AppSettings.LastSelectedDevice;

            if (AppSettings.GlobalOffline == false)
            {
                CommunicationSettings settings = new CommunicationSettings();
                settings.LoadSettings(AppSettings.LastCommunicationSettings);


                // The stored settings string decides which combo entry is selected: serial
                // settings match by port name, Ethernet by protocol name, and HUB selects nothing.
                switch (settings.getValue("TYPE"))
                {
                    case "SERIAL_PORT":
                        ComMediaComboBox.SetSelectedItem(settings.getValue("PORT"), settings);
                        ComMediaComboBox.SelectedItem = settings.getValue("PORT");
                        break;
                    case "ETHERNET":
                        ComMediaComboBox.SetSelectedItem(settings.getValue("PROTOCOL"), settings);
                        ComMediaComboBox.SelectedItem = settings.getValue("PROTOCOL");
                        break;
                    case "HUB":
                        break;
                }
            }

            Top = AppSettings.WindowTop;
            Left = AppSettings.WindowLeft;
            Height = AppSettings.WindowHeight;
            Width = AppSettings.WindowWidth;

            this.LoadDatabseInfo();

            return true;
        }
        /// <summary>
        /// Shows the quick start help page unless it is already shown. The page is an ad-hoc menu
        /// entry with an empty packet id and form name HelpUC, opened without a database, so it
        /// works before any database is chosen.
        /// </summary>
        private void LoadStartupHelp()
        {
            if (SelectedMenuItemField != null && SelectedMenuItemField.FormName == "HelpUC")
                return;

            String helpImagePath = System.Windows.Forms.Application.StartupPath + "\\" + GlobalSettings.DATA_FOLDER +
                                        "\\icons\\" + "help.png";
            System.Windows.Controls.Image helpImage = new System.Windows.Controls.Image();
            helpImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(helpImagePath));

            IndexPacIDListBoxField menuItem = new IndexPacIDListBoxField("", false, ServiceApp.Properties.Resources.Help, "HelpUC",
                ServiceApp.Properties.Resources.QuickStart, false, "", ServiceApp.Properties.Resources.Help, helpImage,
                IndexPacIDListBoxField.ReaportOption.None, false);

            SelectedMenuItemField = menuItem;

            // The shared report viewer and keyboard editor are excluded because they are hosted
            // again later; any other hosted control is disposed before being replaced.
            if (UserControlArea.Child != null && UserControlArea.Child != report && UserControlArea.Child != keyboardUC)
                UserControlArea.Child.Dispose();

            this.UserControlArea.Child = null;

            UCSubCategoryName.Text = menuItem.DisplayName;
            UCCategoryName.Text = menuItem.ParentName;
            CategoryImage.Source = menuItem.ParentImage.Source;
            pathwayArrow.Visibility = Visibility.Visible;
            // Device and file buttons are reset here; CreateEditForm then enables only what the
            // help form allows.
            this.SendFromPCToDevice.IsEnabled = false;
            this.ReceiveFromFiscalDevice.IsEnabled = false;
            this.DeleteInDevice.IsEnabled = false;
            this.ImportFromFileButton.Visibility = Visibility.Hidden;
            this.ExportToFileButton.Visibility = Visibility.Hidden;
            CreateEditForm(menuItem, false);

            // Removes the highlight from whichever menu entry was clicked before.
            menuExpander_clearSelection();
        }

        /// <summary>
        /// Each criteria section is shown when its flag bit is set. For DateRange | Sequence the
        /// date range and sequence sections appear, while number range and type stay hidden. The
        /// exchange gets no control list, only the packet id and the open database.
        /// </summary>
        private void CreateReaportForm(IndexPacIDListBoxField field)
        {
            reaportParamsEdit = new ReportCriteriaUC();
            reaportParamsEdit.ShowReportDateRanges = ((int)field.ReaportRangeDialogOption &
                                (int)IndexPacIDListBoxField.ReaportOption.DateRange) > 0;
            reaportParamsEdit.ShowReportNumRanges = ((int)field.ReaportRangeDialogOption &
                                (int)IndexPacIDListBoxField.ReaportOption.NumRange) > 0;
            reaportParamsEdit.ShowReportType = ((int)field.ReaportRangeDialogOption &
                                (int)IndexPacIDListBoxField.ReaportOption.ReportType) > 0;
            reaportParamsEdit.ShowReportSequence = ((int)field.ReaportRangeDialogOption &
                                (int)IndexPacIDListBoxField.ReaportOption.Sequence) > 0;
            controlsList = null;
            dataExchange = new ControlsDataExchange(controlsList, dbDataExchange, field.PacketID, AvailablePackets, 
                                                use_db: true, dispatcher: this.Dispatcher, commMedium: commMedium, errors: errors, owner: this);

            UserControlArea.Child = reaportParamsEdit;
            UserControlArea.RenderSize = PanelUserControlArea.RenderSize;

            // Reports can only be read, saved and printed. Offline everything is disabled; online
            // only receive, save and print are enabled.
            if (Properties.Settings.Default.GlobalOffline)
            {
                SendFromPCToDevice.IsEnabled = false;
                ReceiveFromFiscalDevice.IsEnabled = false;
                DeleteInDevice.IsEnabled = false;
                SaveButton.IsEnabled = false;
                PrintButton.IsEnabled = false;
            }
            else
            {
                SendFromPCToDevice.IsEnabled = false;
                ReceiveFromFiscalDevice.IsEnabled = true;
                DeleteInDevice.IsEnabled = false;
                SaveButton.IsEnabled = true;
                PrintButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// Device, save and print buttons start disabled and are turned on again only by the form
        /// that loads. When a database is required but none is open, the user is told to choose one
        /// and the help page is shown instead.
        /// </summary>
        private void CreateEditForm(IndexPacIDListBoxField field, bool useDB)
        {
            SendFromPCToDevice.IsEnabled = false;
            ReceiveFromFiscalDevice.IsEnabled = false;
            GlobalSettings.packetId = field.PacketID;
            DeleteInDevice.IsEnabled = false;
            SaveButton.IsEnabled = false;
            PrintButton.IsEnabled = false;
            
            //***********************************************************************************//
            //References to all available EditForms have been omitted, because we load them with .NET AssemblyInfo
            //***********************************************************************************//
            EditForms.Forms.UC_BaseEditForm ucEditForm = null;

            if (useDB && dbDataExchange == null)
            {
                System.Windows.MessageBox.Show(Properties.Resources.DatabasesComboBoxTT);
                LoadStartupHelp();
            }
            else
            {
                if (controlsList != null)
                {
                    this.controlsList.Clear();
                    this.controlsList = null;
                }
                this.controlsList = new List<ControlInformation>();
                this.dataExchange = null;


                System.Windows.Forms.Control.ControlCollection itemsInControls = null;

                // The form type is found by name through reflection: first
                // ServiceApp.EditForms.<name>, then EditForms.Forms.<name>, both in the assembly
                // of UC_BaseEditForm. Failing both, ComponentsLib.DesignUserControls.<name> is
                // tried in the assembly of SuperUserCtrl.
                Type type = typeof(EditForms.Forms.UC_BaseEditForm);
                System.Reflection.Assembly asm = type.Assembly;
                System.Reflection.AssemblyName asmName = type.Assembly.GetName();
                Type customType = asm.GetType("ServiceApp.EditForms." + field.FormName);

                if (customType == null) //NSerwis controls defined in external assembly
                    customType = asm.GetType("EditForms.Forms." + field.FormName);

                if (customType != null)
                {
                    // An edit form declares which device operations it supports; a non-empty
                    // old-style buttons string from the menu file then overrides those flags.
                    ucEditForm = (EditForms.Forms.UC_BaseEditForm)System.Activator.CreateInstance(customType);
                    ucEditForm.CurrentPacket = field.PacketID;
                    UserControlArea.Child = ucEditForm;
                    SendFromPCToDevice.IsEnabled = ucEditForm.ProgramInDevice;
                    ReceiveFromFiscalDevice.IsEnabled = ucEditForm.ReadFromDevice;
                    DeleteInDevice.IsEnabled = ucEditForm.RemoveFromDevice;
                    itemsInControls = ucEditForm.Controls;

                    if (field.OldStyleButtonsDefinition.Length > 0)
                    {
                        processButtonsVisibility(field.OldStyleButtonsDefinition);
                    }
                }
                else
                {
                    asm = typeof(SuperUserCtrl).Assembly;
                    asmName = typeof(SuperUserCtrl).Assembly.GetName();
                    customType = asm.GetType("ComponentsLib.DesignUserControls." + field.FormName);


                    // CreateInstance throws when the name resolved in no assembly. For J#00 the
                    // shared keyboard editor replaces the new instance and is regenerated, so
                    // keyboard contents persist between visits. These checks read
                    // SelectedMenuItemField, so callers must have set it to field.
                    SuperUserCtrl basicUserControl = (SuperUserCtrl)System.Activator.CreateInstance(customType);
                    if (SelectedMenuItemField.PacketID == "J#00")
                    {
                        basicUserControl = keyboardUC;
                        keyboardUC.regenerate(true);
                    }
                    // The help page's checkbox is ticked when ShowStartupHelp is off, so the page
                    // reflects the stored choice.
                    if (SelectedMenuItemField.FormName == "HelpUC")
                    {
                        if(!Properties.Settings.Default.ShowStartupHelp)
                        ((HelpUC)basicUserControl).markCheckbox();
                    }
                    if (this.UserControlArea.Child != null && UserControlArea.Child != report && UserControlArea.Child != keyboardUC)
                        this.UserControlArea.Child.Dispose();
                    UserControlArea.Child = basicUserControl;
                    // The component itself is the first entry of the control list; master data
                    // sources found below are inserted ahead of it.
                    this.controlsList.Insert(0, new ControlInformation(basicUserControl));
                    itemsInControls = basicUserControl.Controls;
                    if (field.OldStyleButtonsDefinition.Length > 0)
                    {
                        processButtonsVisibility(field.OldStyleButtonsDefinition);
                    }
                }
                // Walks the form's direct children and one level into TableLayoutPanels. Master
                // data sources are inserted at index 0 and others appended, so children A, B
                // (master), C give B, A, C. Inside a table panel, non-master controls are taken
                // only when visible; deeper nesting is not walked.
                for (int i = 0; i < itemsInControls.Count; i++)
                {
                    if (itemsInControls[i] is SuperUserCtrl)
                    {
                        if (((SuperUserCtrl)itemsInControls[i]).IsMasterDataSource)
                        {
                            this.controlsList.Insert(0, new ControlInformation(itemsInControls[i])); //as first
                        }
                        else
                        {
                            this.controlsList.Add(new ControlInformation(itemsInControls[i]));
                        }
                    }
                    else if (itemsInControls[i] is System.Windows.Forms.TableLayoutPanel)
                    {
                        for (int j = 0; j < itemsInControls[i].Controls.Count; j++)
                        {
                            if (itemsInControls[i].Controls[j] is ComponentsLib.SuperUserCtrl)
                            {
                                if (((ComponentsLib.SuperUserCtrl)itemsInControls[i].Controls[j]).IsMasterDataSource)
                                {
                                    this.controlsList.Insert(0, new ControlInformation(itemsInControls[i].Controls[j]));
                                }
                                else
                                {
                                    if(itemsInControls[i].Controls[j].Visible){
                                        this.controlsList.Add(new ControlInformation(itemsInControls[i].Controls[j]));
                                    }
                                }
                            }
                        }
                    }
                }

                // With a database the exchange is built over the collected controls. When no
                // control is a master data source, the DATA_BASE step from CONTROLS_STORAGE to
                // NO_DATA runs at once, the same step save_Click ends with.
                if (useDB)
                {
                    dataExchange = new ControlsDataExchange(controlsList, dbDataExchange, field.PacketID, AvailablePackets,
                        use_db: true, dispatcher: this.Dispatcher, commMedium: commMedium, errors: errors, owner: this, ucEditForm: ucEditForm);
                    if (dataExchange.ControlsWithMasterDataSource == false)
                    {
                        dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE,null, ""),
                                    new DataExchangeIO(DataStorageTypeDef.NO_DATA,null, ""),
                                    DataExchangeType.DATA_BASE,
                                    TransmisionDataOperationType.NO_OPERATION);
                    }
                }

                // Offline mode overrides whatever the form enabled for device operations; save and
                // print keep their state.
                if (Properties.Settings.Default.GlobalOffline)
                {
                    SendFromPCToDevice.IsEnabled = false;
                    ReceiveFromFiscalDevice.IsEnabled = false;
                    DeleteInDevice.IsEnabled = false;
                }

            }
        }
        //Events
        private void menuExpander_ItemClicked(object sender, EventArgs e)
        {
            // The menu entry travels in the Tag of the clicked control or panel. It becomes
            // SelectedMenuItemField and is saved at once, with LastPacketId, as LastOpenForm in
            // the form DisplayName(FormName); display name Tax with form UC_Tax gives Tax(UC_Tax).
            IndexPacIDListBoxField menuField = null;
            if (sender is System.Windows.Controls.Control)
                menuField = (IndexPacIDListBoxField)((System.Windows.Controls.Control)sender).Tag;
            else
                if (sender is StackPanel)
                    menuField = (IndexPacIDListBoxField)((StackPanel)sender).Tag;

            SelectedMenuItemField = menuField;
            AppSettings.LastOpenForm = SelectedMenuItemField.DisplayName + "(" + SelectedMenuItemField.FormName + ")";
            AppSettings.LastPacketId = SelectedMenuItemField.PacketID;
            AppSettings.Save();

            if (this.UserControlArea.Child != null && UserControlArea.Child != report && UserControlArea.Child != keyboardUC)
                this.UserControlArea.Child.Dispose();

            this.UserControlArea.Child = null;

            UCSubCategoryName.Text = menuField.DisplayName;
            UCCategoryName.Text = menuField.ParentName;
            CategoryImage.Source = menuField.ParentImage.Source;
           pathwayArrow.Visibility = Visibility.Visible;
           // Report entries open the criteria form; all other entries open an edit form that needs
           // an open database.
           if (menuField.ReportUsed)
           {
               CreateReaportForm(menuField);
           }
           else
           {
               CreateEditForm(menuField, true);
           }
            // Highlights are cleared before the clicked item is painted, so only that entry keeps
            // the gradient.
            this.menuExpander_clearSelection();

            // Horizontal gradient across the item's middle, from a partly transparent blue (alpha
            // 120 of 255) on the left to white on the right.
            System.Windows.Media.LinearGradientBrush myHorizontalGradient = new System.Windows.Media.LinearGradientBrush();
            myHorizontalGradient.StartPoint = new System.Windows.Point(0, 0.5);
            myHorizontalGradient.EndPoint = new System.Windows.Point(1, 0.5);
            myHorizontalGradient.GradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromArgb(120,130,182,221), 0.0));
            myHorizontalGradient.GradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Colors.White, 1.0));

            ((System.Windows.Controls.Control)sender).Background = myHorizontalGradient;
        }
        /// <summary>
        /// Every child of MenuDeviceArea is cast to UserControlExpander, which holds because
        /// LoadDeviceMenu adds only expanders there.
        /// </summary>
        private void menuExpander_clearSelection()
        {
            if (MenuDeviceArea.Children == null)
                return;
            foreach(UserControlExpander cnt in MenuDeviceArea.Children ){
                if (cnt.ItemsData == null)
                    continue;
                foreach (IndexPacIDListBoxField indPac in cnt.ItemsData)
                {
                    if(indPac.MyNew != null)
                        ((System.Windows.Controls.Control)indPac.MyNew).Background = System.Windows.Media.Brushes.Transparent;
                }
            }
        }

        /// <summary>
        /// Reads every other character, so the string needs at least nine characters. For
        /// "1,0,1,1,0" send, delete and save are enabled, while receive and print are disabled; any
        /// character other than 1 disables its button.
        /// </summary>
        private void processButtonsVisibility(string buttonsVisibilityAttribs)
        {
            SendFromPCToDevice.IsEnabled = buttonsVisibilityAttribs[0] == '1';
            ReceiveFromFiscalDevice.IsEnabled = buttonsVisibilityAttribs[2] == '1';
            DeleteInDevice.IsEnabled = buttonsVisibilityAttribs[4] == '1';
            SaveButton.IsEnabled = buttonsVisibilityAttribs[6] == '1';
            PrintButton.IsEnabled = buttonsVisibilityAttribs[8] == '1';
        }

        /// <summary>
        /// Clears the recent-database list when CleanRecentDBList is set, then saves all settings.
        /// Environment.Exit then ends the process, including the update-check thread if it is still
        /// running.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (AppSettings.CleanRecentDBList == true && AppSettings.KnowDatabaseList != null)
            {
                AppSettings.KnowDatabaseList.Clear();
            }
            AppSettings.Save();
            Environment.Exit(0);
        }
        
        /// <summary>
        /// Needs a selected database. The wizard gets the database, the packets and both callbacks:
        /// onContentWindowShow disables the main grid while it is open, and onContentWindowClose
        /// re-enables it and reloads settings. EnableModelessKeyboardInterop lets the modeless
        /// window receive keyboard input next to Windows Forms hosting.
        /// </summary>
        private void Import_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (WizardWindow == null)
            {
                if (this.DatabasesComboBox.SelectedIndex == -1)
                {
                    System.Windows.MessageBox.Show(ServiceApp.Properties.Resources.ChooseDB);
                }
                else
                {
                    WizardWindow = new ServiceApp.wizard.wizard(onContentWindowClose, onContentWindowShow, this.dbDataExchange, AvailablePackets);
                    WizardWindow.Owner = this;
                    System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(WizardWindow);
                    WizardWindow.Show();
                    WizardWindow.Activate();
                }
            }
            else
            {
                WizardWindow.Owner = this;
                WizardWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Program settings need an open database because the window receives dbDataExchange. It is
        /// always shown modally, and its close callback reloads settings.
        /// </summary>
        private void Settings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (dbDataExchange == null)
            {
                System.Windows.MessageBox.Show(ServiceApp.Properties.Resources.ChooseDB);
            }
            else
            {
                if (ProgramSettingsWindow == null)
                {
                    ProgramSettingsWindow = new ProgramSettings(onContentWindowClose, this.dbDataExchange);
                    ProgramSettingsWindow.Owner = this;
                    ProgramSettingsWindow.ShowDialog();
                }
                else
                {
                    ProgramSettingsWindow.Owner = this;
                    ProgramSettingsWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Works on the settings object attached to the selected item; ApplyCommMediaSettings runs
        /// only when the form returns OK.
        /// </summary>
        private void CommMediaSettings_Click(object sender, RoutedEventArgs e)
        {
            UserControlComboBoxItem item = ComMediaComboBox.SelectedItemData;

            if (item.AsignedData == null)
                return;

            CommunicationSettings settings = (CommunicationSettings)item.AsignedData;
            CommunicationSettingsForm form = new CommunicationSettingsForm();
            form.LoadSettings(settings);

            if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            ApplyCommMediaSettings(settings);
        }
        /// <summary>
        /// Closes the current medium first, then builds a new one from TYPE: serial uses PORT,
        /// BAUD_RATE and FLOW, Ethernet uses HOST and PORT. Convert.ToInt32 throws on non-numeric
        /// values. Any other TYPE leaves the closed medium in place.
        /// </summary>
        private void ApplyCommMediaSettings(CommunicationSettings settings)
        {
            if (commMedium != null && commMedium.IsOpen)
                commMedium.Close();

            // Two specific device names always get FLOW forced to Checked before the port is
            // built.
            if (AppSettings.LastSelectedDevice == "Frigo" || AppSettings.LastSelectedDevice == "Bravo")
            {
                settings.setValue("FLOW", "Checked");
            }

            switch (settings.getValue("TYPE"))
            {
                case "SERIAL_PORT":
                    commMedium = new SerialPortDevice(settings.getValue("PORT"), Convert.ToInt32(settings.getValue("BAUD_RATE")), settings.getValue("FLOW"));
                    break;
                case "ETHERNET":
                    commMedium = new Ethernet(settings.getValue("HOST"), Convert.ToInt32(settings.getValue("PORT")),this);
                    break;
            }

            // The settings string is kept for LoadApplicationSettings at the next start and pushed
            // to the current exchange, so it uses the new medium.
            AppSettings.LastCommunicationSettings = settings.GetSettings();

            if (dataExchange != null)
            {
                this.dataExchange.UpdateCommMedium(commMedium);
            }
        }
        /// <summary>
        /// Applies the chosen medium. A non-empty title also switches back to online mode and saves
        /// that at once; reloadFromSettings then refreshes the button states.
        /// </summary>
        private void ComMediaComboBox_SelectionChanged(object sender, EventArgs e)
        {
            UserControlComboBoxItem item = (UserControlComboBoxItem)sender;
            this.ApplyCommMediaSettings((CommunicationSettings)item.AsignedData);
            if (item.Title.ToString() != "")
            {
                AppSettings.GlobalOffline = false;
                workingOffline = false;
                this.workOfflineImage.Opacity = 1.0;
                AppSettings.Save();
            }
            this.reloadFromSettings();
        }
        private void SendComboBox_SelectionChanged(object sender, EventArgs e)
        {
            UserControlComboBoxItem item = (UserControlComboBoxItem)sender;
            this.ApplySendComboBox((CommunicationSettings)item.AsignedData);
        }
        private void ApplySendComboBox(CommunicationSettings settings)
        {
        }

        /// <summary>
        /// The scanner is not opened for one device name. A found device is selected by name, or by
        /// name plus a space and its version, matching the labels from LoadAvailableDevices. Its
        /// port is selected next; if it is missing, the list is rebuilt from current ports and
        /// selected again. The scanned baud rate is written into that item's settings and applied.
        /// </summary>
        private void DeviceScannerButton_Click(object sender, RoutedEventArgs e)
        {
            if(!GlobalSettings.selectedDeviceName.Equals("Next"))
            { 
                DeviceScannerForm scanner = new DeviceScannerForm(AvailablePackets, PacketService.DeviceType.CashRegister);
                scanner.AvailableSetDeviceList(DevicesComboBox.ItemDataList);
                scanner.ShowDialog();
                if (GlobalSettings.REQ_SYN) ;
                else
                    if (scanner.SelectedDevice != null)
                    {
                        if (scanner.SelectedDevice.ScanDevice.Version.Length == 0)
                        {
                            this.DevicesComboBox.SelectedItem = scanner.SelectedDevice.ScanDevice.Name;
                        }
                        else
                        {
                            this.DevicesComboBox.SelectedItem = scanner.SelectedDevice.ScanDevice.Name
                                + " " + scanner.SelectedDevice.ScanDevice.Version;
                        }
                        ComMediaComboBox.SelectedItem = scanner.SelectedDevice.PortName;
                        if (ComMediaComboBox.SelectedIndex < 0)
                        {
                            ComMediaComboBox.SelectedItem = "";
                            LoadAvaliableComMedia();
                            ComMediaComboBox.SelectedItem = scanner.SelectedDevice.PortName;
                        }
                        ((CommunicationSettings)ComMediaComboBox.SelectedItemData.AsignedData).setValue("BAUD_RATE", scanner.SelectedDevice.BaudRate.ToString());
                        this.ApplyCommMediaSettings((CommunicationSettings)ComMediaComboBox.SelectedItemData.AsignedData);
                    }
        }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }




        /// <summary>
        /// Reports have nothing to send and return at once. An unselected entry shows a message and
        /// falls back to the help page.
        /// </summary>
        private void SendFromPCToDevice_Click(object sender, RoutedEventArgs e)
        {
            GlobalSettings.ReadFromTaxi = false;
            if (SelectedMenuItemField == null)
            {
                System.Windows.MessageBox.Show(Properties.Resources.noMenuItemSelected);
                LoadStartupHelp();
            }
            else
            {
                if (SelectedMenuItemField.ReportUsed)
                    return;
                // The packet id comes from the exchange's default packet, not from the menu entry,
                // and is published in GlobalSettings.packetId for the checks below.
                GlobalSettings.packetId = dataExchange.DefaultPacketDefForExchange.PacketID;
                    
                if (GlobalSettings.packetId.Equals("I#00"))
                {
                    // For I#00 the user confirms first unless the warning was switched off. The
                    // first button is Cancel, so Button1 aborts; the checkbox is saved only when
                    // continuing.
                    if (AppSettings.WarningExportBoxPLU == false)
                    {
                        CustomMessageBox.MsgBox mb = new MsgBox(ServiceApp.Properties.Resources.IHash04SendQuestion, ServiceApp.Properties.Resources.Warning);
                        mb.SetButtons(new string[] { ServiceApp.Properties.Resources.Cancel, ServiceApp.Properties.Resources.Continue });
                        mb.SetCheckbox(ServiceApp.Properties.Resources.DSTMACheckbox);
                        mb.ShowDialog();
                        CustomMessageBox.DialogBoxResult result = mb.DialogBoxResult;
                        if (result == CustomMessageBox.DialogBoxResult.Button1)
                        {
                            return;
                        }
                        if (mb.CheckboxChecked)
                        {
                            AppSettings.WarningExportBoxPLU = true;
                            AppSettings.Save();
                        }
                    }
                }
                else if (GlobalSettings.packetId.Equals("A#17") || //basic system settings
                         GlobalSettings.packetId.Equals("A#08"))//basic system settings
                {
                        // For A#17 and A#08 the hosted child must be a SystemSettingsUC, or the
                        // cast throws. If a visible contrast control holds a value under 60, a
                        // warning with Cancel first lets the user stop.
                        SystemSettingsUC sys = (SystemSettingsUC)this.UserControlArea.Child;
                        if (
                            (sys.numericUpDownContrast1.Visible && (int)sys.numericUpDownContrast1.Value < 60)
                            ||
                            (sys.numericUpDownContrast2.Visible && (int)sys.numericUpDownContrast2.Value < 60)
                           )
                        { 
                            CustomMessageBox.MsgBox mb = new MsgBox(ServiceApp.Properties.Resources.WarningMsg, ServiceApp.Properties.Resources.Warning);
                            mb.SetButtons(new string[] { ServiceApp.Properties.Resources.Cancel, ServiceApp.Properties.Resources.Continue });
                            mb.ShowDialog();
                            CustomMessageBox.DialogBoxResult result = mb.DialogBoxResult;
                            if (result == CustomMessageBox.DialogBoxResult.Button1)
                            {
                                return;
                            }
                        }
                }
                        
                try
                {
                    // J#00 and A#04 take three fixed steps with no table drop and no master-data
                    // check. Other packets without a master data source optionally drop and
                    // recreate the table (DeleteDbOnRead or the packet's OverwriteData) and run
                    // the NO_DATA to CONTROLS_STORAGE step. Every packet then transfers to
                    // TEMPORARY_IN_CONTROLS_STORAGE, and the CONTROLS_STORAGE to NO_DATA step
                    // follows when there is no master data source.
                    if (dataExchange.DefaultPacketDefForExchange.PacketID == "J#00" //keyboard
                        ||
                        dataExchange.DefaultPacketDefForExchange.PacketID == "A#04") //printer settings
                    {
                        dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.NO_DATA,null, ""),
                        new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE,null, ""),
                        DataExchangeType.DATA_BASE,
                        TransmisionDataOperationType.NO_OPERATION);
                        dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE,null, ""),
                            new DataExchangeIO(DataStorageTypeDef.TEMPORARY_IN_CONTROLS_STORAGE,null, ""),
                            DataExchangeType.DATA_BASE,
                            TransmisionDataOperationType.NO_OPERATION);
                        dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE,null, ""),
                            new DataExchangeIO(DataStorageTypeDef.NO_DATA,null, ""),
                            DataExchangeType.DATA_BASE,
                            TransmisionDataOperationType.NO_OPERATION);
                    }
                    else
                    {
                        if (dataExchange.ControlsWithMasterDataSource == false)
                        {
                            if (dropTable || this.dataExchange.DefaultPacketDefForExchange.OverwriteData)
                            {
                                    dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.BD_STORAGE,null, ""), 
                                            new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE,null, ""),
                                            DataExchangeType.DATA_BASE,
                                            TransmisionDataOperationType.DROP_TABLE_CREATE);
                            }
                            dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.NO_DATA,null, ""),
                                new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE,null, ""),
                                DataExchangeType.DATA_BASE,
                                TransmisionDataOperationType.NO_OPERATION);
                        }
                        dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE,null, ""),
                            new DataExchangeIO(DataStorageTypeDef.TEMPORARY_IN_CONTROLS_STORAGE,null, ""),
                            DataExchangeType.DATA_BASE,
                            TransmisionDataOperationType.NO_OPERATION);

                        if (dataExchange.ControlsWithMasterDataSource == false)
                        {
                            dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE,null, ""),
                                        new DataExchangeIO(DataStorageTypeDef.NO_DATA,null, ""),
                                        DataExchangeType.DATA_BASE,
                                        TransmisionDataOperationType.NO_OPERATION);
                        }
                    }
                }
                catch (ClassGlobalException exc)
                {
                    // Known ClassGlobalException kinds map to localized messages. Other kinds show
                    // nothing, and other exception types propagate.
                    switch (exc.ExType)
                    {
                        case ClassGlobalException.ExceptionType.ITEM_EXISTS:
                            System.Windows.MessageBox.Show(EditForms.Properties.Resources.ItemExists);
                            break;
                        case ClassGlobalException.ExceptionType.WARN_ADD_IN_EDIT:
                            System.Windows.MessageBox.Show(EditForms.Properties.Resources.WarnAddInEdit);
                            break;
                        case ClassGlobalException.ExceptionType.WARN_VALIDATION:
                            System.Windows.MessageBox.Show(EditForms.Properties.Resources.FieldsValidatingFail);
                            break;
                        case ClassGlobalException.ExceptionType.DUPLICITE_NAME:
                            System.Windows.MessageBox.Show(EditForms.Properties.Resources.DuplicateName);
                            break;
                        case ClassGlobalException.ExceptionType.DUPLICITE_INDEX:
                            System.Windows.MessageBox.Show(EditForms.Properties.Resources.DuplicateIndex);
                            break;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Mirrors DeleteDbOnRead and is refreshed in the constructor, LoadProgramSettings and
        /// reloadFromSettings. When true, the send, receive, save and batch paths drop and recreate
        /// tables first.
        /// </summary>
        bool dropTable = false;

        /// <summary>
        /// ReadFromTaxi is set to true here and to false in SendFromPCToDevice_Click. An unselected
        /// entry shows a message and returns to the help page.
        /// </summary>
        private void ReceiveFromFiscalDevice_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedMenuItemField == null)
            {
                System.Windows.MessageBox.Show(Properties.Resources.noMenuItemSelected);
                LoadStartupHelp();
            }
            else
            {
                GlobalSettings.ReadFromTaxi = true;
                try
                {
                    if (SelectedMenuItemField.ReportUsed)
                    {
                        try
                        {
                            // The converter gets the report name, its title, the packets and the
                            // start and stop values from the criteria form. The shared report
                            // viewer is hosted before the exchange and afterwards navigates to the
                            // file returned by finalizeAndGetReportPath.
                            DataCollection dc = reaportParamsEdit.getDataCollection();
                            ReceivedPacketsToXmlConverter newConverter = new ReceivedPacketsToXmlConverter(
                                SelectedMenuItemField.ReportName, SelectedMenuItemField.DisplayName,
                                AvailablePackets,
                                dc.Get("start").Value.ToString(),
                                dc.Get("stop").Value.ToString()
                                );
                            this.UserControlArea.Child = report;
                            DataCollection dc2 = reaportParamsEdit.getDataCollection();
                            // A sequence value of 8 uses CONTROLS_CRITERIA_SINGLE_PERIOD as the
                            // first storage; any other value uses TEMPORARY_IN_CONTROLS_STORAGE.
                            // Both pass the criteria collection.
                            if (dc2.Get("sequence").Value.ToString() == "8")//wielu operatorów
                            {
                                dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_CRITERIA_SINGLE_PERIOD, dc,
                                    ""),
                                    new DataExchangeIO(DataStorageTypeDef.OPERATORS_RAPORT, newConverter, ""),
                                    DataExchangeType.DATA_BASE,
                                    TransmisionDataOperationType.NO_OPERATION);
                            }
                            else
                            {
                                dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.TEMPORARY_IN_CONTROLS_STORAGE, dc,
                                    ""),
                                    new DataExchangeIO(DataStorageTypeDef.OPERATORS_RAPORT, newConverter, ""),
                                    DataExchangeType.DATA_BASE,
                                    TransmisionDataOperationType.NO_OPERATION);
                            }
                            report.Navigate(new Uri(newConverter.finalizeAndGetReportPath()).ToString());
                        }
                        catch(NullReferenceException ex){
                            // A NullReferenceException anywhere in the report path is shown as its
                            // full text instead of propagating.
                            System.Windows.MessageBox.Show(ex.ToString());
                        }
                    }
                    else
                        if (dataExchange.DefaultPacketDefForExchange.PacketID == "201" //operator
                            || dataExchange.DefaultPacketDefForExchange.PacketID == "202" //tax
                            || dataExchange.DefaultPacketDefForExchange.PacketID == "204" //zmiany stawek podatkowych
                            || dataExchange.DefaultPacketDefForExchange.PacketID == "208" //bezospobowe platnosci
                            || dataExchange.DefaultPacketDefForExchange.PacketID == "207")//półki
                        {
                            try
                            {
                                // Packets 201, 202, 204, 207 and 208 reset the read counter and
                                // pass criteria with start and stop both 0 to every step. The
                                // drop, transfer, database step and single-row refresh follow the
                                // same order as the general path below.
                                GlobalSettings.startReadCount = 0;
                                int stop;
                                stop = 0;

                                DataCollection dc = new DataCollection();
                                dc.Add("start", 0);
                                dc.Add("stop", stop);
                                if (dropTable || this.dataExchange.DefaultPacketDefForExchange.OverwriteData)
                                {
                                    dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.BD_STORAGE, dc, ""),
                                                new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE,null, ""),
                                                DataExchangeType.DATA_BASE,
                                                TransmisionDataOperationType.DROP_TABLE_CREATE);
                                }
                                dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.TEMPORARY_IN_CONTROLS_STORAGE, dc,
                                            ""),
                                            new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE,null, ""),
                                            DataExchangeType.DATA_BASE,
                                            TransmisionDataOperationType.NO_OPERATION);
                                if (dataExchange.ControlsWithMasterDataSource == false)
                                {
                                    dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, dc,
                                                ""),
                                                new DataExchangeIO(DataStorageTypeDef.NO_DATA,null, ""),
                                                DataExchangeType.DATA_BASE,
                                                TransmisionDataOperationType.NO_OPERATION);
                                }

                                if (dataExchange.DefaultPacketDefForExchange.SingleRowTable)
                                {
                                    dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, dc,
                                            "") //last accessed rows model to current
                                        ,
                                            new DataExchangeIO(DataStorageTypeDef.NO_DATA,null, ""),
                                            DataExchangeType.CONTROLS,
                                            TransmisionDataOperationType.NO_OPERATION);
                                }

                            }catch(NullReferenceException ex){
                                System.Windows.MessageBox.Show(ex.ToString());
                            }
                        }
                        else
                        {
                            try
                            {
                                // I#00 asks for confirmation as the send path does, here with the
                                // import question; Button1 is Cancel and aborts.
                                if (dataExchange.DefaultPacketDefForExchange.PacketID == "I#00")
                                {
                                    if (AppSettings.WarningImportBoxPLU == false) 
                                    {
                                        CustomMessageBox.MsgBox mb = new MsgBox(ServiceApp.Properties.Resources.IHash04ReciveQuestion, ServiceApp.Properties.Resources.Warning);
                                        mb.SetButtons(new string[] { ServiceApp.Properties.Resources.Cancel, ServiceApp.Properties.Resources.Continue });
                                        mb.SetCheckbox(ServiceApp.Properties.Resources.DSTMACheckbox);
                                        mb.ShowDialog();
                                        CustomMessageBox.DialogBoxResult result = mb.DialogBoxResult;
                                        if (result == CustomMessageBox.DialogBoxResult.Button1)
                                        {
                                            return;
                                        }
                                        if (mb.CheckboxChecked)
                                        {
                                            AppSettings.WarningImportBoxPLU = true;
                                            AppSettings.Save();
                                        }
                                    }
                                }
                                // Drops and recreates the table when DeleteDbOnRead or the
                                // packet's OverwriteData is set, then transfers from
                                // TEMPORARY_IN_CONTROLS_STORAGE to CONTROLS_STORAGE. The database
                                // step runs only without a master data source, and single-row
                                // tables get an extra CONTROLS exchange.
                                if (dropTable || this.dataExchange.DefaultPacketDefForExchange.OverwriteData)
                                {
                                    dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.BD_STORAGE,null, ""),
                                                new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                                                DataExchangeType.DATA_BASE,
                                                TransmisionDataOperationType.DROP_TABLE_CREATE);
                                }
                                dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.TEMPORARY_IN_CONTROLS_STORAGE, null, ""),
                                            new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE,null, ""),
                                            DataExchangeType.DATA_BASE,
                                            TransmisionDataOperationType.NO_OPERATION);
                                if (dataExchange.ControlsWithMasterDataSource == false)
                                {
                                    dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                                                new DataExchangeIO(DataStorageTypeDef.NO_DATA,null, ""),
                                                DataExchangeType.DATA_BASE,
                                                TransmisionDataOperationType.NO_OPERATION);
                                }
                                if (dataExchange.DefaultPacketDefForExchange.SingleRowTable)
                                {
                                    dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                                                new DataExchangeIO(DataStorageTypeDef.NO_DATA,null, ""),
                                                DataExchangeType.CONTROLS,
                                                TransmisionDataOperationType.NO_OPERATION);
                                }
                            }catch(NullReferenceException ex){
                                System.Windows.MessageBox.Show(ex.ToString());
                            }
                        }
                }
                catch (ClassGlobalException exc)
                {
                    switch (exc.ExType)
                    {
                        case ClassGlobalException.ExceptionType.ITEM_EXISTS:
                            System.Windows.MessageBox.Show(EditForms.Properties.Resources.ItemExists);
                            break;
                        case ClassGlobalException.ExceptionType.WARN_ADD_IN_EDIT:
                            System.Windows.MessageBox.Show(EditForms.Properties.Resources.WarnAddInEdit);
                            break;
                        case ClassGlobalException.ExceptionType.WARN_VALIDATION:
                            System.Windows.MessageBox.Show(EditForms.Properties.Resources.FieldsValidatingFail);
                            break;
                        case ClassGlobalException.ExceptionType.DUPLICITE_NAME:
                            System.Windows.MessageBox.Show(EditForms.Properties.Resources.DuplicateName);
                            break;
                        case ClassGlobalException.ExceptionType.DUPLICITE_INDEX:
                            System.Windows.MessageBox.Show(EditForms.Properties.Resources.DuplicateIndex);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Reports have nothing to delete and return at once; an unselected entry falls back to the
        /// help page.
        /// </summary>
        private void DeleteInDevice_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedMenuItemField == null)
            {
                System.Windows.MessageBox.Show(Properties.Resources.noMenuItemSelected);
                LoadStartupHelp();
            }
            else
            {
                if (SelectedMenuItemField.ReportUsed)
                    return;
                // Here the buttons are Continue then Cancel, the reverse of the send and receive
                // dialogs, so Button2 aborts. The do-not-show choice is saved even when the user
                // cancels.
                if (AppSettings.WarningDeleteInDevice == false)
                {
                    CustomMessageBox.MsgBox mb = new MsgBox(ServiceApp.Properties.Resources.DeleteInDeviceWarning, ServiceApp.Properties.Resources.Warning);
                    mb.SetButtons(new string[] { ServiceApp.Properties.Resources.Continue, ServiceApp.Properties.Resources.Cancel});
                    mb.SetCheckbox(ServiceApp.Properties.Resources.DSTMACheckbox);
                    mb.ShowDialog();
                    CustomMessageBox.DialogBoxResult result = mb.DialogBoxResult;
                    if (mb.CheckboxChecked)
                    {
                        AppSettings.WarningDeleteInDevice = true;
                        AppSettings.Save();
                    }
                    if (result == CustomMessageBox.DialogBoxResult.Button2)
                    {
                        return;
                    }
                    if (mb.CheckboxChecked)
                    {
                        AppSettings.WarningDeleteInDevice = true;
                        AppSettings.Save();
                    }
                }
                // Both branches run CONTROLS_STORAGE to TEMPORARY_IN_CONTROLS_STORAGE with
                // DROP_TABLE_CREATE. Packets whose device rows count as one data item use the
                // CONTROLS exchange type; all others use DATA_BASE.
                if (dataExchange.DefaultPacketDefForExchange.InDeviceTableRowsAsOneData)
                {
                    dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                        new DataExchangeIO(DataStorageTypeDef.TEMPORARY_IN_CONTROLS_STORAGE, null, ""),
                        DataExchangeType.CONTROLS,
                        TransmisionDataOperationType.DROP_TABLE_CREATE);
                }
                else
                {
                    dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                        new DataExchangeIO(DataStorageTypeDef.TEMPORARY_IN_CONTROLS_STORAGE, null, ""),
                        DataExchangeType.DATA_BASE,
                        TransmisionDataOperationType.DROP_TABLE_CREATE);
                }
            }
        }
        /// <summary>
        /// Report forms save the viewer's content. Forms whose device rows count as one item,
        /// except the keyboard J#00, drop only under DeleteDbOnRead before the NO_DATA step. Other
        /// forms save only without a master data source; there OverwriteData also triggers the
        /// drop, and the CONTROLS_STORAGE to NO_DATA step follows. With a master data source
        /// nothing happens.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedMenuItemField == null)
            {
                System.Windows.MessageBox.Show(Properties.Resources.noMenuItemSelected);
                LoadStartupHelp();
            }
            else
            {
                if (SelectedMenuItemField.ReportUsed)
                    report.save();
                else
                {
                if (dataExchange.DefaultPacketDefForExchange.InDeviceTableRowsAsOneData && dataExchange.DefaultPacketDefForExchange.PacketID != "J#00")
                {
                    if (dropTable)
                    {
                        dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.BD_STORAGE, null, ""),
                                new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                                DataExchangeType.DATA_BASE,
                                TransmisionDataOperationType.DROP_TABLE_CREATE);
                    }
                    dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.NO_DATA, null, ""),
                        new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                        DataExchangeType.DATA_BASE,
                            TransmisionDataOperationType.NO_OPERATION);
                }
                else
                {
                    if (dataExchange.ControlsWithMasterDataSource == false)
                    {
                        if (dropTable || this.dataExchange.DefaultPacketDefForExchange.OverwriteData)
                        {
                            dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.BD_STORAGE, null, ""),
                                    new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                                    DataExchangeType.DATA_BASE,
                                    TransmisionDataOperationType.DROP_TABLE_CREATE);
                        }
                        dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.NO_DATA, null, ""),
                            new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                            DataExchangeType.DATA_BASE,
                                TransmisionDataOperationType.NO_OPERATION);

                        dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                                        new DataExchangeIO(DataStorageTypeDef.NO_DATA, null, ""),
                                        DataExchangeType.DATA_BASE,
                                        TransmisionDataOperationType.NO_OPERATION);
                    }
                    else
                    {
                        return;
                    }
                }
                }
            }
        }
        /// <summary>
        /// Reports print through the shared viewer. Edit forms print only for the keyboard and the
        /// two PLU form names; any other form does nothing.
        /// </summary>
        private void print_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedMenuItemField == null)
            {
                System.Windows.MessageBox.Show(Properties.Resources.noMenuItemSelected);
                LoadStartupHelp();
            }
            else
            {
                if (SelectedMenuItemField.ReportUsed)
                {
                    report.print();
                }
                else
                {
                    // The keyboard is saved first through save_Click, then its button layout is
                    // computed and handed to a print dialog.
                    if (SelectedMenuItemField.PacketID.ToString() == "J#00")
                    {
                        save_Click(sender, e);
                        ComponentsLibWPF.KeyBoardUCPrint keyboardPrint = new ComponentsLibWPF.KeyBoardUCPrint();
                        keyboardUC.calculateButtons();
                        keyboardPrint.printAllButtons(keyboardUC.listOfPrintButtons);
                        keyboardPrint.ShowDialog();

                    }
                    else
                        if (SelectedMenuItemField.FormName.ToString() == "UC_Edit_PLU")
                        {
                            // The hosted child is cast to the exact PLU form type named by the
                            // entry. With at least one grid row, the grid prepares its print data
                            // and PrintFromDB receives the PLU list and the visible columns.
                            ComponentsLib.DesignUserControls.UC_Grid grid = ((EditForms.Forms.UC_Edit_PLU)UserControlArea.Child).uC_Grid1;
                            if (grid.dataGridView1.RowCount > 0)
                            {
                                grid.prepareDataForPrint();
                                PrintFromDB report = new PrintFromDB(grid.listOfPLU, grid.visibleColumns);
                            }
                        } 
                        else
                            if (SelectedMenuItemField.FormName.ToString() == "UC_Edit_PLU_small")
                            {
                                ComponentsLib.DesignUserControls.UC_Grid grid = ((EditForms.Forms.UC_Edit_PLU_small)UserControlArea.Child).uC_Grid1;
                                if (grid.dataGridView1.RowCount > 0)
                                {
                                    grid.prepareDataForPrint();
                                    PrintFromDB report = new PrintFromDB(grid.listOfPLU, grid.visibleColumns);
                                }
                            } 
                            else
                        {
                        }
                }
            }
        }
        
        /// <summary>
        /// The About window is reused while open and shown modeless; its callbacks disable the main
        /// grid on show and re-enable it on close.
        /// </summary>
        private void About_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (m_NewWindow == null)
            {
                m_NewWindow = new AboutWindow(onContentWindowClose, onContentWindowShow);
            }
            m_NewWindow.Owner = this;
            m_NewWindow.Show();
            m_NewWindow.Activate();
        }
        /// <summary>
        /// Clears all three content-window references whichever window closed, so each is recreated
        /// on next use; then reloads settings and re-enables the main grid.
        /// </summary>
        private void onContentWindowClose()
        {
            m_NewWindow = null;
            WizardWindow = null;
            ProgramSettingsWindow = null;
            reloadFromSettings();
            enableWindow(true);
        }
        private void onContentWindowShow()
        {
            enableWindow(false);
        }
        /// <summary>
        /// Returns early when the grid already has the requested state, so focus is taken only on a
        /// real change to enabled.
        /// </summary>
        public void enableWindow(bool enable)
        {
            if (mainWindowGrid.IsEnabled == enable)
                return;

            if (enable)
                this.Focus();

            mainWindowGrid.IsEnabled = enable;
        }
        /// <summary>
        /// The medium handler is detached so clearing the selection for offline mode neither
        /// applies settings nor switches back online. dirToSaveDB reruns in case the database
        /// folder setting changed.
        /// </summary>
        private void reloadFromSettings()
        {
            ComMediaComboBox.SelectionChanged -= ComMediaComboBox_SelectionChanged;
            dirToSaveDB();//*************************************sprawdzenie czy zmieniono nazwę bazy
            dropTable = AppSettings.DeleteDbOnRead;
            // Offline disables every device and batch button and dims the offline icon.
            if (AppSettings.GlobalOffline)
            {
                ComMediaComboBox.SelectedItem = null;
                SendFromPCToDevice.IsEnabled = false;
                ReceiveFromFiscalDevice.IsEnabled = false;
                DeleteInDevice.IsEnabled = false;
                SendAllFromPCToDevice.IsEnabled = false;
                ReceiveAllFromFiscalDevice.IsEnabled = false;
                workingOffline = true;
                this.workOfflineImage.Opacity = 0.5;
                // The help page that stays shown has nothing to save.
                SaveButton.IsEnabled = SelectedMenuItemField == null || SelectedMenuItemField.FormName != "HelpUC";
            }
            else
            {
                workingOffline = false;
                this.workOfflineImage.Opacity = 1.0;
                // Online, the open entry's old-style button string and the report rule restore its
                // buttons.
                if (SelectedMenuItemField != null)
                {
                    if (SelectedMenuItemField.OldStyleButtonsDefinition.Length > 0)
                    {
                        processButtonsVisibility(SelectedMenuItemField.OldStyleButtonsDefinition);
                    }
                    if (SelectedMenuItemField.ReportUsed)
                    {
                        SendFromPCToDevice.IsEnabled = false;
                        ReceiveFromFiscalDevice.IsEnabled = true;
                        DeleteInDevice.IsEnabled = false;
                        SaveButton.IsEnabled = true;
                        PrintButton.IsEnabled = true;
                    }
                }
            }
            // Unless the help page is already shown, LoadStartupHelp replaces the current form and
            // resets its buttons, so the states set above last only while help stays open.
            LoadStartupHelp();
            ComMediaComboBox.SelectionChanged += ComMediaComboBox_SelectionChanged;
        }
        
        /// <summary>
        /// Batch operations. Read and import share one code path and write and export another;
        /// within each pair only the storage at the far end differs.
        /// </summary>
        private enum BatchTaksType
        {
            READ_FROM_DEVICE, WRITE_TO_DEVICE, DELETE_IN_DEVICE, EXPORT_TO_FILE, IMPORT_FROM_FILE
        }
        /// <summary>
        /// Refuses to run without an open database. Returns false when the user cancels the
        /// confirmation; otherwise returns whether any entry was checked.
        /// </summary>
        private bool RunBatchTasks(BatchTaksType taskType)
        {
            if (dbDataExchange == null)
            {
                System.Windows.MessageBox.Show(Properties.Resources.DatabaseNotOpened);
                return false;
            }

            bool impExpByFs = false;// gdy zaznaczona kolumna TXT
            bool ret = false;
            List<string> tasksTypeMenu = new List<string>();
            Dictionary<string, string> fsDestOrSrcForTasks = new Dictionary<string, string>();

            if (taskType == BatchTaksType.IMPORT_FROM_FILE || taskType == BatchTaksType.EXPORT_TO_FILE)
                impExpByFs = true;
            
            // Gathers packet ids from every checked entry in all expanders, each id once; for file
            // tasks only entries that allow file import and export are kept. ret becomes true for
            // any checked entry, so with only non-file entries checked for an export nothing runs
            // and true is still returned.
            foreach (UserControlExpander ucExp in MenuDeviceArea.Children)
            {
                foreach (IndexPacIDListBoxField pacID in ucExp.ItemsData)
                {
                    if (pacID.Tag != null)
                    {
                        if (((System.Windows.Controls.CheckBox)pacID.Tag).IsChecked == true)
                        {
                            if (!tasksTypeMenu.Contains(pacID.PacketID))
                            {
                                if (!impExpByFs || pacID.CanBeImpExpByFs)
                                    tasksTypeMenu.Add(pacID.PacketID);
                                ret = true;
                            }
                        }
                    }
                }
            }
            if (tasksTypeMenu.Count > 0)
            {
                // The confirmation dialog can cancel the batch, and for file tasks it fills the
                // id-to-path map.
                if (bachAccepted(tasksTypeMenu, taskType, ref fsDestOrSrcForTasks) == false)
                    return false;

                // Without an open form the exchange is created with no controls and an empty
                // packet id. The master-data and rows-as-one checks below read this exchange's
                // default packet, which belongs to the open form when there is one, not to each
                // batch packet.
                if (dataExchange == null)
                {
                    dataExchange = new ControlsDataExchange(null, dbDataExchange, "", AvailablePackets, 
                                                        use_db: true, dispatcher: this.Dispatcher, commMedium: commMedium, errors: errors, owner: this);
                }

                switch (taskType)
                {
                    case BatchTaksType.READ_FROM_DEVICE:
                    case BatchTaksType.IMPORT_FROM_FILE:
                        // For read and import, tables are dropped per packet when DeleteDbOnRead
                        // is set. One exchange then handles all packets, with files keyed by id
                        // for import and the id array for read, and the per-packet database step
                        // follows.
                        for (int i = 0; i < tasksTypeMenu.Count; i++)
                        {
                            if (dropTable )
                            {
                                
                                dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.BD_STORAGE, null, ""),
                                    new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, tasksTypeMenu[i]),
                                    DataExchangeType.DATA_BASE,
                                    TransmisionDataOperationType.DROP_TABLE_CREATE);
                            }
                        }
                        if(taskType == BatchTaksType.IMPORT_FROM_FILE)
                        dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.FS_STORAGE, fsDestOrSrcForTasks, ""),
                                    new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                                    DataExchangeType.DATA_BASE,
                                    TransmisionDataOperationType.NO_OPERATION);
                        else
                        dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.TEMPORARY_IN_CONTROLS_STORAGE, tasksTypeMenu.ToArray(), ""),
                                    new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                                    DataExchangeType.DATA_BASE,
                                    TransmisionDataOperationType.NO_OPERATION);                        

                        if (!dataExchange.ControlsWithMasterDataSource ||
                            dataExchange.DefaultPacketDefForExchange.InDeviceTableRowsAsOneData)
                        {
                            for (int i = 0; i < tasksTypeMenu.Count; i++)
                            {
                                dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, ""),
                                        new DataExchangeIO(DataStorageTypeDef.NO_DATA, null, tasksTypeMenu[i]),
                                        DataExchangeType.DATA_BASE,
                                        TransmisionDataOperationType.NO_OPERATION);
                            }
                        }
                        break;

                    case BatchTaksType.WRITE_TO_DEVICE:
                    case BatchTaksType.EXPORT_TO_FILE:
                        // For write and export, each packet optionally has its table dropped and
                        // then runs the NO_DATA to CONTROLS_STORAGE step. One exchange then passes
                        // all ids either to files or to TEMPORARY_IN_CONTROLS_STORAGE.
                        if (!dataExchange.ControlsWithMasterDataSource ||
                            dataExchange.DefaultPacketDefForExchange.InDeviceTableRowsAsOneData)
                        {
                            for (int i = 0; i < tasksTypeMenu.Count; i++)
                            {
                                if (dropTable)
                                {
                                    dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.BD_STORAGE, null, ""),
                                        new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, tasksTypeMenu[i]),
                                        DataExchangeType.DATA_BASE,
                                        TransmisionDataOperationType.DROP_TABLE_CREATE);
                                }

                                dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.NO_DATA, null, ""),
                                                new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, null, tasksTypeMenu[i]),
                                                DataExchangeType.DATA_BASE,
                                                TransmisionDataOperationType.NO_OPERATION);
                            }
                        }
                        if (taskType == BatchTaksType.EXPORT_TO_FILE)
                            dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, tasksTypeMenu.ToArray(), ""),
                                 new DataExchangeIO(DataStorageTypeDef.FS_STORAGE, fsDestOrSrcForTasks, ""),
                                       DataExchangeType.DATA_BASE,
                                       TransmisionDataOperationType.NO_OPERATION);
                        else
                            dataExchange.DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.CONTROLS_STORAGE, tasksTypeMenu.ToArray(), ""),
                                   new DataExchangeIO(DataStorageTypeDef.TEMPORARY_IN_CONTROLS_STORAGE, null, ""),
                                   DataExchangeType.DATA_BASE,
                                   TransmisionDataOperationType.NO_OPERATION);

                        break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Maps the task to IN or OUT and notes whether any packet uses the INI_TAXI_MODEL or
        /// FTP_MODEL file model, stopping early once both are seen. It then shows BatchWarning with
        /// those flags. On acceptance each packet with a file model gets a map entry; the ids are
        /// unique because RunBatchTasks removed duplicates, which Dictionary.Add needs.
        /// </summary>
        private bool bachAccepted(List<string> taskListToExecute, BatchTaksType taskType, ref Dictionary<string, string> fsDestOrSrcForTasks)
        {
            string inOutTaskType = "";
            bool getIniTaxiFile = false;//flagi pakietów obsługiwane przez import export przez wgranie plików deklaracji
            bool getFtpConfigFile = false;//flagi pakietów obsługiwane przez import export przez konfigurację ftp
            switch (taskType)
            {
                case BatchTaksType.READ_FROM_DEVICE:
                case BatchTaksType.IMPORT_FROM_FILE:
                    inOutTaskType = "IN";
                    break;
                case BatchTaksType.WRITE_TO_DEVICE:
                case BatchTaksType.EXPORT_TO_FILE:
                    inOutTaskType = "OUT";
                    break;
            }
            for (int i = 0; i < taskListToExecute.Count;i++ )
            {
                if (AvailablePackets[taskListToExecute[i]].InpExp_Model != null)
                {
                    if (AvailablePackets[taskListToExecute[i]].InpExp_Model == "INI_TAXI_MODEL")
                        getIniTaxiFile = true;
                    if (AvailablePackets[taskListToExecute[i]].InpExp_Model == "FTP_MODEL")
                        getFtpConfigFile = true;
                }
                if (getIniTaxiFile & getFtpConfigFile)
                {
                    break;
                }
            }

            BatchWarning batchWarning = new BatchWarning(taskListToExecute, AvailablePackets, inOutTaskType,
                                                taskType == BatchTaksType.IMPORT_FROM_FILE || taskType == BatchTaksType.EXPORT_TO_FILE,
                                                getIniTaxiFile, getFtpConfigFile);
            
            batchWarning.ShowDialog();
            batchWarning.Activate();

            if (batchWarning.Accepted())
            {
                for (int i = 0; i < taskListToExecute.Count; i++)
                {
                    if (AvailablePackets[taskListToExecute[i]].InpExp_Model != null)
                    {
                        
                        // All INI model packets share the single file chosen in the dialog.
                        if (AvailablePackets[taskListToExecute[i]].InpExp_Model == "INI_TAXI_MODEL")
                            fsDestOrSrcForTasks.Add(taskListToExecute[i], batchWarning.SelectedFile);
                        if (AvailablePackets[taskListToExecute[i]].InpExp_Model == "FTP_MODEL")
                        { 
                            // FTP model packets use their data section name when set, or a name
                            // derived from the id. A#17 loses its # to become A17, gets U for its
                            // upper-case first character and a leading D, giving DUA17. 201 has no
                            // #, so -- is appended, and its first digit is not upper case, giving
                            // DL201--.
                            String dataFilenameFragment;
                            if(AvailablePackets[taskListToExecute[i]].InpExp_dataSectionName != null &&
                               AvailablePackets[taskListToExecute[i]].InpExp_dataSectionName.Length > 0)
                            {
                                dataFilenameFragment = AvailablePackets[taskListToExecute[i]].InpExp_dataSectionName;
                            }
                            else
                            { 
                                dataFilenameFragment = taskListToExecute[i];
                                if(dataFilenameFragment.LastIndexOf('#') >= 0)
                                    dataFilenameFragment = dataFilenameFragment.Replace("#","");
                                else
                                    dataFilenameFragment += "--";
                                if(char.IsUpper(dataFilenameFragment[0]))
                                    dataFilenameFragment = 'U' + dataFilenameFragment;
                                else
                                    dataFilenameFragment = 'L' + dataFilenameFragment;
                                dataFilenameFragment = "D" + dataFilenameFragment;
                            }
                            // Reading uses a wildcard pattern such as DUA17*.txt in the chosen
                            // folder, while writing uses an exact name such as DUA17.txt.
                            if(inOutTaskType == "IN"){
                                fsDestOrSrcForTasks.Add(taskListToExecute[i],batchWarning.SelectedDir + "\\" + dataFilenameFragment + "*.txt");
                            }else{
                                fsDestOrSrcForTasks.Add(taskListToExecute[i],batchWarning.SelectedDir + "\\" + dataFilenameFragment+ ".txt");
                            }
                        }
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        private void SendSelectedFromPCToDevice_Click(object sender, RoutedEventArgs e)
        {
            RunBatchTasks(BatchTaksType.WRITE_TO_DEVICE);
        }

        /// <summary>
        /// ReadFromTaxi is raised before the batch read, as in the single-packet receive.
        /// </summary>
        private void ReceiveSelectedFromFiscalDevice_Click(object sender, RoutedEventArgs e)
        {
            GlobalSettings.ReadFromTaxi = true;
            RunBatchTasks(BatchTaksType.READ_FROM_DEVICE);
        }

        /// <summary>
        /// Forwards the key to the exchange only when the event reports it as released.
        /// </summary>
        private void MainWindowT_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (dataExchange != null)
            {
                if (e.IsUp)
                    dataExchange.OnGlobalKey(e.Key);
            }
        }

        /// <summary>
        /// Turns on offline mode in memory, to be persisted by a later Save. It also clears the
        /// selected medium and disables every device and batch button.
        /// </summary>
        private void WorkOffline_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.GlobalOffline = true;
            ComMediaComboBox.SelectedItem = null;
            SendFromPCToDevice.IsEnabled = false;
            ReceiveFromFiscalDevice.IsEnabled = false;
            DeleteInDevice.IsEnabled = false;
            SendAllFromPCToDevice.IsEnabled = false;
            ReceiveAllFromFiscalDevice.IsEnabled = false;
            if (workingOffline == true)
            {
                this.workOfflineImage.Opacity = 1.0;
                workingOffline = true;
            }
            else
            {
                this.workOfflineImage.Opacity = 0.5;
            }
        }

        /// <summary>
        /// Rebuilt on every mouse press, so ports attached since the last rebuild are listed before
        /// the list opens.
        /// </summary>
        private void ComMediaComboBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            LoadAvaliableComMedia();
        }
        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ImportFromFileButton_Click(object sender, RoutedEventArgs e)
        {
            RunBatchTasks(BatchTaksType.IMPORT_FROM_FILE);
        }

        private void ExportToFileButton_Click(object sender, RoutedEventArgs e)
        {
            RunBatchTasks(BatchTaksType.EXPORT_TO_FILE);
        }

        private void DevicesComboBox_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

        private void DevicesComboBox_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

        private void DevicesComboBox_MouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Both protocol flags are reset first. One device label disables the scanner, another
        /// raises TaxiProtocol and leaves the scanner button as it is, and any other label enables
        /// the scanner.
        /// </summary>
        private void DevicesComboBox_SelectionChanged_1(object sender, EventArgs e)
        {
            ServiceApp.Properties.Settings.Default.TaxiProtocol = false;
            GlobalSettings.TXE_PROTOCOL = false;
            if (DevicesComboBox.SelectedItem.Equals("Next"))
                this.DeviceScannerButton.IsEnabled = false;
            else if (DevicesComboBox.SelectedItem.Equals("TXe / Interfejs Taxi"))
            {
                ServiceApp.Properties.Settings.Default.TaxiProtocol = true;
            }
            else this.DeviceScannerButton.IsEnabled = true;
          
        }
        private void DevicesComboBox_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        private void DevicesComboBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
    }
