/*
 * Finds the byte range that holds the data rows of a CSV file for one selected table and hands
 * that range to ClassImportCsv.ImportToDb. GetAvaibleTablesToImport reads the file both as raw
 * bytes and through a StreamReader. The reader yields the line text, and NextLinePosition turns
 * each line back into bytes and matches its real line ending, so offsets stay exact whatever the
 * line-ending style. The static separator and m_TranslateCsvToTableName must be set before these
 * methods use them. MakeImport then turns a TableEntry into an offset and a length.
 */
using System;
using System.Collections.Generic;
using ServiceApp.DatabaseAccess;
using System.IO;
using ServiceApp;
using System.ComponentModel;
using ServiceApp;
using ServiceApp;

namespace ServiceApp
{
    class ClassCsvImport
    {
        /// <summary>
        /// Passed unchanged to ImportToDb to split each line, so it must be set before MakeImport.
        /// </summary>
        public static char separator;

        /// <summary>
        /// Keyed by the table name selected for import; GetAvaibleTablesToImport throws when
        /// selectedTable is not a key.
        /// </summary>
        public static Dictionary<string, TableNameEntry> m_TranslateCsvToTableName = new Dictionary<string, TableNameEntry>();

        public static bool MakeImport(string csvFileName, TableEntry[] toImport, DBDataExchange dataBase, Dictionary<string, Packet> AvailablePackets, bool dropTable, bool pluAndDeposit, BackgroundWorker worker)
        {
            for (int i = 0; i < toImport.Length; i++)
            {
                // The entry's PacketId must be a key of AvailablePackets, or the lookup throws
                // KeyNotFoundException; an empty toImport reaches the final return false.
                Packet pack = AvailablePackets[toImport[i].TableDefEntry.PacketId];
                // The length is End minus Start. The offset is in bytes, counted in the file as
                // read, line endings included.
                return ClassImportCsv.ImportToDb(pack.DbTablename, toImport[i].TableDefEntry.DbColumnNames, null, csvFileName, toImport[i].DataStartPosiotion, toImport[i].DataEndPosiotion - toImport[i].DataStartPosiotion, dataBase, pack, toImport[i].TableDefEntry.columnIsNullIfIsEqual, dropTable, pluAndDeposit, separator, 0 , true, worker);
            }
            return false;
        }

        public static TableEntry[] GetAvaibleTablesToImport(string csvFileName, int skip, string selectedTable)
        {
            string line;
            TableEntry te = null;
            long wskaznikPozycjiPoczatku = 0, wskaznikPozycjiKonca = 0;

            try
            {
                byte[] fileBytes = File.ReadAllBytes(csvFileName);
                StreamReader sr = new StreamReader(csvFileName, System.Text.Encoding.Default);
                // Peek makes the reader detect a byte order mark, so CurrentEncoding is the file's
                // real encoding before the preamble length is measured.
                sr.Peek();
                System.Text.Encoding enc = sr.CurrentEncoding;
                wskaznikPozycjiKonca = PreambleLength(fileBytes, enc);

                
                List<TableEntry> tablesToImport = new List<TableEntry>();
                List<TableEntry> tablesToImport1 = new List<TableEntry>();

                for (int i = 0; i < skip; i++)
                {
                    line = sr.ReadLine();
                    // Counts the encoded bytes of the line and its actual line ending. Example:
                    // skip=1 with header "a;b" and CRLF gives a start of 5.
                    wskaznikPozycjiKonca = NextLinePosition(fileBytes, wskaznikPozycjiKonca, line, enc);
                }
                te = new TableEntry();
                te.DataStartPosiotion = wskaznikPozycjiKonca;
                te.TagInFile = selectedTable;
                te.TableDefEntry = ClassCsvImport.m_TranslateCsvToTableName[selectedTable];

                // Each data line moves the end position past its text and its line ending. The
                // loop breaks right after the last line, whose end then becomes DataEndPosiotion.
                // Example: "a;b\r\n1;2\r\n" with skip=1 gives a start of 5 and an end of 10.
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    wskaznikPozycjiKonca = NextLinePosition(fileBytes, wskaznikPozycjiKonca, line, enc);

                    if ((sr.EndOfStream))
                    {
                        break;
                    }
                    if (line.Length > 0 )
                    {
                        te.DataEndPosiotion = wskaznikPozycjiPoczatku;
                        wskaznikPozycjiPoczatku = wskaznikPozycjiKonca;

                    }

                }
                if (te != null)
                {
                    te.DataEndPosiotion = wskaznikPozycjiKonca;
                    // When no lines follow the skipped ones, the end equals the start and no entry
                    // is returned.
                    if (te.DataStartPosiotion != te.DataEndPosiotion)
                    {
                        tablesToImport.Add(te);
                    }


                }
                sr.Close();

                foreach (TableEntry s in tablesToImport)
                {
                    if (s.DataEndPosiotion != s.DataStartPosiotion)
                    {
                        tablesToImport1.Add(s);
                    }
                }
                return tablesToImport1.ToArray();
            }
            catch (Exception e)
            {
                // The message is shown with a Polish hint to close the file and try again, then
                // the exception is rethrown to the caller.
                string coMoze = e.Message.ToString() + "\n Zamknij plik a następnie spróbuj ponownie";
                System.Windows.MessageBox.Show(coMoze);
                throw e;
            }
        }

        /// <summary>
        /// Where the first line starts: after enc's byte order mark when the file begins with it.
        /// </summary>
        internal static long PreambleLength(byte[] data, System.Text.Encoding enc)
        {
            // Example: a UTF-8 file that begins with its three-byte mark starts at 3; an encoding
            // with an empty preamble always gives 0.
            byte[] preamble = enc.GetPreamble();
            return BytesAt(data, 0, preamble) ? preamble.Length : 0;
        }

        internal static long NextLinePosition(byte[] data, long pos, string line, System.Text.Encoding enc)
        {
            pos += enc.GetByteCount(line);
            // CRLF is tried before LF and CR so that a Windows line ending counts as both of its
            // bytes. With no match, as on a last line without an ending, pos stays just after the
            // text. Offsets stay exact only while enc re-encodes each line to the bytes the file
            // holds.
            foreach (string nl in new string[] { "\r\n", "\n", "\r" })
            {
                byte[] nb = enc.GetBytes(nl);
                if (BytesAt(data, pos, nb))
                {
                    return pos + nb.Length;
                }
            }
            return pos;
        }

        private static bool BytesAt(byte[] data, long pos, byte[] pattern)
        {
            // An empty pattern, or one that would run past the end of data, never matches.
            if (pattern.Length == 0 || pos + pattern.Length > data.Length)
            {
                return false;
            }
            for (int k = 0; k < pattern.Length; k++)
            {
                if (data[pos + k] != pattern[k])
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class TableEntry
    {
        public string TagInFile;
        public long DataStartPosiotion;
        public long DataEndPosiotion;
        public TableNameEntry TableDefEntry;

        public override string ToString()
        {

            return TableDefEntry.DisplayTableName;
        }
    }

    /// <summary>
    /// A struct holding references, so copies share the same column list and dictionary.
    /// </summary>
    public struct TableNameEntry
    {
        public string PacketId;
        public string DisplayTableName;
        public List<string> DbColumnNames;
        public Dictionary<string, string> columnIsNullIfIsEqual;

        public TableNameEntry(string PacketId, string DisplayTableName, List<string> collDef, Dictionary<string, string> columnIsNullIfIsEqual)
        {
            DbColumnNames = collDef;
            this.PacketId = PacketId;
            this.DisplayTableName = DisplayTableName;
            this.columnIsNullIfIsEqual = columnIsNullIfIsEqual;
        }
    }


}
