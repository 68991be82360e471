namespace EditForms.Forms
{
    /// <summary>
    /// The articles (PLU) edit form: the articles of the database in a grid, sent to, read from and deleted in the device.
    /// </summary>
    public partial class UC_Edit_PLU : UC_BaseEditForm
    {
        public UC_Edit_PLU()
        {
            InitializeComponent();
            ProgramInDevice = true;
            ReadFromDevice = true;
            RemoveFromDevice = true;
        }
    }
}
