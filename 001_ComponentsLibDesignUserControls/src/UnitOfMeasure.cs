/*
 * Holds an index and a name whose setters store the value and then raise PropertyChanged with the
 * property's name, so bound views can refresh.
 */
using System.ComponentModel;

namespace ComponentsLib.DesignUserControls
{
    class UnitOfMeasure : INotifyPropertyChanged
    {
        private int index;
        private string name;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns the fields directly, so building a unit raises no change events.
        /// </summary>
        public UnitOfMeasure(int index, string name)
        {
            this.index = index;
            this.name = name;

        }
        public UnitOfMeasure()
        {
            // Goes through the setters, but no handler can be attached yet, so nothing is raised;
            // the defaults are -1 and an empty string.
            Index = -1;
            Name = "";
        }
        public int Index
        {
            get { return index; }
            set
            {
                // The event is raised even when the new value equals the old one, since the setter
                // never compares them.
                index = value;
                NotifyPropertyChanged("Index");
            }
        }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
