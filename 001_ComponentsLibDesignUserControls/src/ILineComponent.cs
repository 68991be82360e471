namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// One line of a non-fiscal printout definition, as the V#01 packet carries it.
    /// </summary>
    interface ILineComponent
    {
        int Action { get; set; }
        int Index { get; set; }
        int LineID { get; set; }
        int Attrib1 { get; set; }
        int Attrib2 { get; set; }
        int Attrib3 { get; set; }
        int Attrib4 { get; set; }
        string Text1 { get; set; }
        string Text2 { get; set; }
        string Text3 { get; set; }
        string Text4 { get; set; }
        string Reserved { get; }
    }

    /// <summary>
    /// A printout line held as a plain record.
    /// </summary>
    class VSharp01 : ILineComponent
    {
        public int Action { get; set; }
        public int Index { get; set; }
        public int LineID { get; set; }
        public int Attrib1 { get; set; }
        public int Attrib2 { get; set; }
        public int Attrib3 { get; set; }
        public int Attrib4 { get; set; }
        public string Text1 { get; set; }
        public string Text2 { get; set; }
        public string Text3 { get; set; }
        public string Text4 { get; set; }
        public string Reserved { get { return ""; } }
    }
}
