/*
 * A header editor for a device: a rich-text box sized from the device's line count and line
 * length, with toolbar buttons that double a whole line's font size or set its alignment.
 * getLineOffset turns a caret position into the bounds of the line around it, and applyFontStyle
 * and getHeaderLine use that to select a whole line before reading or changing its format.
 * orginalFont is the shared baseline: a selection at least twice its size counts as bold, both
 * when toggling and when syncing the buttons in headerRichTextBox_SelectionChanged. GetValues
 * returns plain text or empty per-line entries, and SetValues rebuilds the editor from plain text
 * as RTF.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TypesLib;
using ComponentsLib;
using ComponentsLib.Properties;

namespace ComponentsLib.DesignUserControls
{
    public partial class Header_B_UC : SuperUserCtrl
    {
        /// <summary>
        /// Copy of the editor's starting font; every size test compares against this.
        /// </summary>
        Font orginalFont;
        /// <summary>
        /// Fixed sizes computed once in the constructor and forced back on every resize of the
        /// editor.
        /// </summary>
        Size hederEditorSize, groupBoxSize;
        public Header_B_UC()
        {
            InitializeComponent();
            
            Font f = headerRichTextBox.Font;
            // Width is that of line-length zeros, e.g. 40 zeros for a 40-character line; height is
            // line count times two text rows, e.g. 6 lines give 12 rows, leaving room for
            // double-size lines.
            string s = new string('0', GlobalSettings.selectedDeviceLineLength);
            var size = TextRenderer.MeasureText(s, f);
            hederEditorSize = new Size(size.Width, size.Height * (GlobalSettings.selectedDeviceHeaderLineCount * 2));
            // Adds margins around the editor, since the group box also holds the toolbar.
            groupBoxSize= new Size(hederEditorSize.Width + 5, hederEditorSize.Height+41);
            groupBox1.Size = groupBoxSize;
            headerRichTextBox.Size = hederEditorSize;
            boldToolStripButton.CheckOnClick = true;
            leftToolStripButton.CheckOnClick = true;
            rightToolStripButton.CheckOnClick = true;
            centerToolStripButton.CheckOnClick = true;
            // Cloned so that the baseline stays put if the editor's font object changes later.
            orginalFont = (Font)headerRichTextBox.Font.Clone();

            LoadTooltip();
            DisplayLabelText();
            
        }
        private void DisplayLabelText()
        {
            label1.Text = Resources.HeaderLabel1 + GlobalSettings.selectedDeviceHeaderLineCount.ToString();
            label2.Text = Resources.HeaderLabel2 + GlobalSettings.selectedDeviceLineLength.ToString();
            label3.Text = Resources.HeaderLabel3;
            label4.Text = Resources.HeaderLabel4;
                
        }
        private void LoadTooltip()
        {
            boldToolStripButton.ToolTipText=Resources.Bold;
            leftToolStripButton.ToolTipText = Resources.Left;
            rightToolStripButton.ToolTipText = Resources.Right;
            centerToolStripButton.ToolTipText = Resources.Center;
        }


        /// <summary>
        /// Upgrade exchanges get null. FacordDataSet gets, on the first read only, empty entries
        /// per line, e.g. two lines give Line1Text, Line1Attributes, Line2Text, Line2Attributes.
        /// Every other type gets, on the first read only, one "Text" entry with the plain text,
        /// carrying no size or alignment.
        /// </summary>
        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            if (exchangeType == DataExchangeType.OpenElzabIIIUpgrade) 
                return null;
            else if (exchangeType == DataExchangeType.FacordDataSet)
            {
                DataCollection cfv = new DataCollection();
                for (int i = 0; i < GlobalSettings.selectedDeviceHeaderLineCount; i++)
                {
                    cfv.Add($"Line{i + 1}Text", "");
                    cfv.Add($"Line{i + 1}Attributes", 0);
                }
                if (firstRead)
                    return cfv;
                else 
                    return null;
            }
            if (!firstRead)
                return null;

            DataCollection textValues = new DataCollection();
            textValues.Add(string.Format("Text"), headerRichTextBox.Text);
            return textValues;

        }

        /// <summary>
        /// Null values leave the editor untouched; the result is true in every case, and the
        /// exchange type is not read.
        /// </summary>
        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            if (values != null)
            {
                headerRichTextBox.Text = "";
                string rtf = "";
                rtf = @"{\rtf1\ansi\ansicpg1250\deff0\deflang1045{\fonttbl{\f0\fnil\fcharset238 Lucida Console;}}" + "\r\n";
                rtf += @"\viewkind4\uc1";

                String txt = values.Get(string.Format("Text")).Value.ToString();

                rtf += @"\pard";
                rtf += @"\fs20";
                // Backslashes and braces are escaped so the text cannot break the RTF. Each
                // newline becomes a new paragraph reset to \fs20 (half-points, so 10 pt), e.g.
                // "A{b}\nC" becomes A\{b\}\par\pard\fs20 C.
                string str = txt.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}").Replace("\n", @"\par\pard\fs20 ");
                rtf +=  @" " + str + @"\par" + "\r\n";
                
                rtf += @"}" + "\r\n";
                headerRichTextBox.Rtf = rtf;

            }
            return true;
        }
        public override void DeleteAllClicked()
        {
           headerRichTextBox.Clear();
           
        }
        private void boldToolStripButton_Click(object sender, EventArgs e)
        {
            applyFontStyle(headerRichTextBox.SelectionStart, headerRichTextBox.SelectionLength, true, false, false, false);
        }

        /// <summary>
        /// Negative positions and lines outside the device's line count are ignored. The whole line
        /// around pos is selected first, so size and alignment always apply to full lines.
        /// </summary>
        private void applyFontStyle(int pos, int len, bool changeBold, bool changeLeftAligment, bool changeCenterAligment, bool changeRightAligment)
        {
            if (pos < 0)
                return;
            LinePosition lp = getLineOffset(pos);
            if ((lp.lineNo < 0) || (lp.lineNo >= GlobalSettings.selectedDeviceHeaderLineCount))
            {
                return;
            }
            headerRichTextBox.SelectionStart = lp.startPos;
            headerRichTextBox.SelectionLength = lp.lineLen;

            if (changeBold)
            {
                // Toggles: a line already at double size or more goes back to the original size,
                // otherwise it is doubled.
                if (headerRichTextBox.SelectionFont.Size >= orginalFont.Size * 2)
                {
                    headerRichTextBox.SelectionFont = new Font(orginalFont.FontFamily, orginalFont.Size);
                    boldToolStripButton.Checked = false;
                }
                else
                {
                    headerRichTextBox.SelectionFont = new Font(orginalFont.FontFamily, orginalFont.Size * 2);
                    boldToolStripButton.Checked = true;
                }
            }
            // The three alignment buttons act like radio buttons: the chosen one is checked and
            // the other two unchecked.
            if (changeLeftAligment)
            {
                centerToolStripButton.Checked = false;
                rightToolStripButton.Checked = false;
                leftToolStripButton.Checked = true;
                headerRichTextBox.SelectionAlignment = HorizontalAlignment.Left;
            }
            if (changeCenterAligment)
            {
                leftToolStripButton.Checked = false;
                rightToolStripButton.Checked = false;
                centerToolStripButton.Checked = true;
                headerRichTextBox.SelectionAlignment = HorizontalAlignment.Center;
            }
            if (changeRightAligment)
            {
                leftToolStripButton.Checked = false;
                centerToolStripButton.Checked = false;
                rightToolStripButton.Checked = true;
                headerRichTextBox.SelectionAlignment = HorizontalAlignment.Right;
            }

        }

        /// <summary>
        /// Bounds of one line: startPos is its first character, endPos is its newline or the text
        /// length, so lineLen excludes the newline. All fields -1 mean nothing found yet.
        /// </summary>
        private class LinePosition
        {
            public int lineNo = -1;
            public int startPos = -1;
            public int endPos = -1;
            public int lineLen { get { return (endPos - startPos); } }
        }
        private LinePosition getLineOffset(int cursorPos)
        {
            char ch;
            bool nextLine = false;
            LinePosition lp = new LinePosition();

            int i = 0;
            for (; i < headerRichTextBox.Text.Length; i++)
            {
                ch = headerRichTextBox.Text[i];
                if (ch == '\n')
                {
                    if (lp.startPos < 0)
                        lp.startPos = 0;
                    else if (nextLine)
                        lp.startPos = lp.endPos + 1;
                    lp.lineNo++;
                    lp.endPos = i;
                    nextLine = true;
                }
                else
                {
                    if ((lp.endPos >= 0) && (nextLine))
                    {
                        lp.startPos = lp.endPos + 1;
                        nextLine = false;
                    }
                }

                // endPos is the newline index here, so a caret on the newline belongs to the line
                // that newline ends.
                if ((cursorPos >= lp.startPos) && (cursorPos <= lp.endPos))
                {
                    break;
                }
            }
            // Text ending in a newline: the line after it starts just past that newline.
            if (nextLine && i == headerRichTextBox.Text.Length)
                lp.startPos = lp.endPos + 1;
            // On a break this is the newline index; after a full scan it is the text length.
            lp.endPos = i;
            if (lp.endPos >= 0 && lp.startPos < 0)
            {
                lp.startPos = 0;
                lp.lineNo = 0;
            }
            return lp;
        }

        /// <summary>
        /// return the string displayed on line with number lineNo from the richTextBox
        /// </summary>
        /// <param name="lineNo"></param>
        /// <returns></returns>
        private HeaderLine getHeaderLine(int lineNo)
        {
            HeaderLine headerLine = new HeaderLine();
            LinePosition lp;
            char ch;
            int cnt = -1;
            // Counts newlines until the one ending line lineNo, or, for a last line without a
            // newline, until the final character. E.g. "ab\ncd" with lineNo 1 stops at i=4. That
            // line is then selected to read its format, so the caret selection changes as a side
            // effect.
            for (int i = 0; i < headerRichTextBox.Text.Length; i++)
            {
                ch = headerRichTextBox.Text[i];
                if (ch == '\n')
                    cnt++;
                if (cnt == lineNo||
                        cnt==lineNo-1 && i+1 == headerRichTextBox.Text.Length )
                {
                    headerLine.text = headerRichTextBox.Lines[lineNo];
                    lp = getLineOffset(i);
                    headerRichTextBox.SelectionStart = lp.startPos;
                    headerRichTextBox.SelectionLength = lp.lineLen;
                    // Bit value 1 marks a centred line and bit value 2 a double-size line.
                    if (headerRichTextBox.SelectionAlignment == HorizontalAlignment.Center)
                        headerLine.attrs |= 1;
                    if (headerRichTextBox.SelectionFont.Size >= orginalFont.Size * 2)
                        headerLine.attrs |= 2;
                    break;
                }

            }
            return headerLine;
        }
        /// <summary>
        /// Text and format bits of one line; IsBold reads bit value 2.
        /// </summary>
        private class HeaderLine
        {
            public bool IsBold
            {
                get
                {
                    if ((attrs & 2)>0)
                        return true;
                    else
                        return false;
                }
            }
            public string text = "";
            public int attrs = 0;
        }
        /// <summary>
        /// Syncs the toolbar to the caret. SelectionFont is null when the selection mixes fonts,
        /// and bold is then shown unchecked.
        /// </summary>
        private void headerRichTextBox_SelectionChanged(object sender, EventArgs e)
        {
            if (headerRichTextBox.SelectionLength > 0)
            {
                LinePosition lp = getLineOffset(headerRichTextBox.SelectionStart);
            }
            boldToolStripButton.Enabled =
            leftToolStripButton.Enabled =
            centerToolStripButton.Enabled = true;
            if (headerRichTextBox.SelectionFont != null && headerRichTextBox.SelectionFont.Size >= orginalFont.Size * 2)
                boldToolStripButton.Checked = true;
            else
                boldToolStripButton.Checked = false;
            if (headerRichTextBox.SelectionAlignment == HorizontalAlignment.Center)
                centerToolStripButton.Checked = true;
            else
                centerToolStripButton.Checked = false;
            if (headerRichTextBox.SelectionAlignment == HorizontalAlignment.Left)
                leftToolStripButton.Checked = true;
            else
                leftToolStripButton.Checked = false;
            if (headerRichTextBox.SelectionAlignment == HorizontalAlignment.Right)
                rightToolStripButton.Checked = true;
            else
                rightToolStripButton.Checked = false;
        }

        private void leftToolStripButton_Click(object sender, EventArgs e)
        {
            applyFontStyle(headerRichTextBox.SelectionStart, headerRichTextBox.SelectionLength, false, true, false, false);
        }

        private void centerToolStripButton_Click(object sender, EventArgs e)
        {
            applyFontStyle(headerRichTextBox.SelectionStart, headerRichTextBox.SelectionLength, false, false, true, false);
        }

        private void rightToolStripButton_Click(object sender, EventArgs e)
        {
            applyFontStyle(headerRichTextBox.SelectionStart, headerRichTextBox.SelectionLength, false, false, false, true);
        }


        /// <summary>
        /// Forces the stored sizes back, so the editor and its box stay at the measured size
        /// whatever resizes them.
        /// </summary>
        private void headerRichTextBox_SizeChanged(object sender, EventArgs e)
        {
            headerRichTextBox.Size = hederEditorSize;
            groupBox1.Size = groupBoxSize;
        }

        private void Header_B_UC_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Ctrl+V pastes only the plain-text format. The key is marked handled so the box's own
        /// paste does not also run and bring in formatting.
        /// </summary>
        private void headerRichTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            RichTextBox rt = (RichTextBox)sender;
            if (e.Control && e.KeyCode == Keys.V)
            {
                rt.Paste(DataFormats.GetFormat(DataFormats.Text));
                e.Handled = true;
            }

        }
    }
}
