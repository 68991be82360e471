/*
 * Writes timestamped text to a log.txt file through one StreamWriter held in static fields, so
 * every instance shares one file and one on/off state. Setting EnableLog to true opens the writer
 * in append mode, and setting it to false closes it. Add, AddLine, AddTimeMark and Flush all write
 * through that writer, so logging must be enabled before any of them is called.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace ServiceApp
{
    class CommunicationLog
    {

        #region Fields
        /// <summary>
        /// Static, so all instances share it; it is null whenever logging is off.
        /// </summary>
        private static StreamWriter logFile = null;
        private static bool enableLog = false;

        /// <summary>
        /// Konstruktor domyólny.
        /// </summary>
        public CommunicationLog()
        {
        }
        /// <summary>
        /// Właczenie/wyÅãczenie logowania.
        /// </summary>
        public bool EnableLog
        {
            get
            {
                return enableLog;
            }
            set
            {
                if (value)
                {
                    if (logFile == null)
                    {
                        // Opens log.txt relative to the current working directory, creating it if
                        // absent and appending otherwise; AutoFlush pushes each Write to the file
                        // at once.
                        logFile = File.AppendText("log.txt");
                        logFile.AutoFlush = true;
                    }
                }
                else if (logFile != null)
                {
                    logFile.Close();
                    logFile.Dispose();
                    // Resetting to null lets a later enable open a fresh writer instead of reusing
                    // the closed one.
                    logFile = null;
                }
                enableLog = value;
            }
        }
        /// <summary>
        /// Dodanie tekstu do logu.
        /// </summary>
        /// <param name="text">tekst</param>
        public void Add(string text)
        {
            // Needs EnableLog set true first; while logging is off, logFile is null and this write
            // throws NullReferenceException.
            logFile.Write(text);
        }
        /// <summary>
        /// Dodanie kolejnej linii do logu.
        /// </summary>
        /// <param name="textLine">tekst</param>
        public void AddLine(string textLine)
        {
            // Each entry starts with the newline, then the long date, a space, the long time, "->"
            // and the text.
            logFile.Write(logFile.NewLine
               + String.Format("{1} {0}->{2}",
                     DateTime.Now.ToLongTimeString(),
                     DateTime.Now.ToLongDateString(),
                     textLine));
        }
        /// <summary>
        /// Dodanie merytacia czasowego -do zmierzenia czasu dzia³ania fragmentu programu.
        /// </summary>
        public void AddTimeMark(string separator)
        {

            // Milliseconds are padded to three digits, so 7 ms prints as "007" after the
            // apostrophe, followed by the separator.
            logFile.Write(logFile.NewLine + String.Format("{3} {0}'{1:d3}{2}",
                                                DateTime.Now.ToLongTimeString(),
                                                DateTime.Now.Millisecond, separator, DateTime.Now.ToLongDateString()));

        }
        /// <summary>
        /// Fizyczny zapis bufora do pliku
        /// </summary>
        public void Flush()
        {
            logFile.Flush();
        }
        #endregion
    }
}
