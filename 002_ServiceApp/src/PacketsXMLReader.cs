/*
 * Loads a packet definition XML file from the application's data folder and turns each packet
 * element into a Packet with its PacketField entries. Either constructor only loads the document.
 * Parsing happens on each call to getListOfPackets or getPacketsDictionary, and both run
 * processPacketNodes over every packet element in the document. That method clears and refills the
 * shared list and dictionary, so both getters return the same two collection instances and every
 * call rebuilds what an earlier caller received. Descriptions are chosen by matching a lang
 * attribute against the Language setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;

namespace ServiceApp
{
    class PacketsXMLReader
    {
        /// <summary>
        /// Parsed once per constructor; the getters read it again on every call instead of keeping
        /// earlier results.
        /// </summary>
        private XmlDocument packetsDocument;
        /// <summary>
        /// Filled together by processPacketNodes. The list keeps every packet in document order,
        /// and the dictionary keeps only those whose frame type is not Printer.
        /// </summary>
        private List<Packet> packetList;
        private Dictionary<string, Packet> packetsDictionary;

        /// <summary>
        /// Read for each description element, so a language change in settings takes effect on the
        /// next parse.
        /// </summary>
        ServiceApp.Properties.Settings AppSettings = ServiceApp.Properties.Settings.Default;
        
        public PacketsXMLReader()
        {
            packetsDocument = new XmlDocument();
            packetList = new List<Packet>();
            packetsDictionary = new Dictionary<string, Packet>();
            // The path is joined with backslashes under Application.StartupPath. Load throws if
            // the file is missing or not well-formed XML, so no reader is built without a loaded
            // document.
            string fullpath = Application.StartupPath + @"\" + TypesLib.GlobalSettings.DATA_FOLDER + @"\" + TypesLib.GlobalSettings.XML_PACKETS_FILENAME;

            packetsDocument.Load(fullpath);
        }
        public PacketsXMLReader(string fileName)
        {
            packetsDocument = new XmlDocument();
            packetList = new List<Packet>();
            packetsDictionary = new Dictionary<string, Packet>();
            // Same path rule as the default constructor, with the caller's file name in place of
            // the configured packet file name, appended as given.
            string fullpath = Application.StartupPath + @"\" + TypesLib.GlobalSettings.DATA_FOLDER + @"\" + fileName;

            packetsDocument.Load(fullpath);
        }
        public List<Packet> getListOfPackets()
        {
            // do xmlsource musi być przypisany plik xml przez konstruktor
            XmlNodeList packetNodes = packetsDocument.GetElementsByTagName("packet");
            // GetElementsByTagName above matches packet elements at any depth. The call below
            // rebuilds both collections before the list is returned.
            processPacketNodes(packetNodes);
            return packetList;
        }

        public Dictionary<string, Packet> getPacketsDictionary()
        {
            XmlNodeList packetNodes = packetsDocument.GetElementsByTagName("packet");
            // This also rebuilds the list; the dictionary keys are formed at the end of
            // processPacketNodes.
            processPacketNodes(packetNodes);
            return packetsDictionary;
        }

        /// <summary>
        /// Walks the direct children of each packet element by exact, case-sensitive tag name and
        /// copies them into a new Packet. Unknown packet-level tags are ignored, while an unknown
        /// tag inside a field shows a message box and parsing continues. Missing required
        /// attributes surface as NullReferenceException and bad numbers as FormatException, which
        /// end the parse with the collections partly filled.
        /// </summary>
        private void processPacketNodes(XmlNodeList packetNodes)
        {
            // Clearing first stops repeated calls from adding duplicates and from colliding with
            // dictionary keys left over from a previous parse.
            packetList.Clear();
            packetsDictionary.Clear();

            Packet p;
            foreach(XmlNode node in packetNodes)//all packets
            {
                p = new Packet();                

                foreach (XmlNode packetParamNode in node.ChildNodes)//packet parameters/ fields
                {
                    switch (packetParamNode.Name)
                    {
                        case "description":
                            {
                                // Every description element needs a lang attribute. The setting is
                                // lower-cased but the attribute is not, so lang must be written in
                                // lower case. When no description matches, PacketDescription is
                                // not assigned; with several matches the last one wins.
                                if (packetParamNode.Attributes["lang"].Value == AppSettings.Language.ToLower())
                                {
                                    p.PacketDescription = packetParamNode.InnerText;
                                }
                            } break;
                        case "packetID":
                            {
                                p.setPacketIdentifier(packetParamNode.InnerText);
                            } break;
                        case "packetName":
                            {
                                p.setPacketName(packetParamNode.InnerText);
                            } break;
                        case "packetType":
                            {
                                p.PacketType = packetParamNode.InnerText;
                            } break;
                        case "frameIDType":
                            {
                                p.FrameIDType = packetParamNode.InnerText;
                            } break;
                        case "startPacket":
                            {
                                p.StartPacket = packetParamNode.InnerText;
                            } break;
                        case "ProgramMarker":
                            {
                                // int.Parse throws FormatException on empty or non-numeric text,
                                // which stops the whole parse.
                                p.ProgramMarker = int.Parse(packetParamNode.InnerText);
                            } break;
                        case "toDoAfterThis":
                            {
                                p.ToDoAfterThis = packetParamNode.InnerText;
                            } break;
                        case "specialPacketType":
                            {
                                // Same parse rule as ProgramMarker.
                                p.SpecialPacketType = int.Parse(packetParamNode.InnerText);
                            } break;
                        case "expImpFileModel":
                            {
                                p.InpExp_Model = packetParamNode.InnerText;
                                // dataSectionName is optional; without it InpExp_dataSectionName
                                // is left unassigned.
                                if (packetParamNode.Attributes["dataSectionName"] != null)
                                {
                                    p.InpExp_dataSectionName = packetParamNode.Attributes["dataSectionName"].Value;
                                }
                            } break;
                        case "dbTablename":
                            {
                                // singleRow selects the table mode. A value of 1 means single row
                                // without clearing. A value of 2 sets ClearTable only and leaves
                                // SingleRowTable unassigned. Any other value, or no attribute,
                                // sets both to false.
                                if (packetParamNode.Attributes["singleRow"] != null)
                                {
                                    if (packetParamNode.Attributes["singleRow"].Value == "1")
                                    {
                                        p.SingleRowTable = true;
                                        p.ClearTable = false;
                                    }
                                    else if (packetParamNode.Attributes["singleRow"].Value == "2")
                                        p.ClearTable = true;
                                    else
                                    {
                                        p.SingleRowTable = false;
                                        p.ClearTable = false;
                                    }
                                }
                                else
                                {
                                    p.SingleRowTable = false;
                                    p.ClearTable = false;
                                }
                                // Only the exact value 1 enables this; any other value or no
                                // attribute gives false.
                                if ( packetParamNode.Attributes["inDeviceTableRowsAsOneData"] != null)
                                {
                                    if (packetParamNode.Attributes["inDeviceTableRowsAsOneData"].Value == "1")
                                        p.InDeviceTableRowsAsOneData = true;
                                    else
                                        p.InDeviceTableRowsAsOneData = false;
                                }
                                else{
                                    p.InDeviceTableRowsAsOneData = false;
                                }
                                // Unlike the flags above, OverwriteData is left unassigned when
                                // the attribute is absent.
                                if (packetParamNode.Attributes["overwriteData"] != null)
                                {
                                    if (packetParamNode.Attributes["overwriteData"].Value == "1")
                                        p.OverwriteData = true;
                                    else
                                        p.OverwriteData = false;
                                }
                                // The element text itself is the table name, read after its
                                // attributes.
                                p.DbTablename = packetParamNode.InnerText;
                            } break;
                        case "fields":
                            {
                                // Only children named field are read; other elements here are
                                // skipped.
                                foreach (XmlNode xpf in packetParamNode.ChildNodes)
                                {
                                    switch (xpf.Name)
                                    {
                                        case "field":
                                            {
                                                PacketField pf = new PacketField();
                                                // These eight attributes are required. A missing one
                                                // makes the attribute indexer return null, and
                                                // reading Value then throws.
                                                pf.Id = xpf.Attributes["id"].Value;
                                                pf.Name = xpf.Attributes["name"].Value;
                                                pf.Type = xpf.Attributes["type"].Value;
                                                pf.Length = xpf.Attributes["length"].Value;
                                                pf.Value = xpf.Attributes["value"].Value;
                                                pf.Separator = xpf.Attributes["separator"].Value;
                                                pf.Flags = xpf.Attributes["flags"].Value;
                                                // Only the exact text 0 means not a key; 1, true or
                                                // any other text marks the field as a key.
                                                if (xpf.Attributes["isKey"].Value == "0") pf.IsKey = false;
                                                else pf.IsKey = true;
                                                // For programmingValue and orderBy only presence
                                                // counts and the values are not read, so
                                                // programmingValue="0" still sets 1.
                                                if (xpf.Attributes["programmingValue"] != null) pf.ProgrammingValue = 1;
                                                if (xpf.Attributes["orderBy"] != null) pf.OrderBy = true;
                                                // When absent, the converter name becomes an empty
                                                // string but inpExpName becomes null, so the two
                                                // absent cases differ.
                                                if (xpf.Attributes["virtualFieldsConverter"] != null) pf.DBVirtualFieldConverter = xpf.Attributes["virtualFieldsConverter"].Value;
                                                else pf.DBVirtualFieldConverter = "";
                                                if (xpf.Attributes["inpExpName"] != null) pf.InpExpName = xpf.Attributes["inpExpName"].Value;
                                                else pf.InpExpName = null;
                                                // Both lists stay null until a matching child
                                                // appears, so VirtualFields and
                                                // ReadOnlyIfValueOnList are assigned only for fields
                                                // that have such children.
                                                List<VirtualField> virtualFieldList = null;
                                                List<string> readOnlyIfValueOnList = null;
                                                // Child node names are matched exactly. An XML
                                                // comment node is named #comment and so reaches the
                                                // default case.
                                                foreach (XmlNode xpfChild in xpf.ChildNodes)
                                                {
                                                    switch (xpfChild.Name)
                                                    {
                                                        case "description":
                                                            {
                                                                if (xpfChild.Attributes["lang"].Value == AppSettings.Language.ToLower())
                                                                {
                                                                    pf.Description = xpfChild.InnerText;
                                                                }
                                                            } break;
                                                        case "fieldName":
                                                            {
                                                                string al = xpfChild.InnerText;
                                                                pf.AlternativeName = al;
                                                            } break;
                                                        case "dbvirtualfield":
                                                            {
                                                                if (virtualFieldList == null) virtualFieldList = new List<VirtualField>();
                                                                // VirtualField receives the field itself along with
                                                                // the element's attributes, before the field is
                                                                // added to the packet.
                                                                virtualFieldList.Add(new VirtualField(xpfChild.Attributes,pf));
                                                            } break;
                                                        case "readonly":
                                                            {
                                                                if (readOnlyIfValueOnList == null) readOnlyIfValueOnList = new List<string>();
                                                                // Each readonly element must have an if_value
                                                                // attribute; the collected values keep document
                                                                // order.
                                                                readOnlyIfValueOnList.Add(xpfChild.Attributes["if_value"].Value);
                                                            } break;
                                                        // Shows a modal message box for each unknown tag,
                                                        // which blocks until dismissed, then continues with
                                                        // the next child.
                                                        default: System.Windows.Forms.MessageBox.Show("Unknown Tag: " + xpfChild.Name); break;
                                                    }

                                                }
                                                if (virtualFieldList != null) pf.VirtualFields = virtualFieldList.ToArray();
                                                if (readOnlyIfValueOnList != null) pf.ReadOnlyIfValueOnList = readOnlyIfValueOnList.ToArray();
                                                p.addField(pf);
                                            } break;
                                        default: break;
                                    };
                                }
                            } break;
                        default: break;
                    };
                }
                // Every packet goes into the list, including ones later left out of the
                // dictionary.
                packetList.Add(p);
                string id = p.PacketID;
                // A packet named _default gets an underscore after its ID so it can share an ID
                // with another packet. For example, ID A1 named _default is keyed A1_.
                if (p.PacketName=="_default") id+="_";
                // Printer frame packets stop here, after being listed.
                if (p.FrameIDType=="Printer") continue;
                 // Dictionary.Add throws ArgumentException when two packets produce the same key,
                 // which ends the parse.
                 packetsDictionary.Add(id, p);
            }
        }
    }
}
