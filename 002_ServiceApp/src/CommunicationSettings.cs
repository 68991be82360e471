using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ServiceApp
{
    /// <summary>
    /// Klasa przechowująca ustawienia komunikacji.
    /// </summary>
    public class CommunicationSettings
    {
        /// <summary>Typ połączenia</summary>
        public const String TYPE = "TYPE";
        /// <summary>podtyp połączenia - COM</summary>
        public const String TYPE_SERIAL_PORT = "SERIAL_PORT";
        /// <summary>podtyp połączenia - LAN</summary>
        public const String TYPE_ETHERNET = "ETHERNET";
        /// <summary>podtyp połączenia - HUB</summary>
        public const String TYPE_HUB = "HUB";
        /// <summary>określa wartość szybkości transmisji</summary>
        public const String BAUD_RATE = "BAUD_RATE";
        /// <summary>określa czy aktywne jest sterowanie przepływem</summary>
        public const String FLOW = "FLOW";
        /// <summary>określa numer portu</summary>
        public const String PORT = "PORT";
        /// <summary>określa adres hosta</summary>
        public const String HOST = "HOST";
        /// <summary>wskazuje wykorzystywany protokoł</summary>
        public const String PROTOCOL = "PROTOCOL";
        /// <summary>nazwa linku (HUB)</summary>
        public const String LINK = "LINK";
        /// <summary>nazwa kanału (HUB)</summary>
        public const String CHANNEL = "CHANNEL";
        /// <summary>identyfikator urządzenia</summary>
        public const String ID = "ID";
        /// <summary>Profil programu NSerwis w HUB-ie</summary>
        public const String PROFILE = "PROFILE";

        /// <summary>
        /// HashMap przechowujący ustawienia
        /// </summary>
        private Dictionary<String, String> settings;

        /// <summary>
        /// Konstruktor (pusty)
        /// </summary>
        public CommunicationSettings()
        {
            settings = new Dictionary<string, string>();
        }
        /// <summary>
        /// Metoda wczytująca parametry komunikacji z ciągu znaków
        /// </summary>
        /// <param name="settingsString">Ciąg znaków z ustawieniami</param>
        public void LoadSettings(String settingsString)
        {
            
            // Cleared first, so null or empty input leaves no settings at all rather than the
            // previous ones.
            settings.Clear();
            if (settingsString == null)
                return;
            // Format is KEY=VALUE pairs separated by ';', e.g. "TYPE=HUB;ID=2;". Empty pieces from
            // a trailing or doubled ';' are skipped, and a later duplicate key overwrites the
            // earlier one.
            String[] keyValuePairs = settingsString.Split(';');
            foreach (String pair in keyValuePairs)
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                // A piece without '=' throws IndexOutOfRangeException. With several '=' only the
                // text up to the second is kept, so values must contain neither ';' nor '='.
                String[] keyValue = pair.Split('=');
                settings[keyValue[0]] = keyValue[1];
            }

        }
        /// <summary>
        /// Metoda zwracająca parametry komunikacji jako ciąg znaków
        /// </summary>
        /// <returns>Ciąg znaków z ustawieniami</returns>
        public String GetSettings()
        {
            // Every pair ends with ';', e.g.
            // "TYPE=SERIAL_PORT;BAUD_RATE=9600;FLOW=Checked;PORT=COM1;". Pair order follows dictionary
            // enumeration, and nothing is escaped.
            StringBuilder buffer = new StringBuilder();
            foreach (String key in settings.Keys)
            {
                buffer.Append(key);
                buffer.Append("=");
                buffer.Append(settings[key]);
                buffer.Append(";");
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Metoda wczytuje ustawienia domyślne dla linii szeregowej
        /// </summary>
        /// <param name="port">Nazwa wybranego portu</param>
        public void setSerialPortDefaults(string port)
        {
            // Defaults only overwrite their own keys. Keys left from another connection type stay
            // and are written by GetSettings.
            settings[TYPE] = TYPE_SERIAL_PORT;
            settings[BAUD_RATE] = "9600";
            settings[FLOW] = "Checked";
            settings[PORT] = port;
        }

        /// <summary>
        /// Metoda wczytuje ustawienia domyślne dla linii sieciowej
        /// </summary>
        /// <param name="protocol">Nazwa wybranego protokołu</param>
        public void setEthernetDefaults(string protocol)
        {
            settings[TYPE] = TYPE_ETHERNET;
            string selected = TypesLib.GlobalSettings.selectedDeviceName;
            // Throws NullReferenceException when no device name is set. The match is
            // case-sensitive: only "Next" gets the fixed port 5000, other devices the saved Port.
            if (selected.Equals("Next"))
                settings[PORT] = "5000";
            else
                settings[PORT] = Properties.Settings.Default.Port;
            settings[HOST] = Properties.Settings.Default.IP;
            settings[PROTOCOL] = protocol;
        }

        /// <summary>
        /// Metoda wczytuje ustawienia domyślne dla HUB-a
        /// </summary>
        public void setHubDefaults()
        {
            settings[TYPE] = TYPE_HUB;
            settings[PROFILE] = "Hub Tango";
            settings[ID] = "2";
            settings[CHANNEL] = "NSerwis-Kasy 2 Channel";
            settings[LINK] = "NSerwis-Kasy 2 Link";
        }

        /// <summary>
        /// Funkcja zwraca wartość przypisaną d okonkretnego klucza
        /// </summary>
        /// <param name="key">Klucz</param>
        /// <returns>Wartość przypisana do klucza</returns>
        public String getValue(String key)
        {
            // Missing keys read as "", never null.
            if (!settings.ContainsKey(key))
                return "";
            return settings[key];
        }

        /// <summary>
        /// Funkcja ustawia wartość przypisaną d okonkretnego klucza
        /// </summary>
        /// <param name="key">Klucz</param>
        /// <param name="value">Nowa wartość</param>
        /// <returns>Nowa wartość przypisana do klucza</returns>
        public String setValue(String key, String value)
        {
            // Returns the assigned value and adds the key when absent.
            return settings[key] = value;
        }
        


    }
}
