/*
 * Holds one record of seven values given to the constructor and exposes each through a property.
 * Each setter stores the value, then raises PropertyChanged with that property's name so bound
 * views can refresh. The constructor assigns the fields directly and raises no events.
 */
using System;
using System.ComponentModel;

namespace ComponentsLib.DesignUserControls
{
    class Department:INotifyPropertyChanged
    {
        #region Variables

        int action;
        int deptID;
        string name;
        string price;
        string ptu;
        string flags;
        int halo;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public Department(int action, int deptID, string name, string price, string ptu, string flags, int halo)
        {
            this.action = action;
            this.deptID = deptID;
            this.name = name;
            this.price = price;
            this.ptu = ptu;
            this.flags = flags;
            this.halo = halo;
        }

        #region Properties

        public int Action
        {
            get { return action; }

            set
            {
                action = value;
                NotifyPropertyChanged("Action");
            }
        }

        public int DeptID
        {
            get { return deptID; }

            set
            {
                deptID = value;
                NotifyPropertyChanged("DeptID");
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

        public string Price
        {
            get { return price; }

            set
            {
                price = value;
                NotifyPropertyChanged("Price");
            }
        }

        public string PTU
        {
            get { return ptu; }

            set
            {
                ptu = value;
                NotifyPropertyChanged("PTU");
            }
        }

        public string Flags
        {
            get { return flags; }

            set
            {
                flags = value;
                NotifyPropertyChanged("Flags");
            }
        }

        public int Halo
        {
            get { return halo; }

            set
            {
                halo = value;
                NotifyPropertyChanged("Halo");
            }
        }

        /// <summary>
        /// Raises the event only when it has subscribers. Setters call this even when the new value
        /// equals the old one, and the name passed must match the property name for a binding to
        /// pick it up.
        /// </summary>
        private void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
