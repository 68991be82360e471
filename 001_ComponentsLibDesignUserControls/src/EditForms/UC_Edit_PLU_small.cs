namespace EditForms.Forms
{
    /// <summary>
    /// The articles (PLU) edit form in its smaller layout, for smaller screens.
    /// </summary>
    public partial class UC_Edit_PLU_small : UC_BaseEditForm
    {
        public UC_Edit_PLU_small()
        {
            InitializeComponent();
            ProgramInDevice = true;
            ReadFromDevice = true;
            RemoveFromDevice = true;
        }
    }
}
