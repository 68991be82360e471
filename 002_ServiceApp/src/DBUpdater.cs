/*
 * Checks a database's version record on construction and, when needed, backs up the database file
 * and runs a one-time schema migration. The constructor calls readDBVersion, which reads the
 * version through DBDataExchange and records the application version when none exists. It then
 * calls procesDBUpdate if the database is not flagged as updated. procesDBUpdate picks its SQL by
 * target version and runs the migration only when a probe query returns 0. After a successful
 * migration it sets the updated flag and drops the temporary tables.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TypesLib;
using ServiceApp.DatabaseAccess;

namespace ServiceApp
{
    class dbUpdater
    {
        DBNamePathTouple dbTouple;
        DBDataExchange dbDataExchange;
        TypesLib.GlobalDbDataAccess dbaCallback = null;
        TypesLib.CallCallback multicastCallback = null;


        /// <summary>
        /// All migration work happens inside this constructor via readDBVersion.
        /// </summary>
        public dbUpdater(DBNamePathTouple inputDB, DBDataExchange dbDataExchange)
        {
            dbTouple = inputDB;
            this.dbDataExchange = dbDataExchange;
            readDBVersion();
        }

        /// <summary>
        /// Leaves dbDataExchange and dbTouple null, so readDBVersion would throw on an instance
        /// made this way.
        /// </summary>
        public dbUpdater()
        { 
        
        }
      


        public void readDBVersion()
        {
            string dbVersion = dbDataExchange.GetDBVersion();

            // "N/A" means there is no version record: the user is told, the file is backed up, and
            // a record with the current application version is written before the update check
            // below.
            if (dbVersion == "N/A")
            {
                // DB Not updated
                MessageBox.Show(Properties.Resources.DdWillBeUpdated,
                Properties.Resources.DbRequiresUpdate, MessageBoxButton.OK, MessageBoxImage.Asterisk);

                copyDBfile();
                dbDataExchange.CreateDBVersion(GlobalSettings.appVersion);

            }

            // Runs whether or not the branch above ran, so a freshly created record still goes
            // through the update check.
            if (!dbDataExchange.CheckIfDBUpdated())
            {
                // update DB
                procesDBUpdate(dbVersion,GlobalSettings.appVersion);
            }



        }


        private void copyDBfile()
        {
            try
            {
                // Overwrites any earlier "_old" copy; errors are only printed to the console, so
                // the update continues without a backup.
                System.IO.File.Copy(dbTouple.DbPath, dbTouple.DbPath + "_old", true);
            }
            catch (Exception e)
            { Console.WriteLine(e.Message); }
        }


        private void procesDBUpdate(string oldVersion, string newVersion)
        {
            String selectSql = "";
            String migrationSql = "";

            String cleaningSql = "";

            switch (newVersion)
            {
                case "1.0.1.134":
                    // Counts rows whose Lp column equals 1; a count of zero means the column has
                    // not been numbered yet.
                    selectSql = "SELECT count(*)  FROM 'Table_I#01' WHERE \"DataFieldInt!Lp!V!INT_OFFSET!Index!1!\" = 1;";

                    migrationSql = "ALTER TABLE 'Table_I#01' RENAME TO '_OLD_Table_I#01'; ";
                    // The AUTOINCREMENT primary key numbers the copied rows 1, 2, 3 in insertion
                    // order, so three old rows get Lp 1 to 3.
                    migrationSql += "create table if not exists 'Temp_I#01' ('DataFieldInt!Index!P' INTEGER ,'DataFieldInt!Lp!V!INT_OFFSET!Index!1!' INTEGER PRIMARY KEY AUTOINCREMENT,'DataFieldString!Name!' TEXT ,'DataFieldBool!IS_DEFAULT!S' BOOL ); ";

                    migrationSql += "INSERT INTO 'Temp_I#01' ('DataFieldInt!Index!P','DataFieldString!Name!','DataFieldBool!IS_DEFAULT!S') ";
                    migrationSql += "SELECT \"DataFieldInt!Index!P\",\"DataFieldString!Name!\",\"DataFieldBool!IS_DEFAULT!S\" FROM '_OLD_Table_I#01'; ";

                    //========continiue migration
                    migrationSql += "create table if not exists 'Table_I#01' ('DataFieldInt!Index!P' INTEGER ,'DataFieldInt!Lp!V!INT_OFFSET!Index!1!' INTEGER,'DataFieldString!Name!' TEXT ,'DataFieldBool!IS_DEFAULT!S' BOOL ); ";
                    migrationSql += "INSERT INTO 'Table_I#01' ('DataFieldInt!Index!P','DataFieldInt!Lp!V!INT_OFFSET!Index!1!', 'DataFieldString!Name!','DataFieldBool!IS_DEFAULT!S') ";
                    // SELECT * matches because Temp_I#01 declares its columns in the same order as
                    // this insert lists them.
                    migrationSql += "SELECT * FROM 'Temp_I#01';";

                    //==== tmp table clean up
                    cleaningSql = " DROP TABLE 'Temp_I#01';";
                    cleaningSql += " DROP TABLE '_OLD_Table_I#01';";


                    break;
            
            }


            //first we check if selecting table/field retuns 0 or 1

            if (dbDataExchange.RunCustomScalar(selectSql) == 0)
            {
                // if it returns 0 its time for migration

                if (dbDataExchange.RunCustomQuery(migrationSql))
                {
                    // update flag to 1
                    dbDataExchange.SetDBAsUpdated();
                    // Cleanup runs only after a successful migration and after the flag is set; if
                    // the migration fails, the flag stays unset and the check repeats on the next
                    // construction.
                    dbDataExchange.RunCustomQuery(cleaningSql);
                }

            }
            
            


        }


    }
}
