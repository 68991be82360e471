/*
 * Starts the desktop application. Main sets up Windows Forms rendering, installs a last-chance
 * handler for unhandled exceptions, shows the main window and runs a message loop with no owning
 * form. The handler fills an ErrorWindow with the exception text and every application setting.
 */
using System;
using System.Windows.Forms.Integration;
using System.Windows.Forms;


namespace ServiceApp
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Registered before the main window is built, so exceptions from its construction also
            // reach the handler.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            MainWindow mainWindow=new MainWindow();
            // Lets the main window receive keyboard input while running inside the Windows Forms
            // message loop.
            System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(mainWindow);
            mainWindow.Show();
            // Run without a form does not end when a window closes; the loop keeps going until
            // Application.Exit is called.
            Application.Run(); 
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string eMessage = "";
            string eStacktrace = "";
            string eLog = "";
            ServiceApp.ErrorWindow ew = new ServiceApp.ErrorWindow();
            // For a non-Exception object the message and stack trace stay empty.
            if (e.ExceptionObject is Exception)
            {
                eMessage = ((Exception)e.ExceptionObject).Message;
                eStacktrace = ((Exception)e.ExceptionObject).StackTrace.ToString();
                if (e.IsTerminating)
                    ew.exitApplication = true;
            }

            foreach (System.Configuration.SettingsProperty plt in Properties.Settings.Default.Properties)
            {
                eLog += plt.Name + ": " + Properties.Settings.Default[plt.Name] + "\r\n";              
            }
            ew.SetLog(eLog);
            ew.SetMsg(eMessage, eStacktrace);
            ew.ShowDialog();
           }
    }
}
