/*
 * Appends timestamped entries to a text file placed next to the last opened database and named
 * after it with a "_log.txt" suffix. The static constructor opens the file once. Entries are
 * written only while the LogDB setting is on. An I/O error closes the writer so that the next
 * Write reopens it. SPath separately returns the configured database folder or a default one under
 * the user's documents.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ServiceApp
{
    class Logger : Object
    {
        private static TextWriter tw;
        private static bool created;
        private static readonly object _syncObject;

        static Logger()
        {
            _syncObject = new object();
            recreateLogger();
            created = true;
        }

        private static void recreateLogger()
        {
            // Example: with DbPath C:\db\shop.sdf and DbName shop, the folder C:\db is kept and
            // the log goes to C:\db\shop_log.txt; a DbPath with no backslash makes Remove(-1)
            // throw.
            DBNamePathTouple tup = new DBNamePathTouple();
            tup.LoadSettings(Properties.Settings.Default.LastOpenDatabase);
            String dbName = tup.DbName;

            int lastIndex = tup.DbPath.LastIndexOf('\\');
            String dbPath = tup.DbPath.ToString().Remove(lastIndex);

            // Synchronized serializes concurrent writes, and AppendText keeps earlier entries in
            // the file.
            tw = TextWriter.Synchronized(File.AppendText(dbPath + "\\" + dbName + "_log.txt"));
        }

        public static string SPath()
        {
            string path1 = "";
            if (Properties.Settings.Default.DBPath != "")
            {
                path1 = Properties.Settings.Default.DBPath;
            }
            else
            {
                // An empty DBPath setting falls back to this documents subfolder, created on first
                // use; if that fails, the error goes to the console and "" is returned.
                string path2 = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\NSerwis bazy";

                try
                {
                    if (!Directory.Exists(path2))
                    {
                        DirectoryInfo di = Directory.CreateDirectory(path2);
                        System.Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(path2));
                    }
                    path1 = path2;
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("The process failed: {0}", e.ToString());
                }
            }
            return path1;
        }

        public static void Write(string logMessage)
        {
            if (!created)
            {
                recreateLogger();
                created = true;
            }

            if (Properties.Settings.Default.LogDB == true)
            {
                try
                {
                    Log(logMessage, tw);
                }
                catch (System.IO.IOException)
                {
                    // Clearing created makes the next Write reopen the file through
                    // recreateLogger.
                    tw.Close();
                    created = false;
                }
            }
        }

        public static void Log(string logMessage, TextWriter w)
        {
            lock (_syncObject)
            {
                // Each entry is the time and date, two colon-prefixed lines with the message on
                // the second, and a dashed separator; Flush writes it out before the lock is
                // released.
                w.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
                w.WriteLine("  :");
                w.WriteLine("  :{0}", logMessage);
                w.WriteLine("-------------------------------");
                w.Flush();
            }
        }
    }
}
