/*
 * Holds a discount's index, integer type, string value and name as a plain mutable record, storing
 * each constructor argument unchanged and without validation.
 */
using System;

namespace ComponentsLib.DesignUserControls
{
    class Discount
    {
        private int index;
        private int type;
        private string value;
        private string name;

        public Discount(int index, int type, string value, string name)
        {
            this.index = index;
            this.type = type;
            this.value = value;
            this.name = name;
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        public int Type
        {
            get { return type; }
            set { type = value; }
        }
        public string Value
        {
            get { return value; }
            // The field shares its name with the setter's implicit value parameter, so this. is
            // required; without it the parameter would be assigned to itself and the field would
            // never change.
            set { this.value = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
