/*
 * Edits a device's FTP settings: a schedule (start and stop times and a connection interval), a
 * retry count and interval, five connection-option check boxes, and two tri-state trees whose
 * child check boxes stand for bits of several 32-bit option words. The trees are built at
 * construction from XML files in the data folder, labelled in the current language. SetValues
 * unpacks each incoming word so that child i of a tree group shows bit i. The AfterCheck and
 * CheckedChanged handlers pack the check states back into integer fields, which GetValues copies
 * into a new DataCollection on the first read only.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using TypesLib;
using System.Text;
using My.Examples.UserControls;

namespace ComponentsLib.DesignUserControls
{
    public partial class FTPManagerOptions : SuperUserCtrl
    {
        string ftpReportOptionsFilename = "";
        string ftpDBSendOptionsFilename = "";
        /// <summary>
        /// Language and device name are read once, when the control is constructed, so later
        /// changes to GlobalSettings do not relabel or reselect the trees.
        /// </summary>
        string language = GlobalSettings.language;
        string devName = GlobalSettings.selectedDeviceName;

        XmlDocument reportOptionsXmlDoc;
        XmlDocument dbSendOptionsXmlDoc;

        /// <summary>
        /// Packed option words kept current by the check handlers; GetValues reads them, not the
        /// controls. ReportOptions1 and ReportOptions2 together cover the up to 64 children of
        /// report group 2.
        /// </summary>
        int connectionOptions = 0;
        int reportOptions1 = 0;
        int dataOptions = 0;
        int exportSettings = 0;
        int reportOptions2 = 0;
        int reportPrintoutOptions = 0;
        int reportListToPrint = 0;

        public FTPManagerOptions()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which sets Name to "FTPManagerOptions"; before that
            // xmlName would get whatever Name held.
            xmlName = Name;

            // The tree views exist only after InitializeComponent, so the trees are filled here.
            // The order of option groups in each file fixes the group indexes 0, 1 and 2 used by
            // the setters and AfterCheck handlers.
            buildReportOptionsTree();
            buildDBSendOptionsTree();

            startTimeUC.setHHMMTimeFormat();
            stopTimeUC.setHHMMTimeFormat();

            // Ties each time control to the "Start" or "Stop" entry, so that its own SetValues and
            // GetValues use those keys.
            startTimeUC.setConnectionWithField("Start");
            stopTimeUC.setConnectionWithField("Stop");

        }

        public override void DeleteAllClicked()
        {
            // Only the trees are cleared; the check boxes, numeric controls and time controls keep
            // their values.
            uncheckTree();
        }

        public override bool ShouldPerformDropTable()
        {
            return true;
        }


        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            // Clears both trees first, so a null collection leaves every tree option unchecked.
            uncheckTree();
            if (values != null)
            {
                // These locals hide the fields with the same names. The fields change only when
                // the check-state assignments below raise the AfterCheck and CheckedChanged
                // handlers.
                int connectionOptions = (int)(values.Get("ConnectionOptions").Value);
                string start = values.Get("Start").Value.ToString();
                string stop = values.Get("Stop").Value.ToString();
                int connectionInterval = (int)(values.Get("ConnectionInterval").Value);

                // retry count
                int retryCount = (int)(values.Get("RetryCount").Value);
                // retry interval
                int retryInterval = (int)(values.Get("RetryInterval").Value);

                // Convert.ToInt64 plus an unchecked cast keeps the low 32 bits whatever numeric
                // type is stored. For example, a stored 4294967295 or -1 both become 0xFFFFFFFF,
                // so all 32 bits are set; this also reads back the negative int that
                // getRepOptionsIntRep1 returns when child 31 is checked.
                uint reportOptions1Value = unchecked((uint)Convert.ToInt64(values.Get("ReportOptions1").Value));
                int dataOptions = (int)(values.Get("DataOptions").Value);
                int exportSettings = (int)(values.Get("ExportSettings").Value);
                uint reportOptions2Value = unchecked((uint)Convert.ToInt64(values.Get("ReportOptions2").Value));
                int reportPrintoutOptionsValue = (int)(values.Get("ReportPrintoutOptions").Value);
                int reportListToPrintValue = (int)(values.Get("ReportListToPrint").Value);

                // Each word becomes a 32-character string, most significant bit first, so index 31
                // holds bit 0.
                string reportOptions1bits = GetIntBinaryString(reportOptions1Value);
                string dataOptionsBits = GetIntBinaryString(dataOptions);
                string exportSettingsBits = GetIntBinaryString(exportSettings);

                string reportOptions2bits = GetIntBinaryString(reportOptions2Value);
                string reportPrintoutOptions = GetIntBinaryString(reportPrintoutOptionsValue);
                string reportListToPrint = GetIntBinaryString(reportListToPrintValue);

                // ReportOptions2 goes first, giving a 64-character string whose last character is
                // bit 0 of ReportOptions1 and whose index 31 is bit 0 of ReportOptions2.
                string raportOptionsBits = reportOptions2bits + reportOptions1bits;

                // These setters index tree groups 0 to 2 directly, so they rely on both XML files
                // having loaded with enough groups.
                setReportPrintoutOptionsBits(reportPrintoutOptions);
                setReportListToPrintBits(reportListToPrint);
                setRaportOptionsBits(raportOptionsBits);
                setDataOptionsBits(dataOptionsBits);
                setExportSettingsBits(exportSettingsBits);
                setConnectionOptions(connectionOptions);

                // NumericUpDown.Value throws ArgumentOutOfRangeException for a value outside the
                // control's Minimum..Maximum range, which comes from the resources.
                retryCountNumericUpDown.Value = retryCount;
                retryIntervalNumericUpDown.Value = retryInterval;

                // The field name and the HH:MM format are applied again just before the time
                // control reads its entry from the collection.
                startTimeUC.setConnectionWithField("Start");
                startTimeUC.setHHMMTimeFormat();
                startTimeUC.SetValues(values, dataExchangeType, firstWrite);

                stopTimeUC.setConnectionWithField("Stop");
                stopTimeUC.setHHMMTimeFormat();
                stopTimeUC.SetValues(values, dataExchangeType, firstWrite);

                scheduleConnectEveryNumericUpDown.Value = connectionInterval;

            }


            return true;
        }


        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            // Only the first read produces data; any later read returns null.
            if (firstRead)
            {
                DataCollection values = new DataCollection();

                values.Add("ConnectionOptions", connectionOptions);

                // The time controls add their own entries, under the field names set in the
                // constructor.
                values.Add(startTimeUC.GetValues(exchangeType, firstRead), false);
                values.Add(stopTimeUC.GetValues(exchangeType, firstRead), false);

                values.Add("ConnectionInterval", (int)scheduleConnectEveryNumericUpDown.Value);

                values.Add("RetryCount", (int)retryCountNumericUpDown.Value);
                values.Add("RetryInterval", (int)retryIntervalNumericUpDown.Value);


                values.Add("ReportOptions1", reportOptions1);

                values.Add("DataOptions", dataOptions);
                values.Add("ExportSettings", exportSettings);
                values.Add("ReportOptions2", reportOptions2);

                values.Add("ReportPrintoutOptions", reportPrintoutOptions);
                values.Add("ReportListToPrint", reportListToPrint);

                // An empty "Reserved" entry is always included.
                values.Add("Reserved", "");

                return values;


            }
            else return null;
        }



        /// <summary>
        /// Sets the check options of the third node in the reportOptionsTriStateTreeView.
        /// </summary>
        /// <param name="raportOptionsBits"></param>
        private void setRaportOptionsBits(string raportOptionsBits)
        {
            // Child i takes character 63 - i of the 64-bit string: children 0 to 31 get bits 0 to
            // 31 of ReportOptions1, and children 32 to 63 get bits 0 to 31 of ReportOptions2. The
            // group must hold no more than 64 children, or k drops below zero.
            int count = reportOptionsTriStateTreeView.Nodes[2].Nodes.Count;
            int k = 63; // ostatni z 64 elementow

            for (int i = 0; i < count; i++)
            {
                if (raportOptionsBits[k] == '0')
                    reportOptionsTriStateTreeView.Nodes[2].Nodes[i].Checked = false;
                else
                {
                    reportOptionsTriStateTreeView.Nodes[2].Nodes[i].Checked = true;
                    // The parent's state image changes only when a child is checked; unchecked
                    // children leave the parent's image as it was.
                    reportOptionsTriStateTreeView.Nodes[2].StateImageIndex = 2;
                }

                k--;
            }

        }


        private void setDataOptionsBits(string dataOptionsBits)
        {


            // Child i takes bit i of DataOptions (character 31 - i); group 0 of this tree must
            // hold at most 32 children.
            int count = dbSendTriStateTreeView.Nodes[0].Nodes.Count;
            int k = 31;


            for (int i = 0; i < count; i++)
            {
                if (dataOptionsBits[k] == '0')
                    dbSendTriStateTreeView.Nodes[0].Nodes[i].Checked = false;
                else
                {
                    dbSendTriStateTreeView.Nodes[0].Nodes[i].Checked = true;
                    dbSendTriStateTreeView.Nodes[0].StateImageIndex = 2;
                }

                k--;
            }
        }

        private void setExportSettingsBits(string exportSettingsBits)
        {
            // Same mapping as setDataOptionsBits, for group 1 and the ExportSettings word.
            int count = dbSendTriStateTreeView.Nodes[1].Nodes.Count;
            int k = 31;

            for (int i = 0; i < count; i++)
            {
                if (exportSettingsBits[k] == '0')
                    dbSendTriStateTreeView.Nodes[1].Nodes[i].Checked = false;
                else
                {
                    dbSendTriStateTreeView.Nodes[1].Nodes[i].Checked = true;
                    dbSendTriStateTreeView.Nodes[1].StateImageIndex = 2;
                }

                k--;

            }
        }


        private void setReportPrintoutOptionsBits(string reportPrintoutOptionsBits)
        {
            // Child i of report group 0 takes bit i of ReportPrintoutOptions; at most 32 children
            // fit.
            int count = reportOptionsTriStateTreeView.Nodes[0].Nodes.Count;
            int k = 31;

            for (int i = 0; i < count; i++)
            {
                if (reportPrintoutOptionsBits[k] == '0')
                    reportOptionsTriStateTreeView.Nodes[0].Nodes[i].Checked = false;
                else
                {
                    reportOptionsTriStateTreeView.Nodes[0].Nodes[i].Checked = true;
                    reportOptionsTriStateTreeView.Nodes[0].StateImageIndex = 2;
                }

                k--;

            }
        }


        private void setReportListToPrintBits(string reportListToPrintBits)
        {
            // Child i of report group 1 takes bit i of ReportListToPrint; at most 32 children fit.
            int count = reportOptionsTriStateTreeView.Nodes[1].Nodes.Count;
            int k = 31;

            for (int i = 0; i < count; i++)
            {
                if (reportListToPrintBits[k] == '0')
                    reportOptionsTriStateTreeView.Nodes[1].Nodes[i].Checked = false;
                else
                {
                    reportOptionsTriStateTreeView.Nodes[1].Nodes[i].Checked = true;
                    reportOptionsTriStateTreeView.Nodes[1].StateImageIndex = 2;
                }

                k--;

            }
        }



        private void setConnectionOptions(int options)
        {
            // Bits 0 to 4 go to check boxes bit1 to bit5. For example, 5 (binary 101) checks bit1
            // and bit3 and clears the other three; higher bits are not shown.
            string optionBits = getIntBinaryString(options);

            // Each change of Checked raises CheckedChanged, so the connectionOptions field is
            // rebuilt from these boxes during the update.
            if (optionBits[31] == '1')
                bit1CheckBox.Checked = true;
            else 
                bit1CheckBox.Checked = false;

            if (optionBits[30] == '1')
                bit2CheckBox.Checked = true;
            else
                bit2CheckBox.Checked = false;

            if (optionBits[29] == '1')
                bit3CheckBox.Checked = true;
            else
                bit3CheckBox.Checked = false;

            if (optionBits[28] == '1')
                bit4CheckBox.Checked = true;
            else
                bit4CheckBox.Checked = false;

            if (optionBits[27] == '1')
                bit5CheckBox.Checked = true;
            else
                bit5CheckBox.Checked = false;
        }


        /// <summary>
        /// Gets the 32bit string representation of an int.
        /// </summary>
        /// <param name="n">Int number to convert.</param>
        /// <returns>String woth the bits representing number n.</returns>
        private string getIntBinaryString(int n)
        {
            // Fills from the right: bit i goes to index 31 - i, so 6 yields "...0110". For a
            // negative n, index 0 is '1'.
            char[] b = new char[32];

            int pos = b.Length - 1;
            int i = 0;

            while (i < 32)
            {
                if ((n & (1 << i)) != 0)
                {
                    b[pos] = '1';
                }
                else
                {
                    b[pos] = '0';
                }
                pos--;
                i++;
            }

            return new string(b);
        }


        #region Build Trees
        private void buildReportOptionsTree()
        {
            // Device names with the prefix checked below load a different report-options file from
            // the same folder.
            ftpReportOptionsFilename = Application.StartupPath + "\\" + GlobalSettings.DATA_FOLDER + "\\ftpRaportOptions.xml";
            if (devName.StartsWith("PS3000"))
                ftpReportOptionsFilename = Application.StartupPath + "\\" + GlobalSettings.DATA_FOLDER + "\\ftpRaportOptionsPS3000.xml";

            reportOptionsXmlDoc = new System.Xml.XmlDocument();

            // If loading fails, the message is shown and the tree stays empty; SetValues then
            // cannot find groups 0 to 2.
            try
            {
                reportOptionsXmlDoc.Load(ftpReportOptionsFilename);
            }
            catch
            {
                MessageBox.Show("Problem loading " + ftpReportOptionsFilename + "in FTPManagerOptions user control");
                return;
            }

            // GetElementsByTagName returns every "option" element in document order, nested ones
            // included, and each becomes a top-level group; its index is its position in that
            // list.
            XmlNodeList optionNodes = reportOptionsXmlDoc.GetElementsByTagName("option");
            TreeNode tn;


            foreach (XmlNode optionNode in optionNodes)
            {
                tn = new TreeNode(getOptionLabel(optionNode));
                addSuboptions(tn, optionNode);
                reportOptionsTriStateTreeView.Nodes.Add(tn);
            }

            reportOptionsTriStateTreeView.Refresh();

        }

        /// <summary>
        /// Builds the tree for the dbSendTriStateTreeView.
        /// </summary>
        private void buildDBSendOptionsTree()
        {
            ftpDBSendOptionsFilename = Application.StartupPath + "\\" + GlobalSettings.DATA_FOLDER + "\\ftpSendDBOptions.xml";
            dbSendOptionsXmlDoc = new System.Xml.XmlDocument();

            try
            {
                dbSendOptionsXmlDoc.Load(ftpDBSendOptionsFilename);
            }
            catch
            {
                MessageBox.Show("Problem loading " + ftpDBSendOptionsFilename + "in FTPManagerOptions user control");
                return;
            }

            XmlNodeList optionNodes = dbSendOptionsXmlDoc.GetElementsByTagName("option");
            TreeNode tn;


            foreach (XmlNode optionNode in optionNodes)
            {
                tn = new TreeNode(getOptionLabel(optionNode));
                addSuboptions(tn, optionNode);
                dbSendTriStateTreeView.Nodes.Add(tn);
            }

            dbSendTriStateTreeView.Refresh();
        }



        /// <summary>
        /// Gets the label of option depending on selected language.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private string getOptionLabel(XmlNode node)
        {
            // Only direct "label" children are searched, and the first one whose lang attribute
            // equals the language captured at construction wins. Every label needs a lang
            // attribute, since Attributes["lang"] is otherwise null.
            XmlNodeList labels = node.SelectNodes("./label");

            foreach (XmlNode label in labels)
            {
                if (label.Attributes["lang"].Value == language)
                {
                    return label.InnerText;
                }
            }

            // With no label in the current language the node gets an empty caption but still takes
            // its place, so bit positions do not shift.
            return "";

        }


        /// <summary>
        /// Adds all suboptions for specified TreeNode.
        /// </summary>
        /// <param name="treeNode"></param>
        /// <param name="optionNode"></param>
        private void addSuboptions(TreeNode treeNode, XmlNode optionNode)
        {
            // Only direct "optionItem" children become child nodes. Their order here is the bit
            // order used by the setters and the packing methods.
            XmlNodeList optionItems = optionNode.SelectNodes("./optionItem");
            foreach (XmlNode optionItem in optionItems)
            {
                TreeNode tn = new TreeNode(getOptionLabel(optionItem));
                treeNode.Nodes.Add(tn);
            }
        }
        #endregion


        /// <summary>
        /// Gets the 32bit string representation of a long.
        /// </summary>
        /// <param name="n">Long number to convert.</param>
        /// <returns>String woth the bits representing number n.</returns>
        private static string GetIntBinaryString(long n)
        {
            // Both `1 << i` and n are widened to long, so for i = 31 the mask is
            // 0xFFFFFFFF80000000. That still tests bit 31 of n, because a uint argument has zeros
            // above bit 31 and an int argument's sign fill does not change bit 31.
            char[] b = new char[32];

            int pos = b.Length - 1;
            int i = 0;

            while (i < 32)
            {
                if ((n & (1 << i)) != 0)
                {
                    b[pos] = '1';
                }
                else
                {
                    b[pos] = '0';
                }
                pos--;
                i++;
            }

            return new string(b);
        }

        public void uncheckTree()
        {
            // Children are cleared before their parent, one tree after the other.
            foreach (TreeNode node in dbSendTriStateTreeView.Nodes)
            {
                foreach (TreeNode subnode in node.Nodes)
                {
                    subnode.Checked = false;
                }

                node.Checked = false;
            }


            foreach (TreeNode node in reportOptionsTriStateTreeView.Nodes)
            {
                foreach (TreeNode subnode in node.Nodes)
                {
                    subnode.Checked = false;
                }

                node.Checked = false;
            }

        }


        private void reportOptionsTriStateTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Every check change anywhere in the tree recomputes all four report words, not just
            // the word of the group that changed.
            reportPrintoutOptions = getRepOptionsInt(0);
            reportListToPrint = getRepOptionsInt(1);

            // Group 2 is split: its first 32 children fill ReportOptions1 and the rest fill
            // ReportOptions2.
            reportOptions1 = getRepOptionsIntRep1(2);
            reportOptions2 = getRepOptionsIntRep2(2);


        }

        private void dbSendTriStateTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Groups 0 and 1 of the database tree give DataOptions and ExportSettings.
            dataOptions = getDBOptionsInt(0);
            exportSettings = getDBOptionsInt(1);
        }


        private int getDBOptionsInt(int nodeIndex)
        {
            // Child i is appended at position i and the string is padded to 32 characters, then
            // reversed, so child i becomes bit i. For example, checked, unchecked, checked gives
            // "101" plus 29 zeros, reversed to "...101", which is 5. More than 32 children makes
            // Convert.ToInt32 overflow.
            StringBuilder sb = new StringBuilder();

            foreach (TreeNode tn in dbSendTriStateTreeView.Nodes[nodeIndex].Nodes)
            {
                if (tn.Checked)
                    sb.Append(1);
                else
                    sb.Append(0);

            }

            int l = sb.Length;
            if (l < 32)
            {
                while (sb.Length < 32)
                {
                    sb.Append(0);
                }
            }


            string sbReversed = sb.ToString();

            char[] chfromstring = sbReversed.ToCharArray();
            Array.Reverse(chfromstring);

            sbReversed = new string(chfromstring);


            // A 32-digit string starting with '1' is read as two's complement, so a checked child
            // 31 gives a negative int.
            return Convert.ToInt32(sbReversed, 2);


        }

        private int getRepOptionsInt(int nodeIndex)
        {
            // Same packing as getDBOptionsInt, applied to the given group of the report tree.
            StringBuilder sb = new StringBuilder();

            foreach (TreeNode tn in reportOptionsTriStateTreeView.Nodes[nodeIndex].Nodes)
            {
                if (tn.Checked)
                    sb.Append(1);
                else
                    sb.Append(0);

            }

            int l = sb.Length;
            if (l < 32)
            {
                while (sb.Length < 32)
                {
                    sb.Append(0);
                }
            }


            string sbReversed = sb.ToString();

            char[] chfromstring = sbReversed.ToCharArray();
            Array.Reverse(chfromstring);

            sbReversed = new string(chfromstring);

            return Convert.ToInt32(sbReversed, 2);
        }

        private int getRepOptionsIntRep1(int nodeIndex)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0; // licznik

            // Stops after 32 children, so the result always fits in 32 bits whatever the group
            // size.
            foreach (TreeNode tn in reportOptionsTriStateTreeView.Nodes[nodeIndex].Nodes)
            {
                if (i < 32)
                {
                    ++i;
                    if (tn.Checked)
                        sb.Append(1);
                    else
                        sb.Append(0);

                }
                else
                    break;
            }

            int l = sb.Length;
            if (l < 32)
            {
                while (sb.Length < 32)
                {
                    sb.Append(0);
                }
            }


            string sbReversed = sb.ToString();

            char[] chfromstring = sbReversed.ToCharArray();
            Array.Reverse(chfromstring);

            sbReversed = new string(chfromstring);

            return Convert.ToInt32(sbReversed, 2);
        }

        private int getRepOptionsIntRep2(int nodeIndex)
        {
            StringBuilder sb = new StringBuilder();

            TreeNode tn;

            // Starts at child 32, so child 32 becomes bit 0 of ReportOptions2; with 32 or fewer
            // children the result is 0. More than 64 children give a string longer than 32
            // characters, which overflows Convert.ToInt32.
            for (int i = 32; i < reportOptionsTriStateTreeView.Nodes[nodeIndex].Nodes.Count; ++i)
            {
                tn = reportOptionsTriStateTreeView.Nodes[nodeIndex].Nodes[i];

                if (tn.Checked)
                    sb.Append(1);
                else
                    sb.Append(0);

            }

            int l = sb.Length;
            if (l < 32)
            {
                while (sb.Length < 32)
                {
                    sb.Append(0);
                }
            }


            string sbReversed = sb.ToString();

            char[] chfromstring = sbReversed.ToCharArray();
            Array.Reverse(chfromstring);

            sbReversed = new string(chfromstring);

            return Convert.ToInt32(sbReversed, 2);
        }


        // connection options checkboxes
        private void bit1CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            recalculateConnectionOptions();
        }

        private void bit2CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            recalculateConnectionOptions();
        }

        private void bit3CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            recalculateConnectionOptions();
        }

        private void bit4CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            recalculateConnectionOptions();
        }

        private void bit5CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            recalculateConnectionOptions();
        }


        private void recalculateConnectionOptions()
        {

            // Rebuilds the word from scratch: bit1 to bit5 set bits 0 to 4. For example, bit1 and
            // bit3 checked give "...00101", which is 5. No other bit can ever be set in
            // connectionOptions.
            string opts = "00000000000000000000000000000000";
            char[] optChars = opts.ToCharArray();

            if (bit1CheckBox.Checked)
                optChars[31] = '1';

            if (bit2CheckBox.Checked)
                optChars[30] = '1';

            if (bit3CheckBox.Checked)
                optChars[29] = '1';

            if (bit4CheckBox.Checked)
                optChars[28] = '1';

            if (bit5CheckBox.Checked)
                optChars[27] = '1';


            opts = new string(optChars);
            connectionOptions = Convert.ToInt32(opts, 2);
        }

    }
}
