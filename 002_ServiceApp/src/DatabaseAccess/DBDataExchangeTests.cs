/*
 * Exercises DBDataExchange against the default database by writing one set of column values into
 * Test_tbl, then reading two columns back row by row until the reader returns null.
 */
using TypesLib;


namespace ServiceApp.DatabaseAccess
{
    class DBDataExchangeTests
    {
        public DBDataExchangeTests()
        {
            DBDataExchange dde = new DBDataExchange(GlobalSettings.defaultDBlocationAndName);

            // Keys are column names; values mix int, char and string types.
            DataCollection dc = new DataCollection();
            dc.Add("Kolumna1", 1);
            dc.Add("Kolumna2", 'A');
            dc.Add("Kolumna3", "ABC");
            dc.Add("Nowakolumna", ":P");
            dc.Add("Nowakolumna1", ":P");
            dc.Add("Nowakolumna2", ":P");

            dde.FirstAddOrUpdateInDB("Test_tbl", null, dc, false, DBDataExchange.InsertChekMode.NO_CHECK);

            DataCollection dc2 = new DataCollection();

            string[] table_columns = { "Kolumna1", "kopytko" };
            DBDataExchange.DataHandle dh = dde.PrepareReadFromDB("Test_tbl", null, table_columns, "", "", null);

            // Each row read is discarded; the loop only checks that reading runs until ReadFromDB
            // returns null.
            do
            {
                dc2 = dde.ReadFromDB(dh);
            } while (dc2 != null);
        }
    }
}
