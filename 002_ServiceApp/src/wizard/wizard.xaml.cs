/*
 * Runs a multi-tab WPF wizard that imports either a Tango export file or a CSV file into the open
 * database. Next and Previous move a TabControl through the steps and record the visited indices
 * in tabPatch. Each time the index changes, WhatButtonActivateNext sets the labels, the button
 * states and the data that step needs. For Tango, table checkboxes are generated from the picked
 * file. For CSV, the user maps fields to CSV columns by drag and drop and sets default values for
 * the rest in defaultValuesCsv. Finish shows a confirmation and starts a BackgroundWorker shared
 * by all instances; the worker hands the collected choices to ClassTango98Import or ClassImportCsv
 * and the window closes on success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ServiceApp.DatabaseAccess;
using ServiceApp.Properties;
using Microsoft.Win32;


using System.Threading;
using System.Windows.Threading;
using System.Xml.Schema;

namespace ServiceApp.wizard
{
    /// <summary>
    /// Interaction logic for wizard.xaml
    /// </summary> 
    ///
    public partial class wizard : Window
    {

        private Properties.Settings appSettings = Properties.Settings.Default;

        /// <summary>
        /// Callbacks supplied by the owner: onShow runs once the window has loaded, and onClose
        /// runs after the window has closed and detached from the shared worker.
        /// </summary>
        public delegate void OnCloseDelegate();
        public delegate void OnShowDelegate();

        /// <summary>
        /// Lock object for the double-checked creation of the shared worker in Instance.
        /// </summary>
        static object syncRoot = new Object();

        /// <summary>
        /// Path of the picked import file. It is static, so all wizard instances share it and it
        /// keeps its value after a window closes. The file step enables Next only once it is
        /// non-null.
        /// </summary>
        public static string dbFile = null;
        /// <summary>
        /// Result of the last import call, set on the worker path.
        /// BackgroundWorker1RunWorkerCompleted reads it to choose between closing the window and
        /// offering a retry.
        /// </summary>
        public bool ImportStatus = false;
        /// <summary>
        /// Holds "Tango" or "CSV" once a radio button is checked. While it is null, Next() only
        /// records the index, because no switch case matches and the tab stays where it is.
        /// </summary>
        string dbKind = null;

        /// <summary>
        /// Index of the summary tab; Next stops there and disables itself.
        /// </summary>
        int lastIndex = 6;  // +1 - bo pierwszy index jest zerowy

        /// <summary>
        /// Checkboxes whose checked state decides the Tango tables: the ones generated by
        /// TangoCheckboxes, plus checkBoxImportAll, which is added when the table step is shown.
        /// </summary>
        public List<System.Windows.Controls.CheckBox> TablesChoice = new List<System.Windows.Controls.CheckBox>(); // checkboxy

        /// <summary>
        /// Table chosen in the CSV target combo box. While it is null, Next stays disabled on the
        /// CSV settings step.
        /// </summary>
        object importToTableCsv = null;

        /// <summary>
        /// Set by FillLastStep from either drop-table checkbox and passed to both import calls.
        /// </summary>
        bool dropTableBefore = false;
        /// <summary>
        /// Set when the Tango file lists both "Towary" and "Opakowania", or when Import all is
        /// checked. It is passed to ClassTango98Import.MakeImport.
        /// </summary>
        bool pluAndDeposit = false;
        /// <summary>
        /// CSV split character and the number of leading lines to skip. The KeyUp listeners update
        /// them from their text boxes, and both values are shown again whenever the settings step
        /// is entered.
        /// </summary>
        char separator= ';';
        int skip = 0;
        /// <summary>
        /// Set after defaultValuesCsv has been translated to resource key names, so a retried
        /// import does not translate the already translated keys a second time.
        /// </summary>
        bool alreadyTranslated = false;

        /// <summary>
        /// Targets offered for CSV import, bound to the combo box, and the Tango table names
        /// currently checked, which the summary step lists.
        /// </summary>
        List<string> whatTableCsv = new List<string>();
        List<string> whatTableTango= new List<string>();

        /// <summary>
        /// Default values for CSV fields, keyed by the display text from the default list or by a
        /// resource key name; an empty value means no default.
        /// </summary>
        Dictionary<string, string> defaultValuesCsv = new Dictionary<string, string>();
        Dictionary<string, string> defaultIfNotSelectedCsv = new Dictionary<string, string>();

        // dragVariables 
        bool dragSourceList1 = false;
        /// <summary>
        /// Set when a drag leaves the available list (1) or enters or leaves the picked list (2).
        /// The drop handlers use them to tell a move within the picked list from a drop that came
        /// from the other list.
        /// </summary>
        bool dragSourceList2 = false;
        /// <summary>
        /// List box item under the mouse when the left button went down. It is non-null while a
        /// drag is pending and is reset after a drop.
        /// </summary>
        ListBoxItem dragged;

        /// <summary>
        /// Filled with the Name and EAN display texts in PrepareTableColumns; CheckIfReqSelected
        /// requires all of them to be in the picked list.
        /// </summary>
        List<string> mustHave = new List<string>(); // list of must have columns in csv import

        /// <summary>
        /// Stack of tab indices recorded by Next and popped by Previous, so Back follows the branch
        /// actually taken; for example, the CSV path 0, 1, 3 returns from 4 to 3.
        /// </summary>
        List<int> tabPatch = new List<int>();

        OnCloseDelegate onCloseHandle = null;
        OnShowDelegate onShowHandle = null;


        /// <summary>
        /// Stores the database and packet map used by the import, wires the callbacks and text box
        /// listeners, fills the CSV target list and the button captions, and attaches this window's
        /// handlers to the shared worker. InitializeComponent must run before any call that touches
        /// named controls, since it assigns them.
        /// </summary>
        public wizard(OnCloseDelegate onClose, OnShowDelegate onShow, DBDataExchange dataBase, Dictionary<string, Packet> availablePackets)
        {
            m_dataBase = dataBase;
            m_AvailablePackets = availablePackets;

            onCloseHandle = onClose;
            onShowHandle = onShow;

            InitializeComponent();
            WhatButtonActivateNext();

            WhatTableCsv();
            ButtonNames();

            // Counter read by BackgroundWorker1RunWorkerCompleted; the finished message is shown
            // only while it is 0.
            i = 0;

            textBoxseparator.KeyUp += textBoxseparator_KeyUp;
            textBoxSkip.KeyUp += textBoxSkip_KeyUp;

            // The worker is a static shared by every wizard instance through Instance. Each
            // constructor adds its own three handlers to that same worker, and Window_Closed
            // removes them.
            backgroundWorker1 = Instance;
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;

            backgroundWorker1.RunWorkerCompleted += BackgroundWorker1RunWorkerCompleted;
            backgroundWorker1.ProgressChanged += BackgroundWorker1ProgressChanged;
            backgroundWorker1.DoWork += BackgroundWorker1DoWork;
        }
        private DBDataExchange m_dataBase = null;
        private Dictionary<string, Packet> m_AvailablePackets = null;
        private static volatile BackgroundWorker backgroundWorker1;
        /// <summary>
        /// Creates the shared worker once using double-checked locking. The unlocked test skips the
        /// lock once the worker exists, and the test inside the lock stops two threads that both
        /// saw null from creating two workers. The field is volatile so the second test sees a
        /// write made by another thread.
        /// </summary>
        public static BackgroundWorker Instance
        {
            get
            {
                if (backgroundWorker1 == null)
                {
                    lock (syncRoot)
                    {
                        if (backgroundWorker1 == null)
                            backgroundWorker1 = new BackgroundWorker();
                    }
                }

                return backgroundWorker1;
            }
        }



        #region LISTENERS:

        /// <summary>
        /// Empty text leaves skip unchanged. Otherwise TryParse writes the parsed number, or 0 when
        /// the text is not a number; for example, "3" gives 3 and "x" gives 0.
        /// </summary>
        void textBoxSkip_KeyUp(object sender, KeyEventArgs e)
        {
            if (textBoxSkip.Text != "")
                int.TryParse(textBoxSkip.Text, out skip);
        }

        /// <summary>
        /// Only the first character is used, so typing ",;" sets the separator to ','. Clearing the
        /// box keeps the previous separator.
        /// </summary>
        void textBoxseparator_KeyUp(object sender, KeyEventArgs e)
        {
            if (textBoxseparator.Text != "")
                separator = textBoxseparator.Text[0];
        }

        #endregion

        #region MAIN WIZARD CALLS:

        /// <summary>
        /// Returns false and shows a prompt when the settings hold no last opened database.
        /// Window_Loaded only shows the prompt, while LastStepPopup closes the window on false.
        /// </summary>
        bool IfGlobalDBIsSelected()
        {
            if (Properties.Settings.Default.LastOpenDatabase == null)
            {
                RoutedEventArgs e = new RoutedEventArgs();
                MessageBox.Show(Properties.wizard.pickDB);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the Tango table checkboxes on the table panel each time a Tango file is picked.
        /// </summary>
        void TangoCheckboxes()
        {
            var n = 0;

            // Removing a child shifts the later children down one place, so n is decremented to
            // look at the same index again after the n++ below. Every checkbox except
            // checkBoxDropTableBefore is removed, including checkBoxImportAll, which is added back
            // afterwards.
            while (n < T98ImportChoice.Children.Count)
            {
                if (T98ImportChoice.Children[n] is CheckBox)
                {
                    var c = (CheckBox)T98ImportChoice.Children[n];

                    if (c.Name.ToString() != "checkBoxDropTableBefore")
                    {
                        T98ImportChoice.Children.Remove(T98ImportChoice.Children[n]);
                        n--;
                    }
                }

                n++;
            }

            T98ImportChoice.Children.Add(checkBoxImportAll);

            if (radioTango.IsChecked == true)
            {
                // Checkboxes for tango in step 3 - generated from file;
                TableEntry[] tablesToImport = ClassTango98Import.GetAvaibleTablesToImport(pickedDBFile.Text);

                // A file with no importable tables disables Next and clears the static dbFile, so
                // the file step keeps Next disabled until another file is picked.
                if (tablesToImport == null || tablesToImport.Length == 0)
                {
                    MessageBox.Show(Properties.wizard.msgNoData);
                    nextButton.IsEnabled = false;
                    wizard.dbFile = null;
                }

                else
                {

                    // Generated checkboxes are stacked downward from a top margin of 135 in
                    // 24-unit steps; for example, the third table sits at 135 + 2 * 24 = 183.
                    var y = 135;
                    int packetsFound = 0;

                    for (int i = 0; i < tablesToImport.Length; i++)
                    {

                        System.Windows.Controls.CheckBox t = new System.Windows.Controls.CheckBox();
                        t.Checked += checkBox_Checked;
                        t.Unchecked += checkBox_Unchecked;
                        // The content is the TableEntry itself. ExecuteTangoImportInTheBackground
                        // later reads it back from the checked boxes, and the
                        // "Towary"/"Opakowania" checks compare its ToString text.
                        t.Content = tablesToImport[i];
                        t.Margin = new Thickness(9, y, 0, 0);
                        t.Height = 24;

                        t.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        t.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        t.Name = "fromFileCb" + i;

                        T98ImportChoice.Children.Add(t);
                        TablesChoice.Add(t);

                        if (t.Content.ToString() == "Towary" || t.Content.ToString() == "Opakowania")
                            packetsFound++;

                        y += 24;
                    }

                    // The flag is set only when both names are present. A file with "Towary" alone
                    // gives packetsFound 1 and leaves the flag as it was.
                    if (packetsFound == 2)
                        pluAndDeposit = true;
                }
            }
        }

        /// <summary>
        /// Sets the button and checkbox captions from the wizard resources, so they follow the
        /// current UI culture.
        /// </summary>
        void ButtonNames()
        {
            cancelButton.Content = Properties.wizard.buttonCancel;
            finishButton.Content = Properties.wizard.buttonFinish;
            nextButton.Content = Properties.wizard.buttonNext;
            previousButton.Content = Properties.wizard.buttonPrevious;
            cancelButton.Content = Properties.wizard.buttonCancel;
            helpButton.Content = Properties.wizard.buttonHelp;
            checkBoxImportAll.Content = Properties.wizard.checkBoxAll;
            checkBoxDropTableBefore.Content = Properties.wizard.checkBoxDropTableBefore;
            checkBoxDropTableBeforeCSV.Content = Properties.wizard.checkBoxDropTableBefore;
            labelDetail3.Content = Properties.wizard.labelDetail3;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IfGlobalDBIsSelected();

            if (onShowHandle != null)
                onShowHandle();
        }

        /// <summary>
        /// The worker outlives this window, so its handlers are removed here; otherwise a later run
        /// would call into this closed window.
        /// </summary>
        void Window_Closed(object sender, EventArgs e)
        {
            backgroundWorker1.RunWorkerCompleted -= BackgroundWorker1RunWorkerCompleted;
            backgroundWorker1.ProgressChanged -= BackgroundWorker1ProgressChanged;
            backgroundWorker1.DoWork -= BackgroundWorker1DoWork;
            if (onCloseHandle != null)
                onCloseHandle();
        }

        /// <summary>
        /// Opens a file dialog whose filter depends on dbKind, stores the chosen path in the static
        /// dbFile, refreshes the step buttons and, for Tango, rebuilds the table checkboxes.
        /// Cancelling the dialog changes nothing.
        /// </summary>
        void pickFile_Click(object sender, RoutedEventArgs e)
        {

            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();

            if (dbKind == "CSV")
            {
                //filedialog custom for CSV:
                fileDialog.FileName = "Export";
                fileDialog.DefaultExt = ".txt;.csv";
                fileDialog.Filter = Properties.Resources.DocCSV + " (*.txt, *.csv)|*.txt;*.csv|" + Properties.Resources.AllFiles + " (*.*)|*.*";
            }
            else // Tango
            {
                fileDialog.FileName = "Tango";
                fileDialog.DefaultExt = ".csv";
                fileDialog.Filter = Properties.Resources.DBExport + "(.csv)|*.csv";
            }

            Nullable<bool> result = fileDialog.ShowDialog();

            if (result == true)
            {
                // Open document
                dbFile = fileDialog.FileName;
                pickedDBFile.Text = dbFile;
                WhatButtonActivateNext();

                // Create checkboxes
                if (dbKind == "Tango")
                {
                    TangoCheckboxes();
                }
            }
        }

        #endregion

        #region CHECKING THE KIND OF FILE to import

        /// <summary>
        /// Either radio button records the import kind. That kind decides the tab path in Next and
        /// the import branch in the worker.
        /// </summary>
        void radioTango_Checked(object sender, RoutedEventArgs e)
        {
            dbKind = "Tango";

            nextButton.IsEnabled = true;
        }

        void radioCSV_Checked(object sender, RoutedEventArgs e)
        {
            dbKind = "CSV";

            nextButton.IsEnabled = true;
        }

        /// <summary>
        /// Stores the chosen CSV target; WhatButtonActivateNext reads it on the settings step to
        /// decide whether Next is enabled.
        /// </summary>
        void comboBoxImportToTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            importToTableCsv = comboBoxImportToTable.SelectedItem;

            nextButton.IsEnabled = true;
        }

        #endregion

        #region WIZARD NAVIGATION CONTROLLING

        void previousButton_Click(object sender, RoutedEventArgs e)
        {
            Previous();
        }

        void nextButton_Click(object sender, RoutedEventArgs e)
        {
            Next();
        }

        void helpButton_Click(object sender, RoutedEventArgs e)
        {
        }

        void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Defaults are completed before the popup, so every field left in the available list
        /// reaches the import with a key, even when the user gave it no value.
        /// </summary>
        void finishButton_Click(object sender, RoutedEventArgs e)
        {
            PopulateDefaultWithValidData();

            LastStepPopup();
        }

        /// <summary>
        /// Adds each field still in the available list to defaultValuesCsv under its resource key
        /// name with an empty value. Keys already present are skipped, so a repeated Finish adds no
        /// duplicate.
        /// </summary>
        void PopulateDefaultWithValidData()
        {
            foreach (string l in listBoxAvailable.Items)
            {
                if (!defaultValuesCsv.ContainsKey(GetResxNameByValue(l)))
                {
                    defaultValuesCsv.Add(GetResxNameByValue(l), "");
                }
            }
        }
        #endregion

        #region CALLED AFTER FINISH CLICK / FINISH IMPORT DIALOG

        /// <summary>
        /// Closes the wizard when no database is selected. Otherwise it asks for confirmation and,
        /// on Yes, shows the progress bar and starts the import. Answering No leaves the wizard
        /// open on the summary step.
        /// </summary>
        void LastStepPopup()
        {
            if (IfGlobalDBIsSelected() == false)
            {
                Close();
            }
            else
            {
                if (MessageBox.Show(Properties.wizard.lastStepPopupContent, Properties.wizard.lastStepPopupTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    progressBar.Visibility = Visibility.Visible;
                    ExecuteTangoImport();
                }
            }
        }

        #endregion

        #region MAIN - CONTROLLING WIZARD VISUAL CHANGES

        /// <summary>
        /// Records the current index, then advances along the path of the chosen kind. CSV goes 0,
        /// 1, 3, 4, 5, 6, skipping the Tango table tab 2; Tango goes 0, 1, 2, 6, jumping from 2
        /// straight to the summary. Reaching lastIndex disables Next.
        /// </summary>
        void Next()
        {
            // An index of -1 means no tab is selected, and it is not recorded.
            if (tabControl1.SelectedIndex != -1)
            {
                tabPatch.Add(tabControl1.SelectedIndex);
            }
            if (tabControl1.SelectedIndex < lastIndex)
            {
                switch (dbKind)
                {
                    case "CSV":

                        if (tabControl1.SelectedIndex == 1)
                        {
                            // From tab 1, CSV skips the Tango table tab: 1 + 2 = 3.
                            tabControl1.SelectedIndex += 2;
                        }
                        else
                            tabControl1.SelectedIndex += 1;
                        if (tabControl1.SelectedIndex == lastIndex) nextButton.IsEnabled = false;
                        break;
                    case "Tango":

                        if (tabControl1.SelectedIndex == 2)
                        {
                            // From tab 2, Tango jumps over the CSV tabs: 2 + 4 = 6.
                            tabControl1.SelectedIndex += 4;
                        }
                        else
                            tabControl1.SelectedIndex += 1;

                        if (tabControl1.SelectedIndex == lastIndex) nextButton.IsEnabled = false;
                        break;
                }
            }

            // The tab has changed, so the buttons, labels and step data are set up for the new
            // step.
            WhatButtonActivateNext();
        }

        /// <summary>
        /// Returns to the last index recorded by Next and drops it from tabPatch, so each Back
        /// retraces one step of the path taken.
        /// </summary>
        void Previous()
        {
                int previousIndex = tabPatch[tabPatch.Count - 1];
                tabControl1.SelectedIndex = previousIndex;
                tabPatch.Remove(previousIndex);
 
            // Previous is disabled on the first tab, where there is nowhere to go back to.
            if (tabControl1.SelectedIndex == -1 || tabControl1.SelectedIndex == 0) previousButton.IsEnabled = false;
            WhatButtonActivateNext();
        }

        /// <summary>
        /// Configures the selected tab: its captions, which of Previous, Next and Finish are
        /// enabled, and the work the step needs on entry. It runs after every move, so entering a
        /// step repeats that work; for example, the CSV is reparsed on tab 4 and the summary is
        /// rebuilt on tab 6.
        /// </summary>
        void WhatButtonActivateNext()
        {
            switch (tabControl1.SelectedIndex)
            {
                case -1:
                    labelTop1.Content = Properties.wizard.LabelTop1;
                    labelDetail1.Content = Properties.wizard.LabelDetail1;

                    previousButton.IsEnabled = false;                   
                    finishButton.IsEnabled = false;
                    nextButton.IsEnabled = false;

                    break;

                case 0:
                    labelTop1.Content = Properties.wizard.LabelTop1;
                    labelDetail1.Content = Properties.wizard.LabelDetail1;

                    // if something is selected then activate next

                    if (dbKind == null)
                    {
                        // Without an import kind the buttons are left as they are, and Next stays
                        // disabled until a radio button handler enables it.
                        return;
                    }

                    nextButton.IsEnabled = true;
                    previousButton.IsEnabled = false;
                    finishButton.IsEnabled = false;

                    break;

                case 1:

                    labelTop2.Content = Properties.wizard.LabelTop2;

                    if (dbKind == "CSV")
                        labelDetail2.Content = Properties.wizard.LabelDetail2_csv;
                    else
                        labelDetail2.Content = Properties.wizard.LabelDetail2_tango;

                    // Next on the file step waits for a picked file; pickFile_Click calls this
                    // method again after a pick.
                    if (dbFile == null)
                    {
                        nextButton.IsEnabled = false;
                        previousButton.IsEnabled = true;
                    }

                    else
                    {
                        finishButton.IsEnabled = false;
                        nextButton.IsEnabled = true;
                        previousButton.IsEnabled = true;
                    }
                    break;

                case 2:

                    // checkBoxImportAll joins TablesChoice here, so the enable and disable loops
                    // over TablesChoice cover it.
                    TablesChoice.Add(checkBoxImportAll);
                    checkBoxImportAll.Checked += checkBoxImportAll_Checked;
                    checkBoxImportAll.Unchecked += checkBoxImportAll_Unchecked;

                    labelTop3.Content = Properties.wizard.LabelTop3;

                    previousButton.IsEnabled = true;                   
                    finishButton.IsEnabled = false;
                    nextButton.IsEnabled = false;

                    // Next starts disabled but is re-enabled when a table was already checked on
                    // an earlier visit.
                    CheckWhetherCameBack();

                    break;

                case 3:    //jeżeli CSV:

                    labelDetail4.Content = Properties.wizard.LabelDetail4;
                    labelTop4.Content = Properties.wizard.LabelTop4;

                    labelSeparator.Content = Properties.wizard.LabelSeparator;
                    labelSkip.Content = Properties.wizard.LabelSkip;


                    // Shows the current separator and skip values, which the KeyUp listeners then
                    // keep in sync.
                    textBoxSkip.Text = skip.ToString();
                    textBoxseparator.Text = separator.ToString();

                    if (importToTableCsv == null)
                    {
                        nextButton.IsEnabled = false;
                        previousButton.IsEnabled = true;

                    }
                    else
                    {
                        previousButton.IsEnabled = true;
                        finishButton.IsEnabled = false;
                        nextButton.IsEnabled = true;
                    }
                   
                    break;

                case 4:

                    labelTop5.Content = Properties.wizard.LabelTop5;
                    labelDetail5.Content = Properties.wizard.LabelDetail5;

                    label5AvailableFields.Content = Properties.wizard.label5AvailableFields;
                    label5PickedFields.Content = Properties.wizard.label5PickedFields;
                    label5CSVFields.Content = Properties.wizard.label5CSVFields;

                    labelDetail51.Content = importToTableCsv;
                    labelDetailMandatoryFields.Content = Properties.wizard.labelDetail52;
                    labelDetailPickedFieldType.Content = Properties.wizard.fieldType;

                    previousButton.IsEnabled = true;
                    finishButton.IsEnabled = false;
                    nextButton.IsEnabled = false;

                    // Reparses the file with the current separator and skip, so the CSV column
                    // list reflects the settings step. It then rebuilds the field lists and
                    // enables Next only when the required fields are picked.
                    ParseCsv(dbFile);
                    PrepareTableColumns();

                    CheckIfReqSelected();
                    break;

                case 5:

                    comboBoxDefaultValue.SelectionChanged += comboBoxDefaultValue_SelectionChanged;
                    labelTop6.Content = Properties.wizard.LabelTop6;
                    labelDetail6.Content = Properties.wizard.LabelDetail6;
                    labelContent6.Content = Properties.wizard.LabelContent6;
                    labelContent61.Content = Properties.wizard.LabelContent61;

                    // Fields that are still available become candidates for a default value. Next
                    // is enabled here because defaults are optional.
                    WhatToMakeDefault();

                    previousButton.IsEnabled = true;
                    finishButton.IsEnabled = false;
                    nextButton.IsEnabled = true;

                    break;

                case 6:

                    // FillLastStep fills the summary and sets dropTableBefore before Finish
                    // becomes enabled.
                    SaveDefault();
                    FillLastStep();

                    labelTop7.Content = Properties.wizard.LabelTop7;

                    previousButton.IsEnabled = true;
                    finishButton.IsEnabled = true;
                    nextButton.IsEnabled = false;

                    break;

            }
        }

        /// <summary>
        /// Refills the available field list for the chosen CSV target using the wizard resource
        /// display texts. Only "Towary" has a field set; any other value leaves the lists
        /// unchanged. The settings step keeps Next disabled until a target is chosen, so
        /// SelectedItem is set whenever this runs.
        /// </summary>
        void PrepareTableColumns()
        {
            string k = comboBoxImportToTable.SelectedItem.ToString();   // Which selected?
            switch (k)
            {
                case "Towary":  // if choosed towary 

                    listBoxAvailable.Items.Clear();

                    listBoxAvailable.Items.Add(Properties.wizard.Name);
                    listBoxAvailable.Items.Add(Properties.wizard.EAN);
                    listBoxAvailable.Items.Add(Properties.wizard.Price);
                    listBoxAvailable.Items.Add(Properties.wizard.PTU);

                    listBoxAvailable.Items.Add(Properties.wizard.Index);
                    listBoxAvailable.Items.Add(Properties.wizard.Precision);

                    listBoxAvailable.Items.Add(Properties.wizard.OpenPrice);
                    listBoxAvailable.Items.Add(Properties.wizard.IsDeposit);

                    listBoxAvailable.Items.Add(Properties.wizard.KeyCode);
                    listBoxAvailable.Items.Add(Properties.wizard.Department);

                    listBoxAvailable.Items.Add(Properties.wizard.HALO);
                    listBoxAvailable.Items.Add(Properties.wizard.Tandem);

                    listBoxAvailable.Items.Add(Properties.wizard.Unit);
                    listBoxAvailable.Items.Add(Properties.wizard.Quantity);

                    listBoxAvailable.Items.Add(Properties.wizard.skipCSV);

                    // Fields already picked are removed, so each one is mapped only once. Texts
                    // containing "<" stay available and can be picked more than once.
                    foreach (string listItemName in listBoxPicked.Items)
                    {
                        if (!listItemName.Contains("<"))
                            listBoxAvailable.Items.Remove(listItemName);
                    }

                    // A field with a non-empty value in defaultValuesCsv is filled by that
                    // default, so it is not offered for mapping.
                    foreach (string defaultName in listBoxDefault.Items)
                    {
                        string value;
                        if (defaultValuesCsv.TryGetValue(defaultName, out value))
                        {
                            if (value != "")
                                listBoxAvailable.Items.Remove(defaultName);
                        }
                    }

                    mustHave.Clear();
                    mustHave.Add(Properties.wizard.Name);
                    mustHave.Add(Properties.wizard.EAN);

                    labelDetail53.Content = "";
                    // Lists the required fields as text with a trailing separator; for example,
                    // two names A and B give "A, B, ".
                    mustHave.ForEach(name => labelDetail53.Content += name + ", ");

                    break;
            }
        }


        /// <summary>
        /// Maps a resource key name, as returned by GetResxNameByValue, to the type hint shown next
        /// to the available list. Ranges such as "INT (1-42)" are only display text here. Unknown
        /// names give an empty string.
        /// </summary>
        string TypeOfField(string field)
        {
            switch (field)
            {
                case "Name":
                    return "STRING";
                case "EAN":
                    return "STRING";
                case "Tandem":
                    return "STRING";

                case "Price":
                    return "FLOAT";

                case "Precision":
                    return "INT";
                case "HALO":
                    return "INT";
                case "KeyCode":
                    return "INT";
                case "Department":
                    return "INT (1-42)";
                case "Index":
                    return "INT";
                case "Quantity":
                    return "INT";
                case "Unit":
                    return "INT (1-15)";

                case "PTU":
                    return "CHAR (A/B/C/D/E/F/G/Z/ZW)";

                case "OpenPrice":
                    return "BOOL (0/1;Tak/Nie;Yes/No)";
                case "IsDeposit":
                    return "BOOL (0/1;Tak/Nie;Yes/No)";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reads the file with the system default encoding, discards the first skip lines and
        /// splits every remaining line on separator. The first resulting row becomes the CSV column
        /// list. There is no quote handling, so with ';' the line "a;b;c" gives three fields.
        /// </summary>
        public List<string[]> ParseCsv(string path)
        {
            List<string[]> parsedCSV = new List<string[]>();
            try
            {
                using (StreamReader file = new StreamReader(path, System.Text.Encoding.Default))
                {
                    string line;
                    string[] parsedLine;

                    if (skip > 0)
                    {
                        for (int i = 0; i < skip; i++)
                            file.ReadLine();
                    }

                    while ((line = file.ReadLine()) != null)
                    {
                        parsedLine = line.Split(separator);
                        parsedCSV.Add(parsedLine);
                    }
                }

                // The first row after the skipped lines supplies the column entries. If no line is
                // left, indexing it throws, and the catch shows the exception message before the
                // empty list is returned.
                listBoxFromCSV.ItemsSource = parsedCSV[0];
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return parsedCSV;
        }

        #endregion

        #region CHECKBOXES AT STEP 3

        /// <summary>
        /// Called on entering the table step: any checked box enables Next, so returning from a
        /// later tab keeps the earlier choice usable.
        /// </summary>
        void CheckWhetherCameBack()
        {
            foreach (var cb in TablesChoice)
            {
                if (cb.IsChecked == true) // if one is checked
                {
                    nextButton.IsEnabled = true;
                }
            }
        }

        // if file has Towary, also add Opakowania; make Opakowania if Towary is checked
        void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Recomputes Next and whatTableTango first, then unchecks the partner of "Towary" or
            // "Opakowania" so the pair is never half selected. Unchecking the partner runs this
            // handler again for it, which tries to uncheck the first box; that box is already
            // unchecked, so WPF raises no further event and the chain stops.
            DisableNextCheckboxes();

            if (((System.Windows.Controls.CheckBox)sender).Content.ToString() == "Towary")
            {
                foreach (var cb in TablesChoice)
                {

                    if (cb.Content.ToString() == "Opakowania")
                        cb.IsChecked = false;
                }
            }

            if (((System.Windows.Controls.CheckBox)sender).Content.ToString() == "Opakowania")
            {
                foreach (var cb in TablesChoice)
                {
                    if (cb.Content.ToString() == "Towary")
                        cb.IsChecked = false;
                }
            }
        }

        // if file has Towary, also add Opakowania; make Opakowania if Towary is checked
        void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            // Adds the checked names to whatTableTango, then checks the partner of "Towary" or
            // "Opakowania". The partner's own Checked event stops the chain, because checking an
            // already checked box raises nothing.
            EnableNextCheckboxes();

            if (((System.Windows.Controls.CheckBox)sender).Content.ToString() == "Towary")
            {
                foreach (var cb in TablesChoice)
                {
                    if (cb.Content.ToString() == "Opakowania")
                        cb.IsChecked = true;

                }
            }

            if (((System.Windows.Controls.CheckBox)sender).Content.ToString() == "Opakowania")
            {
                foreach (var cb in TablesChoice)
                {
                    if (cb.Content.ToString() == "Towary")
                        cb.IsChecked = true;
                }
            }
        }

        // IMPORT ALL 
        void checkBoxImportAll_Checked(object sender, RoutedEventArgs e)
        {
            // The order matters. Enabling first records Import all as checked and enables Next.
            // Unchecking every other box then raises their Unchecked handlers, whose
            // DisableNextCheckboxes pass finds Import all still checked, so Next stays enabled
            // while the other names leave whatTableTango. Import all also forces pluAndDeposit on.
            EnableNextCheckboxes();
            DisableOtherCheckboxes();
            pluAndDeposit = true;
        }

        void checkBoxImportAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // Next stays enabled only if some other box is still checked, and all boxes become
            // editable again.
            DisableNextCheckboxes();
            EnableOtherCheckboxes();
        }

        /// <summary>
        /// Generated boxes are named "fromFileCb" plus an index, so only Import all keeps its state
        /// and stays enabled.
        /// </summary>
        void DisableOtherCheckboxes()
        {
            foreach (var cb in TablesChoice)
            {
                if (cb.Name.ToString() != "checkBoxImportAll")
                {
                    cb.IsEnabled = false;
                    cb.IsChecked = false;
                }
            }
        }

        void EnableOtherCheckboxes()
        {
            foreach (var cb in TablesChoice)
            {
                cb.IsEnabled = true;
            }
        }

        /// <summary>
        /// Enables Next when any box in TablesChoice is checked, and adds each checked box's text
        /// to whatTableTango once.
        /// </summary>
        void EnableNextCheckboxes()
        {
            foreach (var cb in TablesChoice)
            {
                if (cb.IsChecked == true)
                {
                    nextButton.IsEnabled = true;

                    if (!whatTableTango.Contains(cb.Content.ToString()))
                    { 
                        whatTableTango.Add(cb.Content.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Starts with Next disabled and enables it again if any box is checked. Names of unchecked
        /// boxes leave whatTableTango, which feeds the summary.
        /// </summary>
        void DisableNextCheckboxes()
        {
            nextButton.IsEnabled = false;

            foreach (var cb in TablesChoice)
            {
                if (cb.IsChecked == true)
                {
                    nextButton.IsEnabled = true;


                }
                else
                {
                    whatTableTango.Remove(cb.Content.ToString());
                }
            }
        }

        #endregion

        #region STEP 4: LIST PREPARATIONS

        /// <summary>
        /// The CSV target list offers only "Towary", which matches the only case in
        /// PrepareTableColumns and the table set in the worker.
        /// </summary>
        void WhatTableCsv()
        {
            whatTableCsv.Add("Towary");
            this.comboBoxImportToTable.ItemsSource = whatTableCsv;
        }

        #endregion

        #region DRAG

        /// <summary>
        /// Walks up the visual tree from the element under the mouse in the available list until it
        /// finds the enclosing ListBoxItem, and remembers that item for the drag. A drag that is
        /// already pending is not replaced.
        /// </summary>
        void PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (dragged != null) return;
            for (UIElement o = listBoxAvailable.InputHitTest(e.GetPosition(listBoxAvailable)) as UIElement; o != null; o = VisualTreeHelper.GetParent(o) as UIElement)
            {
                if (o is ListBoxItem)
                {
                    dragged = (ListBoxItem)o;
                    break;
                }
            }
        }

        /// <summary>
        /// Does the same search in the picked list. The drop handlers later use the picked list's
        /// selected index to remove the item being moved.
        /// </summary>
        void PreviewMouseLeftButtonDown_back(object sender, MouseButtonEventArgs e)
        {
            if (dragged != null) return;
            for (UIElement o = listBoxPicked.InputHitTest(e.GetPosition(listBoxPicked)) as UIElement; o != null; o = VisualTreeHelper.GetParent(o) as UIElement)
            {
                if (o is ListBoxItem)
                {
                    dragged = (ListBoxItem)o;
                    break;
                }
            }
            Console.WriteLine(listBoxPicked.SelectedIndex.ToString());
        }


        /// <summary>
        /// Starts a drag of the remembered item while the left button is held; releasing the button
        /// without a drop clears the item. DoDragDrop returns only when the drag ends. The
        /// DragEnter handlers check only that the text payload is present, while the drop handlers
        /// read dragged directly.
        /// </summary>
        void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragged == null)
                return;

            if (e.LeftButton == MouseButtonState.Released)
            {
                dragged = null;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DataObject d = new DataObject(DataFormats.Text, dragged.ToString());
                DragDrop.DoDragDrop(dragged, d, DragDropEffects.All);
            }
        }
        // kiedy wychodzi
        void List1_DragLeave(object sender, DragEventArgs e)
        {
            // Marks that the drag has left the available list. List2_Drop uses this to treat the
            // drop as coming from there rather than as a move within the picked list.
            dragSourceList1 = true;
        }

        void List2_DragLeave(object sender, DragEventArgs e)
        {
            dragSourceList2 = true;
        }

        /// <summary>
        /// Accepts the drag only when an item is pending and text data is present, and marks the
        /// picked list as part of the drag path.
        /// </summary>
        void List2_DragEnter(object sender, DragEventArgs e)
        {

            if (
                dragged == null ||
                !e.Data.GetDataPresent(DataFormats.Text, true)
              )
                e.Effects = DragDropEffects.None;
            else
                e.Effects = DragDropEffects.All;
            dragSourceList2 = true;
        }

        // Drop in picked list
        void List2_Drop(object sender, DragEventArgs e)
        {
            // Handles a drop on the picked list, accepted only while the CSV has more columns than
            // the picked list so each picked field can pair with a column. Items containing "<"
            // are inserted at the pointer row. Items from the available list move across, and
            // items already in the picked list are reordered. Afterwards both selections are
            // cleared and the drag item is reset.
            string dragPaczka= dragged.Content.ToString();

            if (dragged == null) return;
            if (listBoxFromCSV.Items.Count > listBoxPicked.Items.Count)
            {
                if (dragPaczka.Contains("<"))
                {
                    try
                    {
                        int pos;

                        CountDDPosition(sender, e, out pos);

                        if (pos != -1)
                        {
                            string paczka = dragged.Content.ToString();

                            // A drag that passed through the picked list without leaving the
                            // available list is a move, so the old copy at the selected index is
                            // removed before the insert.
                            if (!dragSourceList1 && dragSourceList2)
                                listBoxPicked.Items.RemoveAt(listBoxPicked.SelectedIndex);

                            listBoxPicked.Items.Insert(pos, paczka);
                            dragSourceList1 = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    return;
                }
                else if (listBoxAvailable.Items.IndexOf(dragged.Content) != -1)
                {
                    try
                    {
                        string paczka = dragged.Content.ToString();
                        int pos;


                        System.Drawing.Point p = System.Windows.Forms.Cursor.Position;

                        Point t = e.GetPosition((System.Windows.Controls.ListBox)sender); // get dropped point

                        // The row comes from the pointer height with 15-unit rows; for example, Y
                        // = 47 gives floor(3.13) = 3. It is then capped at the item count so the
                        // field can be appended.
                        pos = (int)Math.Floor((t.Y) / 15);

                        if (pos > listBoxPicked.Items.Count) pos = listBoxPicked.Items.Count;

                        if (listBoxPicked.Items.Count != 0)
                        {
                            if ((pos == (listBoxPicked.SelectedIndex + 1)) && dragSourceList2 == true && dragSourceList2 == false) // move bottom
                            {
                                dragSourceList2 = false;
                                return;
                            }

                            if (pos < 0) pos = 0;
                            if (dragged == dragged.InputHitTest(t)) return;
                        }

                        // The field leaves the available and default lists so it is offered only
                        // once, then the required-field check updates Next.
                        listBoxAvailable.Items.RemoveAt(listBoxAvailable.Items.IndexOf(dragged.Content));
                        listBoxPicked.Items.Insert(pos, paczka);
                        listBoxDefault.Items.Remove(paczka);

                        CheckIfReqSelected();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                else if (listBoxPicked.Items.IndexOf(dragged.Content) != -1)
                {

                    try
                    {
                        int pos;

                        CountDDPosition(sender, e, out pos);

                        if (pos != -1)
                        {
                            string paczka = dragged.Content.ToString();

                            listBoxPicked.Items.Remove(dragged.Content.ToString());
                            listBoxPicked.Items.Insert(pos, paczka);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }

            else
            {
                MessageBox.Show(Properties.wizard.fileHasNoMoreFields);
            }

            listBoxAvailable.SelectedIndex = -1;
            listBoxPicked.SelectedIndex = -1;

            listBoxAvailable.InvalidateVisual();
            listBoxPicked.InvalidateVisual();
            dragged = null;
        }

        /// <summary>
        /// Turns the drop point into an existing index in the picked list: floor(Y / 15), capped to
        /// the last index and raised to 0. For example, Y = 100 with four items gives 6, capped to
        /// 3. With an empty list, count - 1 is -1, which the second check lifts to 0.
        /// </summary>
        void CountDDPosition(object sender, DragEventArgs e, out int pos)
        {
            System.Drawing.Point p = System.Windows.Forms.Cursor.Position;
            Point t = e.GetPosition((System.Windows.Controls.ListBox)sender); // get dropped point

            pos = (int)Math.Floor((t.Y) / 15);

            if (pos >= listBoxPicked.Items.Count) pos = listBoxPicked.Items.Count - 1;
            if (pos < 0) pos = 0;
            // A drop onto the dragged item itself clears the picked-list flag.
            if (dragged == dragged.InputHitTest(t) && dragSourceList2) // if droped in the same place
            {
                dragSourceList2 = false;
            }
        }

        // Drop back to first list
        void List1_Drop(object sender, DragEventArgs e)
        {
            // Handles a drop back on the available list. A "<" item dragged from the picked list
            // is only removed from the picked list, since the available list keeps its own copy.
            // Any other item not yet in the available list moves back to its end, and the
            // required-field check runs again.
            string dragPaczka= dragged.Content.ToString();

            if (dragPaczka.Contains("<"))
            {
                if (dragSourceList2) // if that comes from list2
                {
                    listBoxPicked.Items.RemoveAt(listBoxPicked.SelectedIndex);
                    return;
                }
            }

            if (listBoxAvailable.Items.IndexOf(dragged.Content) == -1)
            {
                var paczka = dragged.Content.ToString();
                listBoxPicked.Items.RemoveAt(listBoxPicked.Items.IndexOf(dragged.Content));

                listBoxAvailable.Items.Add(paczka);
                CheckIfReqSelected();

                listBoxPicked.InvalidateVisual();
                listBoxAvailable.InvalidateVisual();
                dragged = null;
            }
        }

        void List1_DragEnter(object sender, DragEventArgs e)
        {
            if (
                dragged == null ||
                !e.Data.GetDataPresent(DataFormats.Text, true)
              )
                e.Effects = DragDropEffects.None;
            else
                e.Effects = DragDropEffects.All;
        }

        #endregion

        #region DRAG'n'DROP - CONTROL,

        /// <summary>
        /// Enables Next on the mapping step only when every name in mustHave is in the picked list;
        /// Name without EAN counts 1 of 2 and disables it. SelectedItem is an object, so ==
        /// compares references. It matches because whatTableCsv holds the same interned "Towary"
        /// literal.
        /// </summary>
        void CheckIfReqSelected()
        {
            int done = 0;

            if (comboBoxImportToTable.SelectedItem == "Towary")
            {
                foreach (var curr in mustHave)
                {
                    if (listBoxPicked.Items.Contains(curr))
                    {
                        done++;
                    }
                }

                if (done == mustHave.Count) // if all are done
                {
                    nextButton.IsEnabled = true;
                }
                else
                {
                    nextButton.IsEnabled = false;
                }
            }

        }

        /// <summary>
        /// Appends entries to the target list without clearing it first.
        /// </summary>
        void PopulateAvailableList(List<string> availableObj)
        {
            foreach (string l in availableObj)
            {
                listBoxAvailable.Items.Add(l);
            }
        }

        public void PopulateCsvList(List<string> objectsCsv)
        {
            foreach (string l in objectsCsv)
            {
                listBoxFromCSV.Items.Add(l);
            }
        }

        #endregion

        #region SAVING FOR THE FUTURE

        /// <summary>
        /// Prepares the default value step: clears the selection and both editors, shows the text
        /// box, and lists every still-available field not already listed. Texts containing "&lt;"
        /// are left out.
        /// </summary>
        public void WhatToMakeDefault()
        {
            listBoxDefault.SelectedIndex = -1;

            comboBoxDefaultValue.Visibility = System.Windows.Visibility.Hidden;
            textBoxDefaultValue.Visibility = System.Windows.Visibility.Visible;
            textBoxDefaultName.Clear();
            textBoxDefaultValue.Clear();

            foreach (string l in listBoxAvailable.Items)    // populate with available list
            {
                if (!listBoxDefault.Items.Contains(l) && !l.Contains("<"))
                    listBoxDefault.Items.Add(l);
            }
        }

        /// <summary>
        /// Writes a typed default into defaultValuesCsv under the field's display text. A new key
        /// is added even with an empty value, and the field leaves the available list. Later, empty
        /// text removes the key and returns the field; typing "5" and then deleting it restores the
        /// field for mapping.
        /// </summary>
        void textBoxDefaultValue_KeyUp(object sender, KeyEventArgs e)
        {
            if (!defaultValuesCsv.ContainsKey(textBoxDefaultName.Text))
            {
                defaultValuesCsv.Add(textBoxDefaultName.Text, textBoxDefaultValue.Text);
                listBoxAvailable.Items.Remove(textBoxDefaultName.Text);
            }
            else
            {
                if (textBoxDefaultValue.Text.Length > 0)
                {
                    defaultValuesCsv[textBoxDefaultName.Text] = textBoxDefaultValue.Text;
                    listBoxAvailable.Items.Remove(textBoxDefaultName.Text);
                }
                else
                {
                    defaultValuesCsv.Remove(textBoxDefaultName.Text);
                    listBoxAvailable.Items.Add(textBoxDefaultName.Text);
                }
            }
        }

        /// <summary>
        /// Stores the chosen combo item as the default. Items containing "-", such as "-brak-",
        /// stand for no default: an existing default is removed and the field returns to the
        /// available list.
        /// </summary>
        void comboBoxDefaultValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxDefaultValue.SelectedItem != null)
            {
                if (!defaultValuesCsv.ContainsKey(textBoxDefaultName.Text))
                {
                    if (!comboBoxDefaultValue.SelectedItem.ToString().Contains("-"))
                        defaultValuesCsv.Add(textBoxDefaultName.Text, comboBoxDefaultValue.SelectedItem.ToString());
                    listBoxAvailable.Items.Remove(textBoxDefaultName.Text);
                }
                else
                {
                    if (!comboBoxDefaultValue.SelectedItem.ToString().Contains("-"))
                    {
                        defaultValuesCsv[textBoxDefaultName.Text] = comboBoxDefaultValue.SelectedItem.ToString();
                    }
                    else
                    {
                        defaultValuesCsv.Remove(textBoxDefaultName.Text);
                        listBoxAvailable.Items.Add(textBoxDefaultName.Text);
                    }
                }
            }
        }

        public void SaveDefault()
        {
        }

        #endregion

        #region DEFAULT VALUES

        /// <summary>
        /// Loads the editor for the field selected in the default list. The combo handler is
        /// detached while the items are rebuilt and the saved value restored, so those changes do
        /// not write back into defaultValuesCsv; it is reattached at the end.
        /// </summary>
        void listBoxDefault_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listBoxDefault.SelectedValue != null)
            {
                textBoxDefaultName.Text = listBoxDefault.SelectedValue.ToString();

                comboBoxDefaultValue.SelectionChanged -= comboBoxDefaultValue_SelectionChanged;

                switch (textBoxDefaultName.Text)
                {
                    // PTU and the two yes/no fields, each matched by either of its display texts,
                    // get a fixed choice list. Every other field uses the free text box.
                    case "PTU":
                        comboBoxDefaultValue.Items.Clear();

                        comboBoxDefaultValue.Items.Add("-brak-");
                        comboBoxDefaultValue.Items.Add("A");
                        comboBoxDefaultValue.Items.Add("B");
                        comboBoxDefaultValue.Items.Add("C");
                        comboBoxDefaultValue.Items.Add("D");
                        comboBoxDefaultValue.Items.Add("E");
                        comboBoxDefaultValue.Items.Add("F");
                        comboBoxDefaultValue.Items.Add("G");
                        comboBoxDefaultValue.Visibility = System.Windows.Visibility.Visible;
                        textBoxDefaultValue.Visibility = System.Windows.Visibility.Hidden;

                        break;

                    case "Open price":
                    case "Cena otwarta":
                        comboBoxDefaultValue.Items.Clear();
                        comboBoxDefaultValue.Items.Add(Properties.wizard.yes);
                        comboBoxDefaultValue.Items.Add(Properties.wizard.no);
                        comboBoxDefaultValue.Visibility = System.Windows.Visibility.Visible;
                        textBoxDefaultValue.Visibility = System.Windows.Visibility.Hidden;

                        break;

                    case "Is deposit":
                    case "Opakowanie zwrotne":
                        comboBoxDefaultValue.Items.Clear();
                        comboBoxDefaultValue.Items.Add(Properties.wizard.yes);
                        comboBoxDefaultValue.Items.Add(Properties.wizard.no);
                        comboBoxDefaultValue.Visibility = System.Windows.Visibility.Visible;
                        textBoxDefaultValue.Visibility = System.Windows.Visibility.Hidden;

                        break;

                    default:
                        comboBoxDefaultValue.Visibility = System.Windows.Visibility.Hidden;
                        textBoxDefaultValue.Visibility = System.Windows.Visibility.Visible;
                        break;
                }

                // A saved value is restored into whichever editor is visible; without one, the
                // text box is cleared.
                if(defaultValuesCsv.ContainsKey(textBoxDefaultName.Text))
                {
                    if(comboBoxDefaultValue.Visibility == System.Windows.Visibility.Hidden)
                    {
                        textBoxDefaultValue.Text = defaultValuesCsv[textBoxDefaultName.Text];
                    }
                    else
                    {
                        comboBoxDefaultValue.SelectedItem = defaultValuesCsv[textBoxDefaultName.Text];
                    }
                }
                else
                {
                    textBoxDefaultValue.Clear();
                }

                comboBoxDefaultValue.SelectionChanged += comboBoxDefaultValue_SelectionChanged;
            }
        }

        #endregion

        #region FILLING LAST STEP'S TEXTBLOCK (before finish is clicked)

        /// <summary>
        /// Fills the summary tab from the collected choices: the kind and file, the checked Tango
        /// tables one per line or the CSV target, and whether tables are dropped first.
        /// dropTableBefore is set here from either drop checkbox, so it is current only after the
        /// summary tab has been shown.
        /// </summary>
        void FillLastStep()
        {
            labDbKind7.Content = Properties.wizard.labDbKind7;
            labDbFile7.Content = Properties.wizard.labDbFile7;
            labDropTable7.Content = Properties.wizard.labDropTable7;
            labSelectedTable7.Content = Properties.wizard.labSelectedTable7;

            dbKind7.Content = dbKind;
            dbfile7.Content = dbFile;

            if (dbKind != "CSV")
            {
                String s = "";
                foreach (var entry in whatTableTango)
                {
                    s += entry + "; \r\n";
                }

                selectedTable7.Content = s;
            }
            else
            {
                selectedTable7.Content = comboBoxImportToTable.SelectedValue;
            }

            if (checkBoxDropTableBefore.IsChecked == true || checkBoxDropTableBeforeCSV.IsChecked == true)
            {
                dropTableBefore = true;

                dropTable7.Content = Properties.wizard.yes;
            }
            else
            {
                dropTableBefore = false;

                dropTable7.Content = Properties.wizard.no;
            }
        }

        #endregion

        #region TRANSLATE DEFAULTS/OMMITED COLUMNS TO NAMES THAT PACKET UNDERSTAND

        /// <summary>
        /// Builds a new map for the import. Entries with a value get their display-text key
        /// replaced by the resource key name; the display text of Properties.wizard.Price with "5"
        /// becomes "Price" -&gt; "5". Entries with an empty value keep their key, which
        /// PopulateDefaultWithValidData already stored as a key name, except that "Index" gets "0".
        /// Sets alreadyTranslated.
        /// </summary>
        Dictionary<string, string> TranslateDefaultNamesToPacketNames(Dictionary<string, string> defaultValuesCSV)
        {
            Dictionary<string, string> translatedDefaultValues = new Dictionary<string, string>();

            foreach (KeyValuePair<string, string> formerValue in defaultValuesCSV)
            {
                if (formerValue.Value != "")
                {
                    translatedDefaultValues.Add(GetResxNameByValue(formerValue.Key), formerValue.Value);
                }
                else
                {
                    if (formerValue.Key == "Index")
                    {
                        translatedDefaultValues.Add(formerValue.Key, "0"); // remove incorrect value "" - added by listbox or index ommited
                    }
                    else
                    {
                        translatedDefaultValues.Add(formerValue.Key, formerValue.Value);
                    }
                }
            }
            alreadyTranslated = true;

            return translatedDefaultValues;
        }

        /// <summary>
        /// Finds the key in the wizard resources whose value, in the current UI culture, equals the
        /// given display text, turning list texts back into names such as "Price". When nothing
        /// matches, FirstOrDefault yields a DictionaryEntry with a null Key, and the ToString call
        /// throws NullReferenceException.
        /// </summary>
        public string GetResxNameByValue(string value)
        { 
            ResourceManager resources = new ResourceManager("ServiceApp.Properties.wizard", this.GetType().Assembly);
            
            var t = (from entry in resources.GetResourceSet(System.Threading.Thread.CurrentThread.CurrentUICulture, true, true).OfType<System.Collections.DictionaryEntry>() where entry.Value.ToString() == value select entry).FirstOrDefault();

            string ret = t.Key.ToString();
            return ret;
        }

        #endregion

        #region PRINTING PTU TYPE

        // PRINTING PTU TYPE IF PTU IS LAST
        private void listBoxAvailable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shows the type hint of the selected available field by converting its display text
            // to the key name that TypeOfField expects.
            if (listBoxAvailable.SelectedItem != null)
            {
                labelDetail54.Content = TypeOfField(GetResxNameByValue(listBoxAvailable.SelectedItem.ToString()));
            }
            else
            {
                labelDetail54.Content = "";
            }
        }

        #endregion

        #region EXECUTING IMPORT - NEW

        /// <summary>
        /// Shows the wait label and starts the shared worker; the import itself runs from
        /// BackgroundWorker1DoWork.
        /// </summary>
        void ExecuteTangoImport() // -MAIN-
        {
            labelPleaseWait.Content = Properties.wizard.LabelPleaseWait;
            labelPleaseWait.Visibility = Visibility.Visible;

            backgroundWorker1.RunWorkerAsync(); // run backgroundworker		
        }

        void Window_KeyDown(object sender, KeyEventArgs e)
        {
        }

        int i;

        /// <summary>
        /// Runs when the worker finishes. On success, the finished message is shown while i is 0
        /// and the window closes. On failure, the failure message is shown and the wait label
        /// hidden, so Finish can be clicked again.
        /// </summary>
        private void BackgroundWorker1RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            if (ImportStatus) // import finished
            {
                if (i == 0)
                    MessageBox.Show(Properties.wizard.lastStateFinished);

                i++;

                Close(); 
            }
            else
            {
                MessageBox.Show(Properties.wizard.lastStateFailed);
                labelPleaseWait.Visibility = Visibility.Hidden; // visible for import try-again
            }
        }

        private void BackgroundWorker1ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Passes the worker that raised the event to the import routine; the static field already
        /// holds that same shared worker.
        /// </summary>
        private void BackgroundWorker1DoWork(object sender, DoWorkEventArgs e)
        {
            // Get the BackgroundWorker that raised this event.
            backgroundWorker1 = (BackgroundWorker)sender;

            ExecuteTangoImportInTheBackground(backgroundWorker1, e);
        }

        /// <summary>
        /// Builds the import request from the wizard state and runs it, with ImportStatus recording
        /// the result for the completion handler. A cancellation request before the start marks the
        /// run as cancelled and imports nothing.
        /// </summary>
        void ExecuteTangoImportInTheBackground(BackgroundWorker worker, DoWorkEventArgs e)
        {
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }

            else
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                List<TableEntry> toProcess = new List<TableEntry>();

                if (dbKind == "Tango")
                {
                    // The checkboxes belong to the UI thread, so they are read inside
                    // Dispatcher.Invoke. The MakeImport call is also inside that delegate, so it
                    // runs on the UI thread too. A box counts when it holds a TableEntry and
                    // either it or Import all is checked.
                    Dispatcher.Invoke((Action)(() =>
                    {
                        for (int i = 0; i < T98ImportChoice.Children.Count; i++)
                        {
                            if (T98ImportChoice.Children[i] is CheckBox)
                            {
                                var cb = (CheckBox)T98ImportChoice.Children[i];

                                if (cb.Content is TableEntry && (cb.IsChecked == true || checkBoxImportAll.IsChecked == true))
                                {
                                    var te = (TableEntry)cb.Content;
                                   toProcess.Add(te);
                                }
                            }
                        }

                        ImportStatus = ClassTango98Import.MakeImport(pickedDBFile.Text, toProcess.ToArray(), m_dataBase, m_AvailablePackets, dropTableBefore, pluAndDeposit, backgroundWorker1);
                    }));
                }
                else
                {
                    // Calculations for import to
                    string selectedTable = "";
                    string selectedKind = "";

                    // CSV import always targets "Towary", with the fixed kind string passed to
                    // TableNameEntry.
                    selectedTable = "Towary";
                        selectedKind = "I#04";

                    List<string> toImport = new List<string>();
                    // The list box belongs to the UI thread, so its items are read there.
                    Dispatcher.Invoke((Action)(() =>
                    {
                        foreach (string k in listBoxPicked.Items)
                        {
                            toImport.Add(GetResxNameByValue(k));
                        }
                    }));

                    // Translation runs once per window, so a retry after a failed import reuses
                    // the already translated map.
                    if (alreadyTranslated == false)
                    {
                        defaultValuesCsv = TranslateDefaultNamesToPacketNames(defaultValuesCsv);
                    }

                    // The static map is replaced before the table lookup below. It pairs the
                    // target table with the picked field key names and the defaults.
                    ClassCsvImport.m_TranslateCsvToTableName = new Dictionary<string, TableNameEntry>() {
                        { selectedTable, new TableNameEntry(selectedKind, selectedTable, toImport, defaultValuesCsv) }
                    };

                    Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                    {
                        // Reads the table layout from the file and imports its first entry into
                        // the packet's database table. The row count is end minus start; for
                        // example, positions 2 and 10 give 8.
                        TableEntry[] tableToImport = ClassCsvImport.GetAvaibleTablesToImport(dbFile, skip, selectedTable);
                        Packet packet = m_AvailablePackets[tableToImport[0].TableDefEntry.PacketId];

                        bool useQMarks = false;

                        ImportStatus = ClassImportCsv.ImportToDb(packet.DbTablename, tableToImport[0].TableDefEntry.DbColumnNames, null, dbFile, tableToImport[0].DataStartPosiotion, tableToImport[0].DataEndPosiotion - tableToImport[0].DataStartPosiotion,
                            m_dataBase, packet, tableToImport[0].TableDefEntry.columnIsNullIfIsEqual, dropTableBefore, useQMarks, separator, skip, true, backgroundWorker1);
                    });
                }
            }
        }




        #endregion

    }// class wizard
}
