/*
 * Reads device definitions from an XML file in the configuration folder under the application's
 * startup path and turns each Device element into a Device object. The constructor loads the
 * document once, and getDevices then walks it. Name, type and the optional version and sendName
 * come from attributes, properties from the Properties child, and packet ids from Packet children.
 * Per-packet defaults come from children whose names contain DefaultPacket_. Each call to
 * getDevices builds new Device objects from the same loaded document.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Xml;
using TypesLib;

namespace ServiceApp
{
    class DevicesXMLReader
    {
        XmlDocument devicesDocument;
        List<Device> devices;

        public DevicesXMLReader()
        {
            devicesDocument = new XmlDocument();

            string filename = Application.StartupPath + "\\" + GlobalSettings.FOLDER_OF_CONFIG_FILES + "\\" + GlobalSettings.DEVICES_CONFIG_FILENAME;

            devices = new List<Device>();

            // Only XmlException is caught: malformed XML shows its stack trace in a message box
            // and construction carries on, while a missing file or another I/O error propagates to
            // the caller.
            try
            {
                devicesDocument.Load(filename);
            }
            catch (XmlException ex)
            {
                MessageBox.Show("Problem loading xml file: " + ex.StackTrace);
            }
        }

        public List<Device> getDevices()
        {
            // GetElementsByTagName matches Device elements at any depth, in document order, so
            // nested Device elements are read as well.
            XmlNodeList nodes = devicesDocument.GetElementsByTagName("Device");

            string name = "";
            string sendName = "";
            string type = "";
            string version = "";

            // A new list replaces the field on each call, so a list returned earlier is not
            // changed by later calls.
            devices = new List<Device>();

            foreach (XmlNode node in nodes)
            {
                Device device = new Device();

                switch (node.Name)
                {
                    case "Device":
                        // name and type are required: if either attribute is missing, Attributes
                        // returns null, and reading Value throws NullReferenceException, which
                        // ends the whole read.
                        name = node.Attributes["name"].Value;
                        type = node.Attributes["type"].Value;
                        // version and sendName are optional and become an empty string when
                        // absent; both branches assign them, so one device's value never carries
                        // over to the next.
                        if (node.Attributes["version"] != null)
                        {
                            version = node.Attributes["version"].Value;
                        }
                        else
                        {
                            version = "";
                        }
                        if (node.Attributes["sendName"] != null)
                        {
                            sendName = node.Attributes["sendName"].Value;
                        }
                        else
                        {
                            sendName = "";
                        }
                        setProperties(node.SelectNodes("Properties/*"), device);
                        device.Name = name;
                        device.Type = type;
                        device.SendName = sendName;
                        device.Version = version;
                        device.ListOfSupportedPacketIDs = getListOfSupportedPackets(node);
                        device.DefaultDataForDevice = GetListOfDefaultDataForPacket(node);
                        break;

                    default:
                        break;
                }

                devices.Add(device);
            }

            return devices;
        }

        /// <summary>
        /// Copies known property elements into the device by element name; names not listed here
        /// are ignored, and a repeated element overwrites the earlier value.
        /// </summary>
        private void setProperties(XmlNodeList properties, Device dev)
        {
            foreach (XmlNode node in properties)
            {
                switch (node.Name)
                {
                    case "PrintingMechanizm":
                        dev.PrintingMechanizm = node.InnerText;
                        break;

                    case "ApplicationModuleMin":
                        // ApplicationModuleMin, ApplicationModuleMax and LineLength are converted
                        // with no empty check, so empty or non-numeric text throws
                        // FormatException, and a value beyond Int32 range throws
                        // OverflowException, out of getDevices.
                        dev.ApplicationModuleMin = Convert.ToInt32(node.InnerText);
                        break;

                    case "ApplicationModuleMax":
                        dev.ApplicationModuleMax = Convert.ToInt32(node.InnerText);
                        break;

                    case "LanguageVersion":
                        dev.LanguageVersion = node.InnerText;
                        break;

                    case "LineLength":
                        dev.LineLength = Convert.ToInt32(node.InnerText);
                        break;

                    case "ImageFileName":
                        string filename = node.InnerText;
                        dev.setImage(filename);
                        break;

                    case "Encoding":
                        dev.Encoding = node.InnerText;
                        break;

                    case "ModifiedPacketsFileName":
                        // From here on each case skips an empty element, so the device keeps its
                        // own value for that property instead of receiving an empty string.
                        if(node.InnerText!="")
                            dev.setListOfModifiedPackets(node.InnerText);
                        break;
                    case "OptionsConfigFilename":
                        if(node.InnerText!="")
                            dev.OptionsConfigFilename=node.InnerText;
                        break;
                    case "KeyboardFilename":
                        if(node.InnerText!="")
                            dev.KeyboardFilename=node.InnerText;
                        break;
                    case "GraphicLogoHeight":
                        if (node.InnerText != "")
                            dev.GraphicLogoHeight = Convert.ToInt32(node.InnerText);
                        break;
                    case "GraphicLogoWidth":
                        if (node.InnerText != "")
                            dev.GraphicLogoWidth = Convert.ToInt32(node.InnerText);
                        break;
                    case "RightsIndicesNotActive":
                        if(node.InnerText!="")
                            dev.RightsIndicesNotActive=node.InnerText;
                        break;
                    case "RightsFilename":
                        if(node.InnerText!="")
                            dev.RightsFilename=node.InnerText;
                        break;
                    case "KeyFunctinsIndicesNotActive":
                        if(node.InnerText!="")
                        {
                            string text = node.InnerText;
                            dev.KeyFunctionsNotActiveList=text;
                        }
                        break;
                    case "NumberOfUsers":
                        if(node.InnerText!="")
                        {
                            // These count values are stored as strings without parsing, so no
                            // numeric check happens here.
                            string value=node.InnerText;
                            dev.NumberOfUsers=value;
                        }
                        break;
                    case "NumberOfDepartments":
                        if(node.InnerText!="")
                        {
                            string value=node.InnerText;
                            dev.NumberOfDepartments=value;
                        }
                        break;
                    case "NumberOfRoles":
                        if(node.InnerText!="")
                        {
                            string value=node.InnerText;
                            dev.NumberOfRoles=value;
                        }
                        break;
                    case "NumberOfArticleDescriptions":
                        if(node.InnerText!="")
                        {
                            string value=node.InnerText;
                            dev.NumberOfArticleDescriptions=value;
                        }
                        break;
                    case "NumberOfDiscounts_Markups":
                        if(node.InnerText!="")
                        {
                            string value=node.InnerText;
                            dev.NumberOfDiscounts_Markups=value;
                        }
                        break;
                    case "NumberOfHaloTableItems":
                        if (node.InnerText != "")
                        {
                            dev.NumberOfHaloTableItems = node.InnerText;
                        }
                        break;
                    case "AdvertType":
                        if (node.InnerText != "")
                        {
                            dev.AdvertType = node.InnerText;
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Collects the id attribute of each direct Packet child of the device, in document order
        /// and keeping duplicates. Packet elements nested deeper, such as under Properties, are not
        /// seen, and a Packet without id throws NullReferenceException. For example &lt;Packet
        /// id="A"/&gt;&lt;Packet id="B"/&gt; gives ["A", "B"].
        /// </summary>
        private List<string> getListOfSupportedPackets(XmlNode deviceNode)
        {
            List<string> res = new List<string>();

            foreach (XmlNode node in deviceNode)
            {
                switch (node.Name)
                {
                    case "Packet":

                        string packetID = node.Attributes["id"].Value;

                        res.Add(packetID);
                        break;
                }
            }
            return res;
        }

        private Dictionary<string, DefaultDataForDeviceDef> GetListOfDefaultDataForPacket(XmlNode deviceNode)
        {
            Dictionary<string, DefaultDataForDeviceDef> res = new Dictionary<string, DefaultDataForDeviceDef>();
            foreach (XmlNode node in deviceNode)
            {
                // Contains, not a prefix test, decides the match, and Substring then drops the
                // first 14 characters (the length of DefaultPacket_) wherever the text sits:
                // DefaultPacket_31 gives key 31. Two children with the same name make
                // Dictionary.Add throw ArgumentException.
                if (node.Name.Contains("DefaultPacket_"))
                {
                    res.Add(node.Name.Substring("DefaultPacket_".Length), new DefaultDataForDeviceDef(node));
                }
            }
            // Returns null rather than an empty dictionary when nothing matched, so readers of
            // DefaultDataForDevice must test for null.
            if (res.Count == 0)
                return null;
            else
                return res;
        }
    }
}
