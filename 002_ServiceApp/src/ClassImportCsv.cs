using System;
using System.Windows;
using System.IO; 
using ServiceApp.Properties;
using System.Collections.Generic;
using TypesLib;
using CustomMessageBox;
using System.Windows.Input;
using System.ComponentModel;
using ServiceApp.DatabaseAccess;
using ServiceApp;

namespace ServiceApp
{
    public static class ClassImportCsv
    {
        /// <summary>
        /// Metoda importująca plik csv do bazy danych
        /// </summary> 
        /// <param name="tableName">Nazwa tabeli do której będzie się importowało według specyfikacji bazy danych A-K</param>
        /// <param name="rowFiledToDbNameMap">Kolumny które nas interesują w bazie danych</param>
        /// <param name="defaultsValues">Wartości domyślne jakie będą nadawane odpowiadającym im kolumnom tabeli (kolumna+wartość w strukturze)</param>
        /// <param name="csvFile">Nazwa i ścieżka importowanego pliku</param>
        /// <param name="csvOffset">Bajt rozpoczynający dane do importu</param>
        /// <param name="csvLen">Długość danych do importu w bajtach</param>
        /// <param name="separator">Znak oddzielający dana w pliku csv</param>
        /// <param name="skip">ilość pomijanych wierszy z przodu pliku wliczając nagłówki</param>
        /// <param name="isCSV">Czy jest to plik w formacie csv?</param>
        public static bool ImportToDb(string tableName, List<string> rowFiledToDbNameMap, DefaultValueDef[] defaultsValues, string csvFile, long csvOffset, long csvLen,
            DBDataExchange dataBase, Packet packetDefinition, Dictionary<string, string> columnIsNullIfIsEqual, bool dropTable, bool pluAndDeposit, char separator, int skip, bool isCSV, BackgroundWorker worker)
        {
            // The reader is closed on every path when the method returns. csvOffset must be a
            // position that falls at the start of a line.
            byte[] fileBytes = File.ReadAllBytes(csvFile);
            StreamReader sr = new StreamReader(csvFile,System.Text.Encoding.Default);
            try
            {
            String[] splitedCsvLine;
            TypesLib.DataCollection dataCollection = new TypesLib.DataCollection();
            DBDataExchange.DataHandle dataHandle = null;
            bool firstInsert = true;
            long lengthRead = 0;
            string line;
            int lineCounter = skip;
            bool lineNameAndValueCountMissmatch = false;

            // if we are handling input options where deposit and "plu" should be handled together, than delete whole table only if table name != "plu"
            // and for other tables check if they are targeted to the plu or deposit table if they are then delete whole table

            if (dropTable)
            {
                // In plu-and-deposit mode, TABLE_PLU is never cleared. Other tables are cleared
                // only when their mapping has a DiscountIndex column.
                if (pluAndDeposit == false)
                {
                    dataBase.DropWholeTableInDB(tableName);
                }
                else
                {
                    if (tableName != "TABLE_PLU")
                    {
                        if (columnIsNullIfIsEqual.ContainsKey("DiscountIndex"))
                        { dataBase.DropWholeTableInDB(tableName); }

                    }
                }
            }

            // Peek lets the reader take the encoding from a byte order mark at the start of the
            // file; the buffer it fills is dropped after the base stream position is set.
            sr.Peek();
            sr.BaseStream.Position = csvOffset;
            sr.DiscardBufferedData();
            while (true)
            {
                // The loop stops at the end of the file, or when lengthRead reaches csvLen. Lines
                // are counted in bytes as GetAvaibleTablesToImport counts them.
                line = sr.ReadLine();
                if (line == null) break;
                lengthRead = ClassCsvImport.NextLinePosition(fileBytes, csvOffset + lengthRead, line, sr.CurrentEncoding) - csvOffset;
                lineCounter++;
                // Progress is a percentage of csvLen. If csvLen is 0, this divides by zero. Lines
                // longer than expected can push the value past 100.
                worker.ReportProgress((int)((lengthRead * 100) / csvLen));
                
                if (isCSV)
                {
                    if(separator.ToString()!=string.Empty)
                    {
                        splitedCsvLine = line.Split(separator);
                    }
                    else
                    {
                        splitedCsvLine = line.Split(';');
                    }

                }
                else
                {
                    splitedCsvLine = line.Split(';');
                }
                
                
                
                dataCollection.Clear();

                // For this table, column 1 in the file counts from 1 and is stored counting from
                // 0. For example, "3" is stored as "2". A non-numeric value throws
                // FormatException, which is not caught.
                if(tableName=="Table_I#01")
                {
                    int i = (int.Parse(splitedCsvLine[1])) - 1;
                    splitedCsvLine[1] = i.ToString();
                }

                if (isCSV == false)
                {
                    // Non-CSV input must have exactly one field per mapped column, or the whole
                    // import is aborted.
                    if (splitedCsvLine.Length != rowFiledToDbNameMap.Count)
                    {
                        System.Windows.MessageBox.Show("Niepoprawny plik importu");
                        throw new Exception("Wrong row import definition, or wrong file");
                    }
                    for (int i = 0; i < splitedCsvLine.Length; i++)
                    {
                        // For non-CSV input, a non-empty field keeps the file's value; an empty
                        // field takes the default from columnIsNullIfIsEqual when it names the column.
                        if (rowFiledToDbNameMap[i].Length > 0 && splitedCsvLine[i].Length > 0)
                        {
                            dataCollection.Add(rowFiledToDbNameMap[i], splitedCsvLine[i]);
                        }
                        else if (rowFiledToDbNameMap[i].Length > 0 && splitedCsvLine[i].Length == 0)
                        {
                            if (columnIsNullIfIsEqual.ContainsKey(rowFiledToDbNameMap[i]))
                            {
                                dataCollection.Add(rowFiledToDbNameMap[i], columnIsNullIfIsEqual[rowFiledToDbNameMap[i]]);
                            }
                            else
                            {
                                dataCollection.Add(rowFiledToDbNameMap[i], (string)null);
                            }
                        }
                    }
                }
                else
                {
                    // Short CSV lines are reported once. Skip drops this line, and with the
                    // checkbox ticked all later short lines are dropped without asking. Cancel
                    // stops the import. Longer lines are accepted and their extra fields are
                    // ignored.
                    if (splitedCsvLine.Length < rowFiledToDbNameMap.Count)
                    {
                        if (!lineNameAndValueCountMissmatch)
                        {
                            string message = ServiceApp.Properties.wizard.linesNoMatch1 + lineCounter + " " + ServiceApp.Properties.wizard.linesNoMatch2;
                            string challengeListOfFields = ListNamesWithValues(splitedCsvLine);
                            message = message + "\n\n" + ServiceApp.Properties.wizard.linesNoMatch5 + challengeListOfFields;
                            message = message + "\n\n" + ServiceApp.Properties.wizard.linesNoMatch3;



                            MsgBox mb = new MsgBox(message, ServiceApp.Properties.Resources.Warning);
                            mb.SetButtons(new[] { ServiceApp.Properties.wizard.skip, ServiceApp.Properties.wizard.cancel });
                            mb.SetCheckbox(ServiceApp.Properties.wizard.linesNoMatch4);
                            mb.ShowDialog();
                            DialogBoxResult res = mb.DialogBoxResult;
                            if (mb.CheckboxChecked)
                            {
                                lineNameAndValueCountMissmatch = true;
                            }

                           
                            // Closing the dialog without choosing either button stops the import,
                            // as Cancel does.
                            if (res == DialogBoxResult.Button1)
                            {
                                //skip this line
                                continue;
                            }

                            return false;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    for (int i = 0; i < rowFiledToDbNameMap.Count; i++)
                    {
                        if (rowFiledToDbNameMap[i].Length > 0 && splitedCsvLine[i].Length > 0)
                        {
                            if (splitedCsvLine[i].Length > 2)
                            {
                                // Quotes are handled only when a field has an inner quote. Then
                                // the outer quotes are removed and doubled quotes collapsed. For
                                // example, "a""b" becomes a"b. A plain quoted field like "ab"
                                // keeps its quotes. A separator inside quotes has already split
                                // the field.
                                if (splitedCsvLine[i].Substring(1, splitedCsvLine[i].Length - 2).IndexOf('"') >= 0)
                                {
                                    if (splitedCsvLine[i][0] == '"' && splitedCsvLine[i][splitedCsvLine[i].Length - 1] == '"')
                                        splitedCsvLine[i] = splitedCsvLine[i].Substring(1, splitedCsvLine[i].Length - 2);
                                    splitedCsvLine[i] = splitedCsvLine[i].Replace("\"\"", "\"");
                                } 
                            }

                            // Columns named with skipCSV are read from the file but never stored.
                            if (rowFiledToDbNameMap[i].Contains("skipCSV"))
                            {
                                continue;
                            }
                            else if (!columnIsNullIfIsEqual.ContainsKey(rowFiledToDbNameMap[i]))
                                {
                                    dataCollection.Add(rowFiledToDbNameMap[i], splitedCsvLine[i]);
                                }
                                else
                                {
                                    dataCollection.Add(rowFiledToDbNameMap[i], columnIsNullIfIsEqual[rowFiledToDbNameMap[i]]);
                                }
                        }
                    }
                    // Every configured constant is added on each line after the file fields.
                    // TAK/YES become "True" and NIE/NO become "False". The first key containing
                    // skipCSV stops the loop, so constants after it are ignored.
                    foreach (KeyValuePair<string, string> column in columnIsNullIfIsEqual)
                    {
                        if (column.Key.Contains("skipCSV"))
                        {
                            break;
                        }
                        if (column.Value.Length > 0)
                        {
                            if (column.Value == "TAK" || column.Value == "YES") dataCollection.Add(column.Key, "True");
                            else if (column.Value == "NIE" || column.Value == "NO") dataCollection.Add(column.Key, "False");
                            else dataCollection.Add(column.Key, column.Value);
                        }
                        else
                        {
                            dataCollection.Add(column.Key, (string)null);
                        }
                    }
                }

                if (defaultsValues != null)
                {
                    for (int i = 0; i < defaultsValues.Length; i++)
                    {
                       dataCollection.Add(defaultsValues[i].ColumnName, defaultsValues[i].DefaultValue);
                    }
                }
                try
                {
                    if (firstInsert)
                    {
                        // The first row creates the handle, and later rows reuse it. A failure on
                        // the first row means there is no handle for the rows after it.
                        dataHandle = dataBase.FirstAddOrUpdateInDB(tableName, packetDefinition, dataCollection, packetDefinition.SingleRowTable, DBDataExchange.InsertChekMode.NO_CHECK);
                        firstInsert = false;
                    }
                    else
                    { 
                            dataBase.AddOrUpdateInDB(dataHandle, dataCollection);   
                    }
                }
                catch (Exception e)
                {
                    if (e.HelpLink != null)
                    {
                        // HelpLink is expected in the form "position;type". Without a ';', pos is
                        // -1 and Substring throws inside the catch.
                        int pos = e.HelpLink.ToString().IndexOf(";");
                        string helpPos = e.HelpLink.Substring(0, pos);
                        string helpType = e.HelpLink.Substring(pos + 1, (e.HelpLink.Length - (pos + 1)));
                        string messageToUser = 
                            ServiceApp.Properties.Resources.CSVImportExceptionLine1 + "\n\n" +
                            e.Message + "\n\n" +
                            ServiceApp.Properties.Resources.CSVImportExceptionPosition + "\t" + helpPos + "\n" +
                            ServiceApp.Properties.Resources.CSVImportExceptionReqType + "\t" + helpType + "\n" +
                            ServiceApp.Properties.Resources.CSVImportExceptionInLine + "\t" + lineCounter + "\n\n" +
                            ServiceApp.Properties.Resources.CSVImportExceptionLineContent + "\n" + ListNamesWithValues(splitedCsvLine);
                            
                        System.Windows.MessageBox.Show(messageToUser, e.Message);
                    }

                    if (e.Source == "System.Data.SQLite")
                    {
                        string messageToUser = "Wystąpił problem z zaimportowaniem danych\n Prawdopodobnie plik nie zawiera tylko danych importu towarów";
                        System.Windows.MessageBox.Show(messageToUser);
                    }

                    // Any insert error aborts the whole import. Rows already written stay in the
                    // database.
                    lineNameAndValueCountMissmatch = false;

                    return false;
                }

                // The loop stops once the byte count reaches csvLen. The last line must end on or
                // just past that boundary.
                if (!(lengthRead < csvLen)) break;
            }


            lineNameAndValueCountMissmatch = false;
            return true;
            }
            finally
            {
                sr.Close();
            }
        }

        public static string ListNamesWithValues(string[] line)
        {
            string allToPast = "";
            for (int i = 0; i <
                line.Length; i++)
            {
                // Every field is followed by a ';', including the last one. This is only for
                // display, so the file's real separator is not used.
                allToPast = allToPast + line[i].ToString() + ";";
            }
            return allToPast;
        }
    }
}
