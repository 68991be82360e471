namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// One category or function of the custom menu, as read from the menu items file.
    /// </summary>
    public class CustomMenuItem
    {
        private int idOfFunction;
        private string description;
        private int level;

        public CustomMenuItem(int id, string description)
        {
            this.idOfFunction = id;
            this.description = description;
        }

        public int IdOfFunction
        {
            get { return idOfFunction; }
        }

        public string Description
        {
            get { return description; }
        }

        public int Level
        {
            get { return level; }
            set { level = value; }
        }
    }
}
