/*
 * Builds Windows Forms user controls from an XML form description and places them on a given
 * panel. generateControls reads each child element of the form node and creates the user control
 * type of the same name from the assembly holding SuperUserCtrl. It then applies layout attributes
 * and property values through reflection and records a ControlInformation entry for each control.
 * textBox_TextChanged checks a text box against the RegexField registered under the same control
 * name and writes the result into that field's label.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Drawing;
using System.Collections.Generic;
using ComponentsLib;
using ComponentsLib.DesignUserControls;
using System.Text.RegularExpressions;

namespace ServiceApp
{
    class XmlToWinFormConverter
    {
        const string USER_CONTROLS_NAMESPACE = "ComponentsLib.DesignUserControls";
        const string REPORT_USER_CONTROLS_NAMESPACE = "ComponentsLib.DesignUserControls.ReportUCs";
        private XmlNode xmlFormNode;
        private Control formPanel;
        private Packet packet;
        /// <summary>
        /// Searched by control name in textBox_TextChanged; the first entry with a matching name
        /// wins.
        /// </summary>
        private List<RegexField> regexFieldConnectionList;
        private List<ControlInformation> controls;
        private bool reportUsed;


        public XmlToWinFormConverter(XmlNode formNode, Control formPanel, Packet packetAssociatedWithForm, bool reportUsed)
        {
            xmlFormNode = formNode;
            this.formPanel = formPanel;
            this.packet = packetAssociatedWithForm;
            this.regexFieldConnectionList = new List<RegexField>();
            this.reportUsed = reportUsed;
        }

        /// <summary>
        /// Each call starts a new controls list but adds to formPanel without removing controls
        /// added earlier.
        /// </summary>
        public List<ControlInformation> generateControls()
        {
            controls = new List<ControlInformation>();
            int x, y;
            string connectionWithField;
            ControlInformation cInfo;

            foreach (XmlNode componentNode in xmlFormNode.ChildNodes)
            {
                Type userControlType = typeof(SuperUserCtrl);
                Assembly uctrlAssembly = userControlType.Assembly;
                AssemblyName asn = userControlType.Assembly.GetName();

                // The element name must match a class name exactly. ReportUCs is tried only when
                // the main namespace has no such type; if neither has it, CreateInstance receives
                // null and throws.
                Type control = uctrlAssembly.GetType(USER_CONTROLS_NAMESPACE + "." + componentNode.Name);
                if(control==null)
                    control = uctrlAssembly.GetType(REPORT_USER_CONTROLS_NAMESPACE + "." + componentNode.Name);

                // The type needs a public parameterless constructor and must derive from
                // SuperUserCtrl, or the cast throws InvalidCastException.
                SuperUserCtrl uc = (SuperUserCtrl)Activator.CreateInstance(control);

                // All seven attributes x, y, width, height, name, text and connectionWithField are
                // required. A missing one throws when Value is read, and non-numeric sizes throw
                // FormatException.
                x = Convert.ToInt32(componentNode.Attributes["x"].Value);
                y = Convert.ToInt32(componentNode.Attributes["y"].Value);
                uc.Location = new Point(x, y);
                uc.Width = Convert.ToInt32(componentNode.Attributes["width"].Value);
                uc.Height = Convert.ToInt32(componentNode.Attributes["height"].Value);
                uc.Name = componentNode.Attributes["name"].Value;
                uc.Text = componentNode.Attributes["text"].Value;

                connectionWithField = componentNode.Attributes["connectionWithField"].Value;
                uc.ConnectionWithField = connectionWithField;


                // The first child node of the component holds the property list. Each of its
                // children names a public property by element name and gives the value as text. A
                // component with no child nodes throws here.
                foreach (XmlNode propertyNode in componentNode.ChildNodes[0].ChildNodes)
                {
                    string propName = propertyNode.Name;
                    string propVaule = propertyNode.InnerText;
                    // Only int, string and Font properties can be set. An unknown property name or
                    // any other type throws and stops building the form, leaving earlier controls
                    // on the panel.
                    if (uc.GetType().GetProperty(propName) != null)
                    {
                        object value = null;

                        if (uc.GetType().GetProperty(propName).PropertyType == typeof(int))
                        {
                            value = Convert.ToInt32(propVaule);
                        }
                        else if (uc.GetType().GetProperty(propName).PropertyType == typeof(string))
                        {
                            value = propVaule;
                        }
                        else if (uc.GetType().GetProperty(propName).PropertyType == typeof(System.Drawing.Font))
                        {
                            value = FontBuilder.FromString(propVaule);

                        }                        
                        else
                        {
                            throw new Exception("Unknown property type");
                        }

                        uc.GetType().GetProperty(propName).SetValue(uc, value, null);
                    }
                    else
                    {
                        throw new Exception("Unknown property name");
                    }
                }


                
                formPanel.Controls.Add(uc);
                // Values are read back from the control after all properties are set, so property
                // elements that change size or text are reflected here.
                cInfo = new ControlInformation(uc, uc.X, uc.Y, uc.Width, uc.Height, uc.Name, uc.Text, uc.Description, uc.ConnectionWithField);

                controls.Add(cInfo);
            }

            return controls;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            Regex regexToValidate = null;
            string controlName = ((TextBox)sender).Name;            
            RegexField correspondingRegexCap=null;
            
            for (int i = 0; i < regexFieldConnectionList.Count; i++)
            {
                if(regexFieldConnectionList[i].ControlName == controlName)
                {
                    correspondingRegexCap = regexFieldConnectionList[i];
                    break;
                }
            }

            // A control with no registered RegexField is left untouched; one whose type gives no
            // pattern always has its label cleared.
            if (correspondingRegexCap != null)
            {
                string regex = correspondingRegexCap.GetRegex();
                if (regex != null)
                {
                    regexToValidate = new Regex(regex);
                }
            }
            else
            {
                return;
            }
            


            // Empty text never shows an error. For example, with an int rule of length 3, typing
            // 1234 shows Int of max length: 3 allowed, and deleting back to 123 clears it.
            if (regexToValidate != null && !regexToValidate.IsMatch(((TextBox)sender).Text) && ((TextBox)sender).Text.Length>0)
            {
                correspondingRegexCap.ConnectedLabel.Text = correspondingRegexCap.ErrorMessage;
            }
            else
            {
                correspondingRegexCap.ConnectedLabel.Text = "";
            }                        
        }
    }
}
