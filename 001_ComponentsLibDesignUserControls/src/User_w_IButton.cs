/*
 * Holds one user's data, including an iButton ID, as a bindable item. Each property setter raises
 * PropertyChanged with that property's name, so a bound grid or list can refresh the changed
 * value.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using TypesLib;

namespace ComponentsLib.DesignUserControls
{
    class User_w_IButton : INotifyPropertyChanged
    {
        int task;
        int code;
        string name;
        string password;
        int role;
        int rightsGranted;
        int rightsTakenAway;
        string ibuttonID;

        /// <summary>
        /// Fills the fields directly, so construction raises no change notifications.
        /// </summary>
        public User_w_IButton(int task, int code, string name, string password,
                                                   int role, int rightsGranted, int rightsTakenAway, string buttonID)
        {
            this.task = task;
            this.code = code;
            this.name = name;
            this.password = password;
            this.role = role;
            this.rightsGranted = rightsGranted;
            this.rightsTakenAway = rightsTakenAway;
            this.ibuttonID = buttonID;
        }

        /// <summary>
        /// Bound controls subscribe here; the argument names the changed property exactly as
        /// declared, such as "IButtonID".
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters do not compare the old and new values, so assigning the same value still
        /// notifies.
        /// </summary>
        public int Task
        {
            get { return task; }
            set
            {
                task = value;
                NotifyPropertyChanged("Task");
            }
        }

        public int Code
        {
            get { return code; }
            set
            {
                code = value;
                NotifyPropertyChanged("Code");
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

        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                NotifyPropertyChanged("Password");
            }
        }

        public int Role
        {
            get { return role; }
            set
            {
                role = value;
                NotifyPropertyChanged("Role");
            }
        }

        public int RightsGranted
        {
            get { return rightsGranted; }
            set
            {
                rightsGranted = value;
                NotifyPropertyChanged("RightsGranted");
            }
        }

        public int RightsTakenAway
        {
            get { return rightsTakenAway; }
            set
            {
                rightsTakenAway = value;
                NotifyPropertyChanged("RightsTakenAway");
            }
        }

        public string IButtonID
        {
            get { return ibuttonID; }
            set
            {
                ibuttonID = value;
                NotifyPropertyChanged("IButtonID");
            }
        }

        /// <summary>
        /// With no subscribers, the new value is stored and no event is raised.
        /// </summary>
        private void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

}
