/*
 * Lets the user lay out a two-level custom menu in a tree view: root entries, which may be
 * categories or functions, and functions nested under categories. Entries come from two list
 * boxes, which the constructor fills from an XML definition file chosen by the selected device
 * name, and are dragged onto the tree. SetValues rebuilds the tree from 30 numbered Item slots,
 * and GetValues flattens it back into the same slots. Function ids are stored with their tree
 * level so that getItem can decode them. The delete, up and down buttons edit the selected node in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using TypesLib;
using System.Drawing;

namespace ComponentsLib.DesignUserControls 
{
    public class CustomMenuUC : SuperUserCtrl
    {
        XmlDocument xmlFunctionsDoc;
        /// <summary>
        /// Replaced by buildFunctionsList; getItem and the drop handler treat ids above 990 as
        /// categories and smaller positive ids as functions.
        /// </summary>
        public List<CustomMenuItem> categories = new List<CustomMenuItem>();
        /// <summary>
        /// Shared with getItem, which overwrites an item's Level on each lookup, so one object's
        /// Level reflects the slot decoded last.
        /// </summary>
        public List<CustomMenuItem> functions = new List<CustomMenuItem>();
        private ListBox functionsListBox;

        /// <summary>
        /// Read once when the control is created; getItemDescription uses this value even if the
        /// global setting changes later.
        /// </summary>
        private String language = GlobalSettings.language;

        public CustomMenuUC()
        {
            // Must run first: it sets Name, which is read on the next line, and it creates the
            // list boxes that buildFunctionsList fills.
            InitializeComponent();
            xmlName = this.Name;
            buildFunctionsList();
        }

        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            // Rebuilds from scratch; a null collection leaves the tree empty and still reports
            // success.
            treeView1.Nodes.Clear();
            if (values == null) return true;
            CustomMenuItem newKey = null;
            int newId = 0;
            bool parentKnown = false;
            // Reads slots Item1 to Item30 as written by GetValues. parentKnown drops the children
            // of an unknown category (id above 990 with no match) so they do not land under an
            // earlier root. Unparseable slots and "000" padding (0, which getItem rejects) are
            // skipped without changing it.
            for (int i = 0; i < 30; i++)
            {
                if (Int32.TryParse((String)values.Get("Item" + (i + 1).ToString()).Value, out newId))
                    newKey = getItem(newId);
                else
                    continue;

                if (newKey == null) { if (newId > 990) parentKnown = false; continue; }
                // For functions, Level comes from getItem: slot 105 gives function 5 at level 1,
                // and slot 5 gives function 5 at level 0.
                if (newKey.Level == 0)
                {
                    // The tag holds the id without its level digit; getFunctionId re-encodes it.
                    treeView1.Nodes.Add(newKey.Description).Tag = newKey.IdOfFunction;
                    // Any level-0 item becomes a root and re-enables parentKnown; following
                    // level-1 items go under the last root added.
                    parentKnown = true;
                }
                else if (parentKnown)
                    treeView1.Nodes[treeView1.Nodes.Count - 1].Nodes.Add(newKey.Description).Tag = newKey.IdOfFunction;
            }
            return true;
        }

        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            // Only the first read produces data; later reads return null.
            if (!firstRead) return null;
            DataCollection menuLayoutValues = new DataCollection();
            menuLayoutValues.Add("MenuID", 0);
            // Counts child nodes too, so it equals the number of non-padding slots written below.
            menuLayoutValues.Add("Count", treeView1.GetNodeCount(true));
            int count = 0;
            // Flattens depth-first, each root followed by its children, so SetValues can attach
            // children to the root before them. Example: category 991 holding function 5 gives
            // Item1 = "991", Item2 = "105".
            foreach (TreeNode category in treeView1.Nodes)
            {
                menuLayoutValues.Add("Item" + (count + 1).ToString(), getFunctionId(category));
                count++;
                foreach (TreeNode func in category.Nodes)
                {
                    menuLayoutValues.Add("Item" + (count + 1).ToString(), getFunctionId(func));
                    count++;
                }
            }
            // Pads the remaining slots with "000" up to 30; the 30-node cap in treeView1_DragDrop
            // keeps count from passing that.
            for (; count < 30; count++)
            {
                String Default = "000";
                menuLayoutValues.Add("Item" + (count + 1).ToString(), Default);
            }
            return menuLayoutValues;
        }

        /// <summary>
        /// Categories (tag above 990) keep their own number; functions get the node level followed
        /// by a two-digit id, so tag 7 under a category gives "107" and at the root gives "007".
        /// Tags of 0 or below give "000", which SetValues skips.
        /// </summary>
        private String getFunctionId(TreeNode node)
        {
            String id = "000";
            int tag = (int)node.Tag;
            if (tag > 990)
                id = tag.ToString();
            else if (tag > 0)
                id = node.Level.ToString() + tag.ToString("00");
            return id;
        }

        /// <summary>
        /// Above 990 searches categories; 101 to 990 is a level-1 function whose id is the last two
        /// digits; 1 to 100 is a level-0 function. Returns null for 0, negatives or no match.
        /// </summary>
        private CustomMenuItem getItem(int id)
        {
            int level = 0;
            if (id > 990) // Category
            {
                foreach (CustomMenuItem item in categories)
                {
                    if (item.IdOfFunction == id)
                        return item;
                }
            }
            else if (id > 0)  // Normal function
            {
                if (id > 100)
                {
                    level = 1;
                    id %= 100;
                }
                foreach (CustomMenuItem item in functions)
                {
                    if (item.IdOfFunction == id)
                    {
                        item.Level = level;
                        return item;
                    }
                }
            }
            return null;
        }

        /**********************************************************
        * Description:  builds 2 list - categories and functions
        *               from the definition file of the selected device
        ************************************************************/
        private void buildFunctionsList()
        {
            // Checked in order: the two exact names take the first file, so a name exactly "Vega
            // Taxi E 2.0" reaches the Contains test and takes the second; any other device uses
            // the file named in GlobalSettings.
            String menuFuncFilePath;
            if (GlobalSettings.selectedDeviceName.Equals("Vega Taxi E") || GlobalSettings.selectedDeviceName.Equals("TXe + Vega Taxi E 2.0"))
            {
                menuFuncFilePath = Application.StartupPath + "\\" + GlobalSettings.DATA_FOLDER + "\\customMenuItemsVega.xml";
            }
            else if (GlobalSettings.selectedDeviceName.Contains("Vega Taxi E 2.0"))
            {
                menuFuncFilePath = Application.StartupPath + "\\" + GlobalSettings.DATA_FOLDER + "\\customMenuItemsVega2.xml";
            }
            else if (GlobalSettings.selectedDeviceName.Contains("Vega Taxi Online 3.0"))
            {
                menuFuncFilePath = Application.StartupPath + "\\" + GlobalSettings.DATA_FOLDER + "\\customMenuItemsVegaOnline.xml";
            }
            else
            {
                menuFuncFilePath = Application.StartupPath + "\\" + GlobalSettings.DATA_FOLDER + "\\" + GlobalSettings.customMenuFunctionsFilename;
            }
            xmlFunctionsDoc = new XmlDocument();
            try
            {
                xmlFunctionsDoc.Load(menuFuncFilePath);
            }
            catch
            {
                MessageBox.Show("Problem loading " + menuFuncFilePath + "in keyboard user control");
                // If the load fails, categories and functions stay empty.
                return;
            }
                
            // A missing id attribute stops parsing with the lists partly filled and both list
            // boxes untouched; a non-numeric id makes int.Parse throw.
            categories = new List<CustomMenuItem>();
            functions = new List<CustomMenuItem>();
            // Matches elements at any depth, in document order.
            XmlNodeList xmlCats = xmlFunctionsDoc.GetElementsByTagName("category");
            XmlNodeList xmlFuncs = xmlFunctionsDoc.GetElementsByTagName("function");
            CustomMenuItem k;
            int visibleCount = 0;
            int categoryCount = 0;
            foreach (XmlNode cat in xmlCats)
            {
                if (cat.Attributes["id"] != null)
                {
                    int id = int.Parse(cat.Attributes["id"].Value);
                    k = new CustomMenuItem(id, getItemDescription(cat));
                    categories.Add(k);
                    categoryCount++;
                }
                else
                {
                    MessageBox.Show("category \"id\" not in xmlNode");
                    return;
                }
            }

            foreach (XmlNode func in xmlFuncs)
            {
                if (func.Attributes["id"] != null)
                {
                    int id = int.Parse(func.Attributes["id"].Value);
                    k = new CustomMenuItem(id, getItemDescription(func));
                    functions.Add(k);
                    visibleCount++;
                }
                else
                {
                    MessageBox.Show("function \"id\" not in xmlNode");
                    return;
                }
            }
            // Rows show descriptions in list order; the mouse-down handlers map a row back to its
            // item by this text.
            categoriesListBox.Items.Clear();
            foreach (CustomMenuItem m in categories)
            {
                categoriesListBox.Items.Add(m.Description);
            }
            functionsListBox.Items.Clear();
            foreach (CustomMenuItem m in functions)
            {
                functionsListBox.Items.Add(m.Description);
            }
        }

        /// <summary>
        /// Returns the text of the first direct label child whose lang matches the language
        /// captured at construction, else a fixed placeholder.
        /// </summary>
        private String getItemDescription(XmlNode keyCode)
        {
            //selecting all nodes child of keyCode named label 
            XmlNodeList KeyLabels = keyCode.SelectNodes("./label");
            foreach (XmlNode n in KeyLabels)
            {
                if (n.Attributes["lang"].Value.Equals(language))
                    return n.InnerText;
            }
            return "No item Label";
        }

        private void categoriesListBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (categoriesListBox.Items.Count == 0)
                return;
            // IndexFromPoint is negative when the press falls below the last row.
            int index = this.categoriesListBox.IndexFromPoint(e.X, e.Y);
            if (index < 0)
                return;
            String t = this.categoriesListBox.Items[index].ToString();
            // Looked up by description, so with duplicate descriptions the first match is dragged.
            CustomMenuItem cat = findCategoryByName(t);
            // The item object itself is the payload; treeView1_DragDrop reads it back by type.
            DragDropEffects result = this.DoDragDrop(cat, DragDropEffects.Link);
        }

        private void functionsListBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (functionsListBox.Items.Count == 0)
                return;
            int index = this.functionsListBox.IndexFromPoint(e.X, e.Y);
            if (index < 0)
                return;
            String t = this.functionsListBox.Items[index].ToString();
            // Same lookup by text as for categories; the first function with this description is
            // dragged.
            CustomMenuItem func = findFunctionByName(t);
            DragDropEffects result = this.DoDragDrop(func, DragDropEffects.Link);
        }

        private CustomMenuItem findFunctionByName(String s)
        {
            foreach (CustomMenuItem func in functions)
            {
                if (func.Description == s)
                    return func;
            }
            MessageBox.Show("Function: " + s + " cannot be found");
            return null;
        }

        private CustomMenuItem findCategoryByName(String s)
        {
            foreach (CustomMenuItem cat in categories)
            {
                if (cat.Description == s)
                    return cat;
            }
            MessageBox.Show("category: " + s + " cannot be found");
            return null;
        }


        private void treeView1_DragDrop(object sender, DragEventArgs e)
        {
            // Nine children per category and nine roots by default; the devices listed here allow
            // 30. This name list is separate from the one that picks the definition file.
            int maxFuncSubcount = 9;
            if (GlobalSettings.selectedDeviceName.Equals("Vega Taxi E") || GlobalSettings.selectedDeviceName.Equals("Vega Taxi E 2.0") ||
                GlobalSettings.selectedDeviceName.Equals("Taxi e")|| 
                GlobalSettings.selectedDeviceName.Equals("Vega Taxi Online 3.0"))
                maxFuncSubcount = 30;

            if (!e.Data.GetDataPresent(typeof(CustomMenuItem))) return;
            CustomMenuItem cmi = (CustomMenuItem)e.Data.GetData(typeof(CustomMenuItem));
            Point pt = treeView1.PointToClient(new Point(e.X, e.Y));
            TreeNode parentNode = treeView1.GetNodeAt(pt);
            TreeNode childNode = new TreeNode(cmi.Description);
            childNode.Tag = cmi.IdOfFunction;

            // Caps the whole tree, children included, at 30 nodes, the number of slots GetValues
            // writes.
            if (treeView1.GetNodeCount(true) >= 30)
                return;

            if (parentNode != null)
            {
                // Dropping onto a child targets its category instead, so the tree stays two levels
                // deep.
                if (parentNode.Level >= 1 && parentNode.Parent != null)
                    parentNode = parentNode.Parent;

                // Only a function may go under a category, and only while it has room; a category
                // dropped on a node, or anything dropped on a root function, is ignored.
                if (((int)parentNode.Tag >= 991) && ((int)childNode.Tag <= 990) && (parentNode.GetNodeCount(false) < maxFuncSubcount))
                {
                    parentNode.Nodes.Add(childNode);
                    parentNode.Expand();
                }
            }
            else
            {
                // Empty space adds the item at the root, category or function, up to the same
                // limit.
                if (treeView1.Nodes.Count < maxFuncSubcount)
                    treeView1.Nodes.Add(childNode);
            }
        }

        private void treeView1_DragOver(object sender, DragEventArgs e)
        {
            // Without an effect other than None the DragDrop event would not fire; Link matches
            // what the list boxes offer.
            e.Effect = DragDropEffects.Link;
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            TreeNode tn = treeView1.SelectedNode;
            if (tn != null)
            {
                // Removing a category removes its child functions with it.
                tn.Remove();
            }
        }

        private void UpButton_Click(object sender, EventArgs e)
        {
            TreeNode tnSelected = treeView1.SelectedNode;
            if (tnSelected != null)
            {
                TreeNode tnParent = tnSelected.Parent;
                if (tnParent == null)
                {
                    // Moves only among siblings: removing and reinserting at i - 1 swaps the node
                    // with the previous one, carrying its children along.
                    int i = treeView1.Nodes.IndexOf(tnSelected);
                    if (i > 0)
                    {
                        treeView1.Nodes[i].Remove();
                        treeView1.Nodes.Insert(i - 1, tnSelected);
                    }
                }
                else
                {
                    int i = tnParent.Nodes.IndexOf(tnSelected);
                    if (i > 0)
                    {
                        tnParent.Nodes[i].Remove();
                        tnParent.Nodes.Insert(i - 1, tnSelected);
                    }
                }
                // Reselecting and giving focus back to the tree keeps the moved node highlighted
                // for repeated presses.
                treeView1.SelectedNode = tnSelected;
                treeView1.Select();
            }
        }

        private void downButton_Click(object sender, EventArgs e)
        {
            TreeNode tnSelected = treeView1.SelectedNode;
            if (tnSelected != null)
            {
                TreeNode tnParent = tnSelected.Parent;
                if (tnParent == null)
                {
                    int i = treeView1.Nodes.IndexOf(tnSelected);
                    // The last sibling stays put; otherwise the node swaps with the next one.
                    if (i < treeView1.Nodes.Count - 1)
                    {
                        treeView1.Nodes[i].Remove();
                        treeView1.Nodes.Insert(i + 1, tnSelected);
                    }
                }
                else
                {
                    int i = tnParent.Nodes.IndexOf(tnSelected);
                    if (i < tnParent.Nodes.Count - 1)
                    {
                        tnParent.Nodes[i].Remove();
                        tnParent.Nodes.Insert(i + 1, tnSelected);
                    }
                }
                treeView1.SelectedNode = tnSelected;
                treeView1.Select();
            }
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox categoriesListBox;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button DeleteButton;
        private System.Windows.Forms.Button UpButton;
        private System.Windows.Forms.Button downButton;
        private System.Windows.Forms.TextBox textBox1;

        /**********************************************************
        * Dispose resources
        ************************************************************/
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, not from the
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies layout from resources and wires the handlers above.
        /// AllowDrop enables dropping on the tree, HideSelection off keeps the selection visible
        /// while a button has focus, and the final SetChildIndex calls leave treeView1 at the
        /// front.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomMenuUC));
            this.functionsListBox = new System.Windows.Forms.ListBox();
            this.categoriesListBox = new System.Windows.Forms.ListBox();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.DeleteButton = new System.Windows.Forms.Button();
            this.UpButton = new System.Windows.Forms.Button();
            this.downButton = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // functionsListBox
            // 
            resources.ApplyResources(this.functionsListBox, "functionsListBox");
            this.functionsListBox.FormattingEnabled = true;
            this.functionsListBox.Name = "functionsListBox";
            this.functionsListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.functionsListBox_MouseDown);
            // 
            // categoriesListBox
            // 
            resources.ApplyResources(this.categoriesListBox, "categoriesListBox");
            this.categoriesListBox.FormattingEnabled = true;
            this.categoriesListBox.Name = "categoriesListBox";
            this.categoriesListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.categoriesListBox_MouseDown);
            // 
            // treeView1
            // 
            resources.ApplyResources(this.treeView1, "treeView1");
            this.treeView1.AllowDrop = true;
            this.treeView1.HideSelection = false;
            this.treeView1.Name = "treeView1";
            this.treeView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeView1_DragDrop);
            this.treeView1.DragOver += new System.Windows.Forms.DragEventHandler(this.treeView1_DragOver);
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
            // DeleteButton
            // 
            resources.ApplyResources(this.DeleteButton, "DeleteButton");
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.UseVisualStyleBackColor = true;
            this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // UpButton
            // 
            resources.ApplyResources(this.UpButton, "UpButton");
            this.UpButton.Name = "UpButton";
            this.UpButton.UseVisualStyleBackColor = true;
            this.UpButton.Click += new System.EventHandler(this.UpButton_Click);
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.Name = "downButton";
            this.downButton.UseVisualStyleBackColor = true;
            this.downButton.Click += new System.EventHandler(this.downButton_Click);
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Cursor = System.Windows.Forms.Cursors.Default;
            this.textBox1.Name = "textBox1";
            // 
            // CustomMenuUC
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.UpButton);
            this.Controls.Add(this.DeleteButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.categoriesListBox);
            this.Controls.Add(this.functionsListBox);
            this.Name = "CustomMenuUC";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex(this.functionsListBox, 0);
            this.Controls.SetChildIndex(this.categoriesListBox, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.DeleteButton, 0);
            this.Controls.SetChildIndex(this.UpButton, 0);
            this.Controls.SetChildIndex(this.downButton, 0);
            this.Controls.SetChildIndex(this.textBox1, 0);
            this.Controls.SetChildIndex(this.treeView1, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
