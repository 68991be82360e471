/*
 * Checks the device data shipped in the output directory by loading it through the program's own
 * readers: packets, error codes, devices with their images and defaults, and the two menu files.
 * Packets and Devices load afresh on each call. Record builds a typed record of a packet's default
 * field values, Encode turns it into a frame through PacketService, and Defaults answers a form's
 * database reads with a device's default row. The last test walks each non-report menu entry, sets
 * GlobalSettings for the device that serves it, builds the form and checks that every field its
 * controls give back belongs to a known packet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ComponentsLib;
using EditForms.Forms;
using ServiceApp;
using ServiceApp.DatabaseAccess;
using TypesLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The device data shipped beside the program (packets, devices, menus, error codes), read through the
    /// program's own readers, and the menu's forms exchanging the fields of their packets.
    /// </summary>
    public class DeviceDataTests
    {
        /// <summary>
        /// The data, configuration and icon folders are all looked up below this directory.
        /// </summary>
        static readonly string Output = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Each menu panel must have exactly one label, and each menu entry one caption, in every
        /// one of these languages.
        /// </summary>
        static readonly string[] Languages = { "pl", "en", "ru" };

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with Polish set both in
        /// the application settings and in GlobalSettings.
        /// </summary>
        public DeviceDataTests()
        {
            ServiceApp.Properties.Settings.Default.Language = "PL";
            GlobalSettings.language = "pl";
        }

        /// <summary>
        /// Keyed by packet ID, as the later lookups such as packets["X_"] use it.
        /// </summary>
        static Dictionary<string, Packet> Packets()
        {
            return new PacketsXMLReader().getPacketsDictionary();
        }

        /// <summary>
        /// Used only on Unix, by Devices; the return values of symlink and unlink are ignored.
        /// </summary>
        [DllImport("libc")]
        static extern int symlink(string target, string link);

        [DllImport("libc")]
        static extern int unlink(string link);

        /// <summary>
        /// Device.setImage hands Image.FromFile a path with backslashes, which Mono's GDI+ takes literally
        /// (MONO_IOMAP does not reach it), so while the reader runs a link at that literal path leads to each image.
        /// </summary>
        static List<Device> Devices()
        {
            // Off Unix the reader is called as is, with no links made.
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                return new DevicesXMLReader().getDevices();
            string[] images = Directory.GetFiles(Path.Combine(Output, "data", "deviceImages"));
            // With Output "/tmp/bin/", literal is "/tmp/bin\data\deviceImages\", so the link for
            // a.png is a file in /tmp named "bin\data\deviceImages\a.png".
            string literal = Output.TrimEnd('/') + "\\data\\deviceImages\\";
            try
            {
                // The links are removed in the finally block, so they go even when the reader
                // throws.
                foreach (string image in images)
                    symlink(image, literal + Path.GetFileName(image));
                return new DevicesXMLReader().getDevices();
            }
            finally
            {
                foreach (string image in images)
                    unlink(literal + Path.GetFileName(image));
            }
        }

        /// <summary>
        /// Menu files are read from the configuration folder below Output.
        /// </summary>
        static XmlDocument Menu(string file)
        {
            XmlDocument menu = new XmlDocument();
            menu.Load(Path.Combine(Output, "configuration", file));
            return menu;
        }

        /// <summary>As MainWindow.CreateEditForm finds a form's class: the edit forms first, then ComponentsLib.</summary>
        static Type FormType(string formName)
        {
            // Returns null when none of the three namespaces has the class; the menu test asserts
            // on that.
            Assembly editForms = typeof(UC_BaseEditForm).Assembly;
            return editForms.GetType("ServiceApp.EditForms." + formName) ?? editForms.GetType("EditForms.Forms." + formName)
                ?? typeof(SuperUserCtrl).Assembly.GetType("ComponentsLib.DesignUserControls." + formName);
        }

        /// <summary>A record of the packet's fields, typed as the database gives them back, with the fields' default values.</summary>
        static DataCollection Record(Packet packet)
        {
            DataCollection dc = new DataCollection(packet.PacketID);
            foreach (PacketField f in packet.PacketFields)
            {
                // An empty default gives the type's zero: an int field with Value "" becomes 0,
                // one with "12" becomes 12.
                string v = f.Value;
                switch (f.Type)
                {
                    case "int": dc.Add(f.Name, v.Length > 0 ? int.Parse(v) : 0); break;
                    // Currency defaults are parsed with the invariant culture, so "1.50" reads as
                    // 1.50; tax defaults are parsed with the thread's culture.
                    case "curr": dc.Add(f.Name, v.Length > 0 ? decimal.Parse(v, CultureInfo.InvariantCulture) : 0m); break;
                    case "tax": dc.Add(f.Name, new tax(v.Length > 0 ? decimal.Parse(v) : 0)); break;
                    // A char field takes the first character of its default, or '0'; a bool is
                    // true only for "1"; every date field gets the same fixed date.
                    case "char": dc.Add(f.Name, v.Length > 0 ? v[0] : '0'); break;
                    case "bool": dc.Add(f.Name, v == "1"); break;
                    case "date": dc.Add(f.Name, new DateTime(2024, 1, 2)); break;
                    // Any other type keeps the default as a string.
                    default: dc.Add(f.Name, v); break;
                }
            }
            return dc;
        }

        /// <summary>
        /// The database access a form gets, on tables still empty: as ControlsDataExchange fills such a table from
        /// the device's defaults, a first read gets them, typed as the table's columns give them back.
        /// </summary>
        static GlobalDbDataAccess Defaults(Device device, Dictionary<string, Packet> packets)
        {
            // Built without running a constructor; only GetTypeOfPacketFieldType is called on it.
            DBDataExchange db = (DBDataExchange)FormatterServices.GetUninitializedObject(typeof(DBDataExchange));
            return (ref DbDataCallbackHandle handle, string packetName, string[] columns, string where, bool first, string orderBy, string groupBy) =>
            {
                DefaultDataForDeviceDef defaults;
                // Only a first read is answered, and only for packets the device has defaults for.
                // The key drops '#', so "H#01" looks up "H01". Later reads return null, which ends
                // the control's loop after one row.
                if (!first || !device.DefaultDataForDevice.TryGetValue(packetName.Replace("#", ""), out defaults))
                    return null;
                // Only the first default row is given back, and only its fields that the packet
                // defines are converted to their column types.
                DataCollection row = defaults.DefaultFieldsValues[0].Clone();
                foreach (PacketField f in packets[packetName].PacketFields)
                    if (row.ContainsKey(f.Name))
                        row.ConvertToType(f.Name, db.GetTypeOfPacketFieldType(f.Type));
                return row;
            };
        }

        /// <summary>
        /// The record must hold every field of the packet, since each one is read by name. A
        /// failing field stops the test with the packet ID and the error text.
        /// </summary>
        static string Encode(Packet packet, DataCollection record)
        {
            List<byte> raw = new List<byte>();
            string error = "";
            foreach (PacketField f in packet.PacketFields)
                Assert.True(PacketService.GetRawDataFromField(null, f, record.Get(f.Name).Value, raw, ref error), packet.PacketID + " " + error);
            // Read as ASCII, so the string's length is the frame's byte count.
            return Encoding.ASCII.GetString(raw.ToArray());
        }

        [Fact]
        public void PacketsAndErrorCodesLoadAndEveryPacketsFieldsGoIntoFramesAndTables()
        {
            Dictionary<string, Packet> packets = Packets();
            // Only GetTypeOfPacketFieldType is called on this object; its result is unused, and
            // the call only has to return for every field type the packets use.
            DBDataExchange db = (DBDataExchange)FormatterServices.GetUninitializedObject(typeof(DBDataExchange));
            foreach (Packet packet in packets.Values)
            {
                Assert.False(string.IsNullOrEmpty(packet.PacketDescription), packet.PacketID);
                Assert.NotNull(packet.DbTablename);
                foreach (PacketField f in packet.PacketFields)
                    db.GetTypeOfPacketFieldType(f.Type);
                // The device cuts each field from a frame by its length.
                Assert.Equal(packet.PacketFields.Sum(f => int.Parse(f.Length)), Encode(packet, Record(packet)).Length);
            }

            // The start packets begin as the device reads them: the packet's ID in 4 characters, then the type.
            DataCollection start = new DataCollection();
            // One record serves both start packets; only DataPacketName changes between them.
            start.Add("DataPacketName", "J#00");
            start.Add("Type", '1');
            start.Add("Start", "0");
            start.Add("Stop", "0");
            // With "J#00" as the name and Type '1', the X_ frame begins "J#001".
            Assert.StartsWith("J#001", Encode(packets["X_"], start));
            start.Update("DataPacketName", "0");
            // The one-character name "0" is padded to four, so the S_ frame begins "0   1".
            Assert.StartsWith("0   1", Encode(packets["S_"], start));
            // The error packet must carry exactly one field.
            Assert.Equal("ErrorCode", packets["E_"].PacketFields.Single().Name);
            Assert.Contains("p", packets.Keys);
            Assert.Contains("100", packets.Keys);

            // Each table the TANGO import fills takes its columns as fields of its packet, or as their database-only parts.
            IDictionary tango = (IDictionary)typeof(ClassTango98Import).GetField("m_TranslateTangoTableNameToTableName", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The import's private map is read by reflection. Every non-empty column name of each
            // entry, and every key of its columnIsNullIfIsEqual, must be a field of the entry's
            // packet or a virtual field of one of those fields.
            foreach (TableNameEntry table in tango.Values)
            {
                Packet packet = packets[table.PacketId];
                Assert.NotEmpty(packet.DbTablename);
                List<string> columns = packet.PacketFields.Select(f => f.Name).Concat(packet.PacketFields.Where(f => f.VirtualFields != null).SelectMany(f => f.VirtualFields.Select(v => v.Name))).ToList();
                foreach (string column in table.DbColumnNames.Where(c => c.Length > 0).Concat(table.columnIsNullIfIsEqual.Keys))
                    Assert.True(columns.Contains(column), table.PacketId + " has no " + column);
            }

            // The NoRecordsError code, written with an "h" suffix, must appear exactly once in the
            // Polish list and have both descriptions.
            List<ErrorCode> errors = new ErrorCodesXMLReader("pl").getErrorCodes();
            ErrorCode noRecords = errors.Single(e => e.Code == DeviceStandIn.CashRegisterStandIn.NoRecordsError + "h");
            Assert.NotEmpty(noRecords.Description);
            Assert.NotEmpty(noRecords.AdditionalDescription);
        }

        [Fact]
        public void DevicesLoadWithTheirFilesPacketsAndDefaults()
        {
            Dictionary<string, Packet> packets = Packets();
            List<Device> devices = Devices();
            // One named device must be present.
            Assert.Contains(devices, d => d.Name == "TXe / Interfejs Taxi");
            foreach (Device device in devices)
            {
                // Every device needs an image and may list only packet IDs that are defined.
                Assert.NotNull(device.DeviceImage);
                Assert.All(device.ListOfSupportedPacketIDs, id => Assert.Contains(id, packets.Keys));
            }

            // Single throws unless exactly one device is of type CashRegister.
            Device register = devices.Single(d => d.Type == "CashRegister");
            foreach (string file in new[] { register.OptionsConfigFilename, register.KeyboardFilename, register.RightsFilename })
                Assert.True(File.Exists(Path.Combine(Output, "data", file)), file);
            // A form's first read of an empty table fills it from the defaults, keyed by the packet ID without '#'.
            foreach (KeyValuePair<string, DefaultDataForDeviceDef> defaults in register.DefaultDataForDevice)
            {
                // Each defaults key must match exactly one packet once '#' is removed, and every
                // field of every default row must exist in that packet.
                Packet packet = packets.Values.Single(p => p.PacketID.Replace("#", "") == defaults.Key);
                foreach (DataCollection item in defaults.Value.DefaultFieldsValues)
                    for (int i = 0; i < item.Count; i++)
                        Assert.NotNull(packet.FindPacketFieldByName(item.Get(i).Name));
            }
        }

        [Fact]
        public void MenusNameShippedPacketsFormsTemplatesAndIcons()
        {
            Dictionary<string, Packet> packets = Packets();
            List<Device> devices = Devices();
            foreach (string file in new[] { "MenuConfig_VEGA.xml", "MenuConfig.xml" })
            {
                foreach (XmlElement panel in Menu(file).GetElementsByTagName("MenuPanel"))
                {
                    foreach (string lang in Languages)
                        Assert.Single(panel.SelectNodes("label[@lang='" + lang + "']"));
                    // Each panel's icon file must exist in the icons folder.
                    Assert.True(File.Exists(Path.Combine(Output, "data", "icons", panel.SelectSingleNode("icon").Attributes["src"].Value)));
                    foreach (XmlElement item in panel.SelectNodes("Packet"))
                    {
                        string id = item.GetAttribute("id"), form = item.GetAttribute("formName");
                        Assert.True(packets.ContainsKey(id), file + " " + id);
                        // A packet that no device lists could never be reached from the menu.
                        Assert.True(devices.Any(d => d.ListOfSupportedPacketIDs.Contains(id)), id + " is served by no device");
                        // The form name must resolve through FormType, just as it does when the
                        // form is opened.
                        Assert.True(FormType(form) != null, form);
                        Assert.True(item.GetAttribute("buttons").Length >= 9, id);
                        foreach (string lang in Languages)
                        {
                            XmlNode caption = item.SelectSingleNode("lang[@value='" + lang + "']");
                            Assert.NotNull(caption);
                            // A report entry needs, for each language, the XSLT file its caption
                            // names, with ".xslt" appended.
                            if (item.GetAttribute("report") == "true")
                                Assert.True(File.Exists(Path.Combine(Output, "data", caption.SelectSingleNode("reportXslFile").InnerText + ".xslt")), id);
                        }
                        // An entry marked for import and export by file needs a model on its
                        // packet.
                        if (item.GetAttribute("canBeImpExpByFs") == "true")
                            Assert.NotNull(packets[id].InpExp_Model);
                    }
                }
            }

            // The cash register reaches every form of its menu.
            XmlDocument vega = Menu("MenuConfig_VEGA.xml");
            Device register = devices.Single(d => d.Type == "CashRegister");
            IEnumerable<XmlElement> items = vega.SelectNodes("//Packet").Cast<XmlElement>();
            // Distinct keeps first-seen order, and the supported entries' names form a subsequence
            // of all names. So the two are equal only if no form is reached solely through packets
            // the register lacks.
            Assert.Equal(items.Select(i => i.GetAttribute("formName")).Distinct(),
                items.Where(i => register.ListOfSupportedPacketIDs.Contains(i.GetAttribute("id"))).Select(i => i.GetAttribute("formName")).Distinct());
        }

        /// <summary>
        /// Each menu form, built and fed as MainWindow and ControlsDataExchange do, gives back only fields of its
        /// packet, or of the packet its record names.
        /// </summary>
        [Fact]
        public void EveryMenuFormGivesBackFieldsOfItsPackets()
        {
            Dictionary<string, Packet> packets = Packets();
            List<Device> devices = Devices();
            List<string> faults = new List<string>();
            // Report entries are skipped; every other entry is fed and read.
            foreach (XmlElement item in Menu("MenuConfig_VEGA.xml").SelectNodes("//Packet[not(@report)]"))
            {
                string id = item.GetAttribute("id"), form = item.GetAttribute("formName");
                // The first device that lists the packet is the one the form is set up for.
                Device device = devices.First(d => d.ListOfSupportedPacketIDs.Contains(id));
                GlobalSettings.selectedDeviceName = device.Name;
                GlobalSettings.selectedDeviceOptionsConfigFilename = device.OptionsConfigFilename;
                GlobalSettings.selectedDeviceKeyboardFilename = device.KeyboardFilename;
                GlobalSettings.selectedDeviceRoleRightsFile = device.RightsFilename;
                GlobalSettings.selectedDeviceNotActiveRightsIndices = device.RightsIndicesNotActive;
                GlobalSettings.selectedDeviceNotActiveKeyFunctionsIndices = device.KeyFunctionsNotActiveList;
                // Mono's grid picks a role row while UserRoleRights_UC is being built, before its rights tree
                // exists, so the roles are counted in after it is built (as in ComponentsLibBTests).
                GlobalSettings.selectedDeviceNumberOfRoles = "0";
                GlobalSettings.selectedDeviceNumberOfDiscounts_Markups = device.NumberOfDiscounts_Markups;
                GlobalSettings.selectedDeviceLineLength = device.LineLength;
                GlobalSettings.selectedDeviceGraphicLogoHeight = device.GraphicLogoHeight;
                GlobalSettings.selectedDeviceGraphicLogoWidth = device.GraphicLogoWidth;
                // A value that is not a number leaves the halo item count at 0.
                Int32.TryParse(device.NumberOfHaloTableItems, out GlobalSettings.selectedDeviceNumberOfHaloItems);
                GlobalSettings.packetId = id;

                Control instance = (Control)Activator.CreateInstance(FormType(form));
                // Set only after the form is built, as explained above.
                GlobalSettings.selectedDeviceNumberOfRoles = device.NumberOfRoles;
                using (instance)
                {
                    // Either the form itself is one control, or the controls are its direct
                    // children plus those inside its direct TableLayoutPanels; nothing nested
                    // deeper is searched.
                    List<SuperUserCtrl> controls = instance is SuperUserCtrl ? new List<SuperUserCtrl> { (SuperUserCtrl)instance }
                        : instance.Controls.OfType<SuperUserCtrl>().Concat(instance.Controls.OfType<TableLayoutPanel>().SelectMany(t => t.Controls.OfType<SuperUserCtrl>())).ToList();
                    foreach (SuperUserCtrl control in controls)
                    {
                        // Each control reads defaults through Defaults and is given a record of
                        // its packet's defaults as the first database row.
                        control.SetGlobalProviders(Defaults(device, packets), null, null, null);
                        control.SetValues(Record(packets[id]), DataExchangeType.DATA_BASE, true);
                        DataCollection dc = control.GetValues(DataExchangeType.DATA_BASE, true);
                        // Reads go on until null, but stop after 100 so that a control which never
                        // returns null cannot hang the test.
                        for (int read = 0; dc != null && read < 100; read++, dc = control.GetValues(DataExchangeType.DATA_BASE, false))
                        {
                            // A record that names a packet is checked against that packet; an
                            // unnamed one is checked against the menu entry's packet.
                            string packetId = string.IsNullOrEmpty(dc.DataCollectionName) ? id : dc.DataCollectionName;
                            for (int i = 0; i < dc.Count; i++)
                                if (!packets.ContainsKey(packetId) || packets[packetId].FindPacketFieldByName(dc.Get(i).Name) == null)
                                    faults.Add(form + ": " + packetId + " has no " + dc.Get(i).Name);
                        }
                    }
                }
            }
            // The faults are gathered over all forms so that one failure lists them all; Distinct
            // drops repeats from forms used by several entries.
            Assert.Empty(faults.Distinct());
        }
    }
}
