namespace EditForms
{
    /// <summary>
    /// One article as a printed list of articles shows it, every value already as text. UC_Grid
    /// fills it and PrintFromDB prints it.
    /// </summary>
    public class PrintPLU
    {
        public string name;
        public string code;
        public string index;
        public string price;
        public string ptu;
    }
}
