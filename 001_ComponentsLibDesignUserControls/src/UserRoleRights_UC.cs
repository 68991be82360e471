/*
 * Shows a device's user roles in a grid and each role's 64 rights as check boxes in a tree,
 * converting between the tree's checks and two 32-bit integers, Rights and Rights2. At
 * construction it creates one placeholder role per configured role count, reads the semicolon list
 * of inactive right indices, and builds the tree from the <right> elements of an XML rights file
 * in the configured language. Selecting a grid row copies that role's bits into the tree, and
 * checking a node rebuilds both integers for the selected role. SetValues merges incoming rows by
 * Role number, GetValues walks the rows one call at a time with the rowIndex cursor, and
 * setActions stamps every role's Task.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.ComponentModel;
using System.Xml;
using My.Examples.UserControls;

using TypesLib;

namespace ComponentsLib.DesignUserControls
{
    public partial class UserRoleRights_UC : SuperUserCtrl
    {
        /// <summary>
        /// Grid data source; GetValues indexes it by grid row, so its order must match the order of
        /// the grid rows.
        /// </summary>
        BindingList<UserRole> userRoles;
        /// <summary>
        /// Role that tree check changes are written into; SetValues sets it to null, so AfterCheck
        /// then changes no role.
        /// </summary>
        UserRole selectedRole;
       
        /// <summary>
        /// Cursor for GetValues: reset to 0 on firstRead and advanced once per returned row.
        /// </summary>
        int rowIndex = 0;
        /// <summary>
        /// Index of the grid's current row, captured in SelectionChanged and reused by refreshAll.
        /// </summary>
        int selectedRowIndex;
        List<int> omittedIndicesList;
        /// <summary>
        /// Field initializers copy these settings when the control is constructed, so later changes
        /// to GlobalSettings are not seen by this instance.
        /// </summary>
        string omittedIndices = GlobalSettings.selectedDeviceNotActiveRightsIndices;
        string language = GlobalSettings.language;
        string deviceName = GlobalSettings.selectedDeviceName;
        XmlDocument xmlDoc;
        string rightsFilename = "";
        /// <summary>
        /// Order matters: the roles must exist before the grid is bound so that its columns exist
        /// to be hidden, and the omitted list must be filled before initializeTree, which asks
        /// isOmitted about every right.
        /// </summary>
        public UserRoleRights_UC()
        {
            InitializeComponent();
            this.xmlName = Name;

            
            userRoles = new BindingList<UserRole>();
            createDeviceSpecificUserRoles();
            this.dataGridView1.DataSource = userRoles;
            // Columns are hidden by position, so this depends on the order in which UserRole
            // exposes its properties; only column 0 stays visible.
            dataGridView1.Columns[1].Visible = false;           /* make Role invisible */
            dataGridView1.Columns[2].Visible = false;           /* make Name invisible */
            dataGridView1.Columns[3].Visible = false;           /* make Rights invisible */            
            dataGridView1.Columns[4].Visible = false;           /* make Rights2 invisible */
            dataGridView1.Columns[5].Visible = false;           /* make RowIndex invisible */ 
            rowIndex = 0;
            dataGridView1.Columns[0].HeaderText = Properties.Resources.Role;
            initializeListOfIndicesToOmit();
            initializeTree();
     
            this.dataGridView1.ClearSelection();
            // Starts with no current cell, so no role is selected until the user picks a row.
            this.dataGridView1.CurrentCell = null;
            // Attached after the tree is built; the handler cancels checks on grayed nodes.
            this.triStateTreeView.BeforeCheck += new
            System.Windows.Forms.TreeViewCancelEventHandler(this.triStateTreeView_BeforeCheck);
        }

        private void createDeviceSpecificUserRoles()
        {
            // The count comes from a string setting, and a non-numeric value makes int.Parse
            // throw. For a count of 3 this creates three roles whose labels end in 0, 1 and 2,
            // with i passed as both the second and the last constructor argument.
            int deviceRoles = int.Parse(GlobalSettings.selectedDeviceNumberOfRoles);
            for (int i = 0; i <  deviceRoles;    i++)
            {
                string name = "";
                name = "<" + Properties.Resources.Role + " " + i + ">";
                UserRole role = new UserRole(1, i, name, 0, 0, i );
                this.userRoles.Add(role);
            }
        }
        private void initializeListOfIndicesToOmit()
        {
            omittedIndicesList = new List<int>();
            // An empty setting means no right is inactive; Split would otherwise give one empty
            // piece that int.Parse rejects. For example "2;5" yields [2, 5].
            if ( omittedIndices.Length == 0)
                return;
            string[] substr =  omittedIndices.Split(';');
            foreach ( string ss in substr)
            {
                omittedIndicesList.Add(int.Parse(ss));
            }
        }
        
        private void initializeTree()
        {
            // Rights are numbered from 1 in document order, matching the numbers in the omitted
            // list.
            int currentIndex = 1;

            rightsFilename = Application.StartupPath + "\\" +
                GlobalSettings.DATA_FOLDER + "\\" + GlobalSettings.selectedDeviceRoleRightsFile;

            xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(rightsFilename);      
            }
            catch
            {
              // On a load failure the tree is left without nodes; setTreeCheckBoxes returns early
              // in that case.
              MessageBox.Show("Problem loading " + rightsFilename + "in UserRoleRights_UC");
              return;
            }	

            // Every <right> element anywhere in the document is taken, in document order, and each
            // becomes one child of a single root node.
            XmlNodeList rightsNodeList = xmlDoc.GetElementsByTagName("right");

            /* the root node of TriStateTreeView  with the name of "rights" in givenlanguage */
            TreeNode treeRoot = new TreeNode(getRightsLabel());

            foreach (XmlNode rightsNode in rightsNodeList)
            {
                bool shouldBeOmitted = isOmitted(currentIndex);
                addSuboptions(treeRoot, rightsNode, shouldBeOmitted);
                currentIndex++;
            }
            this.triStateTreeView.Nodes.Add(treeRoot);
            this.triStateTreeView.Refresh();
        }

        /// <summary>
        /// Linear search of the omitted list.
        /// </summary>
        private bool isOmitted(int index)
        {
            foreach (int omittedIndex  in omittedIndicesList)
            {
                if ( omittedIndex == index)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Maps bits onto the root's children. The 64-character string is Rights bits 31..0
        /// followed by Rights2 bits 31..0, and j runs down from 63, so child 0 reads Rights2 bit 0,
        /// child 31 reads Rights2 bit 31 and child 32 reads Rights bit 0. For example, Rights2 = 5
        /// checks children 0 and 2.
        /// </summary>
        private void setTreeCheckBoxes()
        {
            string leastSignificantHalf = GetIntBinaryString(selectedRole.Rights);
            string mostSignificantHalf = GetIntBinaryString(selectedRole.Rights2);
            string rightsFlags = leastSignificantHalf + mostSignificantHalf;

            // No root node means the rights file failed to load.
            if (this.triStateTreeView.Nodes.Count == 0)
                return;
            int nodeCount = this.triStateTreeView.Nodes[0].Nodes.Count;
            int j = 63;
            for (int i = 0; i < nodeCount; i++)
            {             
              if ( rightsFlags[j] == '0')
                this.triStateTreeView.Nodes[0].Nodes[i].Checked = false;
              else
              {
                this.triStateTreeView.Nodes[0].Nodes[i].Checked = true;
                // Any checked child sets state image 2 on the root.
                this.triStateTreeView.Nodes[0].StateImageIndex = 2;
              }
              j--;
            }

        }
 
        /* right node has at least two subnodes - label in "lang" and "disabling_rights"
         subnodes of "disabling_rights" hold actions that are disabled by the checked right
         
        <rights>
           <right index=”2″ label=”ONE_TIME_TASK”>
             <label lang=”EN”>ONE_TIME_TASK</label>
             <label lang=”LV”>ONE_TIME_TASK</label>
             <disabling_rights />
               <menu_item enabled=”false”>TASK_TAB_ITEM</menu_item>
               <menu_item enabled=”false”>REPEATED_TASK_TAB_ITEM</menu_item>
           </right>
        */

        private void addSuboptions(TreeNode treeNode, XmlNode rightNode, bool shouldBeOmitted)
        {
            /* get the label of the right in language "lang" to display in the tree */
            TreeNode newTreeNode = new TreeNode(getRightLabel(rightNode));
            // Gray is also the marker that triStateTreeView_BeforeCheck uses to refuse checking,
            // so inactive rights cannot be toggled.
            if (shouldBeOmitted)
                newTreeNode.ForeColor = Color.Gray;
            treeNode.Nodes.Add(newTreeNode);
        }

        /// <summary>
        /// Takes the first &lt;rights&gt; element and returns the text of its &lt;label&gt; child
        /// whose lang attribute equals the configured language, or an empty string when none
        /// matches.
        /// </summary>
        private string getRightsLabel()
        {
            /* the node "rights" holds the node-labels and the list of rights;
               in the node <label> attribute "lang" has the value of langage in use */
            XmlNodeList rightNodeList = xmlDoc.GetElementsByTagName("rights");

            /* there should be only one <rights> node! */
            XmlNodeList nodeList = rightNodeList[0].SelectNodes("./label");
            foreach (XmlNode node in nodeList)
            {
                if (node.Attributes["lang"].Value == language)    /* takeLangElement */
                {
                    return node.InnerText;
                }
            }
            /* if we get here, then no element of matching language was found;
               returning an empty label */
            return "";

        }

        /// <summary>
        /// Same language match as getRightsLabel, applied to the &lt;label&gt; children of one
        /// &lt;right&gt; element.
        /// </summary>
        private string getRightLabel(XmlNode node)
        {
            /* there are at least two subnodes in the node "right" - in "lang", "update" */
            XmlNodeList labelNodeList = node.SelectNodes("./label");
            foreach (XmlNode node1 in labelNodeList)
            {
                if (node1.Attributes["lang"].Value == language)    /* takeLangElement */
                {
                    return node1.InnerText;
                }
            }

            /* if we get here, then no element of matching language was found;
               returning an empty label */
            return "";
    
        }
        /// <summary>
        /// On firstWrite this rebuilds the placeholder roles and rebinds the grid, so values from
        /// an earlier load are discarded; each call then merges at most one role's data.
        /// </summary>
        public override bool SetValues(DataCollection values,
            DataExchangeType dataExchangeType, bool firstWrite)
        {
            if (firstWrite)
            {
                this.userRoles = new BindingList<UserRole>(); /* to delete existing device roles */
                this.userRoles.Clear();
                createDeviceSpecificUserRoles();
                this.dataGridView1.DataSource = userRoles;
            }
            // A null collection only resets the selection and the Task values.
            if (values != null)
            {
                addToDataGridAndList(values);
            }
            this.dataGridView1.CurrentCell = null;
            // Dropping the selection means tree edits after a load change no role until a row is
            // selected again.
            selectedRole = null;

            /* after reading we set all tasks to "unchanged" */
            setActions(1);
            return true;
        }

        private void triStateTreeView_BeforeCheck(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            // Gray marks an inactive right, set in addSuboptions.
            if (e.Node.ForeColor == System.Drawing.Color.Gray)
            {
                e.Cancel = true;
            }
        }
        private void addToDataGridAndList(DataCollection dc)
        {
            // Each field is read as text and parsed; non-numeric text makes Parse throw.
            int task = int.Parse(dc.Get("Task").Value.ToString());
            int role = int.Parse(dc.Get("Role").Value.ToString());
            string name= dc.Get("Name").Value.ToString();
            // Rights are parsed as long and then cast, so unsigned 32-bit values fit: in the
            // default unchecked context 4294967295 becomes -1, which has the same bit pattern.
            int rights = (int)long.Parse(dc.Get("Rights").Value.ToString());
            int rights2 = (int)long.Parse(dc.Get("Rights2").Value.ToString());

            foreach (UserRole ur in userRoles)
            {
                // Matching is by Role number, not by list position; an incoming role number with
                // no placeholder is ignored.
                if ( role == ur.Role)
                {
                    ur.Task = task;
                    ur.Role = role;
                    ur.Name = name;
                    ur.Rights = rights;
                    ur.Rights2 = rights2;
                }
            }                       
        }

        private void cleanWholeForm()
        {
            this.dataGridView1.Rows.Clear(); 
            userRoles.Clear();
            userRoles = null;
        }

        /// <summary>
        /// Returns the role for a grid row. An empty list gets a new role 0 with Task 1, and -1
        /// adds a role with the lowest free number. Otherwise it returns the role whose RowIndex
        /// equals the argument, or null when none does.
        /// </summary>
        private UserRole getRoleByRowIndex(int rowIndex)
        {          
            if (userRoles.Count == 0)
            {
                UserRole role = new UserRole();
                role.Role = 0;
                role.Task = 1;
                role.RowIndex = 0;
                userRoles.Add(role);
                return role;
            }
            else if (rowIndex == -1)      /* no row is selected - add a new role! */
            {
                /* find the first unused non-negative rolenumber */
                int role_temp = 0;
                // Only numbers 0 to 7 are probed. With roles 0 and 1 taken this picks 2, and with
                // all eight taken role_temp ends at 8.
                for (int i = 0; i < 8; i++)
                {
                    if (!roleNumberIsTaken(role_temp))
                    {
                        break;
                    }
                    role_temp++;
                }
                UserRole newRole = new UserRole();
                newRole.Role = role_temp;
                userRoles.Add(newRole);
                return newRole;
            }
            else
            {
                foreach (UserRole ur in userRoles)
                {
                    /* get through the DataGridRows until finding the selected one */
                    if (ur.RowIndex == rowIndex)
                    {
                        return ur;
                    }
                }
                return null;
            } 
        }

        private bool roleNumberIsTaken(int roleNumber)
        {
            foreach (UserRole ur in userRoles)
            {
                if (ur.Role == roleNumber)
                    return true;
            }
            return false;
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Re-selects and scrolls to selectedRowIndex and repaints the labels and the tree; any
        /// exception clears the role label and is written to the console instead of propagating.
        /// </summary>
        private void refreshAll()
        {
            try
            {
                selectedRole = getRoleByRowIndex(selectedRowIndex);
                if (selectedRole != null)
                {

                    this.dataGridView1.FirstDisplayedScrollingRowIndex = selectedRowIndex;
                    this.dataGridView1.CurrentCell = dataGridView1.Rows[selectedRowIndex].Cells[0];
                    this.dataGridView1.Rows[selectedRowIndex].Selected = true;

                    selectedRoleLabel.Text = selectedRole.Name;
                    rightsTextBox.Text = GetIntBinaryString(selectedRole.Rights);
                    rights2TextBox.Text = GetIntBinaryString(selectedRole.Rights2);

                    setTreeCheckBoxes();
                }
            }
            catch (Exception ex)
            {
                selectedRoleLabel.Text = "";
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Bit i goes to position 31 - i, so the string starts with the most significant bit: 5
        /// gives 29 zeros followed by "101", and negative values start with '1'.
        /// </summary>
        private static string GetIntBinaryString(int n)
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
        /// Uses Task 0 with the selected role's values; selectedRole must be non-null.
        /// </summary>
        public DataCollection getRoleToDelete()
        {
            DataCollection roleDataCollection = new DataCollection();
            roleDataCollection.Add("Task", 0);
            roleDataCollection.Add("Role", selectedRole.Role);
            roleDataCollection.Add("Name", selectedRole.Name);
            roleDataCollection.Add("Rights", selectedRole.Rights);
            roleDataCollection.Add("Rights2", selectedRole.Rights2);
            return roleDataCollection;
        }
        /// <summary>
        /// Works as a cursor: the caller repeats calls and receives one row per call until null.
        /// READ_FROM_FILE returns null at once, and DELETE_DATAGRIDROW returns the selected role on
        /// the first call and null afterwards. WRITE_TO_DEVICE marks every role's Task 0 on the
        /// first call and restores Task 1 when the end is reached.
        /// </summary>
        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            /* when SettingsWriterThread is ready, the program will ask for the next
               line, which must be advanced to  */

            if( exchangeType == DataExchangeType.READ_FROM_FILE )
            { return null; }

            if (exchangeType == DataExchangeType.DELETE_DATAGRIDROW)
            {
                if (firstRead)
                    return getRoleToDelete();
                else
                    return null;
            }

            if (exchangeType == DataExchangeType.WRITE_TO_DEVICE )
            {
                if (firstRead)  /* write all rows */
                {
                    /* mark Task of all userRoles for writing */
                    setActions(0);
                }
            }

            if (firstRead)
            {
                rowIndex = 0;
            }

            // The grid row count bounds the walk while userRoles supplies the data, so both must
            // list the same roles in the same order. The grid disallows adding rows, so no extra
            // new-row placeholder is counted.
            if (rowIndex == dataGridView1.Rows.Count)
            {
                if (exchangeType == DataExchangeType.WRITE_TO_DEVICE)
                {  /* means downloading to device is complete, all Tasks are reset */
                    setActions(1);
                }
                return null;
            }
            DataCollection roleDataCollection = new DataCollection();

            DataGridViewRow dgvRow = dataGridView1.Rows[rowIndex];
            UserRole role = userRoles[rowIndex];

            roleDataCollection.Add("Task", role.Task);
            roleDataCollection.Add("Role", role.Role);
            roleDataCollection.Add("Name", role.Name);           
            roleDataCollection.Add("Rights", role.Rights);
            roleDataCollection.Add("Rights2", role.Rights2);

            rowIndex++;
            return roleDataCollection;
        }

        /// <summary>
        /// Stamps one Task value on every role: 0 marks all roles for writing, and 1 marks them
        /// unchanged.
        /// </summary>
        private void setActions(int val)
        {
            foreach (UserRole ur in userRoles)
            {
                ur.Task = val;
            }
        }

        /// <summary>
        /// Rebuilds both integers from the whole tree, not just the changed node. Child k lands at
        /// position 63 - k of the reversed 64-character string, so the first 32 characters become
        /// Rights and the rest Rights2. Checking only child 0 gives Rights 0 and Rights2 1;
        /// checking only child 32 gives Rights 1 and Rights2 0.
        /// </summary>
        private void triStateTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            if (selectedRole != null)
            {
                foreach (TreeNode node in this.triStateTreeView.Nodes[0].Nodes)
                {
                    if (node.Checked)
                        sb.Append(1);
                    else
                        sb.Append(0);
                }

                /* pad the flags up to 64 */
                int len = sb.Length;
                // Rights with no node are padded as unchecked, so the string has 64 characters
                // before it is split.
                if (len < 64)
                {
                    while (sb.Length < 64)
                    {
                        sb.Append(0);
                    }
                }

                string rightsFlags = sb.ToString();

                /* the first rights node that is displayed on the top corresponds
                 * to the rightmost element, so the string is reversed              */
                char[] charArray = rightsFlags.ToCharArray();
                Array.Reverse(charArray);
                rightsFlags = new string(charArray);
                afterChangeTextBox.Text = rightsFlags;
                string leastSignificantHalf =  rightsFlags.Substring(0, 32);
                string mostSignificantHalf =  rightsFlags.Substring(32, 32); ;

                // Convert.ToInt32 with base 2 reads a leading '1' as the sign bit, so checking
                // child 31 or 63 yields a negative value, matching how GetIntBinaryString prints
                // it.
                int leastSignificantInt = Convert.ToInt32(leastSignificantHalf,2);
                int mostSignificantInt = Convert.ToInt32(mostSignificantHalf, 2);

                selectedRole.Rights = leastSignificantInt;
                selectedRole.Rights2 = mostSignificantInt;
            }

        }

        /// <summary>
        /// CurrentRow is null once the current cell is cleared; in that case the previous
        /// selectedRole is kept.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentRow != null)
            {
                selectedRowIndex = dataGridView1.CurrentRow.Index;
                selectedRole = getRoleByRowIndex(selectedRowIndex);
                if (selectedRole != null)
                {
                    selectedRoleLabel.Text = selectedRole.Name;
                    rightsTextBox.Text = GetIntBinaryString(selectedRole.Rights);
                    rights2TextBox.Text = GetIntBinaryString(selectedRole.Rights2);
                    setTreeCheckBoxes();
                }
            }
        }    
    }
}
