/*
 * Builds a simple label-and-textbox form for a packet on a given panel and returns a description
 * of each control it creates. A packet whose StartPacket is "X", "S" or "X_@N" gets only Start and
 * Stop rows, bound to "start" and "stop". Any other packet gets one row per packet field, labeled
 * in English or Polish. Each control is added to the panel and recorded as a ControlInformation
 * built from its position, size, name, text, description and field binding at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using TypesLib;
using System.Windows.Forms;
using ComponentsLib.DesignUserControls;
using ComponentsLib;

namespace ServiceApp
{
    class DefaultFormGenerator
    {
        Packet packet;
        /// <summary>
        /// Replaced on each generateControls call; the list returned is this same instance.
        /// </summary>
        List<ControlInformation> controls;

        string language;
        Control formPanel;

        /// <summary>
        /// language must be "eng" or "pl" for field labels; any other value raises an error box for
        /// every field.
        /// </summary>
        public DefaultFormGenerator(Control formPanel, Packet packetAssociatedWithForm,string language)
        {
            this.formPanel = formPanel;
            packet = packetAssociatedWithForm;
            this.language = language;
        }

        public List<ControlInformation> generateControls()
        {
            // The panel is not cleared, so a second call adds a second set of controls to
            // formPanel.
            controls = new List<ControlInformation>();
            ControlInformation cInfo;
            int xStart = 30; // X offset
            int yStart = 18; // Y offset

            // ===============  set start and stop packet packets FROM Sxxx and X packet===========
            if(packet.StartPacket == "X" || packet.StartPacket == "S" ||  packet.StartPacket == "X_@N")
            {
                // These packets ignore PacketFields entirely and return after two rows.
                LabelUC label = new LabelUC();
                label.X = xStart;
                label.Y = yStart;
                label.LabelText = "Start: ";                               
                formPanel.Controls.Add(label);
                cInfo = new ControlInformation(label, label.X, label.Y, label.Width,
                                    label.Height, label.Name, label.Text, label.Description,
                                    label.ConnectionWithField);
                controls.Add(cInfo);

                TextBoxUC textBox = new TextBoxUC();
                // The text box x depends on the label width, not on xStart: a 60-px label puts its
                // box at x 100.
                textBox.X = label.Width + 40;
                // Raised 4 px so the box text lines up with the label text.
                textBox.Y = yStart - 4;
                textBox.ConnectionWithField = "start";
                formPanel.Controls.Add(textBox);
                cInfo = new ControlInformation(textBox, textBox.X, textBox.Y, textBox.Width,
                                  textBox.Height, textBox.Name, textBox.Text, textBox.Description,
                                  textBox.ConnectionWithField);
                controls.Add(cInfo);
                // Rows are 35 px apart, so Start sits at y 18 and Stop at y 53.
                yStart += 35;

                LabelUC label2 = new LabelUC();
                label2.X = xStart;
                label2.Y = yStart;
                label2.LabelText = "Stop: ";
                formPanel.Controls.Add(label2);
                cInfo = new ControlInformation(label2, label2.X, label2.Y, label2.Width,
                                   label2.Height, label2.Name, label2.Text, label2.Description,
                                   label2.ConnectionWithField);
                controls.Add(cInfo);

                TextBoxUC textBox2 = new TextBoxUC();
                textBox2.X = label2.Width + 40;
                textBox2.Y = yStart - 4;
                textBox2.ConnectionWithField = "stop";
                formPanel.Controls.Add(textBox2);
                cInfo = new ControlInformation(textBox2, textBox2.X, textBox2.Y, textBox2.Width,
                                   textBox2.Height, textBox2.Name, textBox2.Text, textBox2.Description,
                                   textBox2.ConnectionWithField);
                controls.Add(cInfo);

                return controls;
            }


            // =================== generate from packetFields 


            foreach (PacketField field in packet.PacketFields)
            {
            // create and add lable
            LabelUC label = new LabelUC();
            label.X = xStart;
            label.Y = yStart;
            // Only "eng" and "pl" set a label text.
            if(language == "eng")
                label.LabelText = field.Name;
            else if( language == "pl")
            {
                label.LabelText = field.AlternativeName;
            }
            else
            {
                // After this box the label is still added, with its default text.
                MessageBox.Show("Critival Error in DefaultFormGenerator");
            }
            formPanel.Controls.Add(label);
            cInfo = new ControlInformation(label, label.X, label.Y, label.Width,
                                label.Height, label.Name, label.Text, label.Description,
                                label.ConnectionWithField);
            controls.Add(cInfo);


            // create text box
            TextBoxUC textBox = new TextBoxUC();
            textBox.X =  label.Width + 40;
            textBox.Y = yStart - 4;
            // Bound to Name in every language, so the data binding does not depend on the display
            // language.
            textBox.ConnectionWithField = field.Name;
            formPanel.Controls.Add(textBox);
            cInfo = new ControlInformation(textBox, textBox.X, textBox.Y, textBox.Width,
                              textBox.Height, textBox.Name, textBox.Text, textBox.Description,
                              textBox.ConnectionWithField);
            controls.Add(cInfo);

            // calculate next yOffset for another field
            yStart += 35;

            }

            // An empty PacketFields gives an empty list and an unchanged panel.
            return controls; // return list of models which have predifined values

        }
    }
}
