/*
 * Describes one packet entry offered to the user: its packet ID, display name, form and report
 * settings, and where it is shown. One constructor ties the entry to a WinForms ListBox and an
 * index. The other, for the newer form model, ties it to a parent name and a WPF image instead and
 * leaves the list box unset. Report, form and button settings are fixed at construction, while
 * list placement, Tag and MyNew can be changed afterwards.
 */
using System;

namespace ServiceApp
{
    public class IndexPacIDListBoxField
    {
        private System.Windows.Controls.Image parentImage;

        //lista sa koje je pozvan
        private System.Windows.Forms.ListBox listBox;
        //index u listi
        private int index;
        //identifikator
        private string packetID;
        //da li je koriscen izvestaj na ovom
        bool reportUsed;
        //ime izvestaja
        string reportName;
        //ime forme koja trazi od korisnika da unese izlazne parametre
        string formName;
        //ime koje se prikazuje korisniku u servis aplikaciji
        string displayName;
        //nova definicija dugmica sa formi za paket
        bool newFormModel;
        //stara definicija dugmica sa formi za paket
        string oldStyleButtonsDefinition;
        private string parentName;

        private object tag;
        private object myNew;

        /// <summary>
        /// Set in both constructors and changeable later through its property.
        /// </summary>
        private bool canBeImpExpByFs;

        /// <summary>
        /// Public field that also backs the read-only ReaportRangeDialogOption property, so it can
        /// be changed directly even though the property has no setter.
        /// </summary>
        public IndexPacIDListBoxField.ReaportOption reaportRangeDialogOption;        

        public bool CanBeImpExpByFs
        {
            get { return canBeImpExpByFs; }
            set { canBeImpExpByFs = value; }
        }
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        public object MyNew
        {
            get { return myNew; }
            set { myNew = value; }
        }


        /// <summary>
        /// Leaves newFormModel false and parentName and parentImage null, so entries built here
        /// report the old model.
        /// </summary>
        public IndexPacIDListBoxField(System.Windows.Forms.ListBox listBox, int index, string packetID, bool reportUsed,
          string reportName, string formName, string displayName, string oldStyleButtonsDefinition, 
          IndexPacIDListBoxField.ReaportOption ReaportRangeDialogOption, bool canBeImpExpByFs)
        {
            this.listBox = listBox;
            this.index = index;
            this.packetID = packetID;
            this.reportUsed = reportUsed;
            this.reportName = reportName;
            this.formName = formName;
            this.displayName = displayName;
            this.oldStyleButtonsDefinition = oldStyleButtonsDefinition;
            this.reaportRangeDialogOption = ReaportRangeDialogOption;
            // Tag and MyNew start empty in both constructors and are only filled later through
            // their setters.
            this.tag = null;
            this.myNew = null;
            this.canBeImpExpByFs = canBeImpExpByFs;
        }
           

        //konstruktor za novi model
        public IndexPacIDListBoxField(string packetID, bool reportUsed, string reportName, 
          string formName, string displayName, bool newFormModel, string oldStyleButtonsDefinition, string parentName,
          System.Windows.Controls.Image parentImage,
          IndexPacIDListBoxField.ReaportOption ReaportRangeDialogOption, bool canBeImpExpByFs)
        {   
            // listBox stays null and index stays 0 here, so callers of ListBox or Index must
            // handle entries built by this constructor.
            this.packetID = packetID;
            this.reportUsed = reportUsed;
            this.reportName = reportName;
            this.formName = formName;
            this.displayName = displayName;
            this.newFormModel = newFormModel;
            this.oldStyleButtonsDefinition = oldStyleButtonsDefinition;

            this.reaportRangeDialogOption = ReaportRangeDialogOption;
            
            this.parentName = parentName;
            this.parentImage = parentImage;

            this.tag = null;
            this.myNew = null;
            this.canBeImpExpByFs = canBeImpExpByFs;
        }


        /// <summary>
        /// This constructor-set flag is the only thing that tells the two models apart; it has no
        /// setter.
        /// </summary>
        public bool NewFormModel
        {
            get { return newFormModel; }
        }
        public System.Windows.Forms.ListBox ListBox
        {
            get { return listBox; }
            set { listBox = value; }
        }
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        public string PacketID
        {
            get { return packetID; }
            set { packetID = value; }
        }
        public bool ReportUsed
        {
            get { return reportUsed; }
        }
        public string ReportName
        {
            get { return reportName; }
        }
        public string FormName
        {
            get { return formName; }
        }
        public string DisplayName
        {
            get { return displayName; }
        }
        //stara definicija dugmica
        public string OldStyleButtonsDefinition
        {
            // Kept as the raw definition string; this class does not parse it.
            get { return oldStyleButtonsDefinition; }
        }
        public IndexPacIDListBoxField.ReaportOption ReaportRangeDialogOption
        {
            get { return reaportRangeDialogOption; }
        }
        public string ParentName
        {
            get { return parentName; }
        }

        public System.Windows.Controls.Image ParentImage
        {
            get { return parentImage;  }
            set { parentImage = value; }
        }

        //za prikaz izvestaja
        [FlagsAttribute]
        public enum ReaportOption
        {
            /// <summary>
            /// Flag values combine bitwise, so ShowReportDateRanges | ShowReportSequence = 9, and
            /// HasFlag tests each bit on its own.
            /// </summary>
            None = 0,
            ShowReportDateRanges = 1,
            ShowReportNumRanges = 2,
            ShowReportType = 4,
            ShowReportSequence = 8,
            // names used by MainWindow
            DateRange = ShowReportDateRanges,
            NumRange = ShowReportNumRanges,
            ReportType = ShowReportType,
            Sequence = ShowReportSequence
        }

    }
}
