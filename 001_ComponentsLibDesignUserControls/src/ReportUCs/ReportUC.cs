namespace ComponentsLib.DesignUserControls.ReportUCs
{
    /// <summary>
    /// Shows a report page that was read from the device and turned into HTML, and saves or
    /// prints it.
    /// </summary>
    public partial class ReportUC : SuperUserCtrl
    {
        public ReportUC()
        {
            InitializeComponent();
            xmlName = Name;
        }

        public void Navigate(string url)
        {
            webBrowser1.Navigate(url);
        }

        /// <summary>
        /// Asks where to save the shown page.
        /// </summary>
        public void save()
        {
            webBrowser1.ShowSaveAsDialog();
        }

        public void print()
        {
            webBrowser1.ShowPrintDialog();
        }
    }
}
