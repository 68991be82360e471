/*
 * Edits a nonfiscal printout definition: a printout type, a header, three attribute flags, a
 * price, and a stack of up to 20 line controls created by LineFactory. GetValues is called
 * repeatedly; a call with firstRead rebuilds dcsToSend, and each call hands out the next record
 * until the list runs out. SetValues receives records one at a time: firstWrite clears the form, a
 * V#00 record restores the header fields, and later V#01 records add line controls. lineComponents
 * and linesGroupBox.Controls are kept in parallel, and lineY tracks where the next line control is
 * placed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
	public partial class NonfiscalPrintoutsUC : SuperUserCtrl
	{
		/// <summary>
		/// Position for the next line control; addLineObject adds 10 to lineY before placing, so
		/// after clearForm the first line lands at y=30.
		/// </summary>
		int lineX = 0;
		int lineY = 30;
		/// <summary>
		/// Printout ID from the last V#00 record passed to SetValues; later V#01 records use it to
		/// pick their line control type.
		/// </summary>
		int printIdFromDB = 0;
		DataCollection dataCollection = new DataCollection();
		/// <summary>
		/// Cursor into dcsToSend, advanced by one on each GetValues call.
		/// </summary>
		int listIndex = 0;
		Dictionary<int, string> headerDict = new Dictionary<int, string>();
		List<ILineComponent> lineComponents = null;
		int printoutID = 0;
		BindingList<VSharp01> lines = null;
		/// <summary>
		/// Set by GetValues for UpdateConfig; makes every generated line record carry Action 0
		/// instead of 1.
		/// </summary>
		bool removeActionSet = false;
		List<DataCollection> dcsToSend = null;

		public NonfiscalPrintoutsUC()
		{
			InitializeComponent();
			// Runs after InitializeComponent, which sets Name to "NonfiscalPrintoutsUC".
			xmlName = this.Name;
			lineComponents = new List<ILineComponent>();
			loadAvailableHeaders();
		}

		private void loadAvailableHeaders()
		{
			// Index 0 of typeComboBox is the only entry, and typeComboBox_SelectedIndexChanged
			// maps that index to printout ID 200.
			typeComboBox.Items.Add(ComponentsLib.Properties.Resources.DefinedPrintout);
		}

		/// <summary>
		/// Setting lineComponents to null is allowed because addLineObject creates a new list when
		/// it finds none.
		/// </summary>
		void clearForm()
		{
			if (lines != null)
			{
				lines.Clear();
				lines = null;
			}

			if (lineComponents != null)
			{
				lineComponents.Clear();
				lineComponents = null;
			}
			
			linesGroupBox.Controls.Clear();
			lineX = 0;
			lineY = 20;
		}

		public override bool ShouldPerformDropTable() { return true; }

		public override void DeleteAllClicked()
		{
			clearForm();
		}

		public override List<String> getPacketIDSequence()
		{
			List<String> list = new List<String>();
			list.Add("V#01");
			return list;
		}

		/// <summary>
		/// Lets the generators re-run themselves on the UI thread via Invoke, since they read
		/// control state.
		/// </summary>
		public delegate void GenerateDataCollections();

		void generateNewDataCollections()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new GenerateDataCollections(generateNewDataCollections));
				return;
			}

			listIndex = 0;
			dcsToSend = new List<DataCollection>();

			//V#00
			DataCollection v0 = new DataCollection("V#00");
			v0.Add("PrintoutID", this.printoutID);
			v0.Add("HeaderID", this.headerComboBox.SelectedIndex);
			// Attribute bit flags: 1 = print after receipt, 2 = without header, 4 = above receipt
			// price; with the first and third checked, att is 1 + 4 = 5. SetValues decodes the
			// same bits.
			int att = 0;
			if (printAfterReceiptCheckBox.Checked)
				att += 1;
			if (printWithoutHeaderCheckBox.Checked)
				att += 2;
			if (printAboveReceiptPriceCheckBox.Checked)
				att += 4;

			v0.Add("Attribs", att);

			//validate decimal
			decimal val = 0;
			// A comma is turned into a dot before parsing with the invariant culture. Unparsable
			// text leaves val at 0.
			decimal.TryParse(receiptPriceTextBox.Text.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out val);
			// The regex allows 1 to 7 integer digits and at most 2 decimals, with a dot or comma
			// as the separator; for example, 12345678 formats to "12345678.00", which has 8
			// integer digits, so the price is sent as "0". A negative value also fails because of
			// the minus sign.
			string price = val.ToString("0.00");
			Regex reg = new Regex(@"^[0-9]{1,7}(\.|,)?[0-9]{0,2}$");

			System.Text.RegularExpressions.Match match = reg.Match(price);
			if (!match.Success || match.Value != price)
			{
				//set val to 0
				price = "0";
			}

			v0.Add("Price", price);
			dcsToSend.Add(v0); //add first V#00


			//Add blank list
			DataCollection blankDC;
			// 20 blank records with Action 0, one for each index 0 to 19, matching the 20-line cap
			// in addButton_Click; they are queued before the records for the real lines.
			for (int i = 0; i < 20; i++)
			{
				blankDC = new DataCollection("V#01");
				blankDC.DataCollectionName = "V#01";
				blankDC.Add("Action", 0);
				blankDC.Add("Index", i);
				blankDC.Add("LineID", 0);
				blankDC.Add("_reserved", "");
				blankDC.Add("Attrib1", "");
				blankDC.Add("Attrib2", "");
				blankDC.Add("Attrib3", "");
				blankDC.Add("Attrib4", "");
				blankDC.Add("Text1", "");
				blankDC.Add("Text2", "");
				blankDC.Add("Text3", "");
				blankDC.Add("Text4", "");
				dcsToSend.Add(blankDC);
			}

			//alternative
			if (lineComponents != null)
			{
				DataCollection v1;
				foreach (ILineComponent cmp in lineComponents)
				{
					v1 = new DataCollection("V#01");
					v1.DataCollectionName = "V#01";
					// The Action value follows the exchange type set in GetValues.
					if (removeActionSet)
					{
						v1.Add("Action", 0);
					}
					else
					{
						v1.Add("Action", 1);
					}
					v1.Add("Index", cmp.Index);
					v1.Add("LineID", cmp.LineID);
					v1.Add("_reserved", cmp.Reserved);
					v1.Add("Attrib1", cmp.Attrib1);
					v1.Add("Attrib2", cmp.Attrib2);
					v1.Add("Attrib3", cmp.Attrib3);
					v1.Add("Attrib4", cmp.Attrib4);
					v1.Add("Text1", cmp.Text1);
					v1.Add("Text2", cmp.Text2);
					v1.Add("Text3", cmp.Text3);
					v1.Add("Text4", cmp.Text4);
					dcsToSend.Add(v1);
				}
			}
		}

		void generateDataCollections()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new GenerateDataCollections(generateDataCollections));
				return;
			}
			//Bad implementation - can be overused, which then murders transmission
			listIndex = 0;
			dcsToSend = new List<DataCollection>();

			//V#00
			dataCollection.Add("HeaderID", this.headerComboBox.SelectedIndex);
			if (printAfterReceiptCheckBox.Checked)
				dataCollection.Add("Attribs", 1);
			else
				dataCollection.Add("Attribs", 0);
			dataCollection.Add("_reserved", "");
			dcsToSend.Add(dataCollection); //add first V#00

			if (lines != null)
			{
				DataCollection cmpDataCollection;

				// Each record keeps the Action stored in its VSharp01 item rather than a fixed
				// value.
				foreach (VSharp01 cmp in lines)
				{
					cmpDataCollection = new DataCollection("V#01");
					cmpDataCollection.Add("Action", cmp.Action);
					cmpDataCollection.Add("Index", cmp.Index);
					cmpDataCollection.Add("LineID", cmp.LineID);
					cmpDataCollection.Add("_reserved", cmp.Reserved);
					cmpDataCollection.Add("Attrib1", cmp.Attrib1);
					cmpDataCollection.Add("Attrib2", cmp.Attrib2);
					cmpDataCollection.Add("Attrib3", cmp.Attrib3);
					cmpDataCollection.Add("Attrib4", cmp.Attrib4);
					cmpDataCollection.Add("Text1", cmp.Text1);
					cmpDataCollection.Add("Text2", cmp.Text2);
					cmpDataCollection.Add("Text3", cmp.Text3);
					cmpDataCollection.Add("Text4", cmp.Text4);
					dcsToSend.Add(cmpDataCollection);
				}
			}
		}

		/// <summary>
		/// Hands out records one per call. For example, with 2 line controls, a firstRead call
		/// builds 1 + 20 + 2 = 23 records and returns the first; the next 22 calls return the rest
		/// in order, and the call after that returns null.
		/// </summary>
		public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
		{
			// Reading the configuration produces nothing from this control.
			if (exchangeType == DataExchangeType.ReadConfig)
			{
				return null;
			}

			if (exchangeType == DataExchangeType.UpdateConfig)
			{
				removeActionSet = true;
			}
			else
			{
				removeActionSet = false;
			}

			//Generate all DataCollections
			if (firstRead)
			{
				listIndex = 0;
				generateNewDataCollections();
			}

			// A null list, an empty list or an exhausted cursor all end the sequence with null.
			if (dcsToSend == null || dcsToSend.Count == 0 || dcsToSend.Count == listIndex)
				return null;
			else if (listIndex < dcsToSend.Count)
			{
				DataCollection collection = dcsToSend[listIndex];
				listIndex++;
				return collection;
			}
			return null;
		}

		public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
		{
			//FIRST STEP - PREPARE 
			if (firstWrite)
			{
				// The form is cleared before the first record is read, so a header with PrintoutID
				// 0 leaves an empty line stack.
				clearForm();
				if (values != null)
				{
					if (values.DataCollectionName == "V#01")
					{
						// The lists are only recreated when the first record is a V#01 with a
						// non-zero Action.
						if (values.Get("Action").Value.ToString() != "0")
						{
							//if first step - init
							lineComponents = new List<ILineComponent>();
							lines = new BindingList<VSharp01>();
						}
					}
				}
			}

			//SECOND STEP - LOAD V#00 / Header
			if (values != null)
			{
				// A record with no name is read as a header.
				if (values.DataCollectionName == "V#00" || values.DataCollectionName == null)
				{
					// These casts need the values boxed exactly as int and decimal.
					int pID = (int)values.Get("PrintoutID").Value;
					int hID = (int)values.Get("HeaderID").Value;
					int att = (int)values.Get("Attribs").Value;
					decimal price = (decimal)values.Get("Price").Value;

					if (pID == 0) { return true; } //no dataCollectionName correct, no more steps
					printIdFromDB = pID;

					loadDictionaries(pID);
					loadHeaders();

					// Selecting the type fires typeComboBox_SelectedIndexChanged, which sets
					// printoutID and refills both combo boxes. This is why the header index is set
					// only afterwards. The explicit loadDictionaries and loadHeaders calls fill
					// the headers when the type index is already 0 and no event fires.
					if (pID == 200)
						typeComboBox.SelectedIndex = 0;

					// hID must be -1 or within the loaded header count (2 for type 200); otherwise
					// the ComboBox throws ArgumentOutOfRangeException.
					headerComboBox.SelectedIndex = hID;

					if ((att & 1) > 0)
						printAfterReceiptCheckBox.Checked = true;
					else
						printAfterReceiptCheckBox.Checked = false;

					if ((att & 2) > 0)
						printWithoutHeaderCheckBox.Checked = true;
					else
						printWithoutHeaderCheckBox.Checked = false;

					if ((att & 4) > 0)
						printAboveReceiptPriceCheckBox.Checked = true;
					else
						printAboveReceiptPriceCheckBox.Checked = false;

					// Trailing zeros are dropped: 12.50 shows as "12.5" and 3.00 as "3".
					receiptPriceTextBox.Text = price.ToString("0.##");
				}
				else if (values.DataCollectionName == "V#01" && !values.Get("Attrib1").IsDbNull)
				{
					//SECOND STEP - ADD LINES FROM DB
					int lineID = (int)values.Get("LineID").Value;

					// This relies on a V#00 record having set printIdFromDB before any line
					// records arrive.
					this.addLineObject(this.printIdFromDB, lineID, values); //proper line object
				}
			}

			//no more datacollections to handle - 
			return true;
		}

		private void addButton_Click(object sender, EventArgs e)
		{
			// Caps the stack at 20 line controls, the same count as the blank records sent by
			// generateNewDataCollections.
			if (!(linesGroupBox.Controls.Count < 20)) return;

			if (this.printoutID == 200)
			{
				//exception hard coded - line
				int newLineID = 0;
				// Maps the combo position to a line ID; for example, index 2 gives 249. Index 7
				// exists only when loadLines added the eighth item. Any other index, including -1
				// when nothing is selected, leaves 0.
				switch(lineIDComboBox.SelectedIndex)
				{
					case 0:
						newLineID = 0;
						break;
					case 1:
						newLineID = 3;
						break;
					case 2: 
						newLineID = 249;
						break;
					case 3: 
						newLineID = 250;
						break;
					case 4:
						newLineID = 251;
						break;
					case 5:
						newLineID = 252;
						break;
					case 6:
						newLineID = 255; //empty
						break;
					case 7:
						newLineID = 248;
						break;
				}

				addLineObject(this.printoutID, newLineID, null);
			}
			else
			{
				// For other printout types, the combo position is passed on as the line ID.
				addLineObject(this.printoutID, lineIDComboBox.SelectedIndex, null); //add brand new, clean line
			}
		}

		private void addLineObject(int printID, int lineID, DataCollection values)
		{
			//if line is null - dead end
			UserControl newObj = LineFactory.Get(printID, lineID);
			// An unknown printID/lineID pair adds nothing.
			if (newObj == null) return;

			//Is it proper line component
			ILineComponent cmp = (ILineComponent)newObj;

			if (values != null)
			{
				// When values are given, the control is filled from a stored record. The casts
				// need int-boxed attributes and non-null texts.
				int act = (int)values.Get("Action").Value;
				int idx = (int)values.Get("Index").Value;
				string res = values.Get("_reserved").Value.ToString();
				int att1 = (int)values.Get("Attrib1").Value;
				int att2 = (int)values.Get("Attrib2").Value;
				int att3 = (int)values.Get("Attrib3").Value;
				int att4 = (int)values.Get("Attrib4").Value;
				string txt1 = values.Get("Text1").Value.ToString();
				string txt2 = values.Get("Text2").Value.ToString();
				string txt3 = values.Get("Text3").Value.ToString();
				string txt4 = values.Get("Text4").Value.ToString();

				//Set basic propertires
				cmp.Action = act;
				cmp.Index = idx;
				cmp.Attrib1 = att1;
				cmp.Attrib2 = att2;
				cmp.Attrib3 = att3;
				cmp.Attrib4 = att4;
				cmp.Text1 = txt1;
				cmp.Text2 = txt2;
				cmp.Text3 = txt3;
				cmp.Text4 = txt4;
				cmp.LineID = lineID;
			}

			//INITIAL COORDS
			int cnt = this.linesGroupBox.Controls.Count;

			int height = 0;

			// Stacks controls vertically. After clearForm, lineY is 20, so the first control goes
			// to 30. If that control is 40 high, the next one goes to 30 + 40 + 10 = 80.
			if (cnt > 0)
			{
				height = linesGroupBox.Controls[cnt - 1].Height;
			}

			if (height > 0)
			{
				int lastY = linesGroupBox.Controls[cnt - 1].Location.Y;
				lineX = 10;
				lineY = lineY + height + 10;
			}
			else
			{
				lineX = 10;
				lineY = lineY + 10;
			}

			newObj.Location = new Point(lineX, lineY);
			if (lineComponents == null)
			{
				lineComponents = new List<ILineComponent>();
			}

			// Indexes are renumbered so that each new line follows the last one; this overrides
			// any Index loaded from values. The first line keeps its own.
			if (lineComponents.Count >= 1)
			{
				cmp.Index = lineComponents[lineComponents.Count - 1].Index + 1;
			}
			
			// Both collections grow together, so position n in one matches position n in the
			// other; removeButton_Click relies on this.
			lineComponents.Add(cmp);
			this.linesGroupBox.Controls.Add(newObj);
		}
		
		/// <summary>
		/// Removes the last line and replaces dcsToSend with a single Action 0 record describing
		/// it, which drops any records still pending.
		/// </summary>
		private void removeButton_Click(object sender, EventArgs e)
		{
			if (linesGroupBox.Controls.Count < 1) return;

			int cnt = linesGroupBox.Controls.Count;

			int lineIDX = ((ILineComponent)(UserControl)linesGroupBox.Controls[cnt - 1]).LineID;
			UserControl control = (UserControl)linesGroupBox.Controls[cnt - 1];

			ILineComponent cmp = (ILineComponent)control;

			//Create a temporary DataCollection object as a storage for further transmission
			DataCollection dcToRemove = new DataCollection("V#01");
			dcToRemove.Add("Action", 0);
			dcToRemove.Add("Index", cmp.Index);
			dcToRemove.Add("LineID", cmp.LineID);
			dcToRemove.Add("_reserved", cmp.Reserved);
			dcToRemove.Add("Attrib1", cmp.Attrib1);
			dcToRemove.Add("Attrib2", cmp.Attrib2);
			dcToRemove.Add("Attrib3", cmp.Attrib3);
			dcToRemove.Add("Attrib4", cmp.Attrib4);
			dcToRemove.Add("Text1", cmp.Text1);
			dcToRemove.Add("Text2", cmp.Text2);
			dcToRemove.Add("Text3", cmp.Text3);
			dcToRemove.Add("Text4", cmp.Text4);

			dcsToSend = new List<DataCollection>();
			dcsToSend.Add(dcToRemove);

			if (cnt == 0) return;

			int height = 0;
			// lineY moves back by the removed control's height plus the gap. When the last
			// remaining line goes, lineY resets to 20 so the next one lands at 30 again.
			if (cnt > 1)
			{
				height = linesGroupBox.Controls[cnt - 1].Height;
				lineY = lineY - (height + 10);
			}
			else
			{
				lineY = 20; //default
			}

			//remove from list
			lineComponents.RemoveAt(lineComponents.Count - 1);
			// After the list removal, lineComponents.Count equals the removed control's former
			// position in the group box.
			linesGroupBox.Controls.RemoveAt(lineComponents.Count);
			
			control.Dispose();
		}

		private void NonfiscalPrintoutsUC_Load(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Only index 0 changes printoutID; any other index keeps the previous ID for the reloads
		/// below.
		/// </summary>
		private void typeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index = typeComboBox.SelectedIndex;
			if (index == 0)
                printoutID = 200;  //V4 Printout definded custom type - raw non fiscal printout feature
			
			dataCollection.UpdateOrAdd("PrintoutID", printoutID);
			loadDictionaries(this.printoutID);
			loadHeaders();
			loadLines(); //fill proper line values

			
		}

		/// <summary>
		/// The header combo position is what generateNewDataCollections sends as HeaderID.
		/// </summary>
		private void loadHeaders()
		{
			headerComboBox.Items.Clear();
			foreach (var dictVal in headerDict)
			{
				headerComboBox.Items.Add(dictVal.Value);
			}
		}

		/// <summary>
		/// Only printout IDs 7 and 200 have headers; any other ID leaves the dictionary empty.
		/// </summary>
		private void loadDictionaries(int pID)
		{
			headerDict.Clear();
			
			switch (pID)
			{
				case 7:
					//Ticket headers
					headerDict.Add(0, "POKWITOWANIE");
					headerDict.Add(1, "BILET");
					headerDict.Add(2, "BILET NA MECZ");
					break;

				case 200:
					//Undef headers
					headerDict.Add(0, "WYDRUK NIEFISKALNY");
					headerDict.Add(1, "(brak tytułu)");
					break;
			}
		}

		/// <summary>
		/// The item order matters: addButton_Click turns the selected position into a line ID,
		/// either directly or through its switch for type 200.
		/// </summary>
		private void loadLines()
		{
			lineIDComboBox.Items.Clear();

			switch (this.printoutID)
			{
				case 7:
					//Ticket lines
					lineIDComboBox.Items.Add("Zwrot");
					lineIDComboBox.Items.Add("Środek płatności");
					lineIDComboBox.Items.Add("Kwota");
					lineIDComboBox.Items.Add("Konto");
					lineIDComboBox.Items.Add("Podpis................................");
					lineIDComboBox.Items.Add("Imię:");
					lineIDComboBox.Items.Add("Nazwisko:");
					lineIDComboBox.Items.Add("Pesel:");
					lineIDComboBox.Items.Add("Nr Biletu:");
					lineIDComboBox.Items.Add("Sezon:");
					lineIDComboBox.Items.Add("Data:");
					lineIDComboBox.Items.Add("Cena:");
					lineIDComboBox.Items.Add("Sektor:");
					lineIDComboBox.Items.Add("Miejsce:");
					lineIDComboBox.Items.Add("Trybuna:");
					lineIDComboBox.Items.Add("Opis:");
					lineIDComboBox.Items.Add("Informacja:");
					break;
				case 200:
					//Undef lines
					lineIDComboBox.Items.Add("Linia tekstowa");
					lineIDComboBox.Items.Add("Linia tekstowa prywatna (* na kopii)");
					lineIDComboBox.Items.Add("QR kod");
					lineIDComboBox.Items.Add("Grafika");
					lineIDComboBox.Items.Add("Lista pozycji z ostatniego paragonu");
					lineIDComboBox.Items.Add("Kod kreskowy");
					lineIDComboBox.Items.Add("<pusta linia>");

					// The extra eighth item, which addButton_Click maps to line ID 248, appears
					// only when the selected device name contains this text.
					if (GlobalSettings.selectedDeviceName.Contains("Soleo LAN E"))
					lineIDComboBox.Items.Add("Numer sekwencyjny");
					break;
			}
			
		}

		private void lineIDComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			

		}

		private void receiptPriceTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only digits, control keys and a single '.' can be typed. A comma cannot be typed;
			// generateNewDataCollections parses the dot as the decimal mark.
			if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && (e.KeyChar != '.'))
			{
				e.Handled = true;
			}

			// only allow one decimal point
			if (e.KeyChar == '.' && (sender as TextBox).Text.IndexOf('.') > -1)
			{
				e.Handled = true;
			}
		}
	}
}
