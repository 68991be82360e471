/*
 * Pairs a CheckedListBox with a tab ID string. The constructor overwrites the null and empty
 * defaults, and both parts can be replaced later through their setters.
 */
namespace ServiceApp
{
    class ListBoxTabIDTouple
    {
        private System.Windows.Forms.CheckedListBox chListBox = null;
        private string tabID = "";

        //konstruktor usled sprezanja liste i taba
        public ListBoxTabIDTouple(System.Windows.Forms.CheckedListBox lb, string tabID)
        {
            chListBox = lb;
            this.tabID = tabID;
        }

        //properties
        public System.Windows.Forms.CheckedListBox ChListBox
        {
            get { return chListBox; }
            set { chListBox = value; }
        }
        public string TabID
        {
            get { return tabID; }
            set { tabID = value; }
        }
    }
}
