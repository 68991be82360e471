using System;
using TypesLib;

namespace ComponentsLib.DesignUserControls.ReportUCs
{
    /// <summary>
    /// The criteria of a report read from the device. The menu item says which groups are shown:
    /// a range of dates, a range of report numbers, the report type, and the many-operators
    /// report. When both ranges are shown, the user picks one.
    /// </summary>
    public partial class ReportCriteriaUC : SuperUserCtrl
    {
        private bool showDates;
        private bool showNumbers;
        private bool showType;
        private bool showSequence;

        public ReportCriteriaUC()
        {
            InitializeComponent();
            xmlName = Name;
            comboBoxType.SelectedIndex = 0;
            ShowReportDateRanges = false;
            ShowReportNumRanges = false;
            ShowReportType = false;
            ShowReportSequence = false;
        }

        public bool ShowReportDateRanges
        {
            get { return showDates; }
            set
            {
                showDates = value;
                radioButtonDates.Visible = value;
                groupBoxDates.Visible = value;
            }
        }

        public bool ShowReportNumRanges
        {
            get { return showNumbers; }
            set
            {
                showNumbers = value;
                radioButtonNumbers.Visible = value;
                groupBoxNumbers.Visible = value;
            }
        }

        public bool ShowReportType
        {
            get { return showType; }
            set
            {
                showType = value;
                groupBoxType.Visible = value;
            }
        }

        public bool ShowReportSequence
        {
            get { return showSequence; }
            set
            {
                showSequence = value;
                groupBoxSequence.Visible = value;
            }
        }

        /// <summary>
        /// The criteria as the report's start packet takes them: "start" and "stop" (dates as
        /// yyyyMMdd, or report numbers, or "0" and "0" when no range is shown), "type" (0 full,
        /// 1 summary; 0 when not shown) and "sequence" ("8" for the many-operators report, else
        /// "0").
        /// </summary>
        public DataCollection getDataCollection()
        {
            string start = "0";
            string stop = "0";

            if (showDates && (radioButtonDates.Checked || !showNumbers))
            {
                start = dateTimePickerStart.Value.ToString("yyyyMMdd");
                stop = dateTimePickerStop.Value.ToString("yyyyMMdd");
            }
            else if (showNumbers)
            {
                start = Convert.ToInt32(numericUpDownStart.Value).ToString();
                stop = Convert.ToInt32(numericUpDownStop.Value).ToString();
            }

            DataCollection dc = new DataCollection();
            dc.Add("start", start);
            dc.Add("stop", stop);
            dc.Add("type", showType ? comboBoxType.SelectedIndex.ToString() : "0");
            dc.Add("sequence", showSequence && checkBoxSequence.Checked ? "8" : "0");
            return dc;
        }
    }
}
