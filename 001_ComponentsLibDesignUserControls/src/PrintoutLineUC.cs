/*
 * Builds a one-row editor for a printout line: a label with the line ID, then four text boxes and
 * four attribute boxes, side by side in a non-wrapping flow panel. The Text and Attrib properties
 * read and write those boxes directly by array position, so the control keeps no separate copy of
 * them.
 */
using System.Windows.Forms;

namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// Editor of one printout line: its line ID, four texts and four attributes in one row.
    /// </summary>
    class PrintoutLineUC : UserControl, ILineComponent
    {
        private readonly Label lineLabel = new Label();
        private readonly TextBox[] texts = new TextBox[4];
        private readonly NumericUpDown[] attribs = new NumericUpDown[4];
        private int lineID;

        public PrintoutLineUC(int lineID)
        {
            FlowLayoutPanel row = new FlowLayoutPanel();
            row.Dock = DockStyle.Fill;
            row.WrapContents = false;
            lineLabel.AutoSize = true;
            lineLabel.Margin = new Padding(3, 6, 3, 3);
            row.Controls.Add(lineLabel);
            for (int i = 0; i < 4; i++)
            {
                texts[i] = new TextBox();
                texts[i].Width = 90;
                row.Controls.Add(texts[i]);
            }
            for (int i = 0; i < 4; i++)
            {
                attribs[i] = new NumericUpDown();
                // With the default Minimum of 0, each attribute accepts only whole values from 0
                // to 255.
                attribs[i].Maximum = 255;
                attribs[i].Width = 45;
                row.Controls.Add(attribs[i]);
            }
            Controls.Add(row);
            Width = 620;
            Height = 30;
            // This goes through the property, so the label, built above, shows the ID at once.
            LineID = lineID;
        }

        public int Action { get; set; }
        public int Index { get; set; }

        public int LineID
        {
            get { return lineID; }
            set { lineID = value; lineLabel.Text = value.ToString(); }
        }

        /// <summary>
        /// A value outside 0..255 makes the NumericUpDown setter throw ArgumentOutOfRangeException.
        /// </summary>
        public int Attrib1 { get { return (int)attribs[0].Value; } set { attribs[0].Value = value; } }
        public int Attrib2 { get { return (int)attribs[1].Value; } set { attribs[1].Value = value; } }
        public int Attrib3 { get { return (int)attribs[2].Value; } set { attribs[2].Value = value; } }
        public int Attrib4 { get { return (int)attribs[3].Value; } set { attribs[3].Value = value; } }
        public string Text1 { get { return texts[0].Text; } set { texts[0].Text = value; } }
        public string Text2 { get { return texts[1].Text; } set { texts[1].Text = value; } }
        public string Text3 { get { return texts[2].Text; } set { texts[2].Text = value; } }
        public string Text4 { get { return texts[3].Text; } set { texts[3].Text = value; } }
        /// <summary>
        /// This is always an empty string, whatever was edited.
        /// </summary>
        public string Reserved { get { return ""; } }
    }
}
