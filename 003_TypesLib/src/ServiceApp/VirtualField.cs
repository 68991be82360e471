/*
 * Holds one virtual field built from an XML element's attributes. It keeps a back reference to the
 * PacketField that owns it.
 */
#region

using System.Xml;

#endregion

namespace ServiceApp {
    public class VirtualField {
        // parent field
        private PacketField parent;

        private string name;
        private string type;
        private string flags;
        private string group;
        private bool groupAsPrimaryKey;

        /// <summary>
        /// The name, type and flags attributes are required, because the indexer returns null for a
        /// missing attribute and reading Value then throws a NullReferenceException. A missing
        /// group attribute becomes an empty string.
        /// </summary>
        public VirtualField(XmlAttributeCollection xmlAttributeCollection, PacketField parent) {
            name = xmlAttributeCollection["name"].Value;
            type = xmlAttributeCollection["type"].Value;
            flags = xmlAttributeCollection["flags"].Value;
            group = xmlAttributeCollection["group"] != null ? xmlAttributeCollection["group"].Value : "";
            // Any isKey value other than exactly "0" counts as true, so "1", "true" and even ""
            // give true. A missing isKey attribute gives false.
            groupAsPrimaryKey = xmlAttributeCollection["isKey"] != null && xmlAttributeCollection["isKey"].Value != "0";

            this.parent = parent;
        }

        public PacketField Parent {
            get { return parent; }
            set { parent = value; }
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public string Type {
            get { return type; }
            set { type = value; }
        }

        public string Flags {
            get { return flags; }
            set { flags = value; }
        }

        public string Group {
            get { return group; }
            set { group = value; }
        }

        public bool GroupAsPrimaryKey {
            get { return groupAsPrimaryKey; }
            set { groupAsPrimaryKey = value; }
        }
    }
}
