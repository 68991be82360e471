/*
 * Holds an ordered, name-keyed list of typed fields and renders them as SQL-style text. Each field
 * is a DataField struct carrying a value, a DataFieldType tag, a primary-key mark and a
 * database-null mark. Fields enter in three ways: through the typed Add overloads, through the
 * type-driven Add that converts raw values and maps DBNull to per-type defaults, or by merging
 * another collection. ToDbString then quotes and escapes each value according to its tag, and
 * ToListWithValues joins name/value pairs. Because DataField is a struct, every change reads a
 * copy out of the list, edits it and writes it back, and most edits also move the field to the
 * end. Name lookups return the first match; an absent name yields a placeholder field tagged
 * DataFieldNull, which callers such as the merge treat as the not-found signal.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace TypesLib
{

    /// <summary>
    /// Native type :). List based on SoleoDbTable
    /// </summary>
    public class DataCollection
    {
        /// <summary>
        /// Tag stored with each field. ToDbString and ConvertToType choose their branch by it, and
        /// the type-driven Add uses it to pick how a raw value is converted. DataFieldFlag fields
        /// hold a boxed long bitmask. ToDbString has no branch for Object, Flag, PTUTotal or
        /// AmountPLU and throws for them.
        /// </summary>
        public enum DataFieldType
        {
            DataFieldNull,
            DataFieldChar,
            DataFieldByte,
            DataFieldInt,
            DataFieldString,
            DateTime,
            DataFieldObject,
            DataFieldBool,
            DataFieldCurrency,
            DataFieldTaxRate,
            DataFieldPTUTotal,
            DataFieldAmountPLU,
            DataFieldFlag,
            DataFieldIntDbRowId
        };

        /// <summary>
        /// A value type, so a copy taken from the list is independent of it; a change only lasts
        /// once the copy is stored back at an index or re-added.
        /// </summary>
        public struct DataField
        {
            public string Name;
            private object m_Value;
            public bool IsPrimaryKey;
            public DataFieldType Type;
            public bool IsDbNull;
            public object FieldInformation;
            /// <summary>
            /// When non-null, string values are read through String.Format with these arguments.
            /// The collection-wide setter hands the same array to every field.
            /// </summary>
            public object[] ParametrizationValues;

            public object Value
            {
                // Formats on every read, not on store. With m_Value "Item {0}" and
                // ParametrizationValues ["A"] the getter returns "Item A", while non-string values
                // and fields without arguments come back unchanged. A placeholder index beyond the
                // array length makes String.Format throw FormatException.
                get
                { 
                    if (ParametrizationValues != null && m_Value is string)
                    {
                        return String.Format((string)m_Value, ParametrizationValues);
                    }
                    else
                        return m_Value;
                }
                set
                {
                    m_Value = value;
                }
            }
        };

        private bool readOnly = false;
        /// <summary>
        /// Add keeps insertion order. Update, MarkAsKey, UpdateOrAdd and the flag Add remove the
        /// touched field and append it, so the order changes after edits and ToList reflects that.
        /// </summary>
        private List<DataField> dataCollectionList;
        private string dataCollectionName = null;
        private string[] m_ParametrizationValues = null;

        /// <summary>
        /// Joins field names in list order: fields A and B with ',' give "A,B", and an empty
        /// collection gives an empty string.
        /// </summary>
        public string ToList(char separator)
        {
            System.Text.StringBuilder sb = new StringBuilder();
            bool isFirst = true;
            for (int i = 0; i < dataCollectionList.Count; i++)
            {
                if (!isFirst)
                {
                    sb.Append(separator);
                }
                isFirst = false;
                sb.Append(dataCollectionList[i].Name);
            }
            return sb.ToString();
        }

        public void SetPrimaryKeyOn(string fieldName)
        {
            // An absent name gives index -1, and the list indexer then throws
            // ArgumentOutOfRangeException.
            DataField df = dataCollectionList[GetItemIndex(fieldName)];
            df.IsPrimaryKey = true;
            dataCollectionList[GetItemIndex(fieldName)] = df;
        }

        public String[] ParametrizationValues
        {
            set
            {
                // Every current field gets the same array reference. Fields added later have no
                // arguments, and a later change to the array's contents shows up in every field's
                // formatted value.
                for (int i = 0; i < dataCollectionList.Count; i++)
                {
                    DataField df = dataCollectionList[i];
                    Object[] paramValues = value;
                    df.ParametrizationValues = paramValues;
                    dataCollectionList[i] = df;
                }
            }
        }

        

        /// <summary>
        /// With dbValueFormat, each part is the double-quoted name followed by "=" and ToDbString's
        /// literal, or by "is null" with no space between. For example, A="x" and a null B with
        /// separator " AND " give "A"='x' AND "B"is null. Otherwise values are written as the
        /// getter returns them, inside double quotes, as A="x". Values pass through the formatting
        /// getter, so parametrization applies in both modes.
        /// </summary>
        public string ToListWithValues(string separator, bool dbValueFormat)
        {
            System.Text.StringBuilder sb = new StringBuilder();

            bool isFirst = true;
            for (int i = 0; i < dataCollectionList.Count; i++)
            {
                if (!isFirst)
                {
                    sb.Append(separator);
                }
                else
                {
                    isFirst = false;
                }

                if (dbValueFormat)
                {
                    sb.Append("\"" + dataCollectionList[i].Name + "\"");
                    // A field counts as null when its value is null or IsDbNull is set, so DBNull
                    // defaults such as 0 or "" from the type-driven Add are still written as null
                    // here.
                    if (dataCollectionList[i].Value == null || dataCollectionList[i].IsDbNull == true)
                    {
                        sb.Append("is null");
                    }
                    else
                    {
                        sb.Append("=");
                        sb.Append(ToDbString(i));
                    }
                }
                else
                {
                    if (dataCollectionList[i].Value == null || dataCollectionList[i].IsDbNull == true)
                    {
                        sb.Append(dataCollectionList[i].Name);
                        sb.Append("is null");
                    }
                    else
                    {
                        sb.Append(dataCollectionList[i].Name);
                        sb.Append("=\"");
                        sb.Append(dataCollectionList[i].Value);
                        sb.Append('"');
                        
                    }
                    
                }
            }
            return sb.ToString();
        }



        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                readOnly = value;
            }
        }

        /// <summary>
        /// Count of fields
        /// </summary>
        public int Count
        {
            get
            {
                return dataCollectionList.Count;
            }
        }
        
        public string DataCollectionName
        {
            get
            {
                return dataCollectionName;
            }
            set
            {
                dataCollectionName = value;
            }
        }

        public DataCollection()
        {
            dataCollectionList = new List<DataField>();
            dataCollectionName = null;
        }

        public DataCollection(string collectionName)
        {
            dataCollectionList = new List<DataField>();
            dataCollectionName = collectionName;
        }

        /// <summary>
        /// Copies each DataField struct into a new list, so later re-assignments of a field in
        /// either collection leave the other untouched. Value objects and ParametrizationValues
        /// arrays are still shared by reference. Only the name and the fields carry over; ReadOnly
        /// starts false in the copy.
        /// </summary>
        public DataCollection Clone()
        {
            DataCollection dataCollectionTmp = new DataCollection(dataCollectionName);
            for (int i = 0; i < dataCollectionList.Count; i++)
            {
                dataCollectionTmp.dataCollectionList.Add(dataCollectionList[i]);
            }
            return dataCollectionTmp;
        }



        /// <summary>
        /// Getting value from name - full syntax
        /// </summary>
        /// <param name="name">Name of object</param>
        /// <returns>Database record for this object</returns>
        public DataField Get(string name)
        {
            // Ordinal, case-sensitive match returning the first field with that name. None of the
            // Add overloads checks for duplicates, so later fields of the same name are never
            // found here.
            int index = dataCollectionList.FindIndex(delegate(DataField dataField)
            {
                if (dataField.Name == name)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });

            // Absent names yield a placeholder with Value 0, empty Name and Type DataFieldNull
            // instead of throwing; callers test the Type for DataFieldNull to detect absence.
            if (index >= 0)
                return dataCollectionList[index];
            else
                return new DataField { Value = 0, Name = "", Type = DataFieldType.DataFieldNull };
        }

        /// <summary>
        /// Returns -1 when the name is absent. Callers that index the list with the result directly
        /// throw in that case.
        /// </summary>
        private int GetItemIndex(string name)
        {
            int index = dataCollectionList.FindIndex(delegate(DataField dataField)
            {
                if (dataField.Name == name)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });

            return index;
        }


        /// <summary>
        /// Gets value from index in list
        /// </summary>
        /// <param name="index">Index of element</param>
        /// <returns>Database row from index</returns>
        public DataField Get(int index)
        {
            // Only indices at or beyond Count produce the placeholder field.
            if (index < dataCollectionList.Count)
                return dataCollectionList[index];
            else
                return new DataField { Value = 0 , Name = "", Type = DataFieldType.DataFieldNull };
        }

        /// <summary>
        /// Adding nullable value
        /// </summary>
        /// <param name="name">Name of colum</param>
        public void Add(string name, DataFieldType Type)
        {
            // A null Value makes ToDbString return NULL and ToListWithValues write is null.
            DataField field = new DataField();
            field.Name = name;
            field.Value = null;
            field.Type = Type;
            dataCollectionList.Add(field);
        }

        public void Add(DataField field)
        {
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// String adding
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <param name="value">Value of column</param>
        public void Add(string name, string value)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            field.Type = DataFieldType.DataFieldString;
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// Char adding
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <param name="value">Value of column</param>        
        public void Add(string name, char value)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            field.Type = DataFieldType.DataFieldChar;
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// Byte adding
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <param name="value">Value of column</param>
        public void Add(string name, byte value)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            // A byte is tagged DataFieldInt, not DataFieldByte, so ToDbString renders it through
            // the Int branch with ToString.
            field.Type = DataFieldType.DataFieldInt;
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// Int adding
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <param name="value">Value of column</param>
        public void Add(string name, int value)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            field.Type = DataFieldType.DataFieldInt;
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// uint, like long below, is tagged DataFieldInt. The Int branch of ToDbString only calls
        /// ToString, so any boxed integer type is rendered there.
        /// </summary>
        public void Add(string name, uint value)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            field.Type = DataFieldType.DataFieldInt;
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// Int64 adding
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <param name="value">Value of column</param>
        public void Add(string name, long value)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            field.Type = DataFieldType.DataFieldInt;
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// Decimal adding... key word current. 
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <param name="value">Value of column</param>
        public void Add(string name, decimal value)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            // decimal maps to DataFieldCurrency; ToDbString later rewrites a comma decimal
            // separator to a dot.
            field.Type = DataFieldType.DataFieldCurrency;
            dataCollectionList.Add(field);
        }


        /// <summary>
        /// Boolean adding
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <param name="value">Value of column</param>
        public void Add(string name, bool value)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            field.Type = DataFieldType.DataFieldBool;
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// tax adding
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <param name="value">Value of column</param>
        public void Add(string name, tax value)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            field.Type = DataFieldType.DataFieldTaxRate;
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// totaltax adding
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <param name="value">Value of column</param>
        public void Add(string name, totaltax value)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            field.Type = DataFieldType.DataFieldPTUTotal;
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// amount adding
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <param name="value">Value of column</param>
        public void Add(string name, amount value)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            field.Type = DataFieldType.DataFieldAmountPLU;
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// object adding
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <param name="value">Value of column</param>
        public void Add(string name, object value)
        {
            // Chosen at compile time whenever the argument's static type is object, even if it
            // holds a string. ToDbString throws for the resulting DataFieldObject tag.
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            field.Type = DataFieldType.DataFieldObject;
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// DateTime adding
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <param name="value">Value of column</param>
        public void Add(string name, DateTime value)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Value = value;
            field.Type = DataFieldType.DateTime;
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// Add with auto recognitions
        /// </summary>
        /// <param name="name">Name of the colum</param>
        /// <param name="type">Type</param>
        /// <param name="value">Value </param>
        public void Add(string name, DataFieldType type, object value, bool markAsPrimary)
        {
            DataField field = new DataField();
            field.Name = name;
            field.Type = type;
            field.IsPrimaryKey = markAsPrimary;

            // DBNull input sets IsDbNull and stores a per-type default: a boxed int 0 for the
            // char, byte, int, bool and currency tags, "" for strings, a zero tax, a DateTime of
            // zero ticks, and null for the Null and Object tags. The remaining tags keep the
            // DBNull object itself as their value.
            if (value is DBNull)
            {
                field.IsDbNull = true;

                switch (type)
                {
                    case DataFieldType.DataFieldChar:
                    case DataFieldType.DataFieldByte:
                    case DataFieldType.DataFieldInt:
                    case DataFieldType.DataFieldBool:
                    case DataFieldType.DataFieldCurrency:
                        field.Value = 0;
                        break;

                    case DataFieldType.DataFieldNull:
                        field.Value = null;
                        break;
                    case DataFieldType.DataFieldObject:
                        field.Value = null;
                        break;
                    case DataFieldType.DataFieldString:
                        field.Value = "";   
                        break;
                    case DataFieldType.DataFieldTaxRate:
                        field.Value = new tax(decimal.Zero);
                        break;
                    case DataFieldType.DateTime:
                        field.Value = new DateTime(0);
                        break;
                    default:
                        field.Value = value;
                        break;
                }
            }
            else
            {
                field.IsDbNull = false;

                switch (type)
                {
                    case DataFieldType.DataFieldBool:
                        // These are direct unboxing casts, so a value of any other runtime type
                        // throws InvalidCastException; for example, a boxed long passed with
                        // DataFieldByte throws.
                        field.Value = (bool)value;
                        break;
                    case DataFieldType.DataFieldByte:
                        field.Value = (byte)value;
                        break;
                    case DataFieldType.DataFieldChar:
                        // An empty string becomes a space, which ToDbString later writes as NULL.
                        // Any other non-char value is reduced to the first character of its text,
                        // so "AB" gives 'A'.
                        if (value as String == "") value = ' ';
                        if (value is char)
                            field.Value = (char)value;
                        else field.Value = value.ToString()[0];
                        break;
                    case DataFieldType.DataFieldCurrency:
                        // A double is converted to decimal; any other type must already be a boxed
                        // decimal.
                        if (value is double)
                        {
                            field.Value = (decimal)(double)value;
                        }
                        else
                        {
                            field.Value = (decimal)value;
                        }
                        break;
                    case DataFieldType.DataFieldInt:
                        {
                            // Tries Int32 first. If Convert.ToInt32 throws, Value is still null
                            // and the finally block stores Convert.ToInt64 instead: 5000000000L
                            // overflows Int32 and is stored as a long. An exception from ToInt64
                            // propagates. A null input converts to 0 without reaching the
                            // fallback.
                            try
                            {
                                field.Value = Convert.ToInt32(value);
                            }
                            catch
                            {
                            }
                            finally
                            {
                                if (field.Value == null)
                                {
                                    field.Value = Convert.ToInt64(value);
                                }
                            }
                        }
                        break;
                    case DataFieldType.DataFieldNull:
                        field.Value = null;
                        break;
                    case DataFieldType.DataFieldObject:
                        field.Value = value;
                        break;
                    case DataFieldType.DataFieldString:
                        field.Value = (String)value;
                        break;
                    case DataFieldType.DataFieldTaxRate:
                        field.Value = new tax(Convert.ToDecimal(value));
                        break;
                    case DataFieldType.DateTime:
                        // Goes through ToString and DateTime.Parse under the current culture. A
                        // DateTime input loses sub-second precision this way, and a string must
                        // parse in that culture.
                        field.Value = DateTime.Parse((value).ToString());
                        break;
                    case DataFieldType.DataFieldIntDbRowId:
                        // Requires the value to be a boxed Int64 exactly.
                        field.Value = (Int64)value;
                        break;
                    default:
                        field.Value = value;
                        break;
                }
            }
            dataCollectionList.Add(field);
        }

        /// <summary>
        /// Sets or clears flag bits
        /// </summary>
        /// <param name="name">Name of the colum</param>
        /// <param name="bitMask">Bits</param>
        /// <param name="set">Set or clear bits</param>
        public void Add(string name, long bitMask, bool set)
        {
            // When the field exists, its stored value must be a boxed long. The mask is OR-ed in
            // when set is true and cleared otherwise, the field is marked primary key, and it is
            // moved to the end. For example, stored 0x5 with mask 0x4 and set false gives 0x1.
            int index = dataCollectionList.FindIndex(delegate(DataField dataField)
            {
                if (dataField.Name == name)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });

            if (index >= 0)
            {

                DataField dataField = dataCollectionList[index];
                dataField.IsPrimaryKey = true;
                if (set)
                    dataField.Value = (long)dataField.Value | bitMask;
                else
                    dataField.Value = (long)dataField.Value & ~bitMask;
                dataCollectionList.RemoveAt(index);
                dataCollectionList.Add(dataField);
            }
            else
            {
                // A new field starts with the mask when setting, or 0L when clearing, and is not
                // marked primary key.
                DataField field = new DataField();
                field.Name = name;
                field.Type = DataFieldType.DataFieldFlag;
                if (set)
                    field.Value = bitMask;
                else
                    field.Value = 0L;
                dataCollectionList.Add(field);
            }
        }

        /// <summary>
        /// Renders field i as a SQL literal: NULL for database-null or null values, single-quoted
        /// text for most tags, unquoted 0/1 for bool, and an empty string for DataFieldNull. Tags
        /// without a branch throw. An index past Count reaches the placeholder field, whose Value 0
        /// is non-null and whose Type is DataFieldNull, so the result is an empty string.
        /// </summary>
        public String ToDbString(int i)
        {
            String Result = null;

            if (Get(i).IsDbNull) return "NULL";
            if (Get(i).Value == null) return "NULL";

            switch (Get(i).Type)
            {
                case DataFieldType.DataFieldByte:
                    Result = "\'" + ((byte)(Get(i).Value)).ToString() + "\'";
                    break;
                case DataFieldType.DataFieldChar:
                    // A single space, which the type-driven Add stores for an empty string, is
                    // written as NULL. Otherwise the first non-blank character is quoted with any
                    // single quote doubled, so ' becomes ''''.
                    if (Get(i).Value.ToString() == " ")
                    {
                        Result = "NULL";
                    }
                    else
                    {
                        Result = "'" + Get(i).Value.ToString().Trim()[0].ToString().Replace("'", "''") + "'";
                    }
                    break;
                case DataFieldType.DataFieldInt:
                    Result = "\'" + Get(i).Value.ToString() + "\'";
                    break;
                case DataFieldType.DataFieldNull:
                    Result = "";
                    break;
                case DataFieldType.DataFieldString:
                    // Trims and doubles single quotes, so " it's " becomes 'it''s'. A non-string
                    // Value makes the cast throw InvalidCastException.
                    String st = ((String)Get(i).Value).Trim().Replace("'", "''");
                    if (st == null)
                        Result = "NULL";
                    else
                    {
                        Result = "\'" + st + "\'";
                    }
                    break;
                case DataFieldType.DataFieldCurrency:
                    // Each comma is replaced with a dot, so a culture that formats 12.50 as
                    // "12,50" still yields '12.50'.
                    if (Get(i).Value is double)
                    {
                        Result = "\'" + ((double)Get(i).Value).ToString().Replace(',', '.') + "\'";
                    }
                    else if (Get(i).Value is decimal)
                    {
                        Result = "\'" + ((decimal)Get(i).Value).ToString().Replace(',', '.') + "\'";
                    }
                    else
                    {
                        Result = "\'" + Get(i).Value.ToString().Replace(',', '.') + "\'";
                    }
                    break;
                case DataFieldType.DataFieldBool:
                    // Unboxes a bool and writes 1 or 0 without quotes. The boxed int 0 that a
                    // DBNull default stores never gets here, because the IsDbNull check has
                    // already returned NULL.
                    Result = (Convert.ToInt32((bool)Get(i).Value)).ToString();
                    break;
                case DataFieldType.DataFieldTaxRate:
                    // Writes the tax's raw decimal, not its ToString rendering.
                    Result = "\'" + ((tax)Get(i).Value).Value.ToString() + "\'";
                    break;
                case DataFieldType.DateTime:
                    // 24-hour pattern without fractional seconds; in .NET custom formats the ':'
                    // is replaced by the current culture's time separator.
                    Result = "\'" + ((DateTime)Get(i).Value).ToString("yyyy-MM-dd HH:mm:ss") + "\'";
                    break;
                case DataFieldType.DataFieldIntDbRowId:
                    Result = "\'" + ((long)Get(i).Value).ToString() + "\'";
                    break;
                default:
                    throw new Exception("Db unknown type");
            }

            return Result;
        }

        /// <summary>
        /// Re-parses the named field's value into newType and stores it back at the same index,
        /// whereas Update moves the field to the end. Returns early when the type already matches.
        /// Failures inside the switch are rethrown as the SystemException built by ParseException.
        /// For an absent name, Get supplies the placeholder and the final write-back uses index -1,
        /// which throws.
        /// </summary>
        public void ConvertToType(string name, DataFieldType newType)
        {
            if (Get(name).Type == newType)
                return;

            DataField df = Get(name);
            try
            {
                switch (newType)
                {
                    case DataFieldType.DataFieldBool:
                        if (df.Value != null)
                        {
                            // Maps "0" and "1" to words Boolean.Parse accepts. A null value
                            // becomes false without setting IsDbNull.
                            if (df.Value.ToString() == "0") df.Value = "False";
                            if (df.Value.ToString() == "1") df.Value = "True";
                            df.Value = Boolean.Parse(df.Value.ToString());
                        }
                        else
                        {
                            df.Value = false;
                        }
                        break;
                    case DataFieldType.DataFieldByte:
                        df.Value = Byte.Parse(df.Value.ToString());
                        break;
                    case DataFieldType.DataFieldChar:
                        if (df.Value != null)
                        {
                            try
                            {
                                // Longer text is cut to its first character, so "Yes" gives 'Y'.
                                // An empty string makes Char.Parse throw. A null value only sets
                                // IsDbNull and keeps Value null.
                                if (df.Value.ToString().Length > 1)
                                {
                                    df.Value = df.Value.ToString().Substring(0, 1);
                                }
                                df.Value = Char.Parse(df.Value.ToString());

                            }
                            catch (System.Exception)
                            {
                                throw;
                            }
                        }
                        else
                        {
                            df.IsDbNull = true;
                        }
                        break;
                    case DataFieldType.DataFieldCurrency:
                        if (df.Value != null)
                        {
                            string val = df.Value.ToString();
                            // Both '.' and ',' are turned into the current culture's currency
                            // decimal separator before Decimal.Parse, which also uses the current
                            // culture. Under a comma culture, "12.50" becomes "12,50" and parses
                            // to 12.50.
                            val = val.Replace('.', System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0]);
                            val = val.Replace(',', System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0]);

                            // Empty text stores a boxed int 0 rather than a decimal.
                            if (val.Length == 0)
                                df.Value = 0;
                            else
                            {
                                try
                                {
                                    df.Value = Decimal.Parse(val);
                                }
                                catch (System.Exception)
                                {
                                    throw;
                                }
                            }
                        }
                        else
                        {
                            // Null becomes decimal 0 with IsDbNull set, so ToDbString still writes
                            // NULL.
                            df.Value = Decimal.Parse("0");
                            df.IsDbNull = true;
                        }
                        break;
                    case DataFieldType.DataFieldInt:
                        // Null or empty text marks the field database-null and leaves Value null.
                        if ((df.Value == null) || (df.Value.ToString().Length == 0))
                        {
                            df.Value = null;
                            df.IsDbNull = true;
                        }
                        else
                        {
                            try
                            {
                                // An Int32 parse failure is swallowed; a string value is then
                                // taken as Int64 where it parses as one, any other value stays in
                                // place, and Type is still changed afterwards.
                                df.Value = Int32.Parse(df.Value.ToString());
                            }
                            catch
                            {
                            }
                            finally
                            {
                                long longValue;
                                if (df.Value is string && Int64.TryParse(df.Value.ToString(), out longValue))
                                {
                                    df.Value = longValue;
                                }
                            }
                        }
                        break;
                    case DataFieldType.DataFieldNull:
                        df.Value = null;
                        break;
                    case DataFieldType.DataFieldObject:
                        break;
                    case DataFieldType.DataFieldString:
                        // Null becomes an empty string, not a database-null field.
                        if (df.Value == null)
                        {
                            df.Value = "";
                        }
                        else
                        {
                            df.Value = df.Value.ToString();
                        }
                        break;
                    case DataFieldType.DataFieldTaxRate:
                        // Parses the value's text as a decimal in the current culture and wraps it
                        // in tax.
                        df.Value = new tax(decimal.Parse(df.Value.ToString()));
                        break;
                    case DataFieldType.DateTime:
                        try
                        {
                            df.Value = DateTime.Parse(df.Value.ToString());
                        }
                        catch (System.Exception)
                        {
                            throw;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // The replacement exception's HelpLink is built from the value's text.
                throw ParseException(ref ex, df.Value.ToString());
            }

            // Reached only on success, and df is a copy, so a failed conversion leaves the stored
            // field and its Type unchanged.
            df.Type = newType;
            dataCollectionList[GetItemIndex(name)] = df;
        }

        /// <summary>
        /// Builds a new SystemException with the original message and appends the field text to any
        /// existing HelpLink after ';': HelpLink "x" and field "abc" give "x;abc". Only the message
        /// and HelpLink carry over; the original exception is not attached as InnerException.
        /// </summary>
        public static SystemException ParseException(ref System.Exception ex, string field)
        {
            string st = ex.Message;
            SystemException myEx = new SystemException(st);
            if (ex.HelpLink != null)
                myEx.HelpLink = ex.HelpLink + ";" + field;
            else
                myEx.HelpLink = field;
            return myEx;
        }


        /// <summary>
        /// An absent name gives index -1, which is below Count, so it reaches the list indexer and
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public String ToDbString(string name)
        {
            return ToDbString(GetItemIndex(name));
        }

        /// <summary>
        /// Merges another collection into this one and also takes over its DataCollectionName. Flag
        /// fields already present are OR-ed together, so 0x1 here and 0x4 incoming become 0x5; both
        /// must be boxed longs. Other present names are overwritten through Update when
        /// allowOverwrite is set, or throw. Presence is judged by Get returning a Type other than
        /// DataFieldNull, so an existing field tagged DataFieldNull counts as absent and the
        /// incoming one is appended beside it. A throw midway leaves earlier fields already merged.
        /// </summary>
        public void Add(DataCollection datacollection, bool allowOverwrite = false)
        {
            if (datacollection == null)
                return;

            dataCollectionName = datacollection.dataCollectionName;
            for (int i = 0; i < datacollection.Count; i++)
            {
                DataField df = datacollection.Get(i);
                if (df.Type == DataFieldType.DataFieldFlag && ContainsKey(df.Name))
                {
                    // Update keeps this collection's field, including its Type, IsDbNull and
                    // IsPrimaryKey, and moves it to the end.
                    Update(df.Name, (long)df.Value | (long)Get(df.Name).Value);
                }
                else
                {
                    if (Get(df.Name).Type != DataFieldType.DataFieldNull)
                    {
                        if (allowOverwrite)
                            Update(df.Name, df.Value);
                        else
                            throw new Exception("DataCollection value " + df.Name + " duplicated");
                    }
                    else
                    {
                        dataCollectionList.Add(df);
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the first field with that name and reports whether one was found.
        /// </summary>
        public bool Remove(string name)
        {
            int index = dataCollectionList.FindIndex(delegate(DataField dataField)
            {
                if (dataField.Name == name)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });

            if (index >= 0)
            {
                dataCollectionList.RemoveAt(index);
                return true;
            }
            else
                return false;
        }

        public void Clear()
        {
            dataCollectionList.Clear();
        }

        /// <summary>
        /// Replaces only the value; the existing Type, IsDbNull and IsPrimaryKey stay. A field
        /// flagged IsDbNull therefore keeps rendering as NULL, and a string stored into a
        /// DataFieldInt field is later quoted as that text. The field moves to the end of the list.
        /// Returns false and adds nothing when the name is absent.
        /// </summary>
        public bool Update(string name, object value)
        {
            int index = dataCollectionList.FindIndex(delegate(DataField dataField)
            {
                if (dataField.Name == name)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });

            if (index >= 0)
            {
                DataField df = dataCollectionList[index];
                df.Value = value;
                dataCollectionList.RemoveAt(index);
                dataCollectionList.Add(df);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Works like SetPrimaryKeyOn, but reports an absent name with false instead of throwing,
        /// and moves the found field to the end.
        /// </summary>
        public bool MarkAsKey(string name)
        {
            int index = dataCollectionList.FindIndex(delegate(DataField dataField)
            {
                if (dataField.Name == name)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });

            if (index >= 0)
            {
                DataField df = dataCollectionList[index];
                df.IsPrimaryKey = true;
                dataCollectionList.RemoveAt(index);
                dataCollectionList.Add(df);
                return true;
            }
            else
                return false;
        }

        public bool ContainsKey(String key)
        {
            int index = dataCollectionList.FindIndex(delegate(DataField dataField)
            {
                if (dataField.Name == key)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });

            if (index >= 0)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// An existing field keeps its Type and flags and moves to the end. A new field goes
        /// through Add(string, object) because value's static type is object, so it is tagged
        /// DataFieldObject, a tag ToDbString has no branch for.
        /// </summary>
        public void UpdateOrAdd(string name, object value)
        {
            if (GetItemIndex(name) >= 0)
            {
                DataField df = Get(name);
                df.Value = value;
                dataCollectionList.RemoveAt(GetItemIndex(name));
                dataCollectionList.Add(df);
            }
            else
            {
                Add(name, value);
            }
        }


        /// <summary>
        /// Update or Add
        /// </summary>
        /// <param name="name">Name of Field</param>
        /// <param name="value">value</param>
        /// <param name="markAsDbNull">ignore value and mark as dbnull</param>
        public void UpdateOrAdd(string name, object value, bool markAsDbNull)
        {
            // On the update path IsDbNull is set from markAsDbNull. The add path calls the same
            // Add(string, object) as the two-argument overload and does not apply markAsDbNull.
            if (GetItemIndex(name) >= 0)
            {
                DataField df = Get(name);
                df.Value = value;
                df.IsDbNull = markAsDbNull;
                dataCollectionList.RemoveAt(GetItemIndex(name));
                dataCollectionList.Add(df);
            }
            else
            {
                Add(name, value);
            }
        }

        public void CleanDBNulls()
        {
            // Stepping i back after RemoveAt keeps the element that slid into slot i from being
            // skipped, so two adjacent database-null fields are both removed.
            for (int i = 0; i < dataCollectionList.Count; i++)
            {
                if (dataCollectionList[i].IsDbNull)
                {
                    dataCollectionList.RemoveAt(i);
                    i--;
                }
            }
        }
      
    }
}
