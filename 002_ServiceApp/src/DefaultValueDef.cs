namespace ServiceApp
{
    /// <summary>
    /// A value ClassImportCsv.ImportToDb adds to every imported row under ColumnName.
    /// </summary>
    public struct DefaultValueDef
    {
        public string ColumnName;
        public string DefaultValue;
    }
}
