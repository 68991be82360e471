using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using ServiceApp.Properties;
using System.Globalization;
using System.Text;
using ServiceApp;

namespace ServiceApp
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Settings instance read for the license language and for the current version compared
        /// during the update check.
        /// </summary>
        private Properties.Settings AppSettings = Properties.Settings.Default;

        public const string updaterPrefix = "M1234_";

        private static string processToEnd = "NSerwis";
        /// <summary>
        /// This path and processToEnd are only passed on to installUpdateRestart when an update is
        /// installed.
        /// </summary>
        private static string postProcess = Path.GetTempPath() + "NSerwisKasy_setup.exe";

        /// <summary>
        /// Path in the roaming application data folder, passed to installUpdateRestart as its last
        /// argument.
        /// </summary>
        public static string updater = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\update.exe";
        /// <summary>
        /// Static, so one update result is shared by every AboutWindow. Entries 1 and 2 are shown
        /// as version and release date, and entries 3 and 4 go to the installer, so a check must
        /// fill at least five entries before an install.
        /// </summary>
        public static List<string> info = new List<string>();

        public delegate void OnCloseDelegate();
        /// <summary>
        /// Either stored callback may be null; Window_Closed and AboutWindowT_Loaded test for that
        /// before calling them.
        /// </summary>
        private OnCloseDelegate onCloseHandle = null;

        public delegate void OnShowDelegate();
        private OnShowDelegate onShowHandle = null;

        /// <summary>
        /// Directory of the running assembly; the license files under data and the changelog are
        /// found relative to it, not to the working directory.
        /// </summary>
        private string startPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        private string downloadFolder = Path.GetTempPath();
        /// <summary>
        /// Read once when the window is built, so a changed UpdateURL setting applies only to
        /// windows created afterwards.
        /// </summary>
        private string updateURL = Properties.Settings.Default.UpdateURL;
        private string versionFile = "update_txe.txt";

        public AboutWindow(OnCloseDelegate onClose, OnShowDelegate onShow)
        {
            onCloseHandle = onClose;
            onShowHandle = onShow;


            InitializeComponent();
            labelProductName.Content = AssemblyProduct;
            // The version label and the title bar both show the file version from the file's
            // version resource, not AssemblyVersion.
            labelVersion.Content = String.Format(Properties.Resources.Version+": {0}", System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);
            labelCopyright.Content = AssemblyCopyright;
            labelCompanyName.Content = AssemblyCompany;

            // Only the exact value "PL" selects the Polish license, decoded as Windows-1250. Any
            // other language reads the English file through ReadFileString, which uses the
            // StreamReader default of UTF-8 unless a byte order mark says otherwise. A missing
            // file throws out of the constructor.
            if (AppSettings.Language == "PL")
            {
                textBoxDescription.Text = File.ReadAllText(startPath + "\\data\\UMOWA LICENCYJNA.txt", Encoding.GetEncoding("Windows-1250"));
            }
            else
            {
                textBoxDescription.Text = ReadFileString(startPath+"\\data\\LICENSE AGREEMENT.txt");
            }

            Assembly myAssembly = this.GetType().Assembly;
            AboutWindowT.Title = myAssembly.GetName().Name + " - " + System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            labelLicencja.Content = Properties.Resources.License+":";
            changelog.Content = Properties.Resources.changeLog;
            changelog.Click += new RoutedEventHandler(changelog_Click);
            checkForUpdates.Content = Properties.Resources.CheckForUpdatesButton;

            
        }

        public static string ReadFileString(string path)
        {
            using (StreamReader reader = new StreamReader(path))
            {
                return reader.ReadToEnd();
            }
        }

        private void changelog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute makes the shell open the text file with its associated program.
                // Any failure, such as a missing file, is only written to the console, so the user
                // sees nothing.
                ProcessStartInfo psi = new ProcessStartInfo(startPath + "\\changelog_vega.txt");
                psi.UseShellExecute = true;
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void linkClick(object sender, RoutedEventArgs e)
        {
            string target = "https://www.vendor.example";
            try
            {
                Process.Start(target);
            }
            catch (System.ComponentModel.Win32Exception noBrowser)
            {
                // Every Win32Exception lands in this catch, but a message appears only for this
                // one error code; other Win32 errors pass silently.
                if (noBrowser.ErrorCode == -2147467259)
                    MessageBox.Show(noBrowser.Message);
            }
            catch (System.Exception other)
            {
                MessageBox.Show(other.Message);
            }
        }

        private void mailClick(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process email = new System.Diagnostics.Process();
            string toMail = "support@vendor.example";
            string subject = "Uwagi do programu NSerwis";
            // The mailto URI joins the address, the subject and an empty body; starting it asks
            // the system's mail handler for a new message, and a failure is shown in a message
            // box.
            email.StartInfo.FileName = "mailto:" + toMail + "?subject=" + subject + "&body=";
            try
            {
                email.Start();
            }
            catch (Exception other)
            {
                System.Windows.MessageBox.Show(other.Message);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (onCloseHandle != null)
                onCloseHandle();
        }


        #region Informacje o programie

        /// <summary>
        /// Falls back to the executable name without extension when there is no title attribute or
        /// its title is empty.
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
                    {
                        return titleAttribute.Title;
                    }
                }
                // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        /// <summary>
        /// Reads the version from the assembly name, which can differ from the file version the
        /// window displays.
        /// </summary>
        public string AssemblyVersion
        {
            get
            {
                # region Odczyt z metadata projektu , zostaje ustawiony na około 1.0.0.1
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
                # endregion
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

        /// <summary>
        /// Like the other attribute properties, returns the first matching attribute's value, or an
        /// empty string when the assembly carries none; the constructor uses this,
        /// AssemblyCopyright and AssemblyCompany for its labels.
        /// </summary>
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

        # region update

        /// <summary>
        /// Gets the update list from getUpdateInfo and compares entry 1 with the CurrentVersion
        /// setting. Any failure, including a list too short for the indexes used, is caught and
        /// shown with its source, and procesUpdate's visibility stays as it was.
        /// </summary>
        private void checkForUpdates_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                info = update.getUpdateInfo(updateURL, versionFile, downloadFolder, 1);
                CultureInfo cult = CultureInfo.InvariantCulture;
                // Versions are compared part by part as numbers, so "1.3.0" is newer than
                // "1.2.10". A missing part counts as 0.
                int versionOrder = update.CompareVersionStrings(info[1], AppSettings.CurrentVersion, cult);

                procesUpdate.Content = ServiceApp.Properties.Resources.UpdateButton;


                // Example: a server entry "2.1.0" against a current "2.0.5" gives a positive
                // order, so the install button is shown; an equal or older version hides it.
                if (versionOrder > 0)
                {
                    procesUpdate.Visibility = System.Windows.Visibility.Visible;
                    MessageBox.Show(ServiceApp.Properties.Resources.NewVersionAvailable, ServiceApp.Properties.Resources.NewVersion + ": " + info[1] + " " + ServiceApp.Properties.Resources.ReleseDate + ": " + info[2], MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    procesUpdate.Visibility = System.Windows.Visibility.Hidden;
                    MessageBox.Show(ServiceApp.Properties.Resources.ProgramIsUpdated, ServiceApp.Properties.Resources.NoNewVersionAvailable, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.Source, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

        }

        /// <summary>
        /// Uses info as the last check left it, so it must follow a check that filled at least five
        /// entries; no exception here is caught.
        /// </summary>
        private void procesUpdate_Click(object sender, RoutedEventArgs e)
        {
            update.installUpdateRestart(info[3], info[4], downloadFolder, processToEnd, postProcess, "updated", updater);
        }
        #endregion

        /// <summary>
        /// Calls the show callback once the window has loaded, matching Window_Closed for the close
        /// callback.
        /// </summary>
        private void AboutWindowT_Loaded(object sender, RoutedEventArgs e)
        {
            if (onShowHandle != null)
                onShowHandle();
        }
    }
}
