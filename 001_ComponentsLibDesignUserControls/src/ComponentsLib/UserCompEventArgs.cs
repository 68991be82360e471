/*
 * Event data carrying a single name string, set through the constructor and still writable
 * afterwards by any handler that receives it.
 */
using System;

namespace ComponentsLib
{
    public class UserCompEventArgs : EventArgs
    {
        private string name;

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public UserCompEventArgs(string name)
        {
            this.Name = name;
        }
    }
}
