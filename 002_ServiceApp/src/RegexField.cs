/*
 * Holds the validation rule for one named input control. A type keyword and maximum length produce
 * a regular expression from GetRegex and a fixed error message built once in the constructor. The
 * connected label is where that message is shown.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ServiceApp
{
    class RegexField
    {
        private string type;
        private string length;
        private string controlName;
        private string errorMessage;
        private Label connectedLabel;
        
        public RegexField(string controlName, string type, string length, Label connectedLabel)
        {
            this.controlName = controlName;
            this.type = type;
            this.length = length;
            this.connectedLabel = connectedLabel;
            generatePossibleErrorMessage();
        }

        public Label ConnectedLabel
        {
            get {
                return connectedLabel;
            }
        }

        private void generatePossibleErrorMessage()
        {
            StringBuilder tmp = new StringBuilder();
            // Type keywords are matched exactly; unknown types such as tax get an empty message.
            switch (type)
            {
                case "str": tmp.Append("String of max length: " + length + " allowed"); break;
                case "char": tmp.Append("Only " + length + " char allowed"); break;
                case "int": tmp.Append("Int of max length: " + length + " allowed"); break;
                case "curr": tmp.Append("Only currency format allowed"); break;
                case "date": tmp.Append("Date format: YYYY-MM-DD"); break;
                case "time": tmp.Append("Time format: HH:MM"); break;
                case "datetime": tmp.Append("DateTime format: YYYY-MM-DD HH:MM"); break;
                case "bool": tmp.Append("Bool format: 0, 1 true, false"); break;
                case "float": tmp.Append("Float format expected"); break;
                default: tmp.Append(""); break;
            }

            errorMessage = tmp.ToString();
        }

        public string ControlName
        {
            get { return controlName; }
        }

        /// <summary>
        /// The length string is inserted into the pattern unchanged, so it must be a non-negative
        /// integer. For int with length 5 the result is ^[0-9]{0,5}$, which also accepts the empty
        /// string. Types without a case, including datetime, return null.
        /// </summary>
        public string GetRegex() 
        {
            string regex="";
            switch (type)
            {
                case "int": regex = "^[0-9]{0," + length + "}$"; break;
                // Here length counts repetitions, not characters. With length 2, the text 12,3
                // matches as 1 then 2,3, so comma forms can exceed the length in characters.
                case "curr": regex = "^([0-9]|([0-9]\\,[0-9])){1," + length + "}$"; break;
                case "str": regex = "^.{0," + length + "}$"; break;
                case "char": regex = "^.{0," + length + "}$"; break;
                // Accepts years 1000 to 2999 and days up to 31 for any month.
                case "date": regex = "^[1-2][0-9]{3}\\-((0[1-9])|(1[0-2]))\\-((0[1-9])|([1-2][0-9])|(3[0-1]))$"; break;
                case "time": regex = "^((0[0-9])|(1[0-9])|(2[0-3])):[0-5][0-9]$"; break;
                case "bool": regex = "^(([0-1]{1})|(false)|(true))$"; break;
                case "float": regex = "^([0-9]|([0-9]\\,[0-9])){1," + length + "}$"; break;
                case "tax": regex = "^([0-9]|([0-9]\\,[0-9])){1," + length + "}$"; break;
                default : return null;
            }
            return regex; 
        }

        public string ErrorMessage
        {
            get { return errorMessage;}
        }
    }
}
