/*
 * Holds an integer index paired with a title string as a mutable record; the constructor stores
 * both as given, and the properties read and overwrite them without any checks.
 */
namespace ComponentsLib.DesignUserControls
{
    class DescriptionNameIDTouple
    {
        private int descriptionIndex;
        private string descriptionTitle;
        public DescriptionNameIDTouple(int id, string title)
        {
            descriptionIndex = id;
            descriptionTitle = title;
        }
        public int DescriptionIndex
        {
            get { return descriptionIndex; }
            set { descriptionIndex = value; }
        }
        public string DescriptionTitle
        {
            get { return descriptionTitle; }
            set { descriptionTitle = value; }
        }
    }
}
