/*
 * Holds a database's name, path and last-used time as entries in a string dictionary that converts
 * to and from a "KEY=value;" string. DbName, DbPath and DbUsed read and write fixed keys through
 * getValue and setValue. LoadSettings and GetSettings convert the whole dictionary, so it can be
 * stored as one string and read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ServiceApp
{
    public class DBNamePathTouple
    {
        public const string PATH = "PATH";
        public const string DBNAME = "DBNAME";
        public const string DATE = "DATE";

        /// <summary>
        /// Keys are PATH, DBNAME and DATE for the typed properties, plus any other keys loaded or
        /// set.
        /// </summary>
        private Dictionary<string, string> settings = new Dictionary<string, string>();

        public DBNamePathTouple()
        {
            DbUsed = DateTime.MinValue;
        }

        /// <summary>
        /// DATE is not stored here, so DbUsed reads back as DateTime.MinValue.
        /// </summary>
        public DBNamePathTouple(string dbName, string dbPath)
        {
            DbName = dbName;
            DbPath = dbPath;
        }

        public DBNamePathTouple(string dbName, string dbPath, DateTime dbUsed)
        {
            DbName = dbName;
            DbPath = dbPath;
            DbUsed = dbUsed;
        }

        public void LoadSettings(string settingsString)
        {
            // Clears first, so keys absent from the new string do not survive; null input leaves
            // the dictionary empty.
            settings.Clear();
            if (settingsString == null) return;
            string[] strs = settingsString.Split(';');

            foreach (string s in strs)
            {
                if (s.Length == 0)
                {
                    // Skips empty pieces, such as the one after a trailing ';'.
                    continue;
                }
                string[] str = s.Split('=');
                // A piece without '=' makes str[1] throw IndexOutOfRangeException; for "A=b=c"
                // only "b" is stored; a repeated key keeps its last value.
                settings[str[0]] = str[1];
            }


        }

        public string GetSettings()
        {
            StringBuilder result = new StringBuilder();
            foreach (string key in settings.Keys)
            {
                result.Append(key);
                result.Append("=");
                result.Append(settings[key]);
                result.Append(";");
            }

            // For name "db" set before path "p" this gives "DBNAME=db;PATH=p;", which LoadSettings
            // reads back unchanged as long as no key or value contains ';' or '='.
            return result.ToString();
        }

        public string getValue(String key)
        {
            // A missing key yields an empty string, not null.
            if (!settings.ContainsKey(key)) return "";
            return settings[key];
        }
        public void setValue(String key, String value)
        {
            settings[key] = value;
        }

        public string DbName 
        { 
            get { 
                return getValue(DBNAME);
            } 
            set 
            { 
                setValue(DBNAME,value); 
            } 
        }

        public string DbPath 
        { 
            get { 
                return getValue(PATH);
            } 
            set
            {
                setValue(PATH, value); 
            } 
        }

        public DateTime DbUsed 
        { 
            get {
                DateTime result = DateTime.MinValue;
                try
                {
                    // The stored text comes from DateTime.ToString in the current culture; an
                    // empty or unparsable value leaves MinValue.
                    result = DateTime.Parse(getValue(DATE));
                }
                catch (Exception)
                { }

                return result; 
            } 
            set { 
                setValue(DATE, value.ToString()); } 
        }
    }
}
