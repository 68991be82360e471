/*
 * Builds a checkbox tree from an XML options file and converts between the tree's check marks and
 * integer bitmask values named Options_1, Options_2 and so on. The constructor runs
 * InitializeComponent and then initializeTree. Each "option" element becomes a top-level node,
 * with "optionItem" children or "subOption" groups that hold their own items. SetValues decodes
 * incoming integers into child check marks, bit l of a group's value going to child l. Each check
 * change fires AfterCheck, which re-encodes the groups into the options fields that GetValues
 * returns on a first read. Which groups take part depends on GlobalSettings.packetId and on the
 * device name captured when the control is created.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;

namespace ComponentsLib.DesignUserControls
{
    public class OptionsTreeUC : SuperUserCtrl
    {
        /// <summary>
        /// In SetValues, this value goes into a group node's StateImageIndex once any of its
        /// children is checked.
        /// </summary>
        private const int SOME_SELECTED_INDEX = 2;

        private XmlDocument xmlDoc;

        /// <summary>
        /// Field initializers read the global settings once, when the control is constructed. Later
        /// changes to language or device do not reach this instance.
        /// </summary>
        String language = TypesLib.GlobalSettings.language;

        String deviceName = TypesLib.GlobalSettings.selectedDeviceName;

        String optionsFilename = "";

        private My.Examples.UserControls.TriStateTreeView triStateTreeView;

        /// <summary>
        /// Each optionsN field holds the bitmask for top-level node N-1, as last computed by
        /// AfterCheck. They start at 0, so GetValues reports zeros until a check changes.
        /// </summary>
        private int options1 = 0;
        private int options2 = 0;
        private int options3 = 0;
        private int options4 = 0;
        private int options5 = 0;
        private int options6 = 0;
        private int options7 = 0;
        private int options8 = 0;
        private int options9 = 0;
        private int options10 = 0;
        private int options11 = 0;

        private int options12 = 0;
        private int options13 = 0;
        private int options14 = 0;
        private int options15 = 0;
        private int options16 = 0;

        /// <summary>
        /// Only GetValues reads this flag. In its fallback branch, a true value leaves out
        /// Options_8 and Options_9.
        /// </summary>
        private bool aSharp00 = false;

        private System.ComponentModel.IContainer components = null;

        public OptionsTreeUC()
        {
            InitializeComponent();
            // InitializeComponent sets Name to "OptionsTreeUC", so this copy has to come after it.
            this.xmlName = this.Name;

            // The tree view is created in InitializeComponent, so the tree can only be filled
            // after that call.
            this.initializeTree();
        }

        public bool ASharp00
        {
            get
            {
                return aSharp00;
            }
            set
            {
                aSharp00 = value;
            }
        }

        void initializeTree()
        {
            // An empty per-device config name falls back to the default file. Both paths resolve
            // inside DATA_FOLDER under the application's startup folder.
            if (TypesLib.GlobalSettings.selectedDeviceOptionsConfigFilename == "")
            {
                optionsFilename = Application.StartupPath + "\\" + TypesLib.GlobalSettings.DATA_FOLDER + "\\" + TypesLib.GlobalSettings.DEFAULT_OPTIONS_UC_FILENAME;
            }
            else
            {
                optionsFilename = Application.StartupPath + "\\" + TypesLib.GlobalSettings.DATA_FOLDER + "\\" + TypesLib.GlobalSettings.selectedDeviceOptionsConfigFilename;
            }


            xmlDoc = new XmlDocument();
            // With a null resolver, external DTDs and entities named in the file are not fetched
            // while it loads.
            xmlDoc.XmlResolver = null;

            try
            {
                xmlDoc.Load(optionsFilename);
            }
            catch
            {
                // On any load or parse error the user sees a message and the method returns early.
                // The tree stays empty, and the BeforeCheck handler is not attached.
                MessageBox.Show("Problem loading "+optionsFilename+" in options user control");
                return;
            }

            // Matches "option" elements at any depth, in document order. That order sets the
            // top-level node indexes that SetValues and AfterCheck rely on.
            XmlNodeList nodes = xmlDoc.GetElementsByTagName("option");

            foreach (XmlNode optionNode in nodes)
            {
                
                //one option node
                TreeNode treeNode = new TreeNode(this.getOptionLabel(optionNode));

                // Only the presence of the attribute matters, not its value. A gray node is then
                // locked by the BeforeCheck handler.
                if (optionNode.Attributes["enabled"] != null)
                {
                    treeNode.ForeColor = System.Drawing.Color.Gray;
                }

                addSuboptions(treeNode, optionNode);

                triStateTreeView.Nodes.Add(treeNode);

             }

            triStateTreeView.Refresh();
            // The handler is attached only after the tree is filled. The load-failure path above
            // never reaches this line.
            triStateTreeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(triStateTreeView_BeforeCheck);
        }
        
        /// <summary>
        /// Cancels any check change on a gray node. In WinForms, setting Checked from code raises
        /// BeforeCheck as well, so SetValues and uncheckTree cannot change gray items either.
        /// </summary>
        private void triStateTreeView_BeforeCheck(System.Object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            //if the color of node is gray do not check the node
            if (e.Node.ForeColor == System.Drawing.Color.Gray)
            {
                e.Cancel = true;
            }
        }
        
        /// <summary>
        /// Returns the text of the first "label" child whose "lang" attribute equals the language
        /// captured at construction, or an empty string when none matches.
        /// </summary>
        string getOptionLabel(XmlNode node)
        {
            XmlNodeList nodes = node.SelectNodes("./label");
            foreach (XmlNode labelNode in nodes)
            {
                if (labelNode.Attributes["lang"].Value == language) return labelNode.InnerText;
            }
            return "";
        }

        /// <summary>
        /// Adds the third-level items of one subOption group, graying those that carry an "enabled"
        /// attribute.
        /// </summary>
        void addLevelDeepSuboptions(TreeNode treeNode, XmlNode suboptionNode)
        {

            XmlNodeList nodes = suboptionNode.SelectNodes("./optionItem");
            
                foreach (XmlNode childNode in nodes)
                {
                    // start a new tree node
                    TreeNode newNode = new TreeNode(this.getOptionLabel(childNode));

                    if (childNode.Attributes["enabled"] != null)
                    {
                        newNode.ForeColor = System.Drawing.Color.Gray;
                    }

                    treeNode.Nodes.Add(newNode);
                }
       
        
        }

        /// <summary>
        /// When an option has any subOption children, they become its child nodes and its direct
        /// optionItem children are ignored. Otherwise the optionItems are added directly. subOption
        /// nodes themselves are never grayed.
        /// </summary>
        private void addSuboptions(TreeNode treeNode, XmlNode optionNode)
        {
            XmlNodeList nodes = optionNode.SelectNodes("./optionItem");

            XmlNodeList nodes_level2 = optionNode.SelectNodes("./subOption");

            if (nodes_level2.Count > 0)
            {
                foreach (XmlNode childNode in nodes_level2)
                {
                    // start a new tree node
                    TreeNode newNode = new TreeNode(this.getOptionLabel(childNode));

                    addLevelDeepSuboptions(newNode, childNode);

                    // add it to the parent
                    treeNode.Nodes.Add(newNode);
                }
            }
            else {
                foreach (XmlNode childNode in nodes)
                {
                    // start a new tree node
                    TreeNode newNode = new TreeNode(this.getOptionLabel(childNode));

                    if (childNode.Attributes["enabled"] != null) {
                        newNode.ForeColor = System.Drawing.Color.Gray;
                    }

                    // add it to the parent
                    treeNode.Nodes.Add(newNode);
                }
            }
        }

        /// <summary>
        /// Clears only the top two levels. Items under subOption groups are left as they are.
        /// </summary>
        public void uncheckTree() 
        {
            foreach (TreeNode treeNode in triStateTreeView.Nodes) 
            {
                foreach (TreeNode  subTreeNode in treeNode.Nodes)
                {
                    subTreeNode.Checked = false;
                }
                treeNode.Checked = false;
            }
        }
        /// <summary>
        /// Pairs group nodes with Options_N integers in two parallel lists, then checks each child
        /// whose bit is set. Always returns true.
        /// </summary>
        public override bool SetValues(TypesLib.DataCollection values, TypesLib.DataExchangeType dataExchangeType, bool firstWrite)
        {            
            
            this.uncheckTree();

            // A null collection just leaves the tree cleared.
            if (values == null)
            {
                return true;
            }


            // The two lists are parallel. Entry i of optionsBinList is the 32-character bit string
            // that drives the children of treeNodesTrue[i].
            List<TreeNode> treeNodesTrue = new List<TreeNode>();
            List<String> optionsBinList = new List<String>();


            // Every branch below starts from these five top-level nodes paired with Options_1 to
            // Options_5. Each Value must hold a boxed int for the casts to succeed.
            treeNodesTrue.Add(triStateTreeView.Nodes[0]);
            treeNodesTrue.Add(triStateTreeView.Nodes[1]);
            treeNodesTrue.Add(triStateTreeView.Nodes[2]);
            treeNodesTrue.Add(triStateTreeView.Nodes[3]);
            treeNodesTrue.Add(triStateTreeView.Nodes[4]);

            
            optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_1").Value));
            optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_2").Value));
            optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_3").Value));
            optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_4").Value));
            optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_5").Value));

            // Packets A#17 and A#40 add top-level nodes 5 to 12, paired with Options_6 to
            // Options_13.
            if (TypesLib.GlobalSettings.packetId.Equals("A#17") || TypesLib.GlobalSettings.packetId.Equals("A#40"))
            {
                treeNodesTrue.Add(triStateTreeView.Nodes[5]);
                treeNodesTrue.Add(triStateTreeView.Nodes[6]);
                treeNodesTrue.Add(triStateTreeView.Nodes[7]);
                treeNodesTrue.Add(triStateTreeView.Nodes[8]);
                treeNodesTrue.Add(triStateTreeView.Nodes[9]);
                treeNodesTrue.Add(triStateTreeView.Nodes[10]);
                treeNodesTrue.Add(triStateTreeView.Nodes[11]);
                treeNodesTrue.Add(triStateTreeView.Nodes[12]);

                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_6").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_7").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_8").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_9").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_10").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_11").Value));

                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_12").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_13").Value));
                
                // Soleo devices other than "Soleo LAN E" add a fourteenth group, node 13, paired
                // with Options_14.
                if ((this.deviceName.StartsWith("Soleo")) && !this.deviceName.Equals("Soleo LAN E"))
                {                    
                    treeNodesTrue.Add(triStateTreeView.Nodes[13]);

                    optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_14").Value));
                }


            }
            else if (TypesLib.GlobalSettings.packetId.Equals("A#49"))
            {
                // A#49 adds nodes 5 to 15, paired with Options_6 to Options_16.
                treeNodesTrue.Add(triStateTreeView.Nodes[5]);
                treeNodesTrue.Add(triStateTreeView.Nodes[6]);
                treeNodesTrue.Add(triStateTreeView.Nodes[7]);
                treeNodesTrue.Add(triStateTreeView.Nodes[8]);
                treeNodesTrue.Add(triStateTreeView.Nodes[9]);
                treeNodesTrue.Add(triStateTreeView.Nodes[10]);
                treeNodesTrue.Add(triStateTreeView.Nodes[11]);
                treeNodesTrue.Add(triStateTreeView.Nodes[12]);
                treeNodesTrue.Add(triStateTreeView.Nodes[13]);
                treeNodesTrue.Add(triStateTreeView.Nodes[14]);
                treeNodesTrue.Add(triStateTreeView.Nodes[15]);


                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_6").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_7").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_8").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_9").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_10").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_11").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_12").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_13").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_14").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_15").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_16").Value));
            }
            else if (TypesLib.GlobalSettings.packetId.Equals("A#15"))
            {
                //A#15
                treeNodesTrue.Add(triStateTreeView.Nodes[5]);
                treeNodesTrue.Add(triStateTreeView.Nodes[6]);
                treeNodesTrue.Add(triStateTreeView.Nodes[7]);
                treeNodesTrue.Add(triStateTreeView.Nodes[8]);
                treeNodesTrue.Add(triStateTreeView.Nodes[9]);
                treeNodesTrue.Add(triStateTreeView.Nodes[10]);


                // For A#15, nodes 5 to 10 take Options_6 to Options_11.
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_6").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_7").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_8").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_9").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_10").Value));
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_11").Value));
            }
            else
            {
                // In the fallback, node 5 has subgroups that share the single Options_6 word. Each
                // subgroup gets its own slice of bits.
                String binaryString = GetIntBinaryString((int)values.Get("Options_6").Value);

                // subOptionSum counts the bits used so far from the right. With subgroups of 3, 3
                // and 4 items, the slices are bits 0-2, then 3-5, and then 7-10.
                int subOptionSum = 0;
                int currentSubOptionCount = 0;

                for (int i = 0; i < triStateTreeView.Nodes[5].Nodes.Count; i++)
                {
                    treeNodesTrue.Add(triStateTreeView.Nodes[5].Nodes[i]);
                                        
                    currentSubOptionCount = triStateTreeView.Nodes[5].Nodes[i].Nodes.Count;

                    // Bit 6 is skipped only when the first two subgroups hold exactly 6 items in
                    // total. getPrintoutOptionsInt writes a zero there for the same case.
                    if (i == 2 && subOptionSum == 6)
                    {
                        subOptionSum++;
                    }

                    subOptionSum += currentSubOptionCount;

                    // Left-padding the slice to 32 characters puts its lowest bit at index 31,
                    // where the shared decode loop starts reading. The sum of items plus any
                    // skipped bit must stay within 32, or Substring throws.
                    optionsBinList.Add(binaryString.Substring(binaryString.Length - subOptionSum, currentSubOptionCount).PadLeft(32, '0'));

                }
                
                // Top-level node 6 is decoded normally from Options_7.
                treeNodesTrue.Add(triStateTreeView.Nodes[6]);
                optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_7").Value));
                
                // Soleo E Plus adds nodes 7 and 8. The listed devices add only node 7. Any other
                // device stops at node 6.
                if (this.deviceName.Equals("Soleo E Plus"))
                {
                    treeNodesTrue.Add(triStateTreeView.Nodes[7]);
                    treeNodesTrue.Add(triStateTreeView.Nodes[8]);


                    optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_8").Value));
                    optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_9").Value));
                }
                else if (this.deviceName.StartsWith("Sento") || this.deviceName.Equals("Soleo LAN E") ||
                         this.deviceName.Equals("Mała Plus E 3.0") || this.deviceName.Equals("Lupo E 3.0") || this.deviceName.Equals("Nano 4.0"))
                {
                    treeNodesTrue.Add(triStateTreeView.Nodes[7]);

                    optionsBinList.Add(GetIntBinaryString((int)values.Get("Options_8").Value));
                }
                    
                

            }

            // Child l of group i reads character 31-l, which is bit l. For example, a value of 5
            // (binary ...101) checks children 0 and 2 and leaves child 1 unchecked.
            for (int i = 0; i < treeNodesTrue.Count; i++)
            {
                int j2 = 31;
                int j = treeNodesTrue[i].Nodes.Count - 1;

                for (int l = 0; l <= j; l++)
                {
                    if (optionsBinList[i][j2] == '0')
                        treeNodesTrue[i].Nodes[l].Checked = false;
                    else
                    {
                        treeNodesTrue[i].Nodes[l].Checked = true;
                        // In the fallback branch, this marks a subgroup of node 5, not a top-level
                        // node.
                        treeNodesTrue[i].StateImageIndex = SOME_SELECTED_INDEX;
                    }

                    j2--;
                    
                }

            }

            return true;
        }

        /// <summary>
        /// Produces all 32 bits, most significant first, so 6 gives 29 zeros followed by "110". A
        /// negative value has a '1' in the first position, because 1 &lt;&lt; 31 tests the sign
        /// bit.
        /// </summary>
        private static String GetIntBinaryString(int n)
        {
            char[] b = new char[32];
            int pos = 31;
            int i = 0;
            
            while (i < 32)
            {
                if ((n & (1 << i)) != 0)
                {
                    b[pos] = '1';
                }
                else
                {
                    b[pos] = '0';
                }
                pos--;
                i++;
            }
            return new string(b);
        }

        /// <summary>
        /// Returns data only when firstRead is true, and null otherwise. Options_1 to Options_7 are
        /// always included in the returned collection.
        /// </summary>
        public override TypesLib.DataCollection GetValues(TypesLib.DataExchangeType exchangeType, bool firstRead)
        {
            if (firstRead)
            {
                TypesLib.DataCollection ret = new TypesLib.DataCollection();
                ret.Add("Options_1", options1);
                ret.Add("Options_2", options2);
                ret.Add("Options_3", options3);
                ret.Add("Options_4", options4);
                ret.Add("Options_5", options5);
                ret.Add("Options_6", options6);
                ret.Add("Options_7", options7);

                // A#15 sends Options_1 to 11, A#17 and A#40 send 1 to 13 (1 to 14 for Soleo devices
                // other than Soleo LAN E), and A#49 sends 1 to 16.
                if (TypesLib.GlobalSettings.packetId.Equals("A#15"))
                {
                    ret.Add("Options_8", options8);
                    ret.Add("Options_9", options9);
                    ret.Add("Options_10", options10);
                    ret.Add("Options_11", options11);
                }
                else if (TypesLib.GlobalSettings.packetId.Equals("A#17") ||
                    TypesLib.GlobalSettings.packetId.Equals("A#40"))
                {
                    ret.Add("Options_8", options8);
                    ret.Add("Options_9", options9);
                    ret.Add("Options_10", options10);
                    ret.Add("Options_11", options11);
                    ret.Add("Options_12", options12);
                    ret.Add("Options_13", options13);
                    if ((deviceName.StartsWith("Soleo")) && !deviceName.Equals("Soleo LAN E")) 
                    ret.Add("Options_14", options14);
                }
                else if (TypesLib.GlobalSettings.packetId.Equals("A#49"))
                {
                    ret.Add("Options_8", options8);
                    ret.Add("Options_9", options9);
                    ret.Add("Options_10", options10);
                    ret.Add("Options_11", options11);
                    ret.Add("Options_12", options12);
                    ret.Add("Options_13", options13);
                    ret.Add("Options_14", options14);
                    ret.Add("Options_15", options15);
                    ret.Add("Options_16", options16);
                }
                else if (!aSharp00)
                {
                    ret.Add("Options_8", options8);
                    ret.Add("Options_9", options9);
                }


                return ret;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Runs after every check change, including those that SetValues makes from code. It
        /// rebuilds every options field that applies to the current packet, not just the group that
        /// changed.
        /// </summary>
        private void triStateTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            options1 = this.getOptionsInt(1);
            options2 = this.getOptionsInt(2);
            options3 = this.getOptionsInt(3);
            options4 = this.getOptionsInt(4);
            options5 = this.getOptionsInt(5);

            if (TypesLib.GlobalSettings.packetId.Equals("A#17") || 
                TypesLib.GlobalSettings.packetId.Equals("A#40"))
            {
                options6 = this.getOptionsInt(6);
                options7 = this.getOptionsInt(7);
                options8 = this.getOptionsInt(8);
                options9 = this.getOptionsInt(9);
                options10 = this.getOptionsInt(10);
                options11 = this.getOptionsInt(11);

                options12 = this.getOptionsInt(12);
                options13 = this.getOptionsInt(13);

                if ((deviceName.StartsWith("Soleo")) && !deviceName.Equals("Soleo LAN E")) 
                    options14 = this.getOptionsInt(14);
            }
            else if (TypesLib.GlobalSettings.packetId.Equals("A#49"))
            {
                options6 = this.getOptionsInt(6);
                options7 = this.getOptionsInt(7);
                options8 = this.getOptionsInt(8);
                options9 = this.getOptionsInt(9);
                options10 = this.getOptionsInt(10);
                options11 = this.getOptionsInt(11);
                options12 = this.getOptionsInt(12);
                options13 = this.getOptionsInt(13);
                options14 = this.getOptionsInt(14);
                options15 = this.getOptionsInt(15);
                options16 = this.getOptionsInt(16);
            } else if (TypesLib.GlobalSettings.packetId.Equals("A#15"))
            {
                options6 = this.getOptionsInt(6);
                options7 = this.getOptionsInt(7);
                options8 = this.getOptionsInt(8);
                options9 = this.getOptionsInt(9);
                options10 = this.getOptionsInt(10);
                options11 = this.getOptionsInt(11);
            }
            else
            {
                // Options_6 is packed across the subgroups of node 5, the reverse of how the
                // fallback branch of SetValues splits it.
                options6 = this.getPrintoutOptionsInt(6);
                options7 = this.getOptionsInt(7);

                if (this.deviceName.Equals("Soleo E Plus"))
                {
                    options8 = this.getOptionsInt(8);
                    options9 = this.getOptionsInt(9);
                }
                else if (this.deviceName.StartsWith("Sento") || this.deviceName.Equals("Soleo LAN E") ||
                    this.deviceName.Equals("Mała Plus E 3.0") || this.deviceName.Equals("Lupo E 3.0") || this.deviceName.Equals("Nano 4.0"))
                {
                    options8 = this.getOptionsInt(8);
                }
            }
        }

        /// <summary>
        /// Joins the check states of the items in subgroups 0, 1, 2 and, if present, 3 of the
        /// 1-based top-level node. That node must have at least three subgroups. Any fifth or later
        /// subgroup is ignored.
        /// </summary>
        private int getPrintoutOptionsInt(int nodeIndex)
        {
            StringBuilder sb = new StringBuilder();

            foreach (TreeNode node in triStateTreeView.Nodes[nodeIndex - 1].Nodes[0].Nodes)
            {
                if (node.Checked)
                    sb.Append(1);
                else
                    sb.Append(0);
            }
            foreach (TreeNode node in triStateTreeView.Nodes[nodeIndex - 1].Nodes[1].Nodes)
            {
                if (node.Checked)
                    sb.Append(1);
                else
                    sb.Append(0);
            }

            foreach (TreeNode node in triStateTreeView.Nodes[nodeIndex - 1].Nodes[2].Nodes)
            {
                // Inserts a zero before the first item of group 3 when the string is exactly 6 long. This
                // matches the bit SetValues skips when the first two groups hold 6 items.
                if (node.Index == 0 && sb.Length == 6)
                    sb.Append(0);

                if (node.Checked)
                    sb.Append(1);
                else
                    sb.Append(0);
            }

            if (triStateTreeView.Nodes[nodeIndex - 1].Nodes.Count >= 4)
            {
                foreach (TreeNode node in triStateTreeView.Nodes[nodeIndex - 1].Nodes[3].Nodes)
                {
                    if (node.Checked)
                        sb.Append(1);
                    else
                        sb.Append(0);
                }
            }

            // The string is padded to 32 characters. A longer string is not trimmed, and more than
            // 32 digits makes Convert.ToInt32 throw an overflow error.
            int sbLength = sb.Length;

            if (sbLength < 32)
            {
                while (sb.Length < 32)
                {
                    sb.Append(0);
                }
            }

            // create a string from the StringBuilder
            string bits = sb.ToString();

            // convert to an array
            char[] chars = bits.ToCharArray();

            // reverse the array
            Array.Reverse(chars);

            // create a new string from the array
            string reversed = new string(chars);


            // After the reversal, the first item appended becomes bit 0. Checked states 1,0,1 give
            // 5. A 32-digit string starting with '1' parses as a negative value.
            return Convert.ToInt32(reversed, 2);
        }

        

        /// <summary>
        /// Encodes the direct children of the 1-based top-level node, with child k as bit k.
        /// Checked states false, true, true give "011", which reverses to 6. This is the inverse of
        /// the decode loop in SetValues.
        /// </summary>
        private int getOptionsInt(int nodeIndex)
        {
            StringBuilder sb = new StringBuilder();

            foreach (TreeNode node in triStateTreeView.Nodes[nodeIndex - 1].Nodes)
            {
                if (node.Checked)
                    sb.Append(1);
                else
                    sb.Append(0);        
            }
        
            int sbLength = sb.Length;

            if (sbLength < 32)
            {
                while (sb.Length < 32)
                {
                    sb.Append(0);
                }
            }

            // create a string from the StringBuilder
            string bits = sb.ToString();

            // convert to an array
            char[] chars = bits.ToCharArray();

            // reverse the array
            Array.Reverse(chars);

            // create a new string from the array
            string reversed = new string(chars);


            return Convert.ToInt32(reversed, 2);
        }

        /// <summary>
        /// Disposes the designer container when disposing, then lets the base class release the
        /// rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the tree view with checkboxes, applies its layout from resources and wires
        /// AfterCheck. BeforeCheck is wired separately, in initializeTree.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsTreeUC));
            this.triStateTreeView = new My.Examples.UserControls.TriStateTreeView();
            this.SuspendLayout();
            // triStateTreeView
            this.triStateTreeView.CheckBoxes = true;
            resources.ApplyResources(this.triStateTreeView, "triStateTreeView");
            this.triStateTreeView.Name = "triStateTreeView";
            this.triStateTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.triStateTreeView_AfterCheck);
            // OptionsTreeUC
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.triStateTreeView);
            this.Name = "OptionsTreeUC";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex(this.triStateTreeView, 0);
            this.ResumeLayout(false);
        }

    }
}
