using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using TypesLib;

namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// The keyboard form (J#00): which article (by its EAN) or which function each key of the
    /// device's keyboard carries. The keys come from the device's keyboard file, the functions
    /// from the key-function file less the device's inactive ones, both in the data folder.
    /// </summary>
    public partial class KeyBoardUC : SuperUserCtrl
    {
        // Key types of KeyEANFunctionTriplet.
        private const int KEY_EMPTY = 0;
        private const int KEY_EAN = 1;
        private const int KEY_FUNCTION = 2;

        private const int KEY_WIDTH = 90;
        private const int KEY_HEIGHT = 50;

        /// <summary>
        /// The keys by key code; keyButtons keeps the keyboard file's order, each button's Tag is
        /// its key code.
        /// </summary>
        private Dictionary<int, KeyEANFunctionTriplet> keys = new Dictionary<int, KeyEANFunctionTriplet>();
        private List<Button> keyButtons = new List<Button>();
        /// <summary>
        /// The device's active functions: code and label, in the order of comboBoxFunction.
        /// </summary>
        private List<KeyValuePair<string, string>> functions = new List<KeyValuePair<string, string>>();
        private int selectedKey = -1;
        private int rowIndex = 0;

        /// <summary>
        /// Filled by calculateButtons: one button a key, placed as on the keyboard, with the
        /// key's code and what it carries.
        /// </summary>
        public List<Button> listOfPrintButtons = new List<Button>();

        public KeyBoardUC()
        {
            InitializeComponent();
            xmlName = Name;
            regenerate(false);
        }

        /// <summary>
        /// Builds the keys and the function list again for the selected device. With
        /// keepAssignments the keys that are still on the keyboard keep what they carry.
        /// </summary>
        public void regenerate(bool keepAssignments)
        {
            Dictionary<int, KeyEANFunctionTriplet> oldKeys = keys;
            keys = new Dictionary<int, KeyEANFunctionTriplet>();
            foreach (Button b in keyButtons)
                b.Dispose();
            keyButtons.Clear();
            selectedKey = -1;
            labelKeyCode.Text = "";

            loadFunctions();

            XmlDocument keyboardDoc = loadDataFile(GlobalSettings.selectedDeviceKeyboardFilename);
            if (keyboardDoc == null)
                return;

            // <key code row column />: the key's code and its place on the keyboard, from 0.
            foreach (XmlNode keyNode in keyboardDoc.GetElementsByTagName("key"))
            {
                int code = int.Parse(keyNode.Attributes["code"].Value);
                int row = int.Parse(keyNode.Attributes["row"].Value);
                int column = int.Parse(keyNode.Attributes["column"].Value);

                if (keepAssignments && oldKeys.ContainsKey(code))
                    keys[code] = oldKeys[code];
                else
                    keys[code] = new KeyEANFunctionTriplet(code, KEY_EMPTY, "");

                Button b = new Button();
                b.Tag = code;
                b.Location = new Point(column * KEY_WIDTH, row * KEY_HEIGHT);
                b.Size = new Size(KEY_WIDTH - 2, KEY_HEIGHT - 2);
                b.Click += keyButton_Click;
                b.Text = keyText(keys[code]);
                keyButtons.Add(b);
                panelKeys.Controls.Add(b);
            }
        }

        /// <summary>
        /// Fills listOfPrintButtons from the keys as they are now.
        /// </summary>
        public void calculateButtons()
        {
            listOfPrintButtons = new List<Button>();
            foreach (Button key in keyButtons)
            {
                Button b = new Button();
                b.Location = key.Location;
                b.Size = key.Size;
                b.Text = keyText(keys[(int)key.Tag]);
                listOfPrintButtons.Add(b);
            }
        }

        /// <summary>
        /// One key a call, in the keyboard file's order, empty keys too; the first read starts at
        /// the first key and null follows the last one.
        /// </summary>
        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            if (firstRead)
                rowIndex = 0;

            if (rowIndex >= keyButtons.Count)
                return null;

            KeyEANFunctionTriplet key = keys[(int)keyButtons[rowIndex].Tag];
            rowIndex++;

            DataCollection dc = new DataCollection();
            dc.Add("KeyCode", key.KeyCode);
            dc.Add("KeyType", key.KeyType);
            dc.Add("EanOrFunctionCode", key.EanOrFunctionCode);
            return dc;
        }

        /// <summary>
        /// The first record of an exchange empties every key; each record sets one key. Codes the
        /// keyboard doesn't have are passed over.
        /// </summary>
        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            if (firstWrite)
            {
                foreach (Button b in keyButtons)
                    setKey(new KeyEANFunctionTriplet((int)b.Tag, KEY_EMPTY, ""));
            }

            if (values == null)
                return true;

            int code = Convert.ToInt32(values.Get("KeyCode").Value);
            if (keys.ContainsKey(code))
            {
                setKey(new KeyEANFunctionTriplet(code,
                    Convert.ToInt32(values.Get("KeyType").Value),
                    Convert.ToString(values.Get("EanOrFunctionCode").Value)));
            }

            return true;
        }

        private void setKey(KeyEANFunctionTriplet key)
        {
            keys[key.KeyCode] = key;
            foreach (Button b in keyButtons)
            {
                if ((int)b.Tag == key.KeyCode)
                    b.Text = keyText(key);
            }
        }

        /// <summary>
        /// The key's code, and under it its EAN or the label of its function.
        /// </summary>
        private string keyText(KeyEANFunctionTriplet key)
        {
            string text = key.KeyCode.ToString();
            if (key.KeyType == KEY_EAN)
                text += "\n" + key.EanOrFunctionCode;
            else if (key.KeyType == KEY_FUNCTION)
                text += "\n" + functionLabel(key.EanOrFunctionCode);
            return text;
        }

        private string functionLabel(string code)
        {
            foreach (KeyValuePair<string, string> f in functions)
            {
                if (f.Key == code)
                    return f.Value;
            }
            return code;
        }

        /// <summary>
        /// Reads the key-function file: <function id> elements with a <label lang> each. The
        /// device's inactive functions are 1-based positions in the file, separated by ';' (null
        /// when the device names none).
        /// </summary>
        private void loadFunctions()
        {
            functions.Clear();
            comboBoxFunction.Items.Clear();

            XmlDocument functionsDoc = loadDataFile(GlobalSettings.functionsFilename);
            if (functionsDoc == null)
                return;

            List<string> inactive = new List<string>((GlobalSettings.selectedDeviceNotActiveKeyFunctionsIndices ?? "").Split(';'));
            int position = 1;
            foreach (XmlNode functionNode in functionsDoc.GetElementsByTagName("function"))
            {
                if (!inactive.Contains(position.ToString()))
                {
                    KeyValuePair<string, string> f = new KeyValuePair<string, string>(functionNode.Attributes["id"].Value, getLabel(functionNode));
                    functions.Add(f);
                    comboBoxFunction.Items.Add(f.Value);
                }
                position++;
            }
        }

        /// <summary>
        /// The label in the program's language.
        /// </summary>
        private string getLabel(XmlNode node)
        {
            foreach (XmlNode label in node.SelectNodes("./label"))
            {
                if (label.Attributes["lang"].Value.Equals(GlobalSettings.language))
                    return label.InnerText;
            }
            return "No item Label";
        }

        /// <summary>
        /// Null when no file is named or it can't be read.
        /// </summary>
        private XmlDocument loadDataFile(string fileName)
        {
            if (fileName == null || fileName.Length == 0)
                return null;

            string path = Application.StartupPath + "\\" + GlobalSettings.DATA_FOLDER + "\\" + fileName;
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(path);
            }
            catch
            {
                MessageBox.Show("Problem loading " + path + " in keyboard user control");
                return null;
            }
            return doc;
        }

        private void keyButton_Click(object sender, EventArgs e)
        {
            selectedKey = (int)((Button)sender).Tag;
            KeyEANFunctionTriplet key = keys[selectedKey];
            labelKeyCode.Text = selectedKey.ToString();

            radioButtonEmpty.Checked = key.KeyType == KEY_EMPTY;
            radioButtonEAN.Checked = key.KeyType == KEY_EAN;
            radioButtonFunction.Checked = key.KeyType == KEY_FUNCTION;
            textBoxEAN.Text = key.KeyType == KEY_EAN ? key.EanOrFunctionCode : "";
            comboBoxFunction.SelectedIndex = -1;
            for (int i = 0; i < functions.Count; i++)
            {
                if (key.KeyType == KEY_FUNCTION && functions[i].Key == key.EanOrFunctionCode)
                    comboBoxFunction.SelectedIndex = i;
            }
        }

        /// <summary>
        /// Gives the selected key what the radio buttons choose.
        /// </summary>
        private void buttonAssign_Click(object sender, EventArgs e)
        {
            if (selectedKey < 0)
                return;

            if (radioButtonEAN.Checked)
                setKey(new KeyEANFunctionTriplet(selectedKey, KEY_EAN, textBoxEAN.Text.Trim()));
            else if (radioButtonFunction.Checked && comboBoxFunction.SelectedIndex >= 0)
                setKey(new KeyEANFunctionTriplet(selectedKey, KEY_FUNCTION, functions[comboBoxFunction.SelectedIndex].Key));
            else if (radioButtonEmpty.Checked)
                setKey(new KeyEANFunctionTriplet(selectedKey, KEY_EMPTY, ""));
        }
    }
}
