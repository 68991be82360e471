using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using TypesLib;

namespace ServiceApp
{
    /// <summary>
    /// Writes the rows a report reads from the device into an XML file in the database folder's
    /// "report" folder, where MainWindow copies the XSLT templates. The file names the menu item's
    /// template, so the report view shows it transformed.
    /// </summary>
    public class ReceivedPacketsToXmlConverter
    {
        private Dictionary<string, Packet> packets;
        private string reportPath;
        private XmlWriter writer;
        private bool groupOpen = false;

        public ReceivedPacketsToXmlConverter(string reportXsltName, string title, Dictionary<string, Packet> packets, string start, string stop)
        {
            this.packets = packets;

            // The same folder MainWindow.dirToSaveDB fills with the templates.
            string dbFolder = Properties.Settings.Default.DBPath;
            if (dbFolder == "")
                dbFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "NSerwis bazy");
            string reportFolder = Path.Combine(dbFolder, "report");
            Directory.CreateDirectory(reportFolder);
            reportPath = Path.Combine(reportFolder, "report.xml");

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            writer = XmlWriter.Create(reportPath, settings);
            writer.WriteStartDocument();
            writer.WriteProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + Path.ChangeExtension(reportXsltName, ".xslt") + "\"");
            writer.WriteStartElement("report");
            writer.WriteAttributeString("title", title);
            writer.WriteAttributeString("start", start);
            writer.WriteAttributeString("stop", stop);
        }

        /// <summary>
        /// Adds one row. newPacketGroup starts a new group, headed by the row's packet; the end of
        /// the data comes as a null row and adds nothing.
        /// </summary>
        public void appendToReport(bool newPacketGroup, DataCollection row, int level)
        {
            if (row == null)
                return;

            Packet packet = null;
            if (row.DataCollectionName != null)
                packets.TryGetValue(row.DataCollectionName, out packet);

            if (newPacketGroup || !groupOpen)
            {
                if (groupOpen)
                    writer.WriteEndElement();
                writer.WriteStartElement("group");
                writer.WriteAttributeString("packet", row.DataCollectionName);
                writer.WriteAttributeString("description", packet != null ? packet.PacketDescription : row.DataCollectionName);
                groupOpen = true;
            }

            writer.WriteStartElement("row");
            writer.WriteAttributeString("level", level.ToString());
            for (int i = 0; i < row.Count; i++)
            {
                DataCollection.DataField field = row.Get(i);
                PacketField fieldDef = packet != null ? packet.FindPacketFieldByName(field.Name) : null;
                writer.WriteStartElement("field");
                writer.WriteAttributeString("name", field.Name);
                writer.WriteAttributeString("label", fieldDef != null && !string.IsNullOrEmpty(fieldDef.Description) ? fieldDef.Description : field.Name);
                writer.WriteString(field.IsDbNull ? "" : Convert.ToString(field.Value));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Closes the report file and returns its absolute path.
        /// </summary>
        public string finalizeAndGetReportPath()
        {
            writer.WriteEndDocument();
            writer.Close();
            return Path.GetFullPath(reportPath);
        }
    }
}
