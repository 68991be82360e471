/*
 * Describes one field of a packet as a set of mostly string settings, plus an optional array of
 * VirtualField entries that point back to it. Only the eight string properties from Id to
 * Description raise PropertyChanged, through NotifyPropertyChanged, when they are set. All other
 * settings change without any notification. Copy builds a new instance from the current values,
 * but it carries over only part of the state.
 */
#region

using System.ComponentModel;

#endregion

namespace ServiceApp {
    public class PacketField : INotifyPropertyChanged {
        /// <summary>
        /// Stays null until a handler subscribes, and is raised only by the setters of Id, Name,
        /// Type, Length, Value, Separator, Flags and Description.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private bool orderBy = false;

        private string id;
        private string name;
        private string alternativeName;
        private string type;
        private string length;
        private string value;
        private string separator;
        private string flags;
        private string description;
        private bool isKey;

        private string dBVirtualFieldConverter;
        private string[] readOnlyIfValueOnList;
        private string inpExpName;

        /// <summary>
        /// Starts null and is never created here, so readers must allow for a field that has no
        /// virtual fields.
        /// </summary>
        private VirtualField[] virtualFields = null;

        private int programmingValue = 0;

        public string InpExpName {
            get { return inpExpName; }
            set { inpExpName = value; }
        }

        public string[] ReadOnlyIfValueOnList {
            get { return readOnlyIfValueOnList; }
            set { readOnlyIfValueOnList = value; }
        }

        public string DBVirtualFieldConverter {
            get { return dBVirtualFieldConverter; }
            set { dBVirtualFieldConverter = value; }
        }

        public VirtualField[] VirtualFields {
            get { return virtualFields; }
            set { virtualFields = value; }
        }

        public PacketField() {}

        /// <summary>
        /// Returns Name, which is null until a name is set.
        /// </summary>
        public override string ToString() {
            return Name;
        }

        public bool OrderBy {
            get { return orderBy; }
            set { orderBy = value; }
        }

        public int ProgrammingValue {
            get { return programmingValue; }
            set { programmingValue = value; }
        }

        public string AlternativeName {
            get { return alternativeName; }
            set { alternativeName = value; }
        }

        public string Id {
            get { return id; }
            set {
                id = value;
                NotifyPropertyChanged("Id");
            }
        }

        public bool IsKey {
            get { return isKey; }
            set { isKey = value; }
        }

        public string Name {
            get { return name; }
            set {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public string Type {
            get { return type; }
            set {
                type = value;
                NotifyPropertyChanged("Type");
            }
        }

        public string Length {
            get { return length; }
            set {
                length = value;
                NotifyPropertyChanged("Length");
            }
        }

        public string Value {
            get { return value; }
            set {
                // The this prefix is required because a bare value here means the setter's
                // incoming argument, not the field.
                this.value = value;
                NotifyPropertyChanged("Value");
            }
        }

        public string Separator {
            get { return separator; }
            set {
                separator = value;
                NotifyPropertyChanged("Separator");
            }
        }

        public string Flags {
            get { return flags; }
            set {
                flags = value;
                NotifyPropertyChanged("Flags");
            }
        }

        public string Description {
            get { return description; }
            set {
                description = value;
                NotifyPropertyChanged("Description");
            }
        }

        private void NotifyPropertyChanged(string name) {
            // Without subscribers the event is null, and invoking it would throw a
            // NullReferenceException, so the call is guarded.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The notifying properties go through their setters, but the new object has no subscribers
        /// yet, so no event fires. OrderBy, ProgrammingValue, AlternativeName, IsKey and
        /// DBVirtualFieldConverter are not copied and keep their defaults, false, 0 and null.
        /// </summary>
        public PacketField Copy() {
            var f = new PacketField();

            f.Description = Description;
            f.Flags = Flags;
            f.Id = Id;
            f.Length = Length;
            f.Name = Name;
            f.Separator = Separator;
            f.Type = Type;
            f.Value = Value;
            // Both arrays are assigned by reference, so the copy shares the same array objects and
            // the same VirtualField instances. Those instances still have Parent set to the
            // original field, not to the copy.
            f.virtualFields = virtualFields;
            f.readOnlyIfValueOnList = readOnlyIfValueOnList;
            f.inpExpName = inpExpName;

            return f;
        }
    }
}
