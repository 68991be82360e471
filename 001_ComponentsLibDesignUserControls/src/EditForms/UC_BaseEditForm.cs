using System.Windows.Forms;

namespace EditForms.Forms
{
    /// <summary>
    /// Base of the edit forms that MainWindow finds by name in this assembly. The form's own
    /// SuperUserCtrl children take part in the exchange; the form tells which device buttons it
    /// offers and whether the follow-up packets of its packets are to be left out.
    /// </summary>
    public class UC_BaseEditForm : UserControl
    {
        public UC_BaseEditForm()
        {
        }

        /// <summary>
        /// The packet the form was opened for.
        /// </summary>
        public string CurrentPacket { get; set; }

        public bool ProgramInDevice { get; protected set; }

        public bool ReadFromDevice { get; protected set; }

        public bool RemoveFromDevice { get; protected set; }

        /// <summary>
        /// Asked by ControlsDataExchange before it adds the packets a packet's toDoAfterThis names:
        /// with true when data comes from the device, with false when it goes from the database to
        /// the device. True leaves the follow-up packets out; the base form keeps them.
        /// </summary>
        public virtual bool disable_toDoAfterThis(bool fromDevice)
        {
            return false;
        }
    }
}
