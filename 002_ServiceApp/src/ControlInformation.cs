/*
 * Pairs a Windows Forms control with its position, size, name, text, description and connected
 * field, or, through the one-argument constructor, with only the control and NewFormModel set to
 * true. Only the control, the name and the connected field can be read from outside.
 */
using System.Windows.Forms;

namespace ServiceApp
{
    class ControlInformation
    {
        int x;
        int y;
        int width;
        int height;
        string name;
        string text;
        string description;
        string connectionWithField;
        Control control;

        public bool NewFormModel = false;

        public ControlInformation(Control control, int x, int y, int width, int height, string name, string text, string description, string connectionWithField)
        {
            this.control = control;
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;

            this.name = name;
            this.text = text;
            this.description = description;
            this.connectionWithField = connectionWithField;
        }

        /// <summary>
        /// Leaves every coordinate at zero and every string null, so Name and ConnectionWithField
        /// return null for objects built here.
        /// </summary>
        public ControlInformation(Control control)
        {
            NewFormModel = true;
            this.control = control;
        }

        public Control Control
        {
            get
            {
                return control;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string ConnectionWithField
        {
            get
            {
                return connectionWithField;
            }
        }
    }
}
