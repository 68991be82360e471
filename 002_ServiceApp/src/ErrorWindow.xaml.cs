using System;
using System.IO;
using System.Reflection;
using Ionic.Zip;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

// Isolated storage
using System.IO.IsolatedStorage;



namespace ServiceApp
{
    /// <summary>
    /// Interaction logic for ErrorWindow.xaml
    /// </summary>
    public partial class ErrorWindow : Window
    {
        /// <summary>
        /// Settings are held but not read by any member of this window.
        /// </summary>
        ServiceApp.Properties.Settings AppSettings = ServiceApp.Properties.Settings.Default;
        private string log = "";
        /// <summary>
        /// When set, closing the window in any way ends the process with exit code 0, even if the
        /// window was opened for an error.
        /// </summary>
        public bool exitApplication = false;

        public ErrorWindow()
        {
            InitializeComponent();
            prepareContent();

        }

        /// <summary>
        /// Covers closing with the title-bar button as well as with OK, so an exit request is never
        /// skipped.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (exitApplication)
                System.Environment.Exit(0);
        }

        /// <summary>
        /// The summary is appended to the header, not put in place of it; line breaks become spaces
        /// so it stays on one wrapped line. A null msg1 throws.
        /// </summary>
        public void SetMsg(string msg1,string msg2)
        {
            Header.Text +="\r\n"+ msg1.Replace( "\r\n"," ");
            textBoxDescription1.Text = msg2;
        }

        /// <summary>
        /// The text is used only when a report is built; without this call the settings part of the
        /// report is empty.
        /// </summary>
        public void SetLog(string  s)
        {
            log = s;
        }

        
        #region AssemblyAttributesAccessors
        public string AssemblyTitle
        {
            get
            {
                // Get all Title attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it
                    if (titleAttribute.Title != "")
                        return titleAttribute.Title;
                }
                // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public string AssemblyDescription
        {
            get
            {
                // Get all Description attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                // If there aren't any Description attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Description attribute, return its value
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                // Get all Product attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                // If there aren't any Product attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Product attribute, return its value
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                // Get all Copyright attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                // If there aren't any Copyright attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Copyright attribute, return its value
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                // Get all Company attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                // If there aren't any Company attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Company attribute, return its value
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
        #endregion

        private void ok_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // Reached only if the process is still running after Close; Window_Closed already
            // exits when the flag is set.
            if(exitApplication)
                System.Environment.Exit(0);
        }

        /// <summary>
        /// Builds the report in a fixed order: title, header with summary, settings log, then stack
        /// text. The section labels are Polish text written in the code, not taken from resources.
        /// </summary>
        private void report_Button_Click(object sender, RoutedEventArgs e)
        {
            string crlf = System.Environment.NewLine;
            string tmp = "Raport z działania programu NSerwis";
            string report = tmp + crlf + crlf + Header.Text + crlf + crlf + "Ustawienia:" + crlf + log + crlf + crlf + "Stos:" + crlf + textBoxDescription1.Text;


            ReportWindow rw = new ReportWindow();
            rw.SetReport(report);
            // Modal, so the error window stays open until the report window is closed.
            rw.ShowDialog();
        }


        private void prepareContent()
        {
            Header.Text = ServiceApp.Properties.Resources.ErrorWindowHeader;
            ok_Button.Content = ServiceApp.Properties.Resources.Ok;
            report_Button.Content = ServiceApp.Properties.Resources.GenerateReport;
        }


    }
}
