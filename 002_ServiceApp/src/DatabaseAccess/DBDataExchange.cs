/*
 * Maps packet-described records onto SQLite tables through one connection held by DBDataExchange.
 * Column names written by this class encode metadata as bang-separated text: the type name, the
 * short name, flag letters, and converter and parent data. GetTableSchema parses a table's stored
 * CREATE statement back into TableSchemaItem entries, and most reads, writes and deletes load that
 * schema first. Writes go through FirstAddOrUpdateInDB, which creates or widens the table and
 * prepares a DataHandle that AddOrUpdateInDB then uses for each row, converting between regular,
 * virtual and grouped columns. Reads use PrepareReadFromDB to open a reader on a DataHandle, then
 * ReadFromDB once per row, then CloseReadHandle. Smaller helpers manage a VERSION table, an option
 * store and a free-integer lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Windows;

namespace ServiceApp.DatabaseAccess
{
    public class DBDataExchange
    {
        /// <summary>
        /// Opened by the constructor and used by every command this class creates. It stays
        /// unopened if Open fails, so later calls then fail on their own commands.
        /// </summary>
        public SQLiteConnection DbConnection = null;
        /// <summary>
        /// Set only by BeginTransaction and cleared by CommitTransaction or RollbackTransaction.
        /// FirstAddOrUpdateInDB starts its own transaction on the connection without touching this
        /// field.
        /// </summary>
        SQLiteTransaction curr_transaction = null;

        /// <summary>
        /// Opens the SQLite file named by dbFileName straight away. On failure the exception text
        /// is shown in a message box and the object is still returned with a closed connection, so
        /// the connection state is the only sign of success.
        /// </summary>
        public DBDataExchange(String dbFileName)
        {
            DbConnection = new SQLiteConnection("Data Source = " + dbFileName);
            SQLiteCommand cmd = new SQLiteCommand(DbConnection);
            try
            {
                DbConnection.Open();
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message, e.Source, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
        }

        /// <summary>
        /// Closes the connection when the garbage collector finalizes this object.
        /// </summary>
        ~DBDataExchange()
        {
            if (DbConnection != null)
            {
                try
                {
                    DbConnection.Close();
                }
                catch (ObjectDisposedException)
                {
                    // The connection's own finalizer may have run first.
                }
            }
        }

        /// <summary>
        /// Only one transaction is tracked. A second call before Commit or Rollback replaces the
        /// stored reference. It must precede RollbackTransaction and CommitTransaction, which
        /// dereference the field.
        /// </summary>
        public void BeginTransaction()
        {
            curr_transaction = DbConnection.BeginTransaction();
        }

        public void RollbackTransaction()
        {
            // Requires a prior BeginTransaction. The field is cleared afterwards so a later
            // BeginTransaction starts fresh.
            curr_transaction.Rollback();
            curr_transaction = null;
        }

        public void CommitTransaction()
        {
            // Same precondition as RollbackTransaction. Clearing the field afterwards lets a new
            // transaction begin.
            curr_transaction.Commit();
            curr_transaction = null;
        }

        void LogError(String error)
        {
        }

      /// <summary>
      /// Describes a column that FirstAddOrUpdateInDB adds to every table it creates or widens,
      /// alongside the packet's own fields. packetType uses the same names that
      /// GetTypeOfPacketFieldType accepts.
      /// </summary>
      struct SystemField
      {
        public string name;
        public string packetType;
        public SystemField(string name, string packetType)
        {
          this.name = name;
          this.packetType = packetType;
        }
      }
      /// <summary>
      /// Stored as the column DataFieldBool!IS_DEFAULT!S with native type BOOL. GetDataTableState
      /// reads it to tell default-only tables from tables with real data, and ReadFromDB leaves it
      /// out of returned rows.
      /// </summary>
      static SystemField defaultSystemFieldDef = new SystemField("IS_DEFAULT", "bool");

      /// <summary>
      /// Lists the system columns. Its order fixes their order at the end of a newly created table.
      /// </summary>
      SystemField[] SystemFieldsList = new SystemField[] { defaultSystemFieldDef };


		/// <summary>
		/// Maps a field type to the DbDataTypes value kept in TableSchemaItem.DataType.
		/// DataFieldObject, which the schema parser assigns to unrecognised type names, falls to
		/// DBUnknown, as does every other type not listed.
		/// </summary>
		static private DbDataTypes DataCollectionTypeToDbType(TypesLib.DataCollection.DataFieldType type)
		{
			switch (type)
			{
				case TypesLib.DataCollection.DataFieldType.DataFieldInt: return DbDataTypes.DBInteger;
				case TypesLib.DataCollection.DataFieldType.DataFieldString: return DbDataTypes.DBText;
				case TypesLib.DataCollection.DataFieldType.DataFieldChar: return DbDataTypes.DBInteger;
				case TypesLib.DataCollection.DataFieldType.DataFieldNull: return DbDataTypes.DBNull;
                case TypesLib.DataCollection.DataFieldType.DataFieldCurrency: return DbDataTypes.DBDecimal;
                case TypesLib.DataCollection.DataFieldType.DateTime: return DbDataTypes.DBDateTime;
				case TypesLib.DataCollection.DataFieldType.DataFieldBool: return DbDataTypes.DBBool;
				case TypesLib.DataCollection.DataFieldType.DataFieldTaxRate: return DbDataTypes.DBInteger;
				default:
					return DbDataTypes.DBUnknown;
			}
		}

        /// <summary>
        /// Gives the SQLite type written after each column name in CREATE TABLE and ALTER TABLE.
        /// Null and unlisted types yield an empty string, so such a column is declared with no
        /// type. Example: a "curr" packet field becomes DataFieldCurrency and is declared NUMERIC.
        /// </summary>
        static private string DataCollectionTypeToNativeDbType(TypesLib.DataCollection.DataFieldType type)
        {
            switch (type)
            {
                case TypesLib.DataCollection.DataFieldType.DataFieldInt: return "INTEGER";
                case TypesLib.DataCollection.DataFieldType.DataFieldString: return "TEXT";
                case TypesLib.DataCollection.DataFieldType.DataFieldChar: return "TEXT";
                case TypesLib.DataCollection.DataFieldType.DataFieldNull: return "";
                case TypesLib.DataCollection.DataFieldType.DataFieldCurrency: return "NUMERIC";
                case TypesLib.DataCollection.DataFieldType.DataFieldBool: return "BOOL";
                case TypesLib.DataCollection.DataFieldType.DateTime: return "DATETIME";
                case TypesLib.DataCollection.DataFieldType.DataFieldTaxRate: return "NUMERIC";

                default:
                    return "";
            }
        }

		/// <summary>
		/// One member of a grouped virtual column, parsed from a "ParentName:Flags" segment such as
		/// "Qty:8". The text must contain a colon, or the constructor throws
		/// IndexOutOfRangeException. Parent stays null until GetTableSchema resolves ParentName
		/// against the table's columns. For BIN_KEY_A groups, Flags is parsed as a left-shift
		/// count.
		/// </summary>
		public class TableSchemaVirtualGroupItem
		{
			public TableSchemaItem Parent;
			public string ParentName;
			public string Flags;

			public TableSchemaVirtualGroupItem(string def)
			{
				string[] defItems = def.Split(':');
				this.ParentName = defItems[0]; this.Flags = defItems[1];
				Parent = null;
			}
		}

        /// <summary>
        /// Parsed form of one column definition from a table's CREATE statement. Columns written by
        /// this class have names like DataFieldInt!Id!P. The parts are the field type name, the
        /// short name used as the dictionary key and in DataCollection, then flag letters G
        /// (grouped virtual), P (primary), V (virtual) and S (system), followed by converter and
        /// parent data. Names without a bang are plain columns, typed from their declared SQLite
        /// type.
        /// </summary>
        public class TableSchemaItem
        {
            public string ColumnName;
            /// <summary>
            /// The whole encoded name as stored in SQLite, with quotes removed. Generated SQL
            /// refers to the column by this name, while ColumnName is only the short part.
            /// </summary>
            public string FullColumnName;
            public DbDataTypes DataType;
            public TypesLib.DataCollection.DataFieldType DataCollectionDataType;
            public bool InDb;
            public bool Enabled;
            public bool MarkedAsPrimary;
            public bool MarkedAsVirtual;
            public bool MarkedAsVirtualFromGroup;
            public TableSchemaItem ParentOfVirtualField;
            public string ParentNameOfVirtualField;
            public string VirtualFieldConverter;
            /// <summary>
            /// Virtual columns computed from this column. It is null until GetTableSchema links the
            /// first child, so AddSubVirtualItem throws when called on an item that has no children
            /// yet.
            /// </summary>
            public List<TableSchemaItem> SubVirtualItems;
            public string Flags;
            public bool MarkedAsSystemField;
			public string DbColumnType;

			/// <summary>
			/// Set only for G columns. GetTableSchema fills in each member's Parent.
			/// </summary>
			public TableSchemaVirtualGroupItem[] VirtualFieldsGroup;

            public void AddSubVirtualItem(TableSchemaItem item)
            {
                SubVirtualItems.Add(item);
            }

            public void SetVirtualItemParent(TableSchemaItem parent)
            {
                ParentOfVirtualField = parent;
            }

			/// <summary>
			/// Only the first two space-separated words of the definition are read: the quoted name
			/// and the declared type. A definition without a type word throws
			/// IndexOutOfRangeException. Example: 'DataFieldInt!Id!P' INTEGER gives FullColumnName
			/// DataFieldInt!Id!P, ColumnName Id, DbColumnType INTEGER and MarkedAsPrimary true. The
			/// name is trimmed of single quotes, then of double quotes.
			/// </summary>
			public TableSchemaItem(string column_definition, bool InDb)
			{
				FullColumnName = column_definition.Trim().Split(' ')[0];
				FullColumnName = FullColumnName.Trim('\'');
				FullColumnName = FullColumnName.Trim('\"');
				this.InDb = InDb;
				this.Enabled = true;
				MarkedAsPrimary = false;
				MarkedAsVirtual = false;
				ParentOfVirtualField = null;
				ParentNameOfVirtualField = "";
				VirtualFieldConverter = "";
				SubVirtualItems = null;
				Flags = "";
				MarkedAsSystemField = false;
				DbColumnType = "";
				VirtualFieldsGroup = null;
				MarkedAsVirtualFromGroup = false;

				DbColumnType = column_definition.Trim().Split(' ')[1];

				// An encoded name starts out with type DataFieldObject. The type is replaced only
				// when parts[0] equals an enum member name exactly, so an unmatched type name
				// leaves DataFieldObject and DBUnknown.
				string[] parts = FullColumnName.Split('!');
				if (parts.Length >= 2)
				{
					DataCollectionDataType = TypesLib.DataCollection.DataFieldType.DataFieldObject;
					DataType = DataCollectionTypeToDbType(DataCollectionDataType);

					ColumnName = parts[1];

					foreach (TypesLib.DataCollection.DataFieldType dt in Enum.GetValues(typeof(TypesLib.DataCollection.DataFieldType)))
					{
						if (dt.ToString() == parts[0].TrimStart('"'))
						{
							DataCollectionDataType = dt;
							DataType = DataCollectionTypeToDbType(DataCollectionDataType);
							break;
						}
					}

					// Flag letters are tested independently, so one segment can hold several, such
					// as PV. G and V both read the converter from parts[3]. A V column also needs
					// parts[4] (the parent short name) and parts[5] (a bit pattern or an offset),
					// as VirtualDataFieldToDefinition writes them. Without them an
					// IndexOutOfRangeException follows.
					if (parts.Length >= 3)
					{
						if (parts[2].Contains("G"))
						{
							MarkedAsVirtual = false;
							MarkedAsVirtualFromGroup = true;
							VirtualFieldConverter = parts[3];
							List<TableSchemaVirtualGroupItem> vGroup = new List<TableSchemaVirtualGroupItem>();
							// Every segment after the converter is one group member. For example,
							// DataFieldInt!Key!G!BIN_KEY_A!A:0!B:8 yields member A with Flags 0
							// and member B with Flags 8.
							for (int i = 4; i < parts.Length; i++ )
							{
								vGroup.Add(new TableSchemaVirtualGroupItem(parts[i]));
							}
							VirtualFieldsGroup = vGroup.ToArray();
						}

						if (parts[2].Contains("P"))
						{
							MarkedAsPrimary = true;
						}

						if (parts[2].Contains("V"))
						{
							MarkedAsVirtual = true;
							VirtualFieldConverter = parts[3];
							ParentNameOfVirtualField = parts[4];
							Flags = parts[5];
						}

						if (parts[2].Contains("S"))
						{
							MarkedAsSystemField = true;
						}

					}
				}
				else
				{
					// Plain column: the short and full names are the same, and the declared SQLite
					// type picks both type fields. Any declared type other than the ones listed,
					// DATETIME for example, becomes DBUnknown with DataFieldObject.
					ColumnName = FullColumnName;
					switch (column_definition.Trim().Split(' ')[1])
					{
						case "INTEGER":
							DataType = DbDataTypes.DBInteger;
							DataCollectionDataType = TypesLib.DataCollection.DataFieldType.DataFieldInt;
							break;
						case "TEXT":
							DataType = DbDataTypes.DBText;
							DataCollectionDataType = TypesLib.DataCollection.DataFieldType.DataFieldString;
							break;
						case "DOUBLE":
						case "NUMERIC":
							DataType = DbDataTypes.DBDecimal;
							DataCollectionDataType = TypesLib.DataCollection.DataFieldType.DataFieldCurrency;
							break;
						case "BOOLEAN":
							DataType = DbDataTypes.DBBool;
							DataCollectionDataType = TypesLib.DataCollection.DataFieldType.DataFieldBool;
							break;
						default:
							DataType = DbDataTypes.DBUnknown;
							DataCollectionDataType = TypesLib.DataCollection.DataFieldType.DataFieldObject;
							break;
					}
				}

			}
        }

        /// <summary>
        /// Returns null when the table does not exist or the lookup query throws. The stored CREATE
        /// statement is cut down to its column list and split on commas, so each piece must be one
        /// column definition with no comma inside it. If two columns share a short name,
        /// Dictionary.Add throws.
        /// </summary>
        private Dictionary<string, TableSchemaItem> GetTableSchema(string TableName, Packet asoscatedPacketToTable)
        {
            bool tableWasChanged = false;

            SQLiteCommand cmd = new SQLiteCommand(DbConnection);
            SQLiteDataReader rd = null;
            cmd.CommandText = "SELECT name, sql FROM sqlite_master WHERE type='table' AND name=\"" + TableName + "\"";
            try
            {
                rd = cmd.ExecuteReader();
            }
            catch (Exception)
            {
              return null;
            }

            if (!rd.HasRows)
                return null;

            rd.Read();
            String schemaString = (String)rd["sql"];
            // Example: from CREATE TABLE 'T'('DataFieldInt!Id!P' INTEGER ,'DataFieldString!Name!'
            // TEXT ) the first cut keeps the text from '(' onward. The second cut drops that first
            // character and the final ')', leaving two definitions keyed Id and Name.
            schemaString = schemaString.Substring(schemaString.IndexOf('('));
            schemaString = schemaString.Substring(1, schemaString.Length - 2);
            rd.Close();

            string[] Schema = schemaString.Split(',');
            Dictionary<string, TableSchemaItem> tableSchema = new Dictionary<string, TableSchemaItem>(Schema.Length);
            for (int i = 0; i < Schema.Length; i++)
            {
                TableSchemaItem item = new TableSchemaItem(Schema[i], true);

                // When the packet knows the column but its generated definition differs from the
                // stored name, the packet's IsKey decides primary status instead of the stored P
                // flag. Example: the stored name is DataFieldInt!Id! while the packet now marks Id
                // as key. The generated DataFieldInt!Id!P differs, so MarkedAsPrimary becomes true
                // without the table being altered.
                if (asoscatedPacketToTable != null)
                {
                    PacketField fieldDef = asoscatedPacketToTable.FindPacketFieldByName(item.ColumnName);
                    if (fieldDef != null)
                    {
                        if (PacketFieldToDefinition(fieldDef) != item.FullColumnName)
                        {
                            item.MarkedAsPrimary = fieldDef.IsKey;
                        }
                    }
                }
                tableSchema.Add(item.ColumnName, item);
            }

            // This second pass runs after every column is in the dictionary, so parents can be
            // looked up by name. A V column's parent short name must be present, or the indexer
            // throws KeyNotFoundException. The child is added to the parent's SubVirtualItems and
            // points back to it.
            foreach (KeyValuePair<String, TableSchemaItem> KeyValuePair1 in tableSchema)
            {
                if (KeyValuePair1.Value.MarkedAsVirtual)
                {
                    TableSchemaItem parent = tableSchema[KeyValuePair1.Value.ParentNameOfVirtualField];
                    if (parent.SubVirtualItems == null)
                        parent.SubVirtualItems = new List<TableSchemaItem>();
                    parent.SubVirtualItems.Add(KeyValuePair1.Value);
                    KeyValuePair1.Value.SetVirtualItemParent(parent);
                }
				else if (KeyValuePair1.Value.MarkedAsVirtualFromGroup)
				{
					for (int i = 0; i < KeyValuePair1.Value.VirtualFieldsGroup.Length; i++)
					{
						KeyValuePair1.Value.VirtualFieldsGroup[i].Parent = tableSchema[KeyValuePair1.Value.VirtualFieldsGroup[i].ParentName];
					}

					if (KeyValuePair1.Value.VirtualFieldsGroup.Length > 0)
					{ 
						PacketField firstParentDef = asoscatedPacketToTable.FindPacketFieldByName(KeyValuePair1.Value.VirtualFieldsGroup[0].ParentName);

						for (int i = 0; i < firstParentDef.VirtualFields.Length;i++ )
						{
							if (firstParentDef.VirtualFields[i].Group == KeyValuePair1.Value.ColumnName)
							{
								if (firstParentDef.VirtualFields[i].GroupAsPrimaryKey)
								{
									KeyValuePair1.Value.MarkedAsPrimary = true;
								}
								break;
							}
						}
					}
				}

            }

            if (tableWasChanged)
            {
                return GetTableSchema(TableName, asoscatedPacketToTable);
            }

            return tableSchema;
        }

        /// <summary>
        /// Returns null when the table is missing; otherwise returns a handle whose open reader
        /// yields one row per ReadFromDB call. Each requested name found in the schema is selected
        /// by its full name and aliased to the short name, so reader column names match schema
        /// keys. Unknown names are selected as null under that name, COUNT(*) is passed through,
        /// and ROWID is always appended. A null list requests every schema column.
        /// </summary>
        public DataHandle PrepareReadFromDB(string TableName, Packet associatedPacketDef, string[] RequestedColunmNames, string filterQuery, string orderByFieldName, string groupBy)
        {
            DataHandle handle = new DataHandle();
            handle.LastError = Errors.NONE;

            handle.DbCommand = new SQLiteCommand(DbConnection);

            handle.tableSchema = GetTableSchema(TableName, associatedPacketDef);
            string colnames = "";

            handle.AsoscatedPacketToTable = associatedPacketDef;

            if (handle.tableSchema == null)
                return null;

            // A filter starting with #CMD: runs no SQL here. The text is kept in Command, and
            // SpecialDataReadFromDB interprets it on the first ReadFromDB call. The requested
            // names are stored in PrimaryColumnList and no reader is opened.
            if ((filterQuery != null) && (filterQuery.Length >= 5) && (filterQuery.Substring(0, 5) == "#CMD:"))
            {
                handle.TableName = TableName;
                handle.SpecialExtendedQueryMode = true;
                handle.Command = filterQuery;
                handle.PrimaryColumnList = RequestedColunmNames;
                handle.ReadDone = false;
                return handle;
            }


            if (RequestedColunmNames == null)
            {
                RequestedColunmNames = new string[handle.tableSchema.Count];
                handle.tableSchema.Keys.CopyTo(RequestedColunmNames, 0);
            }

            for (int i = 0; i < RequestedColunmNames.Length; i++)
            {
                if (colnames.Length > 0)
                    colnames += ",";

                if (handle.tableSchema.ContainsKey(RequestedColunmNames[i]))
                {
                    colnames += "\"" + handle.tableSchema[RequestedColunmNames[i]].FullColumnName + "\" as \""
                        + RequestedColunmNames[i] + "\"";
                }
                else if(RequestedColunmNames[i] == "COUNT(*)")
                {
                    colnames += RequestedColunmNames[i];
                }
                else
                {
                    colnames += "null as \"" + RequestedColunmNames[i] + "\"";
                }
            }

            colnames += ", ROWID ";

            handle.Command = "select " + colnames + " from '" + TableName + "' ";


            if (filterQuery != null && filterQuery.Length > 0)
                handle.Command += "where (" + filterQuery + ")";

            // The grouping keeps only groups with more than one row, so this mode lists duplicated
            // values of the groupBy expression.
            if (groupBy != null && groupBy.Length > 0)
                handle.Command += "GROUP BY " + groupBy + " having( COUNT(*) > 1 )";

            // A trailing word after the last space is kept as a suffix placed after COLLATE
            // NOCASE. For example, "Name DESC" gives order by "Name" COLLATE NOCASE  DESC. When
            // that word is one character long, the split point moves ten characters further left.
            // The remaining name is quoted unless it already begins with a double quote or with
            // CAST.
            if (orderByFieldName != null && orderByFieldName.Length > 0)
            {
                int lastSortMethodIdx = orderByFieldName.LastIndexOf(' ');
                string endStr = "";
                if (lastSortMethodIdx != -1)
                {
                    if (orderByFieldName.Length - lastSortMethodIdx == 2)
                    {   
                        lastSortMethodIdx = lastSortMethodIdx - 10;
                    }

                    endStr = orderByFieldName.Substring(lastSortMethodIdx, orderByFieldName.Length - lastSortMethodIdx);
                    orderByFieldName = orderByFieldName.Substring(0, lastSortMethodIdx);
                }
                handle.Command += " order by " + ((orderByFieldName[0] == '"' || orderByFieldName.ToUpper().StartsWith("CAST")) ? orderByFieldName : "\"" + orderByFieldName + "\"") + " COLLATE NOCASE " + endStr;
            }

            handle.DbCommand.CommandText = handle.Command;

            // The reader stays open on the handle. ReadFromDB consumes it, and
            // ExceptedTotalDataCount reuses this command text.
            handle.RecordReader = handle.DbCommand.ExecuteReader();
            handle.ReadDone = false;

            handle.TableName = TableName;

            return handle;
        }


        /// <summary>
        /// Appends the quoted table name to query, so query must end where a table name is
        /// expected. For example, "select * from " becomes select * from 'Items'. The handle holds
        /// an open reader but only the empty default schema, so ReadFromDB reports every column
        /// except ROWID as DataFieldNull.
        /// </summary>
        public DataHandle RunCustomQuerry(ref  TypesLib.DbDataCallbackHandle dbDataCallbackHandle, string TableName, string query)
        {
            DataHandle handle = new DataHandle();
            handle.LastError = Errors.NONE;

            handle.DbCommand = new SQLiteCommand(DbConnection);

            handle.Command = query + "'" + TableName + "' ";

            handle.DbCommand.CommandText = handle.Command;
            handle.RecordReader = handle.DbCommand.ExecuteReader(); 
            handle.ReadDone = false;

            handle.TableName = TableName;
            
            return handle;
        }

        /// <summary>
        /// Returns one row as a DataCollection named after the table. It returns null when the
        /// handle is null, the result is empty or the reader is exhausted. In #CMD: mode the
        /// special command is answered once, and later calls return null.
        /// </summary>
        public TypesLib.DataCollection ReadFromDB(DataHandle handle)
        {

            if (handle == null)
                return null;


            if (handle.SpecialExtendedQueryMode)
            {
                if (handle.ReadDone)
                    return null;
                else
                    return SpecialDataReadFromDB(handle);
            }

            if (!handle.RecordReader.HasRows)
                return null;

            TypesLib.DataCollection data = new TypesLib.DataCollection();
            if (!handle.RecordReader.Read())
                return null;

            // Schema columns keep their short name, mapped type and primary flag; system columns
            // are skipped. The row becomes ReadOnly when any column's value, as text, appears in
            // that packet field's ReadOnlyIfValueOnList, and once it is set later columns are not
            // checked. Other columns are either the ROWID added by PrepareReadFromDB, typed
            // DataFieldIntDbRowId, or aliases for unknown names, typed DataFieldNull.
            for (int i = 0; i < handle.RecordReader.FieldCount; i++)
            {
                if (handle.tableSchema.ContainsKey(handle.RecordReader.GetName(i)))
                {
                    TableSchemaItem schemaItem = handle.tableSchema[handle.RecordReader.GetName(i)];

                    if (schemaItem.MarkedAsSystemField)
                        continue;
                    data.Add(schemaItem.ColumnName,
                        schemaItem.DataCollectionDataType, handle.RecordReader.GetValue(i), schemaItem.MarkedAsPrimary);
                    
                    if(!data.ReadOnly && handle.AsoscatedPacketToTable != null)
                    {
                        PacketField field = handle.AsoscatedPacketToTable.FindPacketFieldByName(schemaItem.ColumnName);
                        if (field != null)
                        {
                            if (field.ReadOnlyIfValueOnList != null)
                            {
                                for (int j = 0; j < field.ReadOnlyIfValueOnList.Length; j++)
                                {
                                    if (field.ReadOnlyIfValueOnList[j] == handle.RecordReader.GetValue(i).ToString())
                                    {
                                        data.ReadOnly = true;
                                        break;
                                    }
                                }
                            }

                        }

                    }
                    

                }
                else
                {
                    if (handle.RecordReader.GetName(i).ToUpper() == "ROWID")
                    {
                        data.Add(handle.RecordReader.GetName(i),
                          TypesLib.DataCollection.DataFieldType.DataFieldIntDbRowId, handle.RecordReader.GetValue(i), false);
                    }
                    else
                    {
                        data.Add(handle.RecordReader.GetName(i),
                            TypesLib.DataCollection.DataFieldType.DataFieldNull, handle.RecordReader.GetValue(i), false);
                    }
                }
            }

            data.DataCollectionName = handle.TableName;
            return data;
        }

        /// <summary>
        /// Only for handles that opened a reader. A #CMD: handle from PrepareReadFromDB has no
        /// RecordReader and throws NullReferenceException here.
        /// </summary>
        public void CloseReadHandle(DataHandle handle)
        {
            if (!handle.RecordReader.IsClosed)
                handle.RecordReader.Close();
        }

        /// <summary>
        /// Counts all rows of the handle's query by wrapping its SQL as a subquery, as in select
        /// count(*) from (select ... from 'Items' where (...)). SQLite returns the count as a long,
        /// which is narrowed to int. This needs a handle whose DbCommand text was set, which #CMD:
        /// handles lack.
        /// </summary>
        public int ExceptedTotalDataCount(DataHandle handle)
        {
            SQLiteCommand cmd = new SQLiteCommand(DbConnection);
            cmd.CommandText = "select count(*) from (" + handle.DbCommand.CommandText +")";
            int result = (int)(long)cmd.ExecuteScalar();
            return result;
        }

        /// <summary>
        /// Returns the name of the first key field in packet order, or an empty string when no
        /// field is marked as key.
        /// </summary>
        private string findKeyColumnID(Packet associatedPacket)
        {
            string KeyColumn = "";
            foreach (PacketField packetField in associatedPacket.PacketFields)
            {
                if (packetField.IsKey)
                {
                    KeyColumn = packetField.Name;
                    break;
                }
            }
            return KeyColumn;
        }

        /// <summary>
        /// Deletes the rows matching data and returns true when at least one row was removed; a
        /// missing table gives false. If data holds the packet's key field, that field alone forms
        /// the condition. Otherwise every field except Task, Action and Index is joined with AND,
        /// with ROWID matched as rowid and null values matched with is NULL. Field names other than
        /// ROWID must exist in the schema, or the indexer throws.
        /// </summary>
        public bool DeleteDCinDB(String tableName, TypesLib.DataCollection data, Packet associatedPacket)
        {
            DataHandle handle = new DataHandle();
            handle.DbCommand = new SQLiteCommand(DbConnection);

            handle.tableSchema = GetTableSchema(tableName, associatedPacket);
            string KeyColumn = findKeyColumnID(associatedPacket);

            if (data.ContainsKey(KeyColumn))
            {
                KeyColumn = findKeyColumnID(associatedPacket);
            }
            else KeyColumn = "";

            if (handle.tableSchema != null)
            {
                String colAndValues = "delete from \"" + tableName + "\" WHERE ";

                if (KeyColumn != "")
                {

                    for (int i = 0; i < data.Count; i++)
                    {
                        if (data.Get(i).Name == KeyColumn)
                        {
                            // Only the key field forms the condition, so every row sharing that
                            // key value is deleted.
                            colAndValues += "\"" + handle.tableSchema[data.Get(i).Name].FullColumnName + "\"=" + data.ToDbString(i);
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        if ((data.Get(i).Name != "Task") && (data.Get(i).Name != "Action") && (data.Get(i).Name != "Index"))
                        {
                            if (data.Get(i).Name.ToUpper() == "ROWID")
                            {
                                colAndValues += "ROWID=" + data.ToDbString(i);
                            }
                            else
                            {
                                if (data.Get(i).IsDbNull)
                                {
                                    colAndValues += "\"" + handle.tableSchema[data.Get(i).Name].FullColumnName + "\"is NULL";
                                }
                                else
                                {
                                    colAndValues += "\"" + handle.tableSchema[data.Get(i).Name].FullColumnName + "\"=" + data.ToDbString(i);
                                }
                            }

                            if (i + 1 < data.Count)
                                colAndValues += " AND ";
                        }
                    }
                    // When the last field is one of the skipped names, the loop leaves a dangling
                    // AND, and this trims it. Example: fields Name, ROWID and Task produce a
                    // condition on Name AND ROWID=<value> AND, and the tail is then cut off.
                    if (colAndValues.EndsWith(" AND "))
                        colAndValues = colAndValues.Substring(0, colAndValues.Length - " AND ".Length);
                }

                handle.DbCommand.Cancel();
                handle.DbCommand.CommandText = colAndValues;
                Logger.Write(colAndValues);
                int numUpdate = handle.DbCommand.ExecuteNonQuery();
                handle.tableSchema = GetTableSchema(tableName, associatedPacket);

                if (numUpdate > 0)
                    return true;
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Empties the table but keeps its definition. A missing table counts as success. A table
        /// that exists but is already empty returns false, because no row was deleted.
        /// </summary>
        public bool DropWholeTableInDB(String tableName)
        {
            DataHandle handle = new DataHandle();
            handle.DbCommand = new SQLiteCommand(DbConnection);

            handle.tableSchema = GetTableSchema(tableName, null);

            if (handle.tableSchema == null) return true;

            String colAndValues = "delete from '" + tableName + "'";

            handle.DbCommand.Cancel();
            handle.DbCommand.CommandText = colAndValues;
            Logger.Write(colAndValues);
            int numUpdate = handle.DbCommand.ExecuteNonQuery();
            handle.tableSchema = GetTableSchema(tableName, null);

            if (numUpdate > 0)
                return true;
            else
                return false;
        }

        

        /// <summary>
        /// Encodes a regular field as type!name!flags for use as a column name. For example, an int
        /// key field Id gives DataFieldInt!Id!P, and a str field Name gives DataFieldString!Name!
        /// with an empty flag segment. TableSchemaItem parses the same layout back, and
        /// GetTableSchema compares this text with the stored name to detect key changes.
        /// </summary>
        private string PacketFieldToDefinition(PacketField pf)
        {
            String dataDefinition = "";

            if (pf.IsKey)
                dataDefinition += "P";

            return GetTypeOfPacketFieldType(pf.Type) + "!" + pf.Name + "!" + dataDefinition;
        }

        /// <summary>
        /// Builds a virtual column name as type!name!V!converter!parentName!flags!, for example
        /// DataFieldBool!Active!V!BITS_TO_INT!Status!0100!. The converter comes from the parent
        /// packet field. The trailing bang adds an empty final segment that the parser does not
        /// read.
        /// </summary>
        private string VirtualDataFieldToDefinition(VirtualField df)
        {
            return GetTypeOfPacketFieldType(df.Type).ToString() + "!" + df.Name + "!V!" + df.Parent.DBVirtualFieldConverter + "!" + df.Parent.Name + "!" + df.Flags + "!";
        }

		/// <summary>
		/// Builds a grouped column name: the type and converter come from the first member, then
		/// each member adds parentName:flags. For example: DataFieldInt!Key!G!BIN_KEY_A!A:0!B:8. df
		/// must not be empty; FirstAddOrUpdateInDB skips empty groups before calling.
		/// </summary>
		private string VirtualDataFieldGroupToDefinition(string groupName, VirtualField[] df)
		{
			string result = GetTypeOfPacketFieldType(df[0].Type).ToString() + "!" + 
				groupName + "!G!" + 
				df[0].Parent.DBVirtualFieldConverter;

			for (int i = 0; i < df.Length; i++)
			{
				result = result + "!" + df[i].Parent.Name + ":" + df[i].Flags;
			}

			return result;
		}

        /// <summary>
        /// Builds a system column name as type!name!S, with nothing after the flag.
        /// </summary>
        private string SystemDataFieldToDefinition(SystemField systemField)
        {
            return GetTypeOfPacketFieldType(systemField.packetType).ToString() + "!" + systemField.name + "!S";
        }

        /// <summary>
        /// Maps packet field type names to DataCollection field types. date, datetime and time all
        /// become DateTime, and cashID is treated as int. Any other string, null included, throws
        /// an Exception.
        /// </summary>
        public TypesLib.DataCollection.DataFieldType GetTypeOfPacketFieldType(string packetFieldType)
        {
            switch (packetFieldType)
            {
                case "str":
                    return TypesLib.DataCollection.DataFieldType.DataFieldString;
                case "char":
                    return TypesLib.DataCollection.DataFieldType.DataFieldChar;
                case "int":
                    return TypesLib.DataCollection.DataFieldType.DataFieldInt;
                case "tax":
                    return TypesLib.DataCollection.DataFieldType.DataFieldTaxRate;
                case "date":
                    return TypesLib.DataCollection.DataFieldType.DateTime;
                case "datetime":
                    return TypesLib.DataCollection.DataFieldType.DateTime;
                case "time":
                    return TypesLib.DataCollection.DataFieldType.DateTime;
                case "bool":
                    return TypesLib.DataCollection.DataFieldType.DataFieldBool;
                case "amount":
                    return TypesLib.DataCollection.DataFieldType.DataFieldAmountPLU;
                case "totaltax":
                    return TypesLib.DataCollection.DataFieldType.DataFieldPTUTotal;
                case "curr":
                    return TypesLib.DataCollection.DataFieldType.DataFieldCurrency;
				case "cashID":
					return TypesLib.DataCollection.DataFieldType.DataFieldInt;
            }
            throw new Exception("Unknown packet field type");
        }

        private bool CompareTypes(string packetFieldType, DbDataTypes dbType)
        {
            return true;
        }

        /// <summary>
        /// Prepares a table for packet data and writes the first row. A missing table is created
        /// from the packet. An existing one gets ALTER TABLE ADD COLUMN for each regular, virtual
        /// or system column it lacks, and the schema is then reloaded. Primary columns are
        /// collected into the handle for the existence check in AddOrUpdateInDB. Returns the handle
        /// for further AddOrUpdateInDB calls, or null for single-row tables and on any exception,
        /// which is shown in a message box.
        /// </summary>
        public DataHandle FirstAddOrUpdateInDB(String TableName, Packet associatedPacket, TypesLib.DataCollection data, bool SingleRowTable, InsertChekMode CheckMode)
        {
            try
            {
                DataHandle handle = new DataHandle();
                handle.LastError = Errors.NONE;
                handle.DbCommand = new SQLiteCommand(DbConnection);
                List<VirtualField> virtualFieldsGroup = new List<VirtualField>();

                handle.CheckMode = CheckMode;
                handle.AsoscatedPacketToTable = associatedPacket;
                
                handle.tableSchema = GetTableSchema(TableName, associatedPacket);

                if (handle.tableSchema == null)
                {
                    // Column order in the new table: each regular field followed by its ungrouped
                    // virtual fields, then one column per virtual group, then the system columns.
                    // first becomes true after the first column, so later columns get a leading
                    // comma. An ungrouped virtual field always follows its parent, so its comma is
                    // added unconditionally.
                    String tableDefinition = "create table '" + TableName + "'(";
                    bool first = false;

                    // Virtual fields with a non-empty Group are collected here by group name
                    // across all packet fields, so members from several parent fields share one
                    // column.
                    Dictionary<string, List<VirtualField>> questionableGroups = new Dictionary<string, List<VirtualField>>();

                    for (int i = 0; i < associatedPacket.PacketFields.Count; i++)
                    {
                        if (first) tableDefinition += ",";
                        tableDefinition += "'" + PacketFieldToDefinition(associatedPacket.PacketFields[i]) + "' " +
                            DataCollectionTypeToNativeDbType(GetTypeOfPacketFieldType(associatedPacket.PacketFields[i].Type)) + " ";
                        if (associatedPacket.PacketFields[i].VirtualFields != null && associatedPacket.PacketFields[i].VirtualFields.Length > 0)
                        {
                            for (int j = 0; j < associatedPacket.PacketFields[i].VirtualFields.Length; j++)
                            {
	                            if (associatedPacket.PacketFields[i].VirtualFields[j].Group.Length > 0)
	                            {
			                        if (!questionableGroups.ContainsKey(associatedPacket.PacketFields[i].VirtualFields[j].Group))
				                        questionableGroups.Add(associatedPacket.PacketFields[i].VirtualFields[j].Group, null);

                                    if (questionableGroups[associatedPacket.PacketFields[i].VirtualFields[j].Group] == null)
                                        questionableGroups[associatedPacket.PacketFields[i].VirtualFields[j].Group] = new List<VirtualField>();

                                    questionableGroups[associatedPacket.PacketFields[i].VirtualFields[j].Group].Add(associatedPacket.PacketFields[i].VirtualFields[j]);
	                            }
	                            else
	                            {
                                  tableDefinition += ",";
                                  tableDefinition += "'" + VirtualDataFieldToDefinition(associatedPacket.PacketFields[i].VirtualFields[j]) + "' " +
                                      DataCollectionTypeToNativeDbType(GetTypeOfPacketFieldType(associatedPacket.PacketFields[i].VirtualFields[j].Type)) + " ";
	                            }
                            }
                        }
                        first = true;
                    }
					
					foreach (KeyValuePair<string, List<VirtualField>> vGroup in questionableGroups)
					{
						if (vGroup.Value.Count <= 0) continue;
						
						if (first) tableDefinition += ",";
						tableDefinition += "'" + VirtualDataFieldGroupToDefinition(vGroup.Key, vGroup.Value.ToArray()) + "' " +
							  DataCollectionTypeToNativeDbType(GetTypeOfPacketFieldType(vGroup.Value[0].Type)) + " ";
						first = true;
					}
                    

                    for (int i = 0; i < SystemFieldsList.Length;i++ )
					{
						if(first) tableDefinition += ",";
						tableDefinition += "'" + SystemDataFieldToDefinition(SystemFieldsList[i]) + "' "
							+ DataCollectionTypeToNativeDbType(GetTypeOfPacketFieldType(SystemFieldsList[i].packetType)) + " ";
						first = true;
					}

                    tableDefinition += ")";

                    // The new table's schema is read back at once, so the primary-key lookups
                    // below see the parsed names.
                    handle.DbCommand.Cancel();
                    handle.DbCommand.CommandText = tableDefinition;
                    handle.DbCommand.ExecuteNonQuery();
                    handle.tableSchema = GetTableSchema(TableName, associatedPacket);
                    Logger.Write(tableDefinition);
                }
                else
                {
                    List<string> columnsToAdd = new List<string>();

                    // Missing columns are detected by short name against the loaded schema and
                    // added one ALTER TABLE at a time. SQLite appends each one at the end of the
                    // table.
                    for (int i = 0; i < associatedPacket.PacketFields.Count; i++)
                    {
                        if (!handle.tableSchema.ContainsKey(associatedPacket.PacketFields[i].Name))
                        {
                            columnsToAdd.Add("'" + PacketFieldToDefinition(associatedPacket.PacketFields[i]) + "' " +
                                DataCollectionTypeToNativeDbType(GetTypeOfPacketFieldType(associatedPacket.PacketFields[i].Type)));
                        }
                        else
                        {
                            if (!CompareTypes(associatedPacket.PacketFields[i].Type, handle.tableSchema[associatedPacket.PacketFields[i].Name].DataType))
                            {
                                throw new Exception("Wrong column data type: " + data.Get(i).Name);
                            }
                        }

                        if (associatedPacket.PacketFields[i].VirtualFields != null)
                        {
                            for (int y = 0; y < associatedPacket.PacketFields[i].VirtualFields.Length; y++)
                            {
                                if (!handle.tableSchema.ContainsKey(associatedPacket.PacketFields[i].VirtualFields[y].Name))
                                {
                                    columnsToAdd.Add("'" + VirtualDataFieldToDefinition(associatedPacket.PacketFields[i].VirtualFields[y]) + "' " +
                                        DataCollectionTypeToNativeDbType(GetTypeOfPacketFieldType(associatedPacket.PacketFields[i].VirtualFields[y].Type)) + " ");
                                }
                                else
                                {
                                    if (!CompareTypes(associatedPacket.PacketFields[i].VirtualFields[y].Type, handle.tableSchema[associatedPacket.PacketFields[i].VirtualFields[y].Name].DataType))
                                    {
                                        throw new Exception("Wrong column data type: " + data.Get(i).Name);
                                    }
                                }
                            }
                        }
                    }

                    for (int i = 0; i < SystemFieldsList.Length; i++)
                    {
                        if (!handle.tableSchema.ContainsKey(SystemFieldsList[i].name))
                        {
                            columnsToAdd.Add("'" + SystemDataFieldToDefinition(SystemFieldsList[i]) + "' " +
                                DataCollectionTypeToNativeDbType(GetTypeOfPacketFieldType(SystemFieldsList[i].packetType)));
                        }
                        else
                        {
                            if (!CompareTypes(SystemFieldsList[i].packetType, handle.tableSchema[SystemFieldsList[i].name].DataType))
                            {
                                throw new Exception("Wrong column data type: " + SystemFieldsList[i].name);
                            }
                        }
                    }

                    if (columnsToAdd.Count > 0)
                    {
                      for (int i = 0; i < columnsToAdd.Count; i++)
                      {
                        handle.DbCommand.CommandText = "ALTER TABLE \"" + TableName + "\" ADD COLUMN " + columnsToAdd[i];
                        handle.DbCommand.ExecuteNonQuery();
                        Logger.Write(handle.DbCommand.CommandText);
                      }
                      handle.tableSchema = GetTableSchema(TableName, associatedPacket);
                    }
                }
                
                handle.TableName = TableName;

                // Collects primary columns for the duplicate check: first the data fields whose
                // schema item is primary, then every grouped column marked primary. Grouped
                // columns are included because AddOrUpdateInDB computes a group's value later
                // rather than taking it from data.
                List<string> colToCheck = new List<string>();
                for (int i = 0; i < data.Count; i++)
                {
                    if (handle.tableSchema.ContainsKey(data.Get(i).Name))
                    {
                        if (handle.tableSchema[data.Get(i).Name].MarkedAsPrimary)
                        {
                            colToCheck.Add(data.Get(i).Name);
                        }
                    }                    
                }

				foreach (KeyValuePair<string, TableSchemaItem> tbl in handle.tableSchema)
				{
					if (tbl.Value.MarkedAsVirtualFromGroup && tbl.Value.MarkedAsPrimary)
						colToCheck.Add(tbl.Key);
				}

                if (colToCheck.Count > 0)
                    handle.PrimaryColumnList = colToCheck.ToArray();
                else
                    handle.PrimaryColumnList = null;

                // A single-row table is emptied and refilled inside one transaction on the
                // connection. The transaction is committed only when AddOrUpdateInDB reports
                // success, so a failed write keeps the old row. The handle is not returned, and an
                // exception here is shown as a warning and also yields null.
                if (SingleRowTable)
                {
                    try
                    {
                        SQLiteTransaction sqlTRansaction = handle.DbCommand.Connection.BeginTransaction();
                        handle.DbCommand.CommandText = "delete from \"" + TableName + "\"";
                        handle.DbCommand.ExecuteNonQuery();
                        if (AddOrUpdateInDB(handle, data))
                            sqlTRansaction.Commit();
                        else
                            sqlTRansaction.Rollback();
                        Logger.Write(handle.DbCommand.CommandText);
                        return null;

                    }
                    catch (Exception e1)
                    {
                        MessageBox.Show(e1.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return null;
                    }

                }
                else
                {
                    AddOrUpdateInDB(handle, data);
                    return handle;
                }

            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message, er.TargetSite.ToString(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return null;
            }
        }


        //---------------------- Polish PLU specyfic

        private string PluNameToFiscalName(String name)
        {
            // Upper-cases the name and keeps only the characters found in FiscalChars, dropping
            // everything else, spaces included. Example: "Café-Au 1" upper-cases to CAFÉ-AU 1 and
            // yields CAFAU1, because É, the hyphen and the space are not in the set.
            string FiscalChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZĄĘĆŁŃÓŚŻŹ0123456789,./\\";
            string uppName = name.ToUpper();
            string resStr = "";
            for (int i = 0; i < uppName.Length; i++)
            {
                if (FiscalChars.Contains(uppName[i].ToString()))
                {
                    resStr += uppName[i].ToString();
                }
            }
            return resStr;
        }

        /// <summary>
        /// Derives a bool virtual column from an integer parent column. Flags is a bit pattern
        /// whose last character is bit 0. Each '1' position tests that bit and overwrites the
        /// result, so the leftmost '1' decides. Example: Flags 0100 and value 6 (binary 0110) test
        /// bit 2, which is set, giving true. A missing parent column gives false, and a null value
        /// counts as 0.
        /// </summary>
        private void IntToBit(string intValueName, TableSchemaItem bitValueDefinition, ref TypesLib.DataCollection data)
        {
            if (!data.ContainsKey(intValueName))
            {
                data.UpdateOrAdd(bitValueDefinition.ColumnName, false);
            }
            else
            {
                int intValue;
                if (data.Get(intValueName).Value == null || data.Get(intValueName).IsDbNull)
                {
                    intValue = 0;
                }
                else
                {
                    intValue = int.Parse(data.Get(intValueName).Value.ToString());
                }

                data.UpdateOrAdd(bitValueDefinition.ColumnName, false);

                int maxLen = bitValueDefinition.Flags.Length;

                for (int i = maxLen - 1; i >= 0; i--)
                {
                    if (bitValueDefinition.Flags[i] == '1')
                    {
                        if ((intValue & 1 << (maxLen - i - 1)) == 1 << (maxLen - i - 1))
                        {
                            data.UpdateOrAdd(bitValueDefinition.ColumnName, true);
                        }
                        else
                        {
                            data.UpdateOrAdd(bitValueDefinition.ColumnName, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the BIN_KEY_A group value by ORing each member's parent value shifted left by its
        /// Flags count. It starts from the virtual field's existing entry, or from 0 when that
        /// entry is absent. Example: members A:0 and B:8 with A=3 and B=2 give 3 | (2 &lt;&lt; 8) =
        /// 515. Members whose value is null add nothing.
        /// </summary>
        private void MakeBinaryKeyA(string virtualFieldName, TableSchemaVirtualGroupItem[] group, ref TypesLib.DataCollection data)
        {
            int resultInt;
            if (!data.ContainsKey(virtualFieldName))
                resultInt = 0;
            else
                resultInt = int.Parse(data.Get(virtualFieldName).ToString());

            for (int i = 0; i < group.Length; i++)
            {
                int flags = int.Parse(group[i].Flags);
				TypesLib.DataCollection.DataField field = data.Get(group[i].Parent.ColumnName);
				if(field.Value != null)
					resultInt |= int.Parse(field.Value.ToString()) << flags;
            }

            data.UpdateOrAdd(virtualFieldName, resultInt);
        }

        /// <summary>
        /// Rebuilds a regular column from its virtual children when the regular value is absent or
        /// null; a non-null regular value is kept and nothing is computed. BITS_TO_INT ORs in the
        /// bit pattern of every true child. INT_OFFSET subtracts the child's Flags offset and
        /// replaces any earlier result. TO_FISCAL_NAME and TAX_CONST_0 contribute nothing. Example:
        /// children with Flags 0010 and 0001, both true, give 3. With no child present, null is
        /// stored.
        /// </summary>
        private void VirtualFieldToRegularField(TableSchemaItem parent, ref TypesLib.DataCollection data)
        {
            if (data.ContainsKey(parent.ColumnName))
            {
                if (data.Get(parent.ColumnName).Value != null && !data.Get(parent.ColumnName).IsDbNull)
                    return;
            }

            object calculatedValue = null;
            try
            {
                for (int i = 0; i < parent.SubVirtualItems.Count; i++)
                {
                    if (data.ContainsKey(parent.SubVirtualItems[i].ColumnName))
                    {
                        switch (parent.SubVirtualItems[i].VirtualFieldConverter)
                        {
                            case "TO_FISCAL_NAME":

                                break;
                            
                            case "BITS_TO_INT":
                                data.ConvertToType(parent.SubVirtualItems[i].ColumnName, TypesLib.DataCollection.DataFieldType.DataFieldBool);
                                if(calculatedValue==null)
                                {
                                    calculatedValue = 0;
                                }
                                if ((bool)data.Get(parent.SubVirtualItems[i].ColumnName).Value)
                                {
                                    for (int bitnum = 0; bitnum < parent.SubVirtualItems[i].Flags.Length; bitnum++)
                                    {
                                        if (parent.SubVirtualItems[i].Flags[parent.SubVirtualItems[i].Flags.Length - bitnum - 1] == '1')
                                        {
                                            calculatedValue = (int)calculatedValue | 1 << bitnum;
                                        }
                                    }
                                }
                                break;
                            
                            case "INT_OFFSET":
                                data.ConvertToType(parent.SubVirtualItems[i].ColumnName, TypesLib.DataCollection.DataFieldType.DataFieldInt);
                                calculatedValue = ((int)data.Get(parent.SubVirtualItems[i].ColumnName).Value) - int.Parse(parent.SubVirtualItems[i].Flags);
                                break;

							case "TAX_CONST_0":
								break;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Any conversion failure is rethrown through ParseException, using the first
                // child's declared column type.
                throw TypesLib.DataCollection.ParseException(ref e, parent.SubVirtualItems[0].DbColumnType.ToString());
            }
            data.UpdateOrAdd(parent.ColumnName, calculatedValue, false);
        }

		/// <summary>
		/// Only the BIN_KEY_A converter is handled. Other converters, and items without a group,
		/// leave data unchanged.
		/// </summary>
		private void MakeVirtualFromRegularFieldsGroup(TableSchemaItem virtualField, ref TypesLib.DataCollection data)
		{
			if (virtualField.VirtualFieldsGroup == null)
				return;

			switch (virtualField.VirtualFieldConverter)
			{
				case "BIN_KEY_A":
					MakeBinaryKeyA(virtualField.ColumnName, virtualField.VirtualFieldsGroup, ref data);
					break;
			}
		}

        /// <summary>
        /// Works in the opposite direction to VirtualFieldToRegularField: when data holds the
        /// regular column, each child is refilled from it. INT_OFFSET adds the offset, so a parent
        /// of 5 with Flags 100 stores 105, and the reverse direction turns 105 back into 5.
        /// TO_FISCAL_NAME stores the filtered name, and TAX_CONST_0 adds a zero tax value. A null
        /// parent value makes TO_FISCAL_NAME throw.
        /// </summary>
        private void RegularFieldToVirtualFieldsSync(TableSchemaItem parent, ref TypesLib.DataCollection data)
        {
            if (data.ContainsKey(parent.ColumnName))
            {
                for (int i = 0; i < parent.SubVirtualItems.Count; i++)
                {
                    switch (parent.SubVirtualItems[i].VirtualFieldConverter)
                    {
                        case "TO_FISCAL_NAME":
                            data.UpdateOrAdd(parent.SubVirtualItems[i].ColumnName, PluNameToFiscalName(data.Get(parent.ColumnName).Value.ToString()));
                            break;
                        
                        case "BITS_TO_INT":
                            IntToBit(parent.ColumnName, parent.SubVirtualItems[i], ref data);
                            break;
                        
                        case "INT_OFFSET":
                            if (data.Get(parent.ColumnName).Value != null)
                            {
                                data.UpdateOrAdd(parent.SubVirtualItems[i].ColumnName, int.Parse(data.Get(parent.ColumnName).Value.ToString()) + int.Parse(parent.SubVirtualItems[i].Flags));
                            }
                            else
                            {
                                data.UpdateOrAdd(parent.SubVirtualItems[i].ColumnName, null);
                            }
                            break;

						case "TAX_CONST_0":
							data.Add(parent.SubVirtualItems[i].ColumnName, new TypesLib.tax(0));
							break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one row through a handle from FirstAddOrUpdateInDB. Regular and virtual columns
        /// are first reconciled in both directions, every schema column is converted to its schema
        /// type, and group columns are computed. Existence is then checked by rowid
        /// (UPDATE_BY_ROWID) or by the primary columns. A found row is updated; otherwise the row
        /// is inserted, subject to CheckMode. Returns false with LastError set when the mode
        /// refuses the write, and false after a message box on any exception.
        /// </summary>
        public bool AddOrUpdateInDB(DataHandle handle, TypesLib.DataCollection data)
        {
            try
            {
                String colnames = "";
                String colvalues = "";

                bool bRowIDUsed = false;

                // The loop bound comes from this copy, so columns appended to data while parents
                // are rebuilt are not revisited in this pass.
                TypesLib.DataCollection srcData = data.Clone();

                for (int i = 0; i < srcData.Count; i++ )
                {
                    string columnName = data.Get(i).Name;
                    if (handle.tableSchema.ContainsKey(columnName))
                    {
                        if (handle.tableSchema[columnName].MarkedAsVirtual)
                        {
                            VirtualFieldToRegularField(handle.tableSchema[columnName].ParentOfVirtualField, ref data);
                        }
                    }
                }

                // Each schema column is converted to its schema type and pushes its value to its
                // virtual children, which are then converted too. A conversion failure is rethrown
                // through ParseException with the column's declared SQLite type.
                for (int i = 0; i < data.Count; i++)
                {
                    string colName = data.Get(i).Name;
                    try
                    {
                        if (handle.tableSchema.ContainsKey(colName))
                        {
                            data.ConvertToType(colName, handle.tableSchema[colName].DataCollectionDataType);

                            if (handle.tableSchema[colName].SubVirtualItems != null)
                            {
                                RegularFieldToVirtualFieldsSync(handle.tableSchema[colName], ref data);

                                for (int j = 0; j < handle.tableSchema[colName].SubVirtualItems.Count; j++)
                                {
                                    data.ConvertToType(handle.tableSchema[colName].SubVirtualItems[j].ColumnName, handle.tableSchema[colName].SubVirtualItems[j].DataCollectionDataType);
                                }
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        throw TypesLib.DataCollection.ParseException(ref e, handle.tableSchema[colName].DbColumnType.ToString());
                    }
                }

				// Group columns are recomputed from their members on every write, whether or not
				// data contained them.
				foreach(KeyValuePair<string, TableSchemaItem> tbl in handle.tableSchema)
				{
					if(tbl.Value.VirtualFieldsGroup != null)
					{
						MakeVirtualFromRegularFieldsGroup(tbl.Value, ref data);
						data.ConvertToType(tbl.Value.ColumnName, tbl.Value.DataCollectionDataType);
					}
				}	

                    // With no primary columns and a mode other than UPDATE_BY_ROWID, the row is
                    // inserted without any existence check.
                    if (handle.PrimaryColumnList != null || handle.CheckMode == InsertChekMode.UPDATE_BY_ROWID)
                    {
                        string checkStr = "", checkColNames = "";
                        
                        if (handle.CheckMode == InsertChekMode.UPDATE_BY_ROWID)
                        {
                            checkColNames = "select rowid from \"" + handle.TableName + "\" where ";
                            if (!data.ContainsKey("rowid"))
                            {
                                handle.LastError = Errors.NO_ROW_ID;
                                return false;
                            }
                            checkStr += "(rowid = " + data.ToDbString("rowid") + ")";
                        }
                        else
                        {
                            // The select list only needs one column, since the check only asks
                            // whether a row comes back; the first primary column is used.
                            checkColNames = "select \"" + handle.tableSchema[handle.PrimaryColumnList[0]].FullColumnName + "\" from \"" + handle.TableName + "\" where ";
                            for (int i = 0; i < handle.PrimaryColumnList.Length; i++)
                            {
                                if (data.ContainsKey(handle.PrimaryColumnList[i]))
                                {
                                    checkStr += "(\"" + handle.tableSchema[handle.PrimaryColumnList[i]].FullColumnName + "\"=" + data.ToDbString(handle.PrimaryColumnList[i]) + ")";
                                }

								if (i < handle.PrimaryColumnList.Length - 1)
									checkStr += " AND ";
                            }

                            // Every mode except NO_CHECK also narrows the primary-key match to the
                            // given rowid. NO_CHECK still matches on the primary columns alone.
                            if (handle.CheckMode != InsertChekMode.NO_CHECK)
                            {
                                if (data.ContainsKey("rowid"))
                                {
                                    checkStr += "and (ROWID = " + data.ToDbString("rowid") + ")";
                                }
                            }
                        }

                        // Primary columns missing from data are skipped, but their AND separator
                        // is still added. When the last ones are missing, the query ends in " AND
                        // LIMIT 1", which is cut back to " LIMIT 1". Example: keys A and B with
                        // only A present give where (...A...=<value>) LIMIT 1.
                        if (checkStr.Length > 0)
                        {
                            try
                            {
                                checkColNames += " " + checkStr + " LIMIT 1";

                                string LimitStr = " AND  LIMIT 1";
                                int index = checkColNames.LastIndexOf(LimitStr);
                                if (index != -1)
                                {
                                    checkColNames = checkColNames.Substring(0, index) + " LIMIT 1";
                                }
                                
                                handle.DbCommand.CommandText = checkColNames;
                                // ExecuteScalar returns null when no row matches, so a non-null
                                // result means the row exists.
                                if (handle.DbCommand.ExecuteScalar() != null)
                                {
                                    if (handle.CheckMode == InsertChekMode.ONLY_ADD_ALLOWED)
                                    {
                                        handle.LastError = Errors.ONLY_ADD_ALLOWED;
                                        return false;
                                    }
                                    else
                                    {
                                        String updateCmd = "update \"" + handle.TableName + "\" set ";
                                        String updateVal = "";

                                        // The SET list holds every data field except rowid.
                                        // Primary columns are left out unless updating by rowid. A
                                        // field missing from the schema throws and aborts the
                                        // whole write.
                                        for (int i = 0; i < data.Count; i++)
                                        {
                                            if (data.Get(i).Name.ToUpper() == "ROWID")
                                                continue;

                                            if ((handle.PrimaryColumnList == null || Array.IndexOf(handle.PrimaryColumnList, data.Get(i).Name) < 0) || (handle.CheckMode == InsertChekMode.UPDATE_BY_ROWID))
                                            {
                                                if (updateVal.Length > 0) updateVal += ", ";

                                                if (!handle.tableSchema.ContainsKey(data.Get(i).Name))
                                                {
                                                    throw new Exception("Field not exist in packet definition: " + data.Get(i).Name);
                                                }

                                                updateVal += "\"" + handle.tableSchema[data.Get(i).Name].FullColumnName + "\"="
                                                    + data.ToDbString(i);
                                            }
                                        }

                                        // The existence-check condition, without LIMIT, is reused
                                        // as the update's WHERE clause.
                                        handle.DbCommand.CommandText = updateCmd + updateVal + " WHERE" + checkStr;
                                        handle.DbCommand.ExecuteNonQuery();
                                        return true;
                                    }
                                }
                                else
                                {
                                    // No matching row: the update-only modes fail here, and the
                                    // other modes fall through to INSERT.
                                    if ((handle.CheckMode == InsertChekMode.ONLY_UPDATE_ALLOWED) || (handle.CheckMode == InsertChekMode.UPDATE_BY_ROWID))
                                    {
                                        handle.LastError = Errors.ONLY_UPDATE_ALLOWED;
                                        return false;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        }
                    }

                    // INSERT uses every data field present in the schema, in data order, and drops
                    // rowid and other unknown names. The values loop below applies the same
                    // filter, so columns and values line up.
                    for (int i = 0; i < data.Count; i++)
                    {
                        if (!handle.tableSchema.ContainsKey(data.Get(i).Name)) continue;

                            if (colnames.Length > 0) colnames += ",";
                            colnames += "'" + handle.tableSchema[data.Get(i).Name].FullColumnName + "'";
                    }

                    for (int i = 0; i < data.Count; i++)
                    {
                        if (!handle.tableSchema.ContainsKey(data.Get(i).Name))
                            continue;

                        if (colvalues.Length > 0)
                            colvalues += ",";

                        colvalues += data.ToDbString(i);
                    }

                    handle.DbCommand.CommandText = "INSERT INTO '" + handle.TableName + "' (" + colnames + ") VALUES ("
                        + colvalues + ")";
                    Logger.Write(handle.DbCommand.CommandText);
                    try
                    {
                        handle.DbCommand.ExecuteNonQuery();
                    }
                    catch(Exception e1)
                    {
                        // Insert failures are reported in a message box and return false;
                        // LastError is left unchanged.
                        MessageBox.Show(e1.Message, e1.TargetSite.Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, e.TargetSite.Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
        }

        /// <summary>
        /// A null data drops the table itself. Otherwise rows are deleted using a condition built
        /// by DataCollection.ToListWithValues, with no schema lookup, unlike DeleteDCinDB.
        /// </summary>
        public void DeleteInDB(String TableName, TypesLib.DataCollection data)
        {
            SQLiteCommand cmd = new SQLiteCommand(DbConnection);

            if (data == null)
            {
                cmd.CommandText = "drop table if exists \"" + TableName + "\"";
                cmd.ExecuteNonQuery();
                Logger.Write(cmd.CommandText);
            }
            else
            {
                cmd.CommandText = "delete from \"" + TableName + "\" where " + data.ToListWithValues(",", true);
                cmd.ExecuteNonQuery();
                Logger.Write(cmd.CommandText);
            }
        }

        /// <summary>
        /// Empties the table without checking that it exists, so a missing table makes
        /// ExecuteNonQuery throw.
        /// </summary>
        public void DeleteAllFromDB(String TableName)
        {
            SQLiteCommand cmd = new SQLiteCommand(DbConnection);
            cmd.CommandText = "delete from \"" + TableName + "\"";
            cmd.ExecuteNonQuery();
            Logger.Write(cmd.CommandText);
        }

        /// <summary>
        /// Outcome stored in DataHandle.LastError by AddOrUpdateInDB. NONE is set when a handle is
        /// created.
        /// </summary>
        public enum Errors
        {
            NONE,
            ONLY_ADD_ALLOWED,
            ONLY_UPDATE_ALLOWED,
            NO_ROW_ID
        }

        /// <summary>
        /// Controls AddOrUpdateInDB. ONLY_ADD_ALLOWED refuses existing rows and ONLY_UPDATE_ALLOWED
        /// refuses new ones. NO_CHECK updates or inserts by the primary columns alone.
        /// UPDATE_BY_ROWID requires a rowid in data and only updates.
        /// </summary>
        public enum InsertChekMode
        {
            ONLY_ADD_ALLOWED,
            ONLY_UPDATE_ALLOWED,
            NO_CHECK,
            UPDATE_BY_ROWID
        }

        public enum DbDataTypes
        {
            DBInteger,
            DBText,
            DBUnknown,
            DBNull,
            DBDecimal,
            DBDateTime,
            DBBool,
        }

        /// <summary>
        /// Holds state between the prepare call and the per-row calls: the loaded schema keyed by
        /// short name, the SQL or #CMD: text, the open command and reader, and the write settings.
        /// It is created with an empty schema, which RunCustomQuerry leaves in place.
        /// </summary>
        public class DataHandle
        {
            public Dictionary<string, TableSchemaItem> tableSchema = new Dictionary<string, TableSchemaItem>();
            public String TableName;
            public String Command;
            public SQLiteCommand DbCommand;
            public SQLiteDataReader RecordReader;
            public bool ReadDone;
            public String[] PrimaryColumnList;
            public InsertChekMode CheckMode;
            public Errors LastError;

            public Packet AsoscatedPacketToTable ;

            /// <summary>
            /// True for #CMD: reads. RecordReader is then null and Command holds the unparsed
            /// directive.
            /// </summary>
            public bool SpecialExtendedQueryMode;
        }

        /// <summary>
        /// Reads only the first row of VERSION and returns true only when its updated value prints
        /// as True. An empty table gives false, and a missing table throws.
        /// </summary>
        public bool CheckIfDBUpdated()
        {
            String queryStr = "SELECT updated FROM VERSION";
            SQLiteCommand cmd = new SQLiteCommand(DbConnection);
            cmd.CommandText = queryStr;

            SQLiteDataReader rd = cmd.ExecuteReader();

            if(rd.Read())
            {
                if (rd[0].ToString() == "True")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first row's version text, or N/A when VERSION is empty or the query throws.
        /// </summary>
        public String GetDBVersion()
        {
            String defVersion = "N/A";
            String queryStr = "SELECT version FROM VERSION";
            SQLiteCommand cmd = new SQLiteCommand(DbConnection);
            
            try
            {
                cmd.CommandText = queryStr;
                SQLiteDataReader rd = cmd.ExecuteReader();

                if (rd.HasRows)
                {
                    rd.Read();
                    return rd[0].ToString();
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                return defVersion;
            }

            return defVersion;
        }

        /// <summary>
        /// Creates VERSION with one row holding the given version and updated set to false, and
        /// returns true when that row was inserted. It throws if VERSION already exists, because
        /// the CREATE has no IF NOT EXISTS.
        /// </summary>
        public bool CreateDBVersion(string version)
        {
            String queryStr = "create table VERSION (version TEXT, updated BOOL);";
            SQLiteCommand cmd = new SQLiteCommand(DbConnection);
            cmd.CommandText = queryStr;

            cmd.ExecuteScalar();

            queryStr = "INSERT INTO VERSION VALUES (@version, @updated);";
            cmd.CommandText = queryStr;

            cmd.Parameters.Add("@version", System.Data.DbType.String);
            cmd.Parameters["@version"].Value = version;
            cmd.Parameters.Add("@updated", System.Data.DbType.Boolean);
            cmd.Parameters["@updated"].Value = false;

            int update = cmd.ExecuteNonQuery();
            if (update > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Marks every VERSION row as updated. false means the table had no rows.
        /// </summary>
        public bool SetDBAsUpdated()
        {
            String queryStr = "UPDATE 'VERSION' SET 'updated' = @updated";
            SQLiteCommand cmd = new SQLiteCommand(DbConnection);
            cmd.CommandText = queryStr;
            cmd.Parameters.Add("@updated", System.Data.DbType.Boolean);
            cmd.Parameters["@updated"].Value = true;
            int update = cmd.ExecuteNonQuery();

            if(update > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// true means the statement ran without an exception, even when no row changed. false means
        /// it threw, and the message goes to the console.
        /// </summary>
        public bool RunCustomQuery(String query)
        {
            try
            {
              SQLiteCommand cmd = new SQLiteCommand(DbConnection);
              cmd.CommandText = query;
              int update = cmd.ExecuteNonQuery();
              return true;
            }
            catch(Exception e)
            {
              Console.WriteLine(e.Message);
              return false;
            }
        }

        /// <summary>
        /// Returns the scalar parsed as int, or -1 when the query throws, returns null or returns a
        /// non-integer. A genuine result of -1 looks the same.
        /// </summary>
        public int RunCustomScalar(String query)
        {
            int result = -1;

            try
            {
                SQLiteCommand cmd = new SQLiteCommand(DbConnection);
                cmd.CommandText = query;
                result = int.Parse(cmd.ExecuteScalar().ToString());
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return result;
        }

        public enum DataTableState
        {
            EMPTY,
            NOT_EXIST,
            FILLED_WITH_DEFAULT_VALUES,
            HAVE_VALID_DATA
        }

        public struct TableDataState
        {
            public DataTableState state;
            public long rowCount;

            public TableDataState(DataTableState state, long rowCount)
            {
                this.state = state;
                this.rowCount = rowCount;
            }
        }

        /// <summary>
        /// A missing table and a table with no rows both give EMPTY with count 0. With an
        /// IS_DEFAULT column, any row where it is not 1, NULL included, makes the table
        /// HAVE_VALID_DATA, and rows that are all 1 give FILLED_WITH_DEFAULT_VALUES. Without that
        /// column, any rows count as valid. Example: three rows with IS_DEFAULT 1, 1 and NULL give
        /// HAVE_VALID_DATA with rowCount 3.
        /// </summary>
        public TableDataState GetDataTableState(string TableName, Packet associatedPacket)
        {

            SQLiteCommand cmd = new SQLiteCommand(DbConnection);

            Dictionary<string, TableSchemaItem> tableSchema = GetTableSchema(TableName, associatedPacket);

            if(tableSchema == null)
                return new TableDataState(DataTableState.EMPTY, 0);

            cmd.CommandText = "select count() from \"" + TableName + "\"";
            long rowCount = (long)cmd.ExecuteScalar();
            if (rowCount == 0)
                return new TableDataState(DataTableState.EMPTY, 0);

            if (tableSchema.ContainsKey(defaultSystemFieldDef.name))
            {
                cmd.CommandText = "select count() from \"" + TableName + "\" where \"" + SystemDataFieldToDefinition(defaultSystemFieldDef) + "\"is not 1 limit 1";
                long dataRowCount = (long)cmd.ExecuteScalar();
                if (dataRowCount > 0)
                    return new TableDataState(DataTableState.HAVE_VALID_DATA, rowCount);
                else
                    return new TableDataState(DataTableState.FILLED_WITH_DEFAULT_VALUES, rowCount);
            }
            else
            {
                return new TableDataState(DataTableState.HAVE_VALID_DATA, rowCount);
            }
        }


        /// <summary>
        /// COMMON options live in one table, and every other category in a second one.
        /// </summary>
        string GetTableNameByOptionCategory(TypesLib.ValueStoredInDb_Category category)
        {
            switch (category)
            {
                case TypesLib.ValueStoredInDb_Category.COMMON:
                    return "SysTable_Options_DefaultFieldsValue";
            }
            return "SysTable_Options_Other";
        }

        /// <summary>
        /// Looks up OptionValue for the option and area, with null arguments matching empty
        /// strings. Returns null when the category table or the option is missing, and an empty
        /// string after a message box when a query throws.
        /// </summary>
        public string GetConfigurationOptionFromDB(TypesLib.ValueStoredInDb_Category category,String area, String optionName)
        {
            SQLiteCommand cmd = new SQLiteCommand(DbConnection);
            SQLiteDataReader rd;

            string result = "";

            try
            {
                cmd.CommandText = "SELECT name, sql FROM sqlite_master WHERE type='table' AND name=\"" + GetTableNameByOptionCategory(category) + "\"";
                rd = cmd.ExecuteReader();
            
                if(!rd.HasRows)
                    return null;
                rd.Close();
            

                cmd.CommandText = "SELECT OptionValue FROM \"" + GetTableNameByOptionCategory(category) + "\"WHERE (OptionName=@optionName) and (Area=@area) limit 1";
                cmd.Parameters.AddWithValue("@optionName", optionName ?? "");
                cmd.Parameters.AddWithValue("@area", area ?? "");
                rd = cmd.ExecuteReader();

                if (!rd.HasRows)
                    return null;

                rd.Read();
                result = rd[0].ToString();

                rd.Close();
                rd.Dispose();

            }
            catch (System.Exception error)
            {
                MessageBox.Show(error.Message, "Uwaga!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            return result;
        }

        /// <summary>
        /// Makes sure the category table exists, then sets the option. An existing entry is
        /// updated, or deleted when value is null. A missing entry is inserted only for a non-null
        /// value. The parameters added to cmd before the lookup stay attached and serve the later
        /// update, delete or insert on the same command.
        /// </summary>
        public void SetConfigurationOptionInDB(TypesLib.ValueStoredInDb_Category category, String area, String optionName, String value)
        {
            SQLiteCommand cmd = new SQLiteCommand(DbConnection);


            cmd.CommandText = "SELECT name, sql FROM sqlite_master WHERE type='table' AND name=\"" + GetTableNameByOptionCategory(category) + "\"";
            SQLiteDataReader rd = cmd.ExecuteReader();

            if (!rd.HasRows)
            {
                rd.Close();
                cmd.CommandText =
                    "create table " + GetTableNameByOptionCategory(category) + "(Area TEXT, OptionName TEXT, OptionValue TEXT)";
                cmd.ExecuteNonQuery();
                Logger.Write(cmd.CommandText);
            }
            else
            {
                rd.Close();
            }

            cmd.Parameters.AddWithValue("@optionName", optionName ?? "");
            cmd.Parameters.AddWithValue("@area", area ?? "");

            cmd.CommandText = "SELECT OptionValue FROM \"" + GetTableNameByOptionCategory(category) + "\"WHERE (OptionName=@optionName) and (Area=@area) limit 1";
            rd = cmd.ExecuteReader();

            Logger.Write(cmd.CommandText);
            var hasRows = rd.HasRows;
            rd.Close();

            if (hasRows)
            {
                if (value != null)
                {
                    cmd.Parameters.AddWithValue("@value", value);
                    cmd.CommandText = "update " + GetTableNameByOptionCategory(category) +
                        " set OptionValue=@value where (OptionName=@optionName) and (Area=@area)";
                    cmd.ExecuteNonQuery();
                    Logger.Write(cmd.CommandText);
                }
                else
                {
                    cmd.CommandText = "delete from " + GetTableNameByOptionCategory(category) +
                        " WHERE (OptionName=@optionName) and (Area=@area)";
                    cmd.ExecuteNonQuery();
                    Logger.Write(cmd.CommandText);
                }

            }
            else if (value != null)
            {
                cmd.Parameters.AddWithValue("@value", value);
                cmd.CommandText = "insert into " + GetTableNameByOptionCategory(category) +
                    "(Area, OptionName, OptionValue) values (@area ,@optionName,@value)";
                cmd.ExecuteNonQuery();
                Logger.Write(cmd.CommandText);
            }

            rd.Dispose();
        }

        /// <summary>
        /// Returns the smallest integer not below minRequestedValue that is absent from the column;
        /// a null schema or an empty table gives minRequestedValue. Values are read in numeric
        /// order, empty ones and those below the minimum are skipped, and the first step of more
        /// than one ends the search. Example: values 1, 2, 3, 5 with minimum 1 give 4. Values 1, 2,
        /// 3 give 4 through maxValue + 1. Values 10, 11 give 1. Non-numeric text makes long.Parse
        /// throw.
        /// </summary>
        public long GetFirstFreeIntForColumn(string TableName, Dictionary<string, TableSchemaItem> tableSchema, string columnName, long minRequestedValue)
        {
            if (tableSchema == null)
                return minRequestedValue;

            SQLiteCommand cmd = new SQLiteCommand(DbConnection);
            cmd.CommandText = "select \"" + tableSchema[columnName].FullColumnName + "\" from '" + TableName + "' order by cast(\"" + tableSchema[columnName].FullColumnName + "\" as numeric)";
            SQLiteDataReader rd = cmd.ExecuteReader();

            if (!rd.HasRows)
            {
                rd.Close();
                return minRequestedValue;
            }

            // Starting one below the minimum makes a first value above the minimum count as a gap
            // at the minimum itself. Repeated values do not open a gap, because only a step
            // greater than one is tested.
            long lastRowValue = minRequestedValue - 1;
            long currentRowValue = -1;
            long minValue = -1;
            long maxValue = -1;

            while (rd.Read())
            {
                if (rd.GetValue(0).ToString().Length == 0)
                    continue;

                currentRowValue = long.Parse(rd.GetValue(0).ToString());
                if (currentRowValue < minRequestedValue)
                    continue;

                if (minRequestedValue < currentRowValue)
                {
                    if (currentRowValue > (lastRowValue + 1))
                    {
                        rd.Close();
                        return lastRowValue + 1;
                    }
                }

                if (minValue == -1 || minValue > currentRowValue)
                    minValue = currentRowValue;

                if (maxValue == -1 || maxValue < currentRowValue)
                    maxValue = currentRowValue;

                lastRowValue = currentRowValue;
            }

            rd.Close();

            if ((minValue == -1) && (maxValue == -1))
            {
                return minRequestedValue;
            }
            else
            {
                if (minRequestedValue < minValue)
                {
                    return minRequestedValue;
                }
                else if (maxValue >= minRequestedValue)
                {
                    return maxValue + 1;
                }
            }

            return -1;
        }

        /// <summary>
        /// Pairs a directive id with the text token that selects it.
        /// </summary>
        struct CustomCommand
        {
            public CustomDbCommand id;
            public string token;

            public CustomCommand(CustomDbCommand id, string token)
            {
                this.id = id;
                this.token = token;
            }
        }

        enum CustomDbCommand
        {
            NONE,
            FIND_FIRST_FREE_INT_VALUE
        }

        /// <summary>
        /// Directives recognised after #CMD:. The token may appear anywhere in the command text,
        /// and its arguments are the text after it.
        /// </summary>
        CustomCommand[] CustomCommands = new CustomCommand[]{
            new CustomCommand(CustomDbCommand.FIND_FIRST_FREE_INT_VALUE, "FirstFreeIntValue in ")
        };

        /// <summary>
        /// Answers a #CMD: directive once and marks the handle ReadDone, so the next ReadFromDB
        /// returns null. For FirstFreeIntValue, the column name is the text between the first two
        /// double quotes of the arguments, and the minimum is the third space-separated word. For
        /// example, arguments "Num" from 100 give column Num and minimum 100. The result comes back
        /// as a one-field collection. An unknown directive or a negative result returns null.
        /// </summary>
        TypesLib.DataCollection SpecialDataReadFromDB(DataHandle handle)
        {
            string cmd = handle.Command.Substring(5);
            CustomDbCommand cmdID = CustomDbCommand.NONE;

            string args = null;
            int cmdTokenIdx = -1;

            for (int i = 0; i < CustomCommands.Length; i++)
            {
                cmdTokenIdx = cmd.IndexOf(CustomCommands[i].token);
                if (cmdTokenIdx >= 0)
                {
                    cmdID = CustomCommands[i].id;
                    args = cmd.Substring(cmdTokenIdx + CustomCommands[i].token.Length);
                    break;
                }
            }

            switch (cmdID)
            {
                case CustomDbCommand.FIND_FIRST_FREE_INT_VALUE:
                    string columnName = args.Split('"')[1];
                    long minRequestedValue = long.Parse(args.Split(' ')[2]);
                    long result = GetFirstFreeIntForColumn(handle.TableName, handle.tableSchema, columnName, minRequestedValue);
                    if (result >= 0)
                    {
                        TypesLib.DataCollection data = new TypesLib.DataCollection(handle.TableName);
                        data.Add(columnName, result);
                        handle.ReadDone = true;
                        return data;
                    }
                    
                    handle.ReadDone = true;
                    return null;
            }

            handle.ReadDone = true;
            return null;
        }

    }

}
