using System;
using System.ComponentModel;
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
    /// Interaction logic for ReportWindow.xaml
    /// </summary>
    public partial class ReportWindow : Window
    {
        ServiceApp.Properties.Settings AppSettings = ServiceApp.Properties.Settings.Default;

        /// <summary>
        /// Content is filled here, so the title, header and button captions exist before SetReport
        /// is called or the window is shown.
        /// </summary>
        public ReportWindow()
        {
            InitializeComponent();
            prepareContent();

        }


        /// <summary>
        /// Replaces any previous text; the box is read-only, so the user can only copy it, never
        /// edit it.
        /// </summary>
        public void SetReport(string report)
        {
            report_TextBox.Text = report;
        }

        #region AssemblyAttributesAccessors
        /// <summary>
        /// Falls back to the assembly file name when the title attribute is missing or empty, so
        /// the result is never an empty string.
        /// </summary>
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
        }


        /// <summary>
        /// Copies the whole report text, including the settings log and stack trace the error
        /// window put in.
        /// </summary>
        private void copy_Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Clipboard.SetText(report_TextBox.Text);
        }

        /// <summary>
        /// Copies only the support address, so the user can paste it into a mail client separately
        /// from the report.
        /// </summary>
        private void copyEmial_Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Clipboard.SetText("support@helpdesk.example");
        }


        /// <summary>
        /// The same address is shown in the header and used by the copy-address button; keep the
        /// two in step when changing it.
        /// </summary>
        private void prepareContent()
        {
            this.Title = ServiceApp.Properties.Resources.Report;
            Header.Text = ServiceApp.Properties.Resources.ReportWindowHeader + " support@helpdesk.example";
            ok_Button.Content = ServiceApp.Properties.Resources.Ok;
            copy_Button.Content = ServiceApp.Properties.Resources.Copy;
            copyEmial_Button.Content = ServiceApp.Properties.Resources.CopyEmail;
        }


    }


}
