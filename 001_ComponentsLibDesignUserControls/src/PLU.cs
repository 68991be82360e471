/*
 * Holds one PLU record as a set of fields, each exposed through a property whose setter stores the
 * value and then raises PropertyChanged with that property's name, so bound views can refresh.
 * Constructors write the backing fields directly and so raise no events. Instances sort by their
 * Tandem text, compared first by length and then by numeric value.
 */
using System;
using System.ComponentModel;

namespace ComponentsLib.DesignUserControls {
    class PLU : INotifyPropertyChanged, IComparable<PLU> {
        private int task;
        public int Task {
            get { return task; }
            // Every setter raises the event on each assignment, even when the new value equals the
            // old one.
            set { task = value; NotifyPropertyChanged("Task"); }
        }
        private string ean;
        public string Ean {
            get { return ean; }
            set { ean = value; NotifyPropertyChanged("Ean"); }
        }
        private int index;
        public int Index {
            get { return index; }
            set { index = value; NotifyPropertyChanged("Index"); }
        }
        private string name;
        public string Name {
            get { return name; }
            set { name = value; NotifyPropertyChanged("Name"); }
        }
        private string price;
        public string Price {
            get { return price; }
            set { price = value; NotifyPropertyChanged("Price"); }
        }
        private string ptu;
        public string Ptu {
            get { return ptu; }
            set { ptu = value; NotifyPropertyChanged("Ptu"); }
        }
        private int precision;
        public int Precision {
            get { return precision; }
            set { precision = value; NotifyPropertyChanged("Precision");  }
        }
        private int flags;
        public int Flags {
            get { return flags; }
            set { flags = value; NotifyPropertyChanged("Flags"); }
        }
        private int department;
        public int Department {
            get { return department; }
            set { department = value; NotifyPropertyChanged("Department"); }
        }
        private int halo;
        public int Halo {
            get { return halo; }
            set { halo = value; NotifyPropertyChanged("Halo"); }
        }
        private string tandem;
        public string Tandem {
            get { return tandem; }
            set { tandem = value; NotifyPropertyChanged("Tandem"); }
        }
        private int unit;
        public int Unit {
            get { return unit; }
            set { unit = value; NotifyPropertyChanged("Unit"); }
        }
        private string quantity;
        public string Quantity {
            get { return quantity; }
            set { quantity = value; NotifyPropertyChanged("Quantity"); }
        }
        private int keyCode;
        public int KeyCode {
            get { return keyCode; }
            set { keyCode = value; NotifyPropertyChanged("KeyCode"); }
        }
        private int discountIndex;
        public int DiscountIndex {
            get { return discountIndex; }
            set { discountIndex = value; NotifyPropertyChanged("DiscountIndex"); }
        }
        private int descriptionIndex;
        public int DescriptionIndex {
            get { return descriptionIndex; }
            set { descriptionIndex = value; NotifyPropertyChanged("DescriptionIndex"); }
        }

        /// <summary>
        /// Only discountIndex and descriptionIndex are left at their default of 0 here; every other
        /// field gets a starting value.
        /// </summary>
        public PLU() {
            task = 1;
            ean = "";
            index = -1;
            name = "";
            price = "";
            ptu = "A";
            precision = 0;
            flags = 24;
            department = 1;
            halo = 0;
            tandem = "";
            unit = 1;
            quantity = "0";
            keyCode = 0;
            // Going through the setter replaces the empty price set above with "0". No handler can
            // be attached while the constructor runs, so the event check finds null and nothing is
            // raised.
            Price = "0";
        }
        /// <summary>
        /// Values are stored as given, with no checks, and discountIndex and descriptionIndex stay
        /// 0.
        /// </summary>
        public PLU(int task, string ean, int index, string name, string price, string ptu, int precision, int flags,
                        int department, int halo, string tandem, int unit, string quantity, int keyCode) {
            this.task = task;
            this.ean = ean;
            this.index = index;
            this.name = name;
            this.price = price;
            this.ptu = ptu;
            this.precision = precision;
            this.flags = flags;
            this.department = department;
            this.halo = halo;
            this.tandem = tandem;
            this.unit = unit;
            this.quantity = quantity;
            this.keyCode = keyCode;
        }

        /// <summary>
        /// Runs the shorter constructor first, then fills in the two extra index fields.
        /// </summary>
        public PLU(int task, string ean, int index, string name, string price, string ptu, int precision, int flags,
                        int department, int halo, string tandem, int unit, string quantity, int keyCode,
                        int discountIndex, int descriptionIndex)
            : this(task, ean, index, name, price, ptu, precision, flags, department, halo, tandem, unit, quantity, keyCode) {
            this.discountIndex = discountIndex;
            this.descriptionIndex = descriptionIndex;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Orders by Tandem length first, so a shorter string sorts earlier whatever its digits.
        /// For example, "9" against "10" gives -1 from the length test alone, while "07" against
        /// "10" has equal lengths and compares 7 with 10. A null Tandem on either side throws
        /// NullReferenceException.
        /// </summary>
        public int CompareTo(PLU other) {
            if (tandem.Length < other.tandem.Length) return -1;
            else if (tandem.Length == other.tandem.Length) {
                // Two empty strings skip this and compare equal. Equal-length non-empty values
                // must parse as Int32, or Parse throws FormatException, or OverflowException when
                // the value is out of range.
                if (tandem.Length != 0) return Int32.Parse(tandem).CompareTo(Int32.Parse(other.tandem));
                return 0;
            }
            return 1;
        }

        private void NotifyPropertyChanged(String name) {
            // With no subscribers the delegate is null, so this check keeps the setters from
            // throwing.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

    }
}
