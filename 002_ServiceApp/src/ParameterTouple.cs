/*
 * Bundles a data source, a from-DB flag and a table name, which are assigned only in the
 * constructor and read back through the getters.
 */
using System;


namespace ServiceApp
{
    class ParameterTouple
    {

        #region private members

        private TypesLib.DataSource tmpDataSource;
        private Boolean fromDB;
        private String dbTableName;

        #endregion

        /// <summary>
        /// No argument is checked, so a null dataSource or dbTableName is stored and later returned
        /// unchanged by its getter.
        /// </summary>
        public ParameterTouple(TypesLib.DataSource dataSource, Boolean fromDB, String dbTableName)
        {
            tmpDataSource = dataSource;
            this.fromDB = fromDB;
            this.dbTableName = dbTableName;
        }

        public TypesLib.DataSource getDataSource()
        {
            return tmpDataSource;
        }
        public Boolean getFromDB()
        {
            return fromDB;
        }
        public String getDbTableName()
        {
            return dbTableName;
        }

    }
}
