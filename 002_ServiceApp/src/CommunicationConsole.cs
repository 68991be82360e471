using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace ServiceApp
{
    /// <summary>
    /// Keeps every entry in logFieldsList whatever the filter, so a Display method can rebuild the
    /// box from history. Exactly one display flag is true: the constructor sets allDisplay and each
    /// Set method clears the other two.
    /// </summary>
    public class CommunicationConsole
    {
        public enum LogType { OK = 1, WARNING = 2, ERROR = 3 };
        /// <summary>
        /// Lets Add re-run itself on the thread that owns richTxtBox.
        /// </summary>
        private delegate void ConsoleAddCallback(String str, LogType type);
        /// <summary>
        /// Lista pól logów
        /// </summary>
        private List<LogField> logFieldsList;
        /// <summary>
        /// Zmienna tymczasowa która przechowuje informację o obecnie otrzymywanym loguj
        /// </summary>
        private LogField tmpField;

        /// <summary>
        /// Text Box połączony z konsolą komunikacji
        /// </summary>
        private RichTextBox richTxtBox;

        /// <summary>
        /// Flaga informująca czy wyświetlamy wszystkie wpisy
        /// </summary>
        private Boolean allDisplay = false;

        /// <summary>
        /// Flaga informująca czy wyświetlamy wszystkie błędy
        /// </summary>
        private Boolean errorsDisplay = false;

        /// <summary>
        /// Flaga informująca czy wyświetlamy wszystkie ostrzeżenia
        /// </summary>
        private Boolean warningsDisplay = false;

        /// <summary>
        /// Konstruktor klasy konsoli
        /// </summary>
        /// <param name="textBox">Text Box do którego będą dodawane logi</param>
        public CommunicationConsole(RichTextBox textBox)
        {
            allDisplay = true;
            richTxtBox = textBox;
            logFieldsList = new List<LogField>();
        }

        /// <summary>
        /// Metoda modyfikująca Text Boxa tak aby wyświetlał
        /// wszystkie wiadomości
        /// </summary>
        public void DisplayAll()
        {
            // The Display methods only redraw and do not change the flags. Call the matching Set
            // method too, or later entries keep the old filter.
            richTxtBox.Clear();
            StringBuilder logBuffer = new StringBuilder();
            foreach (LogField field in logFieldsList)
            {
                logBuffer.AppendLine(field.ToString());
            }
            richTxtBox.Text = logBuffer.ToString();
            // Caret moved to the end so ScrollToCaret shows the newest entry.
            richTxtBox.SelectionStart = richTxtBox.TextLength;
            richTxtBox.ScrollToCaret();


        }

        /// <summary>
        /// Metoda modyfikująca Text Boxa tak aby wyświetlał
        /// wszystkie wiadomości warningowe
        /// </summary>
        public void DisplayWarnings()
        {
            richTxtBox.Clear();
            StringBuilder logBuffer = new StringBuilder();
            foreach (LogField field in logFieldsList)
            {
                if (field.Type == LogType.WARNING)
                    logBuffer.AppendLine(field.ToString());
            }
            richTxtBox.Text = logBuffer.ToString();
            richTxtBox.SelectionStart = richTxtBox.TextLength;
            richTxtBox.ScrollToCaret();
        }

        /// <summary>
        /// Metoda modyfikująca Text Boxa tak aby wyświetlał
        /// wszystkie wiadomości z błędami
        /// </summary>
        public void DisplayErrors()
        {
            richTxtBox.Clear();
            StringBuilder logBuffer = new StringBuilder();
            foreach (LogField field in logFieldsList)
            {
                if (field.Type == LogType.ERROR)
                    logBuffer.AppendLine(field.ToString());
            }
            richTxtBox.Text = logBuffer.ToString();
            richTxtBox.SelectionStart = richTxtBox.TextLength;
            richTxtBox.ScrollToCaret();
        }

        /// <summary>
        /// Funkcja dodająca wpisy do Text Boxa. 
        /// Dodatkowo w zależności od filtra wyświetla 
        /// odpowiednie wpisy.
        /// </summary>
        /// <param name="str">Wartość do wyświetlenia</param>
        /// <param name="type">Typ wiadomości</param>
        public void Add(String str, LogType type)
        {
            // Invoke blocks the caller until the UI thread has added the entry. Any exception from
            // Invoke, such as from a disposed box, is swallowed and the entry is lost.
            if (richTxtBox.InvokeRequired)
            {
                ConsoleAddCallback d = new ConsoleAddCallback(Add);
                try
                {
                    richTxtBox.Invoke(d, new object[] { str, type });
                }
                catch
                { }
            }
            else
            {
                // Prefix is DateTime.Now.ToString() in the current culture, an apostrophe and the
                // milliseconds padded to three digits, e.g. 7 ms gives "'007".
                tmpField = new LogField(DateTime.Now.ToString() + "'" + String.Format("{0:d3}", DateTime.Now.Millisecond) + " " + str, type);
                // Stored before the filter check, so an entry hidden now appears after switching
                // to a wider filter.
                logFieldsList.Add(tmpField);

                if (allDisplay)
                {
                    // "\r\n" matches the AppendLine used when redrawing. Refresh repaints at once,
                    // so entries show even while the UI thread stays busy.
                    richTxtBox.AppendText(tmpField.ToString() + "\r\n");
                    richTxtBox.ScrollToCaret();
                    richTxtBox.Refresh();
                }
                else if (errorsDisplay)
                {
                    switch (tmpField.Type)
                    {
                        case LogType.ERROR:
                            richTxtBox.AppendText(tmpField.ToString() + "\r\n");
                            richTxtBox.ScrollToCaret();
                            richTxtBox.Refresh();
                            break;

                        default:
                            break;
                    }

                }
                else if (warningsDisplay)
                {
                    switch (tmpField.Type)
                    {
                        case LogType.WARNING:
                            richTxtBox.AppendText(tmpField.ToString() + "\r\n");
                            richTxtBox.ScrollToCaret();
                            richTxtBox.Refresh();
                            break;

                        default:
                            break;
                    }

                }
                
            }
        }

        /// <summary>
        /// Metoda wyświetlająca wszystkie wiadomości
        /// </summary>
        public void SetAllDisplayTrue()
        {
            this.warningsDisplay = false;
            this.errorsDisplay = false;
            allDisplay = true;
        }

        /// <summary>
        /// Metoda wyświetlająca tylko wiadomości z ostrzeżeniami
        /// </summary>
        public void SetWarningsDisplayTrue()
        {
            this.errorsDisplay = false;
            allDisplay = false;
            warningsDisplay = true;
        }

        /// <summary>
        /// Metoda wyświetlająca tylko wiadomości z błędami
        /// </summary>
        public void SetErrorsDisplayTrue()
        {
            allDisplay = false;
            warningsDisplay = false;
            errorsDisplay = true;
        }
        /// <summary>
        /// Metoda kasująca uzyskane informacje w konsoli
        /// </summary>
        public void Clear()
        {
            // Drops the stored history too. The current filter stays.
            logFieldsList.Clear();
            richTxtBox.Clear();
        }

    }
}
