// Example of ComponentsLib: shows one device form control in a window, filled through SetValues
// with the values given on the command line, and prints what GetValues gives back when the
// window is closed.
//
//   ComponentsLibExample <Class> [Name=Value | Name:int=Value | <GlobalSettings field>=Value] ...
//
// Name=Value hands the field over as text, Name:int=Value as a whole number. A name that is a
// field of TypesLib.GlobalSettings (selectedDeviceName, selectedDeviceLineLength, packetId, ...)
// sets that setting before the control is created, as the program does when a device is chosen.
// The first field given is the one a single-field control shows (ConnectionWithField).
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ComponentsLib;
using TypesLib;

namespace ComponentsLibExample
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: ComponentsLibExample <Class> [Name=Value | Name:int=Value | <GlobalSettings field>=Value] ...");
                return 1;
            }
            // Polish, the program's language on its first run.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("pl-PL");
            GlobalSettings.language = "pl";

            DataCollection values = new DataCollection();
            string firstField = null;
            for (int i = 1; i < args.Length; i++)
            {
                int equals = args[i].IndexOf('=');
                string name = args[i].Substring(0, equals);
                string text = args[i].Substring(equals + 1);
                FieldInfo setting = typeof(GlobalSettings).GetField(name);
                if (setting != null)
                {
                    setting.SetValue(null, Convert.ChangeType(text, setting.FieldType, CultureInfo.InvariantCulture));
                    continue;
                }
                if (name.EndsWith(":int"))
                {
                    name = name.Substring(0, name.Length - 4);
                    values.Add(name, int.Parse(text));
                }
                else
                    values.Add(name, text);
                if (firstField == null)
                    firstField = name;
            }

            // As MainWindow does: the control is found by its class name in ComponentsLib.
            Type type = typeof(SuperUserCtrl).Assembly.GetType("ComponentsLib.DesignUserControls." + args[0]);
            SuperUserCtrl control = (SuperUserCtrl)Activator.CreateInstance(type);
            control.ConnectionWithField = firstField;

            Form form = new Form { Text = args[0], ClientSize = control.Size + new Size(30, 30) };
            form.Controls.Add(control);
            form.Load += delegate
            {
                if (values.Count > 0)
                    control.SetValues(values, DataExchangeType.normal, true);
            };
            form.FormClosing += delegate
            {
                DataCollection result = control.GetValues(DataExchangeType.normal, true);
                for (int i = 0; result != null && i < result.Count; i++)
                    Console.WriteLine(result.Get(i).Name + "=" + result.Get(i).Value);
            };
            Application.Run(form);
            return 0;
        }
    }
}
