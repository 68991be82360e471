/*
 * Provides an editor for the device's header lines, where each line can be double height, inverted
 * (white on black) or centered. It converts between the editor and a DataCollection keyed
 * Line{n}Text and Line{n}Attributes. SetValues builds an RTF document from the collection and
 * assigns it to the editor. GetValues reads the editor back line by line through getHeaderLine,
 * which selects each line to inspect its formatting, and cuts the text to the device line length.
 * Toolbar clicks go through applyFontStyle, and SelectionChanged keeps the buttons' checked states
 * in step with the formatting at the caret.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TypesLib;
using System.Drawing;
using ComponentsLib.Properties;

namespace ComponentsLib.DesignUserControls
{
	public class Header_B00_UC : SuperUserCtrl
	{
		private RichTextBox headerRichTextBox;
		private ToolStrip toolStrip1;
		private ToolStripButton boldToolStripButton;
		private System.ComponentModel.IContainer components = null;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton leftToolStripButton;
		private ToolStripButton centerToolStripButton;
		private ToolStripButton rightToolStripButton;

		/// <summary>
		/// Copy of the editor's starting font; any selection font at least twice its size counts as
		/// double height, and toggling switches between this size and twice it.
		/// </summary>
		private Font orginalFont;
		/// <summary>
		/// Fixed sizes computed once in the constructor; the SizeChanged handler reapplies them.
		/// </summary>
		private Size hederEditorSize;
		private Size groupBoxSize;
		private GroupBox groupBox1;
		private Label label1;
		private Label label2;
		private Label label3;
		private ToolStripButton invertToolStripButton;
		private ToolStripSeparator toolStripSeparator2;

		/// <summary>
		/// One editor line as read by getHeaderLine: its text plus an OR of Attributes flags.
		/// </summary>
		private class HeaderLine
		{
			/// <summary>
			/// True only when the doubleHeight flag is set; GetValues then allows half the device
			/// line length.
			/// </summary>
			public bool IsBold
			{
				get
				{
					if ((this.attrs & ((int)Attributes.doubleHeight)) > 0)
						return true;
					else
						return false;
				}
			}
			public string text = "";
			public int attrs = (int)Attributes.noattr;
		}

		/// <summary>
		/// Span of one editor line from getLineOffset: startPos is its first character and endPos
		/// its terminating newline or the text length, so lineLen excludes the newline; -1 means
		/// not yet found.
		/// </summary>
		private class LinePosition
		{
			public int lineLen
			{
				get
				{
					return endPos - startPos;
				}
			}

			public int lineNo = -1;
			public int startPos = -1;
			public int endPos = -1;
		}

		public Header_B00_UC()
		{
			InitializeComponent();

			// The width fits one device line of '0' characters in the editor font, and the height
			// is doubled so every line can be double height. Example: a measured height of 15 with
			// 4 header lines gives 15 × 4 × 2 = 120.
			string rowText = new string('0', GlobalSettings.selectedDeviceLineLength);
			Size size = TextRenderer.MeasureText(rowText, headerRichTextBox.Font);
			hederEditorSize = new Size(size.Width, size.Height * GlobalSettings.selectedDeviceHeaderLineCount * 2);
			// The group box is 5 wider and 41 taller than the editor, which shares the box with
			// the toolbar.
			groupBoxSize = new Size(hederEditorSize.Width + 5, hederEditorSize.Height + 41);
			groupBox1.Size = groupBoxSize;
			headerRichTextBox.Size = hederEditorSize;
			// CheckOnClick lets the buttons show a toggled state; applyFontStyle and
			// SelectionChanged also set Checked directly.
			boldToolStripButton.CheckOnClick = true;
			leftToolStripButton.CheckOnClick = true;
			rightToolStripButton.CheckOnClick = true;
			centerToolStripButton.CheckOnClick = true;
			invertToolStripButton.CheckOnClick = true;

			this.orginalFont = (Font)headerRichTextBox.Font.Clone();

			// For one selected device name the invert button is hidden, so the invert attribute
			// cannot be set from the toolbar.
			if (GlobalSettings.selectedDeviceName.Contains("Vega Taxi E"))
			{
				invertToolStripButton.Visible = false;
			}

			DisplayLabelText();
		}

		private void DisplayLabelText()
		{
			label1.Text = Resources.HeaderLabel1 + GlobalSettings.selectedDeviceHeaderLineCount.ToString();
			label2.Text = Resources.HeaderLabel2 + GlobalSettings.selectedDeviceLineLength.ToString();
			label3.Text = Resources.HeaderLabel3;
		}

		private void LoadTooltip()
		{
			this.boldToolStripButton.ToolTipText = Resources.Bold;
			this.leftToolStripButton.ToolTipText = Resources.Left;
			this.rightToolStripButton.ToolTipText = Resources.Right;
			this.centerToolStripButton.ToolTipText = Resources.Center;
			this.invertToolStripButton.ToolTipText = Resources.Invert;
		}

		/// <summary>
		/// Get use control values
		/// </summary>
		/// <param name="exchangeType">Exchange type</param>
		/// <param name="firstRead">true - write in Device / false - read from Device (simple component)</param>
		/// <returns>DataCollection with component values</returns>
		public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
		{
			// ReadableSchema yields nothing, and Schema yields one empty text and a zero attribute
			// per header line, but only when firstRead is true.
			if (exchangeType == DataExchangeType.ReadableSchema)
			{
				return (null);
			}
			else if (exchangeType == DataExchangeType.Schema)
			{
				DataCollection dataCollection = new DataCollection();
				for (int index = 0; index < GlobalSettings.selectedDeviceHeaderLineCount; index++) 
				{
					dataCollection.Add(string.Format("Line{0}Text", index + 1), "");
					dataCollection.Add(string.Format("Line{0}Attributes", index + 1), 0);
				}
				if (firstRead)
					return (dataCollection);
				else
					return (null);				
			}
			else if (firstRead)
			{
				int posNo = 0;
				DataCollection headerLine = new DataCollection();
				// Each pass adds exactly one Text/Attributes pair, empty lines included, so the
				// result holds one pair per header line; lineNo is the 1-based key number.
				for (int count = 0; count < GlobalSettings.selectedDeviceHeaderLineCount && posNo < GlobalSettings.selectedDeviceHeaderLineCount; count++)
				{
					int lineNo = posNo + 1;
					// getHeaderLine moves the editor's selection onto each line it reads, so the
					// caret is left elsewhere after GetValues. Lines past the end of the text come
					// back empty with no flags.
					HeaderLine line = getHeaderLine(count);
					if (line.text.Length > 0)
					{
						int maxTextLen = 0;
						// Double-height lines may hold only half the device line length (integer
						// division); e.g. with 32 characters per line, a 20-character
						// double-height line is cut to its first 16.
						if (line.IsBold)
							maxTextLen = GlobalSettings.selectedDeviceLineLength / 2;
						else
							maxTextLen = GlobalSettings.selectedDeviceLineLength;
					
						string tempLine;
						if (maxTextLen < line.text.Length)
						{
							tempLine = line.text.Substring(0, maxTextLen);
						}
						else
						{
							tempLine = line.text;
						}
					
						if (posNo == GlobalSettings.selectedDeviceHeaderLineCount)
						{
							break;
						}

						headerLine.Add("Line" + lineNo + "Text", tempLine);
						headerLine.Add("Line" + lineNo + "Attributes", line.attrs);
						tempLine = "";
						posNo++;
					}
					else
					{
						if (posNo == GlobalSettings.selectedDeviceHeaderLineCount)
						{
							break;
						}
						headerLine.Add(("Line" + lineNo + "Text"), line.text);
						headerLine.Add(("Line" + lineNo + "Attributes"), line.attrs);

						posNo++;
					}
				}
				return (headerLine);
			}
			else
				return (null);
		}

		/// <summary>
		/// Set use control values
		/// </summary>
		/// <param name="values">Values</param>
		/// <param name="dataExchangeType">Exchange type</param>
		/// <param name="firstWrite">true - write in Device / false - read from Device (simple component)</param>
		/// <returns>true - set / false - not set</returns>
		public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
		{
                if (values != null)
                {
                    this.headerRichTextBox.Text = "";
                    if (!firstWrite) 
                    if (values == null) 
                        return (true);

                    string value = "";
                    // The colour table puts white at index 1 and black at index 2; the invert
                    // codes below refer to those indexes.
                    value =  "{\\rtf1\\ansi\\ansicpg1250\\deff0\\deflang1045{\\fonttbl{\\f0\\fnil\\fcharset238 Lucida Console;}}\r\n";
                    value += "{\\colortbl ;\\red255\\green255\\blue255;\\red0\\green0\\blue0;}\r\n";

                    value += "\\viewkind4\\uc1";
                    
                    // Lines up to the last one with text are loaded, empty ones among them too.
                    int lastTextLine = -1;
                    for (int line = 0; line < GlobalSettings.selectedDeviceHeaderLineCount; line++)
                        if (values.Get(String.Format("Line{0}Text", line + 1)).Value.ToString().Length > 0)
                            lastTextLine = line;

                    for (int count = 0; count < GlobalSettings.selectedDeviceHeaderLineCount; count++)
				    {
					    int attr = this.headerRichTextBox.Text.Length;
					    string value2;
                        
                        value2 = values.Get(String.Format("Line{0}Text", count + 1)).Value.ToString();
						// The attribute is unboxed with an int cast, so each Line{n}Attributes
						// value must be a boxed int.
						attr = (int)values.Get(String.Format("Line{0}Attributes", count + 1)).Value;

                        // Example: with texts "A", "", "B", "" lastTextLine is 2, so three
                        // paragraphs are written and the loop stops at the fourth; if every text
                        // is empty, no paragraph is written at all.
                        if (count <= lastTextLine)
					    {
                                // \pard resets paragraph formatting so alignment does not carry
                                // over from the line before. \fs counts half-points, so \fs40 is
                                // exactly twice \fs20, and that ratio is what later reads back as
                                // double height.
                                value += "\\pard\\f0";
							    if ((attr & ((int) Attributes.centered)) > 0)
                                    value += "\\qc";
							    if ((attr & ((int) Attributes.doubleHeight)) > 0)
								    value += "\\fs40";
							    else
								    value += "\\fs20";
							    // \cf1\highlight2 gives white text on black, and the codes after
							    // the text return to defaults so the inversion stops before the
							    // paragraph mark.
							    if ((attr & ((int) Attributes.invert)) > 0)
								    value += "\\cf1\\highlight2";

                                // Backslashes are escaped first so the backslashes added for
                                // braces are not doubled again; e.g. a{b} becomes a\{b\}.
                                value += " " + value2.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}");

							    if ((attr & ((int) Attributes.invert)) > 0)
                                    value += "\\cf0\\highlight0";
                            
                            value += "\\par\r\n";
					    }
					    else
						    break;
				    }
                    value += "}\r\n";

                // The whole document is assigned at once, replacing any text and formatting left
                // in the editor.
                this.headerRichTextBox.Rtf = value;
                }
            // Returns true in every case; a null collection leaves the editor unchanged.
            return (true);
		}

        /// <summary>
        /// Replaces each listed fragment, an apostrophe plus two hex digits like the tail of an RTF
        /// \'xx escape, with the Greek character written beside it. Only the apostrophe and digits
        /// are replaced, so a preceding backslash stays in the result. Matching is case-sensitive,
        /// so uppercase digits are left alone, and no inserted letter can match a later pattern.
        /// </summary>
        public string Rtf2Greek(string s)
        {
            s = s.Replace("'c1", "Α");
            s = s.Replace("'c2", "Β");
            s = s.Replace("'c3", "Γ");
            s = s.Replace("'c4", "Δ");
            s = s.Replace("'c5", "Ε");
            s = s.Replace("'c6", "Ζ");
            s = s.Replace("'c7", "Η");
            s = s.Replace("'c8", "Θ");
            s = s.Replace("'c9", "Ι");
            s = s.Replace("'ca", "Κ");
            s = s.Replace("'cb", "Λ");
            s = s.Replace("'cc", "Μ");
            s = s.Replace("'cd", "Ν");
            s = s.Replace("'ce", "Ξ");
            s = s.Replace("'cf", "Ο");

            s = s.Replace("'d0", "Π");
            s = s.Replace("'d1", "Ρ");

            s = s.Replace("'d3", "Σ");
            s = s.Replace("'d4", "Τ");
            s = s.Replace("'d5", "Υ");
            s = s.Replace("'d6", "Φ");
            s = s.Replace("'d7", "Χ");
            s = s.Replace("'d8", "Ψ");
            s = s.Replace("'d9", "Ω");

            s = s.Replace("'e1", "α");
            s = s.Replace("'e2", "β");
            s = s.Replace("'e3", "γ");
            s = s.Replace("'e4", "δ");
            s = s.Replace("'e5", "ε");
            s = s.Replace("'e6", "ζ");
            s = s.Replace("'e7", "η");
            s = s.Replace("'e8", "θ");
            s = s.Replace("'e9", "ι");
            s = s.Replace("'ea", "κ");
            s = s.Replace("'eb", "λ");
            s = s.Replace("'ec", "μ");
            s = s.Replace("'ed", "ν");
            s = s.Replace("'ee", "ξ");
            s = s.Replace("'ef", "ο");

            s = s.Replace("'f0", "π");
            s = s.Replace("'f1", "ρ");

            s = s.Replace("'f3", "σ");
            s = s.Replace("'f4", "τ");
            s = s.Replace("'f5", "υ");
            s = s.Replace("'f6", "φ");
            s = s.Replace("'f7", "χ");
            s = s.Replace("'f8", "ψ");
            s = s.Replace("'f9", "ω");
            s = s.Replace("'f2", "ς");


            s = s.Replace("'dc", "ά");

            s = s.Replace("'dd", "έ");

            s = s.Replace("'df", "ί");

            s = s.Replace("'fd", "ύ");

            s = s.Replace("'de", "ή");

            s = s.Replace("'fc", "ό");

            s = s.Replace("'fe", "ώ");

            s = s.Replace("'fa", "ϊ");

            s = s.Replace("'fb", "ϋ");

            return s;
        }

		/// <summary>
		/// Delete all values
		/// </summary>
		public override void DeleteAllClicked()
		{
			this.headerRichTextBox.Clear();
		}

		private void boldToolStripButton_Click(object sender, EventArgs e)
		{
			// Toggles double height for the line holding the selection start.
			applyFontStyle(headerRichTextBox.SelectionStart, headerRichTextBox.SelectionLength, true, false, false, false, false);
		}

		/// <summary>
		/// Applies one toolbar action to the line containing pos. The selection is moved to that
		/// line's start but keeps the caller's length, so font and colour changes cover that many
		/// characters from the line start. Alignment applies to every paragraph the selection
		/// touches.
		/// </summary>
		void applyFontStyle(int pos, int len, bool changeBold, bool changeLeftAligment, bool changeCenterAligment, bool changeRightAligment, bool changeInvert)
		{
			if (pos >= 0)
			{
				LinePosition linePosition = getLineOffset(pos);
				// Positions on a line beyond the device's header line count are ignored.
				if (linePosition.lineNo < 0 || linePosition.lineNo >= GlobalSettings.selectedDeviceHeaderLineCount)
					return;

				headerRichTextBox.SelectionStart = linePosition.startPos;
				headerRichTextBox.SelectionLength = len;

				if (changeBold)
				{
					// A null SelectionFont (mixed fonts in the selection) counts as not double
					// height, so the first click doubles the size. The new font keeps only the
					// family and size and drops any other style.
					if (headerRichTextBox.SelectionFont != null && headerRichTextBox.SelectionFont.Size >= orginalFont.Size * 2)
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

				if (changeInvert)
				{
					// Only an exact black background counts as inverted, the same test
					// getHeaderLine and SelectionChanged use.
					if (headerRichTextBox.SelectionBackColor == Color.Black)
					{
						headerRichTextBox.SelectionBackColor = Color.White;
						headerRichTextBox.SelectionColor = Color.Black;
						invertToolStripButton.Checked = false;
					}
					else
					{
						headerRichTextBox.SelectionBackColor = Color.Black;
						headerRichTextBox.SelectionColor = Color.White;
						invertToolStripButton.Checked = true;
					}
				}

				// The alignment buttons behave as a radio group: the chosen one is checked and the
				// other two are cleared.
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
		}

		/// <summary>
		/// Finds the line containing cursorPos by scanning Text for '\n'; a line is recognised when
		/// its terminating newline is reached. skipReturn marks that the previous character was a
		/// newline, so the next character starts the new line at endPos + 1. A second newline in a
		/// row also starts one, which gives an empty line of length 0. Example: in "AB\nCD\nEF"
		/// with cursorPos 4, the scan stops at the second newline with lineNo 1, startPos 3 and
		/// endPos 5, so lineLen is 2.
		/// </summary>
		LinePosition getLineOffset(int cursorPos)
		{
			char ch;
			bool skipReturn = false;
			LinePosition lp = new LinePosition();
			int i;

			for (i = 0; i < headerRichTextBox.Text.Length; i++)
			{
				ch = headerRichTextBox.Text[i];
				if (ch == '\n')
				{
					if (lp.startPos < 0)
						lp.startPos = 0;
					else if (skipReturn)
						lp.startPos = lp.endPos + 1;
					lp.lineNo++;
					lp.endPos = i;
					skipReturn = true;
				}
				else if (lp.endPos >= 0 & skipReturn)
				{
					lp.startPos = lp.endPos + 1;
					skipReturn = false;
				}

				if (cursorPos >= lp.startPos && cursorPos <= lp.endPos)
					break;
			}

			// When the text ends with a newline and no line matched, the start moves past that
			// final newline, giving an empty last span.
			if (skipReturn && i == headerRichTextBox.Text.Length)
				lp.startPos = lp.endPos + 1;

			// endPos becomes where the scan stopped: the matching newline, or the text length when
			// the loop ran to the end.
			lp.endPos = i;

			if (lp.endPos >= 0 && lp.startPos < 0)
			{
				lp.startPos = 0;
				lp.lineNo = 0;
			}

			return (lp);
		}

		/// <summary>
		/// Reads the text and formatting of the 0-based line lineNo. lineCount reaches lineNo at
		/// that line's terminating newline. The second test catches a last line with no newline;
		/// e.g. "AB\nCD" with lineNo 1 matches at the final 'D'. A line past the end of the text
		/// returns empty text and no flags.
		/// </summary>
		HeaderLine getHeaderLine(int lineNo)
		{
			HeaderLine headerLine = new HeaderLine();
			LinePosition lp;

			char ch;
			int lineCount = -1;

			for (int i = 0; i < headerRichTextBox.Text.Length; i++)
			{
				ch = headerRichTextBox.Text[i];

				if (ch == '\n')
					lineCount++;

				if ((lineCount == lineNo) || ((lineCount + 1 == lineNo) && (i + 1 == headerRichTextBox.Text.Length)))
				{
					headerLine.text = headerRichTextBox.Lines[lineNo];
					lp = getLineOffset(i);

					headerRichTextBox.SelectionStart = lp.startPos;
					headerRichTextBox.SelectionLength = lp.lineLen;
					// Only centering is recorded; left and right alignment both leave the flag
					// unset.
					if (headerRichTextBox.SelectionAlignment == HorizontalAlignment.Center)
						headerLine.attrs |= (int)Attributes.centered;
					if (headerRichTextBox.SelectionFont != null && headerRichTextBox.SelectionFont.Size >= orginalFont.Size * 2)
						headerLine.attrs |= (int)Attributes.doubleHeight;
					if (headerRichTextBox.SelectionBackColor == Color.Black)
						headerLine.attrs |= (int)Attributes.invert;

					break;
				}
			}
			return (headerLine);
		}

		/// <summary>
		/// Mirrors the formatting at the current selection in the toolbar, using the same size,
		/// alignment and background tests as getHeaderLine.
		/// </summary>
		void headerRichTextBox_SelectionChanged(object sender, EventArgs e)
		{
			if (this.headerRichTextBox.SelectionLength > 0)
			{
				LinePosition lp = getLineOffset(headerRichTextBox.SelectionStart);
			}

			boldToolStripButton.Enabled = true;
			leftToolStripButton.Enabled = true;
			centerToolStripButton.Enabled = true;
			invertToolStripButton.Enabled = true;

			// Mixed fonts give a null SelectionFont, which shows as not double height.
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
			if (headerRichTextBox.SelectionBackColor == Color.Black)
				invertToolStripButton.Checked = true;
			else
				invertToolStripButton.Checked = false;
		}

		private void leftToolStripButton_Click(object sender, EventArgs e)
		{
			applyFontStyle(headerRichTextBox.SelectionStart, headerRichTextBox.SelectionLength, false, true, false, false, false);
		}

		private void centerToolStripButton_Click(object sender, EventArgs e)
		{
			applyFontStyle(headerRichTextBox.SelectionStart, headerRichTextBox.SelectionLength, false, false, true, false, false);
		}

		private void rightToolStripButton_Click(object sender, EventArgs e)
		{
			applyFontStyle(headerRichTextBox.SelectionStart, headerRichTextBox.SelectionLength, false, false, false, true, false);
		}

		/// <summary>
		/// Any resize of the editor is undone by restoring the sizes computed in the constructor,
		/// and the group box is kept in step.
		/// </summary>
		private void headerRichTextBox_SizeChanged(object sender, EventArgs e)
		{
			headerRichTextBox.Size = hederEditorSize;
			groupBox1.Size = groupBoxSize;
		}

		private void Header_B00_UC_Load(object sender, EventArgs e)
		{

		}

		private void invertBoolStripButton_Click(object sender, EventArgs e)
		{
			applyFontStyle(headerRichTextBox.SelectionStart, headerRichTextBox.SelectionLength, false, false, false, false, true);
		}

        private void headerRichTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Pasting only plain text keeps foreign fonts and colours out of the editor, where
            // getHeaderLine would read them back as attributes.
            if (e.Control && e.KeyCode == Keys.V)
            {
                ((RichTextBox)sender).Paste(DataFormats.GetFormat("Text"));
                e.Handled = true;//This will prevent paste rich text formatting
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Header_B00_UC));
            this.headerRichTextBox = new System.Windows.Forms.RichTextBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.boldToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.invertToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.leftToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.centerToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.rightToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.toolStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // headerRichTextBox
            // 
            this.headerRichTextBox.AcceptsTab = true;
            this.headerRichTextBox.DetectUrls = false;
            resources.ApplyResources(this.headerRichTextBox, "headerRichTextBox");
            this.headerRichTextBox.Name = "headerRichTextBox";
            this.headerRichTextBox.SelectionChanged += new System.EventHandler(this.headerRichTextBox_SelectionChanged);
            this.headerRichTextBox.SizeChanged += new System.EventHandler(this.headerRichTextBox_SizeChanged);
            this.headerRichTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.headerRichTextBox_KeyDown);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.boldToolStripButton,
            this.toolStripSeparator1,
            this.invertToolStripButton,
            this.toolStripSeparator2,
            this.leftToolStripButton,
            this.centerToolStripButton,
            this.rightToolStripButton});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            // 
            // boldToolStripButton
            // 
            this.boldToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.boldToolStripButton, "boldToolStripButton");
            this.boldToolStripButton.Name = "boldToolStripButton";
            this.boldToolStripButton.Click += new System.EventHandler(this.boldToolStripButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // invertToolStripButton
            // 
            this.invertToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.invertToolStripButton, "invertToolStripButton");
            this.invertToolStripButton.Name = "invertToolStripButton";
            this.invertToolStripButton.Click += new System.EventHandler(this.invertBoolStripButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // leftToolStripButton
            // 
            this.leftToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.leftToolStripButton, "leftToolStripButton");
            this.leftToolStripButton.Name = "leftToolStripButton";
            this.leftToolStripButton.Click += new System.EventHandler(this.leftToolStripButton_Click);
            // 
            // centerToolStripButton
            // 
            this.centerToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.centerToolStripButton, "centerToolStripButton");
            this.centerToolStripButton.Name = "centerToolStripButton";
            this.centerToolStripButton.Click += new System.EventHandler(this.centerToolStripButton_Click);
            // 
            // rightToolStripButton
            // 
            this.rightToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.rightToolStripButton, "rightToolStripButton");
            this.rightToolStripButton.Name = "rightToolStripButton";
            this.rightToolStripButton.Click += new System.EventHandler(this.rightToolStripButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.headerRichTextBox);
            this.groupBox1.Controls.Add(this.toolStrip1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // Header_B00_UC
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Name = "Header_B00_UC";
            this.X = 15;
            this.Y = 15;
            this.Load += new System.EventHandler(this.Header_B00_UC_Load);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
	}
}
