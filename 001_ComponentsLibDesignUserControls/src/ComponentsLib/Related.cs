/*
 * Holds an index, a number and a name and raises PropertyChanged from each setter after the field
 * is assigned, so bound views see the new value; it fires even if the value is unchanged.
 */
using System.ComponentModel;

namespace ComponentsLib
{
    class Related : INotifyPropertyChanged
    {
        private int numer;
        private int indeks;
        private string name;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writes the fields directly, bypassing the setters, so construction raises no
        /// PropertyChanged.
        /// </summary>
        public Related(int index, int numer, string name)
        {
            indeks = index;
            this.numer = numer;
            this.name = name;
        }

        public int Indeks
        {
            get
            {
                return indeks;
            }
            set
            {
                indeks = value;
                NotifyPropertyChanged("Indeks");
            }
        }

        public int Numer
        {
            get
            {
                return numer;
            }
            set
            {
                numer = value;
                NotifyPropertyChanged("Numer");
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private void NotifyPropertyChanged(string name)
        {
            // Raising is skipped when no handler is subscribed; the name passed must match the
            // property name exactly.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
