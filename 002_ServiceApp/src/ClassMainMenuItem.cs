/*
 * Describes one main menu entry: the label that ToString returns, the form it opens, whether that
 * form uses the new model, its default packet, and whether it can be imported or exported through
 * the file system. Only CanBeImpExpByFs can change after construction.
 */
using TypesLib;


namespace ServiceApp
{
    class ClassMainMenuItem
    {
        private string m_ItemName;
        private string m_FormName;
        private bool m_NewFormModel;
        private string m_DefaultPacket;
        private bool m_canBeImpExpByFs;


        /// <summary>
        /// Określa czy element menu może być wykonywany za pośrednictwem importu lub eksportu z FS
        /// </summary>
        public bool CanBeImpExpByFs
        {
            get { return m_canBeImpExpByFs; }
            set { m_canBeImpExpByFs = value; }
        }


        public string FormName
        {
            get { return m_FormName; }
        }

        public bool NewFormModel
        {
            get { return m_NewFormModel; }
        }

        public string DefaultPacket
        {
            get { return m_DefaultPacket; }
        }

        public ClassMainMenuItem(string ItemName, string FormName, bool NewFormModel, string DefaultPacket, bool CanBeImpExpByFs)
        {
            m_ItemName = ItemName;
            m_NewFormModel = NewFormModel;
            m_FormName = FormName;
            // Every new item overwrites this global value, so it holds the form name of the most
            // recently created item.
            TypesLib.GlobalSettings.formName = FormName;
            m_DefaultPacket = DefaultPacket;
            m_canBeImpExpByFs = CanBeImpExpByFs;
        }

        public override string ToString()
        {
            return m_ItemName;
        }
    }
}
