/*
 * Locates the table sections of a TANGO export text file and imports them into the database.
 * GetAvaibleTablesToImport scans the file once and matches whole lines against the keys of
 * m_TranslateTangoTableNameToTableName. For each recognised section it records the byte range of
 * its data and its table definition. MakeImport takes the entries the caller selected from that
 * result, looks up each section's packet and hands the byte range to ClassImportCsv.ImportToDb,
 * one table after another. Tag matching is exact and case-sensitive, so "[PLU.DB]" and "[Plu.DB]"
 * are separate sections that go to different tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ServiceApp.DatabaseAccess;
using System.ComponentModel;
using System.IO;

namespace ServiceApp
{
    public static class ClassTango98Import
    {
        /// <summary>
        /// Passed as the separator argument to each ClassImportCsv.ImportToDb call in MakeImport.
        /// </summary>
        private static char separator;

        //Dictionary dla tablic importowanych z pliku. 
        //Klucz do dictionary nazwa w formacie jak w tango
        //Wartość w dictionary to:
        //  PacketId - identyfikator pakietu, do którego wklejamy dane
        //  Table_name - nazwa tablicy
        //  ColumnNames - lista nazw kolumn do których mam wkleić kolejne pola w rekordzie
        //  defaultValues dictionary z wartościami, przy których kolumna
        //      jest ustawiana na null
        private static Dictionary<string, TableNameEntry>
            m_TranslateTangoTableNameToTableName =
             new Dictionary<string, TableNameEntry>{
                { "[PLU.DB]", new TableNameEntry(
                    "I#04",
                    "Towary",
                    new List<string>{
                        "Name",
                        "EAN",
                        "Price",
                        "PTU",
                        "Precision",
                        "OpenPrice",
                        "",
                        "IsDeposit",
                        "",
                        "",
                        "Department",
                        "HALO",
                        "Tandem",
                        "",
                        "",
                        "Unit",
                        "Quantity",
                        "Index",
                        "",
                        "",
                        "KeyCode",
                        "DiscountIndex"
                    },
                    new Dictionary<string,string>{
                        {"DescriptionIndex", "-1"},
                        {"Index", "0"},
                        {"DiscountIndex", "-1"}
                    }
                )},
                { "[Plu.DB]", new TableNameEntry(
                    "I#04",
                    "Opakowania",
                    new List<string>{
                        "Name",
                        "EAN",
                        "Price",
                        "PTU",
                        "Precision",
                        "OpenPrice",
                        "",
                        "",
                        "IsDeposit",
                        "",
                        "Department",
                        "HALO",
                        "Tandem",
                        "",
                        "",
                        "Unit",
                        "Quantity",
                        "Index",
                        "KeyCode",
                        "",
                        "",
                        "DiscountIndex"
                    },
                    new Dictionary<string,string>{
                        {"DescriptionIndex", "-1"},
                        {"Index", "0"}
                    }
                )},
                { "[Cashier.DB]", new TableNameEntry(
                    "D#00",
                    "Użytkownicy",
                    new List<string>{
                        "Code", 
                        "Name"
                        ,"Password"
                        ,""
                        ,"RightsGranted"
                        ,"RightsTakenAway"
                        ,"Role"
                        ,""
                    },
                    new Dictionary<string,string>{
                        {"Role", "0"}
                    }
                )},
                { "[Dept.DB]", new TableNameEntry(
                    "H",
                    "Działy",
                    new List<string>{
                        "DeptID",
                        "Name",
                        "Price",
                        "PTU",
                        "",
                        "",
                        "",
                        "",
                        "Halo",
                        ""
                    },
                    new Dictionary<string,string>{
                        {"Price", "0"}
                    }
                )},
                { "[Units.DB]", new TableNameEntry(
                    "I#01",
                    "Jednostki",
                    new List<string>{
                        "Lp",
                        "Index",
                        "Name"
                    },
                    new Dictionary<string,string>()
                )},
                { "[Payments.DB]", new TableNameEntry(
                    "q#01",
                    "Formy płatności",
                    new List<string>{
                        "Index",
                        "",
                        "Kind",
                        "",
                        "Name",
                        "ExchangeRate",
                    },
                    new Dictionary<string,string>{
                        {"ExchangeRate", "0"}
                    }
                )},
                { "[lnkdplu.db]", new TableNameEntry(
                    "h#00",
                    "Kody dowiązane",
                    new List<string>{
                        "LinkedEAN",
                        "EAN",
                        "",
                        "DefaultPrice",
                        "QuantityMultiplier"
                    },
                    new Dictionary<string,string>()
                )},
                { "[PayoutDesc.DB]", new TableNameEntry(
                    "H#02",
                    "Opisy wypłat",
                    new List<string>{
                        "DescriptionIndex",
                        "DescriptionTitle",
                        "Description"
                    },
                    new Dictionary<string,string>()
                )},
                { "[PLUDesc.DB]", new TableNameEntry(
                    "H#01",
                    "Opisy towarów",
                    new List<string>{
                        "DescriptionIndex",
                        "DescriptionTitle",
                        "Description"
                    },
                    new Dictionary<string,string>()
                )}
            };

        /// <summary>
        /// Funkcja do znajdowania linijek i pozycji kursora w formacie TANGO
        /// </summary>
        public static TableEntry[] GetAvaibleTablesToImport(string csvFileName)
        {
            string line;
            // Receives the line right after a recognised tag. It is read only to move the offset
            // past it, so a section's data starts two lines below its tag.
            string line1;
            // The section currently open; null while the scan is between sections.
            TableEntry entry = null;
            // Byte offset where the line just read begins. When that line closes a section, this
            // becomes the section's end, so the closing bracket line is not part of the data.
            long dataEnd = 0;
            // Offsets are byte positions in the file, counted as ClassCsvImport counts them.
            long currentLinePosiotion = 0;
            try
            {
                // The raw bytes are needed because the reader returns characters, while the
                // recorded positions are byte offsets handed to ImportToDb as start and length.
                byte[] fileBytes = File.ReadAllBytes(csvFileName);
                StreamReader reader = new StreamReader(csvFileName, Encoding.Default);

                List<TableEntry> tmpResults = new List<TableEntry>();
                List<TableEntry> results = new List<TableEntry>();

                // The first line must contain [TANGOEXPORT], otherwise null is returned. An empty
                // file makes ReadLine return null, the byte count throws, and the catch also
                // returns null.
                line = reader.ReadLine();
                // Counting starts at the preamble length, so the offsets skip any byte-order mark
                // at the head of the file.
                currentLinePosiotion = ClassCsvImport.NextLinePosition(fileBytes, ClassCsvImport.PreambleLength(fileBytes, reader.CurrentEncoding), line, reader.CurrentEncoding);

                if (!line.Contains("[TANGOEXPORT]"))
                        return null; 

                while (!reader.EndOfStream)
                {
                    dataEnd = currentLinePosiotion;

                    line = reader.ReadLine();
                    currentLinePosiotion = ClassCsvImport.NextLinePosition(fileBytes, currentLinePosiotion, line, reader.CurrentEncoding);
                    // Breaking here means the file's last line is counted in currentLinePosiotion
                    // but never tested as a tag or terminator. An open section therefore keeps
                    // that line as data and ends at the end of the file below.
                    if(reader.EndOfStream)
                        break;
                    // Empty lines are skipped before line[0] is read, since indexing an empty
                    // string would throw.
                    if (line.Length > 0)
                    {
                        //szukamy końca danych
                        if (entry != null 
                            && line[0] == '[' 
                            && line[line.Length - 1] == ']')
                        {
                            // Any bracketed line ends the open section, whether or not it is a
                            // known tag, and the end is the start of that line. For a tag, a
                            // header, three data rows and then "[X]", the range runs from the
                            // start of the first data row to the start of "[X]".
                            entry.DataEndPosiotion = dataEnd;
                            tmpResults.Add(entry);
                            entry = null;
                        }
                        // This check comes after the close above, so a known tag both ends the
                        // previous section and opens a new one.
                        if (line[0] == '[' &&
                           m_TranslateTangoTableNameToTableName.ContainsKey(line))
                        {
                            // The line after the tag is read and skipped, and DataStartPosiotion
                            // is set past it.
                            line1 = reader.ReadLine();
                            currentLinePosiotion = ClassCsvImport.NextLinePosition(fileBytes, currentLinePosiotion, line1, reader.CurrentEncoding);

                            entry = new TableEntry();
                            entry.TagInFile = line;
                            entry.DataStartPosiotion = currentLinePosiotion;
                            entry.TableDefEntry = m_TranslateTangoTableNameToTableName[line];
                            // If the tag and the skipped line were the last lines, the open entry
                            // gets an empty range and is dropped below.
                            if (reader.EndOfStream)
                                break;
                        }

                    }
                }
                if (entry != null)
                {
                    // A section still open at the end of the file runs to the end of the last line
                    // read.
                    entry.DataEndPosiotion = currentLinePosiotion;
                    if (entry.DataStartPosiotion != entry.DataEndPosiotion)
                    {
                        tmpResults.Add(entry);
                    }
                }
                reader.Close();
                foreach (TableEntry tmpEntry in tmpResults)
                {
                    // Drops sections whose skipped line was followed directly by another bracketed
                    // line, because these have equal start and end.
                    if (tmpEntry.DataEndPosiotion != tmpEntry.DataStartPosiotion)
                    {
                        results.Add(tmpEntry);
                    }
                }
                // An empty array means a TANGO file with no non-empty known sections. Null means a
                // missing header or an exception.
                return results.ToArray();
            }
            catch (Exception exception)
            {
                // Any failure while reading, including a missing file, is written to the console
                // and reported as null instead of being thrown.
                Console.Write(exception);
                return null;    
            }
        }

        //Zadanie importu na podstawie wybranych tabel
        public static Boolean MakeImport(string csvFileName, TableEntry[] toImport, DBDataExchange dataBase,
            Dictionary<string,Packet> AvailablePackets, Boolean dropTable, Boolean pluAndDeposit,
            BackgroundWorker worker)
        {
            int i;
            Packet pack;

            // Tables are imported in the order of toImport, each in its own ImportToDb call. An
            // exception in one call propagates and leaves the remaining tables unimported.
            for (i = 0; i < toImport.Length; i++)
                {
                    // The indexer throws KeyNotFoundException if AvailablePackets has no entry for
                    // the section's PacketId, for example "I#04", which both product sections use.
                    pack = AvailablePackets[toImport[i].TableDefEntry.PacketId];
                    // Start and length are the byte offsets found by GetAvaibleTablesToImport, so
                    // the entries must come from a scan of this same file. For example, a start of
                    // 120 and an end of 480 pass a length of 360.
                    ClassImportCsv.ImportToDb(
                        pack.DbTablename,
                        toImport[i].TableDefEntry.DbColumnNames,
                        null,
                        csvFileName,
                        toImport[i].DataStartPosiotion,
                        toImport[i].DataEndPosiotion - toImport[i].DataStartPosiotion,
                        dataBase,
                        pack,
                        toImport[i].TableDefEntry.columnIsNullIfIsEqual,
                        dropTable,
                        pluAndDeposit,
                        separator, 
                        0,
                        false,
                        worker
                    );
                    
                }
            // Returns true whenever the loop finishes. Failures show up only as exceptions from
            // ImportToDb or the packet lookup.
            return true;
            
        }
    }
}
