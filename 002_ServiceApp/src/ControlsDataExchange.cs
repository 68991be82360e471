/*
 * Moves records between a form's user controls, the database, a device reached through a
 * communication progress window, event lists, XML reports and import/export files, one record at a
 * time. DoDataExchange lets only one non-event exchange run at a time, using a mutex and an event.
 * DoDataExchange_Internal then builds a CommunicationContext and keeps calling
 * DataExchangeProcedure until it reports that the exchange is over. DataExchangeProcedure
 * alternates DoDataIn, which fills context.value from the source, and DoDataOut, which writes it
 * to the target; the context's step marks the first record, each change of packet type and the
 * end. Either side can set a wait state that makes the procedure return false and later resume
 * from the same context, while the constructor gives every control providers for database reads,
 * nested exchanges and stored configuration values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Microsoft.Win32;
using TypesLib;
using ComponentsLib;
using ServiceApp.DatabaseAccess;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using EditForms.Forms;

namespace ServiceApp
{
    /// <summary>
    /// Holds the controls of one form and the packet definitions they use, and routes every
    /// transfer between them and the other storages. At most one control may be the master data
    /// source, and its position is kept in m_MasterDataSourceControlAtIndex.
    /// </summary>
    class ControlsDataExchange
    {
        /// <summary>
        /// Controls of the form. Every Control is cast to IUserControlComponent wherever it is
        /// used, so each must implement it. The list may be null; the paths that check for null
        /// then skip the control steps.
        /// </summary>
        public List<ControlInformation> m_controlsList = null;
        /// <summary>
        /// Index in m_controlsList of the single master data source control, or -1 when there is
        /// none.
        /// </summary>
        public int m_MasterDataSourceControlAtIndex = -1;

        /// <summary>
        /// Database access used for every read, write, table drop and stored configuration value.
        /// </summary>
        DBDataExchange m_dataBaseExchange = null;
        DBDataExchange.DataHandle m_ReadDataHandle = null;
        private Dictionary<object, DBDataExchange.DataHandle> m_GlobalDataAccessHandles = new Dictionary<object, DBDataExchange.DataHandle>();

        /// <summary>
        /// Packet definitions keyed by packet id. Lookups through the indexer throw when an id is
        /// missing, so every packet named in an exchange must be present here.
        /// </summary>
        Dictionary<string, Packet> m_listOfPacketsForDBReference;
        /// <summary>
        /// Packet id of the form, used wherever a source, a target or a collection gives no packet
        /// name.
        /// </summary>
        string m_defaultPacketId;

        bool m_newFormModel = false;

        /// <summary>
        /// Communication medium given to each progress window created for a device exchange.
        /// </summary>
        ICommunicationMedium m_commMedium = null;
        /// <summary>
        /// Dispatcher of the UI thread; DataExchangeProcedure runs only on its thread.
        /// </summary>
        Dispatcher m_mainFormToSynchronize;

        /// <summary>
        /// Table name to packet id, filled by the constructor and used by toPacketName.
        /// </summary>
        Dictionary<string, string> m_TableNameToPacketName = new Dictionary<string, string>();

        /// <summary>
        /// Error codes given to the device progress windows.
        /// </summary>
        List<ErrorCode> m_DeviceErrorCodes;

        /// <summary>
        /// Definition of m_defaultPacketId, or null when the form was created with an empty packet
        /// id.
        /// </summary>
        Packet m_defaultPacketDefForExchange = null;
        public Packet DefaultPacketDefForExchange { get { return m_defaultPacketDefForExchange; } }

        
        /// <summary>
        /// Optional form whose disable_toDoAfterThis can keep follow-up packets from being added;
        /// when it is null they are always added.
        /// </summary>
        UC_BaseEditForm m_baseForm;
        /// <summary>
        /// Owner window given to the device progress windows.
        /// </summary>
        MainWindow mainWindow;

        /// <summary>
        /// Provider handed to controls for reading packet data from the database. When GetFirst
        /// finds nothing, it tries once to repair the table from device defaults, then once to read
        /// the packet from the device into the database, and queries again after each.
        /// </summary>
        public DataCollection GlobalDbDataAccess(ref  DbDataCallbackHandle dbDataCallbackHandle, string PacketName, string[] Columns, string SelectCondition, bool GetFirst, string orderBy, string groupBy)
        {
            // Result of the last ReadFromDB; it stays null when no handle could be prepared.
            DataCollection dc = null;
            
            // True when no packet name was given, which blocks the device read below. It is also
            // set after one device read, so a second device read never happens in the same call.
            bool noResultNeedInvokeCommunication = false;
            // Each call may repair once.
            bool? readAllConnectedData = null;


            // An empty name means the default packet of the exchange, so
            // DefaultPacketDefForExchange must not be null in that case.
            if (PacketName == null || PacketName.Length == 0)
            {
                noResultNeedInvokeCommunication = true;
                PacketName = this.DefaultPacketDefForExchange.PacketID; // used default packet, when packet is not provided and does not use master data...                
            }

            Packet pd;

            // An unknown name leaves the packet definition null, but the query still runs on the
            // table name that toDbTableName builds from the name.
            if (m_listOfPacketsForDBReference.ContainsKey(PacketName))
            {
                pd = m_listOfPacketsForDBReference[PacketName];
            }
            else
            {
                pd = null;
            }

            // Each pass queries the table; when nothing comes back, the pass repairs the table or
            // reads the packet from the device, and then queries again. Example: pass one finds
            // nothing, so defaults are filled; pass two finds nothing, so the packet is read from
            // the device into the database; pass three finds nothing, so the loop breaks and null
            // is returned.
            while (true)
            {
                // GetFirst starts a new query and stores its handle in the caller's handle object.
                // With GetFirst false, the stored handle is read again to get the next row.
                if (GetFirst)
                {
                    dbDataCallbackHandle.handleObject = m_dataBaseExchange.PrepareReadFromDB(toDbTableName(PacketName), pd, Columns, SelectCondition, orderBy, groupBy);
                }

                // With GetFirst false and no stored handle, nothing is read and the else branch
                // below returns null.
                if (dbDataCallbackHandle.handleObject != null)
                {
                    dc = m_dataBaseExchange.ReadFromDB((DBDataExchange.DataHandle)dbDataCallbackHandle.handleObject);
                }

                // Recovery is tried only for a first read that found nothing, and only for packets
                // other than the form's own packet. Any other read that finds nothing simply
                // returns null.
                if (GetFirst && (dc == null || dbDataCallbackHandle.handleObject == null) && m_defaultPacketId != PacketName)
                {
                    // Both conditions together mean readAllConnectedData is not true. The repair
                    // branch is taken in that case, and it sets the flag to true before filling
                    // defaults, so a pass that still finds nothing goes on to the device read.
                    if ((readAllConnectedData != null && readAllConnectedData == false)  ||
                         readAllConnectedData == null){

                        // Defaults are keyed by the packet id with every "#" removed.
                        string packetType = "";
                        if (pd != null)
                        {
                            packetType = pd.PacketID.Replace("#", "");
                        }

                        // No defaults for this packet type means neither a repair nor a device
                        // read; the loop ends and null is returned.
                        if (!GlobalSettings.defaultDataForSelectedDevice.ContainsKey(packetType))
                        {
                            break;
                        }

                        // do not allow repeating of this repair code ...
                        readAllConnectedData = true;
                       // repair know missing default data ...
                        FillDefaultTableWithDefaultsIfNeed(GlobalSettings.defaultDataForSelectedDevice, pd);
                    }
                    else
                    {
                        if ((m_defaultPacketId == PacketName) || (readAllConnectedData != null && readAllConnectedData == false) || noResultNeedInvokeCommunication)
                        {
                            break;
                        }

                        // Reads only this packet from the device into the database.
                        // DATABASE_NO_FOLLOW keeps the controls from getting end-of-data events
                        // afterwards. The read goes through DoDataExchange, so it waits for the
                        // exchange lock like any other transfer.
                        DoDataExchange(this, new DataExchangeIO(DataStorageTypeDef.DEVICE_PROTOCOL, new string[] { PacketName }, ""),
                                             new DataExchangeIO(DataStorageTypeDef.DATABASE_NO_FOLLOW, null, ""),
                                             DataExchangeType.normal,
                                             TransmisionDataOperationType.doRead);

                        noResultNeedInvokeCommunication = true;
                    }



                }

                else
                {
                    // A later row read, or a read of the form's own packet: there is no recovery,
                    // only the result of this single read.
                    if (dc == null || dbDataCallbackHandle.handleObject == null)
                    {
                        return null;
                    }
                    break;
                }
            }






            if (dc == null || dbDataCallbackHandle.handleObject == null)
            {
                return null;
            }
            
            


            // Collections come back named after their table; renaming them to the packet id lets
            // callers compare the name with packet names.
            dc.DataCollectionName = toPacketName(dc.DataCollectionName);
            return dc;
        }
        
        

        /// <summary>
        /// Builds the area key under which configuration values are stored. Example: if the default
        /// packet's table is "Table_P1" and the caller is "grid1", PerPacket gives "Table_P1" and
        /// PerOcurrence gives "Table_P1-&gt;grid1". Default gives an area that is the same for
        /// every packet.
        /// </summary>
        private string GetAreaString(string callerName, ValueStoredInDb_Scope scope)
        {
            

            switch (scope)
            {
                case ValueStoredInDb_Scope.Default:
                    return "";
                case ValueStoredInDb_Scope.PerPacket:
                    return toDbTableName(DefaultPacketDefForExchange.PacketID);
                case ValueStoredInDb_Scope.PerOcurrence:
                    return toDbTableName(DefaultPacketDefForExchange.PacketID) + "->" + callerName;
                default:
                    return "Other";
            }
        }

        /// <summary>
        /// Stores a value under category, area and name. Because the area comes from GetAreaString,
        /// the scope decides whether the value is shared across packets, kept per packet, or kept
        /// for one caller on the packet.
        /// </summary>
        public void Prov_StoreValueInConfigDB(string callerName, ValueStoredInDb_Category category, ValueStoredInDb_Scope scope, string valueName, string value)
        {
            m_dataBaseExchange.SetConfigurationOptionInDB(category, GetAreaString(callerName, scope), valueName, value);
        }

        /// <summary>
        /// Reads back a value stored by Prov_StoreValueInConfigDB with the same category, scope,
        /// caller and name.
        /// </summary>
        public string Prov_GetValueFromConfigDB(string callerName, ValueStoredInDb_Category category, ValueStoredInDb_Scope scope, string valueName)
        {
            return m_dataBaseExchange.GetConfigurationOptionFromDB(category, GetAreaString(callerName, scope), valueName);
        }

        /// <summary>
        /// True when the constructor found a master data source control.
        /// </summary>
        public bool ControlsWithMasterDataSource
        {
            get { return m_MasterDataSourceControlAtIndex >= 0; }
        }



        /// <summary>
        /// Context of the latest exchange. DoDataExchange_Internal replaces it at the start of each
        /// exchange and nothing clears it afterwards, so it is non-null once any exchange has run.
        /// </summary>
        CommunicationContext m_CommunicationContext = null;

        /// <summary>
        /// Held by one thread for the whole of a non-event exchange.
        /// </summary>
        Mutex m_DataExchangeMutex = new Mutex();
        /// <summary>
        /// Signalled while no exchange runs, and reset during one.
        /// </summary>
        ManualResetEvent m_ExchangeDoneEvent = new ManualResetEvent(true);

        /// <summary>
        /// Connects the form's controls to this exchanger. PacketId must be empty or a key of
        /// listOfPacketsForDBReference, because the lookup below throws otherwise.
        /// </summary>
        public ControlsDataExchange(List<ControlInformation> controlsList, DBDataExchange dataBaseExchange, string PacketId, Dictionary<string, Packet> listOfPacketsForDBReference, bool use_db, Dispatcher dispatcher, ICommunicationMedium commMedium, List<ErrorCode> errors, MainWindow owner, UC_BaseEditForm ucEditForm = null)
        {
            m_controlsList = controlsList;
            m_dataBaseExchange    = dataBaseExchange;
            m_listOfPacketsForDBReference = listOfPacketsForDBReference;
            m_newFormModel = use_db;
            m_defaultPacketId = PacketId;
            m_mainFormToSynchronize = dispatcher;
            m_commMedium = commMedium;
            m_DeviceErrorCodes = errors;
            m_baseForm = ucEditForm;
            mainWindow = owner;

            if (PacketId.Length == 0)
                m_defaultPacketDefForExchange = null;
            else
                m_defaultPacketDefForExchange = listOfPacketsForDBReference[PacketId];

            if (m_controlsList != null)
            {
                // Non-master controls receive the providers and Init(PacketId) in list order. The
                // master is only recorded here, so that it is initialized after all the others.
                for (int i = 0; i < m_controlsList.Count; i++)
                {
                    if (((IUserControlComponent)m_controlsList[i].Control).IsMasterDataSource)
                    {
                        // A second master control stops construction with an exception.
                        if (m_MasterDataSourceControlAtIndex >= 0) throw new Exception("Only one master data source are allowed");
                        m_MasterDataSourceControlAtIndex = i;
                    }
                    else
                    {
                        ((IUserControlComponent)m_controlsList[i].Control).SetGlobalProviders(GlobalDbDataAccess ,
                                                                     DoDataExchange,
                                                                     Prov_StoreValueInConfigDB,
                                                                     Prov_GetValueFromConfigDB);
                        ((IUserControlComponent)m_controlsList[i].Control).Init(PacketId);
                    }
                }

                if (m_MasterDataSourceControlAtIndex >= 0)
                {
                    ((IUserControlComponent)m_controlsList[m_MasterDataSourceControlAtIndex].Control).SetGlobalProviders(GlobalDbDataAccess,
                                                             DoDataExchange,
                                                             Prov_StoreValueInConfigDB,
                                                             Prov_GetValueFromConfigDB);

                    // The master is initialized with the default packet's table name, while the
                    // other controls get the packet id. With no default packet, the master gets an
                    // empty string.
                    if (m_defaultPacketDefForExchange != null)
                    {
                        ((IUserControlComponent)m_controlsList[m_MasterDataSourceControlAtIndex].Control).Init(m_defaultPacketDefForExchange.DbTablename);
                    }
                    else
                    {
                        ((IUserControlComponent)m_controlsList[m_MasterDataSourceControlAtIndex].Control).Init("");
                    }
                }
            }

            // Maps each non-empty table name to the first packet id that uses it, in dictionary
            // order. Later packets with the same table are ignored.
            m_TableNameToPacketName.Clear();
            foreach (KeyValuePair<string, Packet> pd in listOfPacketsForDBReference)
            {
                if (pd.Value.DbTablename.Length > 0 && !m_TableNameToPacketName.ContainsKey(pd.Value.DbTablename))
                    m_TableNameToPacketName.Add(pd.Value.DbTablename, pd.Key);
            }
        }

        /// <summary>
        /// Swaps the medium used by progress windows created from now on.
        /// </summary>
        public void UpdateCommMedium(ICommunicationMedium commMedium)
        {
            m_commMedium = commMedium;
        }
        //----------------------------------
        public Dictionary<string, DataCollectionWithInfo> GetDataCollectionEx(DataExchangeType exchangeType, bool firstRead, string defaultPacketId, bool excludeMasterDataSource)
        {
            Dictionary<string, DataCollectionWithInfo> hackRetVal = new Dictionary<string, DataCollectionWithInfo>();

            int dataNotAvailableCount = 0;
            
            string packetName = "";

            bool existsDataCollection = false;

            int masterDataCount = -1;
            bool masterExists = false;

            DataCollection masterData = null;
                
           if (m_controlsList == null) return(null);

            for (int i = 0; i < m_controlsList.Count; i++)
            {
                // Set once the master has been handled, so the loop stops right after it.
                if (existsDataCollection) break;

                if (((IUserControlComponent)m_controlsList[i].Control).IsMasterDataSource && !excludeMasterDataSource)
                {
                    // jestli je nastaven jeden master, pak pouzij jen jeho data pro vysledek.
                    masterDataCount = ((IUserControlComponent)m_controlsList[i].Control).GetExceptedDataCount(exchangeType);

                    // Entries from controls before the master are dropped. The master then falls
                    // through to the normal read below and becomes the only group, unless it is
                    // marked ExcludeWhenSending.
                    hackRetVal.Clear(); // hack hack hack - quick hack ...
                    existsDataCollection = true;
                    masterExists = true;
                }

                // This trating must be used for communication protocol with master data! GlobalDataMaster.
                if (((IUserControlComponent)m_controlsList[i].Control).IsMasterDataSource && excludeMasterDataSource)
                {
                    // Only the first master is read, and only when the constructor recorded one. A
                    // collection without a name is put under defaultPacketId, so that its rowid
                    // lands in the matching group below.
                    if (masterData == null && ControlsWithMasterDataSource)
                    {
                        masterData = ((IUserControlComponent)m_controlsList[i].Control).GetValues(DataExchangeType.masterdata, firstRead);
                        if (masterData != null && masterData.DataCollectionName == null)
                        {
                            masterData.DataCollectionName = defaultPacketId;
                        }
                    }
                    continue;
                }

                // Controls marked ExcludeWhenSending give nothing and do not count as missing
                // data.
                if (((IUserControlComponent)m_controlsList[i].Control).ExcludeWhenSending) continue;
                    

                DataCollection dataCol = ((IUserControlComponent)m_controlsList[i].Control).GetValues(exchangeType, firstRead);

                if (dataCol != null)
                {

                    // A value with an empty name cannot be mapped to a field, so the read fails
                    // with an exception naming the control.
                    if (dataCol.ContainsKey(""))  throw new Exception("No named value at:" + ((IUserControlComponent)m_controlsList[i].Control).Name);
                    

                    // Unnamed collections belong to defaultPacketId and are renamed, so later
                    // steps see the packet id. Example: with defaultPacketId "P0", a control
                    // giving unnamed data and another giving data named "P1" end up under the keys
                    // "P0" and "P1".
                    if (dataCol.DataCollectionName == null || dataCol.DataCollectionName.Length == 0)
                    {
                        packetName = defaultPacketId;
                        dataCol.DataCollectionName = defaultPacketId;
                    }
                    else
                    {
                        packetName = dataCol.DataCollectionName;
                    }

                    // Several controls on one packet are merged into one collection. The first
                    // expected count other than -1 that a control reports is kept for the group.
                    if (hackRetVal.ContainsKey(packetName))
                    {

                        hackRetVal[packetName].Data.Add(dataCol, false);
                        if (hackRetVal[packetName].ExceptedDataCountOfThis == -1)
                        {
                            hackRetVal[packetName].SetExceptedDataCountOfThis(((IUserControlComponent)m_controlsList[i].Control).GetExceptedDataCount(exchangeType));
                        }
                    }
                    else
                    {
                        hackRetVal.Add(packetName, new DataCollectionWithInfo(dataCol, ((IUserControlComponent)m_controlsList[i].Control).GetExceptedDataCount(exchangeType)));
                    }
                }
                else
                {
                    dataNotAvailableCount++;
                }
            }

            // dataNotAvailableCount counts only controls that were read and returned null; skipped
            // and excluded controls are not counted.
            if (masterExists && dataNotAvailableCount == 1) return (null);
            if (dataNotAvailableCount == m_controlsList.Count) return (null);

            // The master's row id is copied, as an Int32, into the group named like the master's
            // collection, unless that group already holds a rowid. The record sent on then carries
            // the row that is selected in the master.
            if (masterData != null && masterData.ContainsKey("rowid"))
            {
                if (!hackRetVal[masterData.DataCollectionName].Data.ContainsKey("rowid"))
                {
                    hackRetVal[masterData.DataCollectionName].Data.Add("rowid", Convert.ToInt32(masterData.Get("rowid").Value));
                }
            }

            return hackRetVal;
        }
        
        /// <summary>
        /// Merges every packet group from GetDataCollectionEx, with the master left out, into a
        /// single collection. Returns null when the controls gave no data.
        /// </summary>
        public DataCollection GetDataCollection(DataExchangeType exchangeType, bool firstRead)
        {
            DataCollection retVal = new DataCollection();
            
            Dictionary<string, DataCollectionWithInfo> xVal = GetDataCollectionEx(exchangeType, firstRead, "", true);
            if (xVal == null) return (null);

            foreach (KeyValuePair<string, DataCollectionWithInfo> pd in xVal)
            {

                
                retVal.Add(pd.Value.Data, false);
            }
            
            return retVal;
        }


        /// <summary>
        /// Asks only the first control for the packet id sequence; returns null when there is no
        /// control list.
        /// </summary>
        public List<string> GetPacketIDSequence()
        {
            if (m_controlsList == null) return (null);
            return (((IUserControlComponent)m_controlsList[0].Control).getPacketIDSequence());
        }

        /// <summary>
        /// Builds the start packet that opens the transfer of one packet type with the device. The
        /// collection name is "X_" for packet ids of four or more characters, otherwise the
        /// packet's StartPacket plus "_", and "S_" when StartPacket is empty. For IN, start and
        /// stop come from the input data and the packet must not be write-only. For OUT the input
        /// is not used and may be null, and the packet must not be read-only.
        /// </summary>
        private DataCollection BuildStartPacket(Packet associatedPacket, DataCollection startPacketInputData, CommunicationDir dir)
        {
            DataCollection retVal = new DataCollection();

            retVal.DataCollectionName = associatedPacket.StartPacket;
            if (associatedPacket.PacketID.Length >= 4)
                retVal.DataCollectionName = "X_"; // eXtended packets
            else
                if (associatedPacket.StartPacket != "")
                {
                    retVal.DataCollectionName = associatedPacket.StartPacket + "_";
                }
                else
                {
                    retVal.DataCollectionName = "S_";
                }
            if (dir == CommunicationDir.IN)
            {

                //----------------------------------------
                // Setup of startPaket parameters:
                //-----------------------
                object start;
                // Lower-case keys win over capitalized ones; a missing value becomes an empty
                // string in the start packet.
                if (startPacketInputData.ContainsKey("start"))
                {
                    start = startPacketInputData.Get("start").Value;
                }
                else if (startPacketInputData.ContainsKey("Start"))
                {
                    start = startPacketInputData.Get("Start").Value;
                }
                else
                {
                    start = "";
                }

                //-----------------------
                object stop;
                if (startPacketInputData.ContainsKey("stop"))
                {
                    stop = startPacketInputData.Get("stop").Value;
                } else if (startPacketInputData.ContainsKey("Stop"))
                {
                    stop = startPacketInputData.Get("Stop").Value;
                }
                else
                {
                    stop = "";
                }

                //-----------------------
                object type;


                // The start packet type falls back the same way as the collection name: "X_" for
                // long ids, otherwise "S_".
                string startPacketType = associatedPacket.StartPacket;

                retVal.Clear();
                if (startPacketType.Length == 0)
                    if (associatedPacket.PacketID.Length >= 4)
                        startPacketType = "X_"; // eXtended packets
                    else
                        startPacketType = "S_";


                // Example: an empty StartPacket with packet id "A123" gives the type "X_", so
                // TaskType is "123", and Task below is 'A'.
                if (startPacketType[0] == 'X')
                {
                    retVal.Add("TaskType", associatedPacket.PacketID.Substring(1, 3));
                }

                type = 0;
                // Type is taken from the "type" entry of the input, replacing the 0 set on the
                // line above.
                type = startPacketInputData.Get("type").Value;
                //--------------------------

                if (associatedPacket.PacketType.ToUpper() == "W")
                {
                    throw new Exception("-> Write only packet.");
                }                    
                // DataPacketName carries the packet id and Task its first character; the frame id
                // type is sent upper-cased.
                retVal.Add("DataPacketName", associatedPacket.PacketID);
                retVal.Add("Task", associatedPacket.PacketID[0]);
                retVal.Add("Type", type);
                retVal.Add("Start", start.ToString());
                retVal.Add("Stop", stop.ToString());
                retVal.Add("StartPacketType", startPacketType);
                retVal.Add("FrameIdType", associatedPacket.FrameIDType.ToUpper());
            }
            else
            {
                if (associatedPacket.PacketType.ToUpper() == "R")
                {
                    throw new Exception("-> Read only packet.");
                }

                // For an "S_I" start packet, start and stop are the current values of the packet's
                // second and third field definitions, and the type is '2'. Other packets send type
                // '1' with start and stop "0".
                if (associatedPacket.StartPacket == "S_I")
                {
                    retVal.Add("DataPacketName", associatedPacket.PacketID);
                    retVal.Add("Task", associatedPacket.PacketID[0]);
                    retVal.Add("Type", '2');
                    retVal.Add("Start", associatedPacket.PacketFields[1].Value);
                    retVal.Add("Stop", associatedPacket.PacketFields[2].Value);
                }
                else
                {
                    retVal.Add("DataPacketName", associatedPacket.PacketID);
                    retVal.Add("Task", associatedPacket.PacketID[0]);
        
                    retVal.Add("Type", '1');
                    retVal.Add("Start", "0");
                    retVal.Add("Stop", "0");
                }
                // For OUT, TaskType is added only for ids of exactly four characters. IN adds it
                // for any id whose start packet type begins with 'X'.
                if (associatedPacket.PacketID.Length == 4)
                {
                    retVal.Add("TaskType", associatedPacket.PacketID.Substring(1, 3));
                }

            }
            
            return retVal;
        }
        /// <summary>
        /// Start packet for the taxi protocol, used instead of BuildStartPacket when
        /// Properties.Settings.Default.TaxiProtocol is set. The collection name falls back to "100"
        /// instead of "S_". For IN it sends DataID and DataPacketName, type '0', stop '0' and mode
        /// "0", and uses GlobalSettings.startReadCount as Start, raising that shared counter by one
        /// for each start packet built.
        /// </summary>
        private DataCollection BuildStartPacketTaxi(Packet associatedPacket, DataCollection startPacketInputData, CommunicationDir dir)
        {
            DataCollection retVal = new DataCollection();


            retVal.DataCollectionName = associatedPacket.StartPacket;
 
            if (associatedPacket.PacketID.Length >= 4)
                retVal.DataCollectionName = "X_"; // eXtended packets
            else
                if (associatedPacket.StartPacket != "")
                {
                    retVal.DataCollectionName = associatedPacket.StartPacket + "_";
                }
                else
                {
                    retVal.DataCollectionName = "100";
                }



            if (dir == CommunicationDir.IN)
            {

                //----------------------------------------
                // Setup of startPaket parameters:
                //-----------------------
                object start;
                if (startPacketInputData.ContainsKey("start"))
                {
                    start = startPacketInputData.Get("start").Value;
                }
                else if (startPacketInputData.ContainsKey("Start"))
                {
                    start = startPacketInputData.Get("Start").Value;
                }
                else
                {
                    start = "";
                }

                //-----------------------
                object stop;
                if (startPacketInputData.ContainsKey("stop"))
                {
                    stop = startPacketInputData.Get("stop").Value;
                }
                else if (startPacketInputData.ContainsKey("Stop"))
                {
                    stop = startPacketInputData.Get("Stop").Value;
                }
                else
                {
                    stop = "";
                }

                //-----------------------
                object type;

                string startPacketType = associatedPacket.StartPacket;

                retVal.Clear();
                if (startPacketType.Length == 0)
                    if (associatedPacket.PacketID.Length >= 4)
                        startPacketType = "X_"; // eXtended packets
                    else
                        startPacketType = "S_";


                if (startPacketType[0] == 'X')
                {
                    retVal.Add("TaskType", associatedPacket.PacketID.Substring(1, 3));
                }

                type = 0;
                type = startPacketInputData.Get("type").Value;
                //--------------------------

                if (associatedPacket.PacketType.ToUpper() == "W")
                {
                    throw new Exception("-> Write only packet.");
                }                    
                retVal.Add("DataID", associatedPacket.PacketID);
                retVal.Add("DataPacketName", associatedPacket.PacketID);
                retVal.Add("Type", '0'); // type is 0 and define meaning of command, vs just definition of type for ms which is 15 or not....
                // Each IN start packet takes the next counter value: if the counter is 7, this
                // packet sends 7 and the next one sends 8.
                retVal.Add("Start", GlobalSettings.startReadCount++);
                retVal.Add("Stop", '0');
                retVal.Add("Mode", "0");
                
            }
            else
            {

                if (associatedPacket.PacketType.ToUpper() == "R")
                {
                    throw new Exception("-> Read only packet.");
                }

                // The "S_I" branch matches BuildStartPacket. Every other write sends DataID with
                // type '0' and zero start, stop and mode.
                if (associatedPacket.StartPacket == "S_I")
                {
                    retVal.Add("DataPacketName", associatedPacket.PacketID);
                    retVal.Add("Task", associatedPacket.PacketID[0]);
                    retVal.Add("Type", '2');
                    retVal.Add("Start", associatedPacket.PacketFields[1].Value);
                    retVal.Add("Stop", associatedPacket.PacketFields[2].Value);
                }
                else
                {
                    retVal.Add("DataID", associatedPacket.PacketID);
                    retVal.Add("DataPacketName", associatedPacket.PacketID);

                    retVal.Add("Type", '0');
                    retVal.Add("Start", "0");
                    retVal.Add("Stop", "0");
                    retVal.Add("Mode", "0");

                }
                if (associatedPacket.PacketID.Length == 4)
                {
                     retVal.Add("TaskType", associatedPacket.PacketID.Substring(1, 3));
                }
            }
            
            return retVal;
        }

        /// <summary>
        /// Turns a packet id into its table name. Names that already start with "Table_" pass
        /// through, a known packet with a table name gives that table, and anything else gets the
        /// "Table_" prefix. Example: an unknown "P1" becomes "Table_P1".
        /// </summary>
        private string toDbTableName(string tableOrpacketName)
        {
            if (tableOrpacketName.Length < "Table_".Length ||
                tableOrpacketName.Substring(0, "Table_".Length) != "Table_")
            {
                if (m_listOfPacketsForDBReference.ContainsKey(tableOrpacketName))
                {
                    string table = m_listOfPacketsForDBReference[tableOrpacketName].DbTablename;
                    if (table.Length > 0) return table;
                }
                return ("Table_" + tableOrpacketName);
            }
            else
            {
                return (tableOrpacketName);
            }
        }

        /// <summary>
        /// Reverse of toDbTableName. A table found in m_TableNameToPacketName gives its packet id;
        /// otherwise a "Table_" prefix is removed when something follows it. Example: "Table_P1"
        /// that is not in the map gives "P1", while "Table_" alone is returned unchanged.
        /// </summary>
        private string toPacketName(string tableOrpacketName)
        {
            if (m_TableNameToPacketName.ContainsKey(tableOrpacketName))
                return m_TableNameToPacketName[tableOrpacketName];
            else
                if (tableOrpacketName.Length > "Table_".Length && tableOrpacketName.Substring(0, "Table_".Length) == "Table_")
                {
                    return (tableOrpacketName.Substring("Table_".Length));
                }
                else
                {
                    return (tableOrpacketName);
                }
        }

        /// <summary>
        /// Fills context.value with the next record of the source named by context.from and moves
        /// context.step. The step is FIRST_DATA on the first call, NEXT_TYPE_OF_PACKET when the
        /// packet type changes, and END_OF_DATA with a null value once the source is used up. For
        /// device sources it may instead set WAIT_FOR_RECEIVER and return with no value. It always
        /// returns true; DataExchangeProcedure reads the outcome from the context.
        /// </summary>
        public bool DoDataIn(CommunicationContext context)
        {
            switch (context.from.DataStorageType)
            {
                // A source of nothing gives one null value with FIRST_DATA, so the target is
                // called once before the exchange ends. DoDataOut relies on this to drop tables
                // and to pass a null to the controls.
                case DataStorageTypeDef.none:
                    if (context.step == TransmisionDataStep.FIRST_DATA)
                    {
                        context.value = null;
                    }
                    else
                    {
                        context.value = null;
                        context.step = TransmisionDataStep.END_OF_DATA;
                    }

                    context.waitFor = TransmisionDataWaitState.NO_WAIT;
                    break;


                case DataStorageTypeDef.Events:
                    // For event exchanges, from.Data is the event, and one call delivers it. For
                    // other exchanges, from.Data is an array of collections handed out one per
                    // call, with currentItem as the position and the array length as the expected
                    // count.
                    if (context.step == TransmisionDataStep.FIRST_DATA && context.operationType == TransmisionDataOperationType.doEvent)
                    {
                        context.eventToExchange = (DataExchangeEvents)context.from.Data;
                    }
                    else if (context.operationType == TransmisionDataOperationType.doEvent)
                    {
                        context.value = null;
                        context.step = TransmisionDataStep.END_OF_DATA;
                    }
                    else
                    {

                        if (context.currentItem < ((DataCollection[])context.from.Data).Length)
                        {
                            context.m_ExceptedTotalDataCount = ((DataCollection[])context.from.Data).Length;
                            context.value = ((DataCollection[])context.from.Data)[context.currentItem];
                            context.currentItem++;
                        }
                        else
                        {
                            context.value = null;
                            context.step = TransmisionDataStep.END_OF_DATA;
                        }
                    }
                    context.waitFor = TransmisionDataWaitState.NO_WAIT;
                    break;


                case DataStorageTypeDef.MasterControlData:
          
                case DataStorageTypeDef.CONTROL:

                    DataCollection currDataCollection = null;

                    // After the first record, the remaining packet groups of the last read are
                    // handed out one by one, each as a new packet type.
                    if (context.step != TransmisionDataStep.FIRST_DATA && context.DataEnumerator != null)
                    {
                        if (context.DataEnumerator.MoveNext())
                        {
                            context.value = context.valuesByPackets[(string)context.DataEnumerator.Current].Data;
                            context.m_ExceptedTotalDataCount = context.valuesByPackets[(string)context.DataEnumerator.Current].ExceptedDataCountOfThis;
                            context.step = TransmisionDataStep.NEXT_TYPE_OF_PACKET;
                            break;
                        }
                    }

                    // On the first call, and when the groups run out, the controls are read again.
                    // firstRead is true only on the first call, and a MasterControlData source
                    // leaves the master out of the groups. Reading ends when the controls give no
                    // group.
                    context.valuesByPackets = GetDataCollectionEx(context.exchangeType, context.step == TransmisionDataStep.FIRST_DATA, m_defaultPacketId, context.from.DataStorageType == DataStorageTypeDef.MasterControlData);
                    if (context.valuesByPackets == null || context.valuesByPackets.Count == 0)
                    {
                        context.step = TransmisionDataStep.END_OF_DATA;
                        context.value = null;
                    }
                    else
                    {
                        
                        // Group keys are walked in the dictionary's enumeration order, and the
                        // first group is returned right away.
                        context.DataEnumerator = context.valuesByPackets.Keys.GetEnumerator();
                        context.DataEnumerator.Reset();
                        context.DataEnumerator.MoveNext();
                        context.value = context.valuesByPackets[(string)context.DataEnumerator.Current].Data;
                        context.m_ExceptedTotalDataCount = context.valuesByPackets[(string)context.DataEnumerator.Current].ExceptedDataCountOfThis;
                        context.waitFor = TransmisionDataWaitState.NO_WAIT;

                        // A change of collection name since the previous read marks a new packet
                        // type for the target.
                        if (context.step == TransmisionDataStep.FIRST_DATA)
                        {
                            context.prevDataCollectionName = context.value.DataCollectionName;
                        }

                        if (context.prevDataCollectionName != context.value.DataCollectionName && context.step != TransmisionDataStep.FIRST_DATA)
                        {
                            context.step = TransmisionDataStep.NEXT_TYPE_OF_PACKET;
                            context.prevDataCollectionName = context.value.DataCollectionName;
                        }
                    }

                    break;

                case DataStorageTypeDef.DEVICE_PROTOCOL:

                case (DataStorageTypeDef.DEVICE_PROTOCOL_AUTO):
                    // Runs on the first call only, and only when not resuming a wait: it sets up
                    // the list of packets to request and the progress window.
                    if (context.step == TransmisionDataStep.FIRST_DATA && context.waitFor == TransmisionDataWaitState.NO_WAIT)
                    {
                        context.startPacketsForInProcess = new Dictionary<string, DataCollectionWithInfo>();

                        // With a string array, each named packet is requested with empty start
                        // input. Otherwise the controls' complete values give the start input per
                        // packet; with no control data, the default packet is requested, using
                        // from.Data as input when it is a collection.
                        if (context.startPacketsForInProcess.Count == 0 && context.from.Data is string[])
                        {
                            foreach (string packetName in ((string[])context.from.Data))
                            {
                                context.startPacketsForInProcess.Add(packetName, new DataCollectionWithInfo(new DataCollection(), -1));
                            }
                        }
                        else
                        {
                            // from.param names the packet under which unnamed control data is
                            // grouped.
                            context.startPacketsForInProcess = GetDataCollectionEx(DataExchangeType.complete, true, context.from.param, false);
                            if (context.startPacketsForInProcess == null)
                            {
                                context.startPacketsForInProcess = new Dictionary<string,DataCollectionWithInfo>();
                                if (context.from.Data  is DataCollection)
                                {
                                    context.startPacketsForInProcess.Add(m_defaultPacketId, new DataCollectionWithInfo((DataCollection)context.from.Data, -1));
                                }
                                else
                                {
                                    context.startPacketsForInProcess.Add(m_defaultPacketId, new DataCollectionWithInfo(new DataCollection(), -1));
                                }
                            }
                        }

                        // With nothing to request, the exchange ends before any window is created.
                        if (context.startPacketsForInProcess.Count == 0)
                        {
                            context.value = null;
                            context.step = TransmisionDataStep.END_OF_DATA;

                            break;
                        }

                        List<string> additionalRepackets = new List<string>();

                        // disable_toDoAfterThis gets true for device reads and false for database
                        // reads.
                        if (m_baseForm == null || !m_baseForm.disable_toDoAfterThis(true))
                        {

                            foreach (string p in context.startPacketsForInProcess.Keys)
                            {
                                // Every requested packet must be a key of the packet list, because
                                // the lookup throws otherwise.
                                Packet p1 = m_listOfPacketsForDBReference[p];
                                if (p1.ToDoAfterThis != null && p1.ToDoAfterThis.Length > 0)
                                {
                                    if (!context.startPacketsForInProcess.ContainsKey(p1.ToDoAfterThis))
                                        additionalRepackets.Add(p1.ToDoAfterThis);                              
                                }
                            }
                        }

                        for (int addP = 0; addP < additionalRepackets.Count; addP++ )
                        {
                            context.startPacketsForInProcess.Add(additionalRepackets[addP], new DataCollectionWithInfo(new DataCollection(), -1)); // add with hidden default values... this workaround has been done to supplement addition tasks of major process ...
                        }

                        context.DataEnumerator = context.startPacketsForInProcess.Keys.GetEnumerator();
                        context.DataEnumerator.Reset();

                        // The window is given DataExchangeProcedure and this context, and the
                        // first packet's start packet is queued with its expected count.
                        context.m_FormDataExchangeWithDevice = new CommunicationProgressWindow(CommunicationProgressWindow.CommunicationDir.IN, DataExchangeProcedure, context, m_listOfPacketsForDBReference, m_commMedium, m_DeviceErrorCodes, mainWindow);

                        context.DataEnumerator.MoveNext();
                        Packet associatedPacket = m_listOfPacketsForDBReference[(string)context.DataEnumerator.Current];
                        
                        DataCollection startPacket = null;

                        if (!Properties.Settings.Default.TaxiProtocol)
                            startPacket = BuildStartPacket(associatedPacket, context.startPacketsForInProcess[(string)context.DataEnumerator.Current].Data, CommunicationDir.IN);
                        else
                            startPacket = BuildStartPacketTaxi(associatedPacket, context.startPacketsForInProcess[(string)context.DataEnumerator.Current].Data, CommunicationDir.IN);
                        
                        context.m_ExceptedTotalDataCount = context.startPacketsForInProcess[(string)context.DataEnumerator.Current].ExceptedDataCountOfThis;

                        context.m_FormDataExchangeWithDevice.AddStartPacket(associatedPacket.PacketDescription, startPacket, true, context.m_ExceptedTotalDataCount);
                    }

                    // Pulls records from the window. WAIT_FOR_DATA makes DataExchangeProcedure
                    // return false until data comes. A null record means the current packet is
                    // done; the next packet's start packet is then queued and pulling goes on.
                    while (true)
                    {
                        CommunicationProgressWindow.CommunicationFeedResult result = context.m_FormDataExchangeWithDevice.GetNextData(out context.value);

                        if (result == CommunicationProgressWindow.CommunicationFeedResult.WAIT_FOR_DATA)
                        {
                            context.waitFor = TransmisionDataWaitState.WAIT_FOR_RECEIVER;
                            context.value = null;
                            return true;
                        }

                        // A delivered answer, whether a record or an end of packet, clears any
                        // wait.
                        context.waitFor = TransmisionDataWaitState.NO_WAIT;

                        // When reReadOnDataEnd is set, the short-circuit skips MoveNext, so the
                        // same packet is requested again and the step becomes NEXT_TYPE_OF_PACKET
                        // for the repeated data.
                        if (context.value == null && (context.reReadOnDataEnd || context.DataEnumerator.MoveNext()))
                        {
                            Packet associatedPacket = m_listOfPacketsForDBReference[(string)context.DataEnumerator.Current];
                            DataCollection startPacket = null;
                            
                            if (!Properties.Settings.Default.TaxiProtocol)
                                startPacket = BuildStartPacket(associatedPacket, context.startPacketsForInProcess[(string)context.DataEnumerator.Current].Data, CommunicationDir.IN);
                            else
                                startPacket = BuildStartPacketTaxi(associatedPacket, context.startPacketsForInProcess[(string)context.DataEnumerator.Current].Data, CommunicationDir.IN);

                            context.m_ExceptedTotalDataCount = context.startPacketsForInProcess[(string)context.DataEnumerator.Current].ExceptedDataCountOfThis;
                            context.m_FormDataExchangeWithDevice.AddStartPacket(associatedPacket.PacketDescription, startPacket, true, context.m_ExceptedTotalDataCount);
                            
                            // This is mode for repeatining packet read cycle ... for proper value definition... this mode is returning true after DATA step on in case received packet uses - readOnDataeEnd = 1. 
                            if (context.reReadOnDataEnd)
                            {
                                context.step = TransmisionDataStep.NEXT_TYPE_OF_PACKET;
                            }

                            // The re-read mark is used once here; a record of the repeated read
                            // can set it again.
                            context.reReadOnDataEnd = false;

                        }
                        else
                        {
                            if (context.value != null){

                                // In AUTO mode, a record that arrives as the first of a packet
                                // type marks that packet to be requested again when its data ends.
                                if ((context.step == TransmisionDataStep.FIRST_DATA || context.step == TransmisionDataStep.NEXT_TYPE_OF_PACKET) && context.from.DataStorageType == DataStorageTypeDef.DEVICE_PROTOCOL_AUTO)
                                {
                                    context.reReadOnDataEnd = true;
                                }

                                // A change of collection name within the stream also starts a new
                                // packet type; the first record only has its name recorded.
                                if (context.prevDataCollectionName.Length > 0 && context.prevDataCollectionName != context.value.DataCollectionName && context.step != TransmisionDataStep.FIRST_DATA)
                                {
                                    context.step = TransmisionDataStep.NEXT_TYPE_OF_PACKET;
                                }
                                context.prevDataCollectionName = context.value.DataCollectionName;
 
                                break;

                            }
                            else
                            {
                                // No record and no packet left: the device transfer is complete.
                                context.value = null;
                                context.step = TransmisionDataStep.END_OF_DATA;
                                break;
                            }
                        }
                    }
                    break;

                case DataStorageTypeDef.DATABASE:

                    // The first call builds the list of tables to read; later calls continue with
                    // the enumerator kept in the context.
                    if (context.step == TransmisionDataStep.FIRST_DATA)
                    {

                        List<DbDataInItem> DatabaseTableEnumerator = new List<DbDataInItem>();

                        


                        // A string array names the packets to read in full. With no from.Data, the
                        // master control's where and order conditions apply to the packet
                        // from.param. Otherwise, or when no master exists, the default packet is
                        // read in full.
                        if (DatabaseTableEnumerator.Count == 0 && context.from.Data is string[])
                        {
                            foreach (string packetName in ((string[])context.from.Data))
                            {
                                DbDataInItem did;
                                did.PacketDef = m_listOfPacketsForDBReference[packetName];
                                did.WhereCondition = null;
                                did.OrderBy = null;
                                DatabaseTableEnumerator.Add(did);
                            }
                        }
                        else
                        {
                            if (context.from.Data == null)
                            {
                                if (m_controlsList != null)
                                {
                                    for (int i = 0; i < m_controlsList.Count; i++)
                                    {
                                        if (((IUserControlComponent)m_controlsList[i].Control).IsMasterDataSource)
                                        {
                                            DbDataInItem did;
                                            did.PacketDef = m_listOfPacketsForDBReference[context.from.param];
                                            did.WhereCondition = ((IUserControlComponent)m_controlsList[i].Control).GetWherConditionForDirectDataExchange();
                                            did.OrderBy = ((IUserControlComponent)m_controlsList[i].Control).GetOrderConditionForDirectDataExchange();
                                            DatabaseTableEnumerator.Add(did);
                                            break;
                                        }
                                    }
                                }
                            }

                            if (DatabaseTableEnumerator.Count == 0 && m_defaultPacketDefForExchange != null)
                            {
                                DbDataInItem did;
                                did.PacketDef = m_defaultPacketDefForExchange;
                                did.WhereCondition = null;
                                did.OrderBy = null;
                                DatabaseTableEnumerator.Add(did);
                            }
                        }

                        // With no table to read, the exchange ends.
                        if (DatabaseTableEnumerator.Count == 0)
                        {
                            context.step = TransmisionDataStep.END_OF_DATA;
                            return true;
                        }
                        
                        // processing of additional packets...
                        if (m_baseForm == null || !m_baseForm.disable_toDoAfterThis(false)) // normally true!!!  
                        {
                            for (int cnt = 0; cnt < DatabaseTableEnumerator.Count; cnt++)
                            {
                                if (DatabaseTableEnumerator[cnt].PacketDef.ToDoAfterThis != null && DatabaseTableEnumerator[cnt].PacketDef.ToDoAfterThis.Length > 0)
                                {
                                    DbDataInItem did;
                                    did.PacketDef = m_listOfPacketsForDBReference[DatabaseTableEnumerator[cnt].PacketDef.ToDoAfterThis];
                                    did.WhereCondition = null;
                                    did.OrderBy = null;

                                    bool alreadyExists = false;
                                    for (int goVerifyExists = 0; goVerifyExists < DatabaseTableEnumerator.Count; goVerifyExists++)
                                    {
                                        if (DatabaseTableEnumerator[goVerifyExists].PacketDef.PacketID == DatabaseTableEnumerator[cnt].PacketDef.ToDoAfterThis)
                                        {
                                            alreadyExists = true; break;
                                        }
                                    }

                                    if (!alreadyExists)
                                    {
                                        DatabaseTableEnumerator.Insert(cnt + 1, did);
                                        cnt = 0;
                                    }
                                }
                            }
                        }
                        // The list's enumerator is kept in the context, so the following calls
                        // continue through the same tables.
                        context.DataEnumerator = DatabaseTableEnumerator.GetEnumerator();
                    }

                    // Moves to the next table on the first call and after each table ends, then
                    // reads one row per call. Tables that give no handle or no rows are passed
                    // over.
                    while (true)
                    {
                        if (context.step == TransmisionDataStep.FIRST_DATA || context.step == TransmisionDataStep.NEXT_TYPE_OF_PACKET)
                        {
                            if (!context.DataEnumerator.MoveNext())
                            {
                                context.value = null;
                                context.step = TransmisionDataStep.END_OF_DATA;
                                return (true);
                            }
                            context.m_DbQueryHandle = m_dataBaseExchange.PrepareReadFromDB(((DbDataInItem)context.DataEnumerator.Current).PacketDef.DbTablename, ((DbDataInItem)context.DataEnumerator.Current).PacketDef, null, ((DbDataInItem)context.DataEnumerator.Current).WhereCondition, ((DbDataInItem)context.DataEnumerator.Current).OrderBy, null);
                        }

                        if (context.m_DbQueryHandle == null)
                        {
                            context.value = null;
                            context.step = TransmisionDataStep.NEXT_TYPE_OF_PACKET;
                        }
                        else
                        {
                            context.m_ExceptedTotalDataCount = m_dataBaseExchange.ExceptedTotalDataCount(context.m_DbQueryHandle);
                            context.value = m_dataBaseExchange.ReadFromDB(context.m_DbQueryHandle);

                            if (context.value == null)
                            {
                                context.step = TransmisionDataStep.NEXT_TYPE_OF_PACKET;
                            }
                            else
                            {
                                // Rows are named with the packet id, not with the table name.
                                context.value.DataCollectionName = ((DbDataInItem)context.DataEnumerator.Current).PacketDef.PacketID;

                                // For packet "D#11", the TaxiID value is read as a number and
                                // passed on one lower, so a stored 5 is passed on as 4.
                                if (context.value.DataCollectionName.Equals("D#11"))
                                {
                                    int taxiSerial = Convert.ToInt32((((context.value.Get("TaxiID").Value).ToString())));
                                    context.value.Update("TaxiID", taxiSerial - 1);
                                }

                                // Rows marked read-only are not sent to the device. The expected
                                // count is lowered for each one skipped, but never below zero.
                                if ((context.to.DataStorageType == DataStorageTypeDef.DEVICE_PROTOCOL ||
                                      context.to.DataStorageType == DataStorageTypeDef.DEVICE_PROTOCOL_AUTO) &&
                                      context.value.ReadOnly)
                                {
                                    if (context.m_ExceptedTotalDataCount > 0)
                                    {
                                        context.m_ExceptedTotalDataCount--;
                                    }
                                    continue;
                                }
                                break;
                            }
                        }
                    }


                    break;

                case DataStorageTypeDef.FSIMPEXPFile:


                    // The first call opens the first packet file that exists; if there is none,
                    // the exchange ends.
                    if (context.step == TransmisionDataStep.FIRST_DATA)
                    {
                        if (!OpenInpExpFileForRead(context))
                        {
                            context.step = TransmisionDataStep.END_OF_DATA;
                            return (true);
                        }

                    }

                    // The step stays FIRST_DATA for the first record, and the reader sets
                    // NEXT_TYPE_OF_PACKET when it goes on to the next packet's file.
                    if (!ReadDataFromFile(m_listOfPacketsForDBReference[(string)context.DataEnumerator.Current], context, context.step == TransmisionDataStep.FIRST_DATA))
                        context.step = TransmisionDataStep.END_OF_DATA;
                    

                    break;
            }
            return (true);
        }

        /// <summary>
        /// Opens, for appending, the file that to.Data maps to the current record's packet id, in
        /// the system's default encoding, and keeps the writer in the context. An existing file is
        /// extended, not replaced.
        /// </summary>
        private bool OpenInpExpFileForWrite(CommunicationContext context)
        {
            Packet pd;

                pd = m_defaultPacketDefForExchange;

            context.m_FileForFsImpExp = new StreamWriter(((Dictionary<string, string>)context.to.Data)[context.value.DataCollectionName], true, Encoding.Default);
            ((StreamWriter)context.m_FileForFsImpExp).BaseStream.Seek(0, System.IO.SeekOrigin.End);

            return true;
        }


        private bool OpenInpExpFileForRead(CommunicationContext context)
        {
            Packet pd;

                pd = m_defaultPacketDefForExchange;

            // from.Data maps each packet id to its file. An FTP_MODEL name is a pattern such as
            // "DUA17*.txt", and the first file it matches is read. Each call opens the file of
            // the next packet; false means no packet is left.
            Dictionary<string, string> files = (Dictionary<string, string>)context.from.Data;
            if (context.DataEnumerator == null)
                context.DataEnumerator = files.Keys.GetEnumerator();

            while (context.DataEnumerator.MoveNext())
            {
                string path = files[(string)context.DataEnumerator.Current];
                // Directory.GetFiles matches the file-name part as a pattern within the file's
                // directory, so a plain name matches only itself.
                string[] found = Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileName(path));
                if (found.Length > 0)
                {
                    context.m_FileForFsImpExp = new StreamReader(found[0], Encoding.Default);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts a field value to its file text. Currency is written in whole hundredths,
        /// truncated: "12.345" gives "1234", and text that does not parse as a number gives "0".
        /// Tax values write their Value, and anything else uses ToString.
        /// </summary>
        private string PacketFieldtoFSImpExpValue(PacketField packetField, object value)
        {

            double value2;
            switch (packetField.Type)
            {
                case "curr":
                    if (Double.TryParse(value.ToString(), out value2))
                        return (Math.Truncate((double)(value2 * 100))).ToString();
                    else return "0";
                case "tax":
                    return ((tax)value).Value.ToString();
                default:
                    return (value.ToString());
            }
        }
        
        /// <summary>
        /// Writes context.value in the format named by its packet's InpExp_Model; any other model
        /// writes nothing. INI_TAXI_MODEL writes the section line, when one is set, then one
        /// name=value line per field with an InpExpName. FTP_MODEL writes one line holding the
        /// collection name and every field value except "Action", each followed by ";". Example:
        /// packet "P1" with fields a=1 and b=2 gives "P1;1;2;".
        /// </summary>
        private bool WriteDataToFile(CommunicationContext context)
        {
            StreamWriter file = ((StreamWriter)context.m_FileForFsImpExp);

            // only one type of FIS_IMPORT....
            
            Packet associatedPacket;
                // The packet is looked up by the record's collection name, so records must carry a
                // known packet id.
                associatedPacket = m_listOfPacketsForDBReference[context.value.DataCollectionName];
 

            if (associatedPacket.InpExp_Model == "INI_TAXI_MODEL")
            {

                if (associatedPacket.InpExp_dataSectionName != null && associatedPacket.InpExp_dataSectionName.Length > 0)
                    file.WriteLine(associatedPacket.InpExp_dataSectionName);

                for (int loop = 0; loop < associatedPacket.PacketFields.Count; loop++)
                {
                    if (associatedPacket.PacketFields[loop].InpExpName != null)
                    {
                        file.WriteLine(string.Format("{0}={1}", associatedPacket.PacketFields[loop].InpExpName, PacketFieldtoFSImpExpValue(associatedPacket.PacketFields[loop], context.value.Get(associatedPacket.PacketFields[loop].Name).Value)));
                    }
                }
            }
            else 
                if (associatedPacket.InpExp_Model == "FTP_MODEL")
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(context.value.DataCollectionName);
                    sb.Append(";");
                    for (int loop = 0; loop < associatedPacket.PacketFields.Count; loop++)
                    {
                        if (associatedPacket.PacketFields[loop].Name != "Action")
                        {
                            sb.Append(context.value.Get(associatedPacket.PacketFields[loop].Name).Value.ToString());
                            sb.Append(";");
                        }
                    }
                    file.WriteLine(sb);
                }

            return (true);
        }

        /// <summary>
        /// Turns the currency fields of an INI_TAXI_MODEL record back from hundredths, the reverse
        /// of PacketFieldtoFSImpExpValue. For example "1234" gives "12.34".
        /// </summary>
        private bool ParseFSImpExpValue(Packet associatedPacket, CommunicationContext context)
        {
            decimal hundredths;
            foreach (PacketField packetField in associatedPacket.PacketFields)
            {
                // Fields that are not currency, are absent, or do not parse as a decimal are left
                // as read.
                if (packetField.Type == "curr" && context.value.ContainsKey(packetField.Name)
                    && Decimal.TryParse(context.value.Get(packetField.Name).Value.ToString(), out hundredths))
                {
                    context.value.Update(packetField.Name, (hundredths / 100).ToString());
                }
            }
            return (true);
        }
        /// <summary>
        /// Reads the next record, as WriteDataToFile wrote it, into context.value. At the end of a
        /// file it goes on to the next packet's file. False means no record is left.
        /// </summary>
        private bool ReadDataFromFile(Packet associatedPacket, CommunicationContext context, bool FirstRun)
        {
            // The reader opened by OpenInpExpFileForRead; it is closed here once it reaches the
            // end of its file.
            StreamReader file = ((StreamReader)context.m_FileForFsImpExp);
            DataCollection record = new DataCollection(associatedPacket.PacketID);

            // An INI_TAXI_MODEL record is the section line, when the packet has one, then one
            // line for each field with an InpExpName.
            int iniLines = 0, iniLinesRead = 0;
            // iniLines is the number of name=value lines that make up one INI record.
            foreach (PacketField packetField in associatedPacket.PacketFields)
            {
                if (packetField.InpExpName != null) iniLines++;
            }
            // Without a section name, every line may belong to the record; with one, lines count
            // only after the section line has been seen.
            bool inRecord = associatedPacket.InpExp_dataSectionName == null || associatedPacket.InpExp_dataSectionName.Length == 0;

            while (!file.EndOfStream)
            {

                string line = (file.ReadLine());

                if (associatedPacket.InpExp_Model == "INI_TAXI_MODEL")
                {
                    if (line == associatedPacket.InpExp_dataSectionName)
                    {
                        inRecord = true;
                    }
                    else if (inRecord && line.IndexOf('=') > 0)
                    {
                        // The text before the first '=' is matched against each field's
                        // InpExpName, and the rest of the line is stored under that field's Name.
                        // Every name=value line counts toward the record, whether it matched a
                        // field or not.
                        string name = line.Substring(0, line.IndexOf('='));
                        foreach (PacketField packetField in associatedPacket.PacketFields)
                        {
                            if (packetField.InpExpName == name) record.Add(packetField.Name, line.Substring(name.Length + 1));
                        }
                        // Once as many lines have been read as there are fields with an
                        // InpExpName, the record is complete and its currency values are converted
                        // back.
                        if (++iniLinesRead == iniLines)
                        {
                            context.value = record;
                            return ParseFSImpExpValue(associatedPacket, context);
                        }
                    }
                }
                else if (line.Length > 0)
                {
                    // FTP_MODEL: the collection name, then the values of every field but "Action".
                    string[] values = line.Split(';');
                    // Column 0 holds the collection name written by WriteDataToFile and is
                    // skipped. Values go to the fields in order, skipping "Action", until the line
                    // runs out. Example: "P1;1;2;" gives a="1" and b="2", and the empty piece
                    // after the last ";" is left over.
                    int column = 1;
                    foreach (PacketField packetField in associatedPacket.PacketFields)
                    {
                        if (packetField.Name != "Action" && column < values.Length) record.Add(packetField.Name, values[column++]);
                    }
                    context.value = record;
                    return (true);
                }
            }

            // At the end of this file: close it, open the next packet's file, mark a new packet
            // type, and read that file's first record using the next packet's definition.
            file.Close();
            context.value = null;
            if (!OpenInpExpFileForRead(context))
                return (false);
            context.step = TransmisionDataStep.NEXT_TYPE_OF_PACKET;
            return ReadDataFromFile(m_listOfPacketsForDBReference[(string)context.DataEnumerator.Current], context, false);
        }

        /// <summary>
        /// Writes context.value to the target named by context.to. Returns false to end the
        /// exchange early, for example when the device window is closed or a database write cannot
        /// start. When the device queue is full, it sets WAIT_FOR_TRANSMITER and returns true, and
        /// DataExchangeProcedure then calls it again with the same value.
        /// </summary>
        public bool DoDataOut(CommunicationContext context)
        {
            // Each call starts with no wait; only the device case may set one.
            context.waitFor = TransmisionDataWaitState.NO_WAIT;

            switch (context.to.DataStorageType)
            {
                case DataStorageTypeDef.CONTROL:
                    // A missing record from a real source is ignored. When the source is none or
                    // Events, a null value is still passed to the controls.
                    if (context.value == null && context.from.DataStorageType != DataStorageTypeDef.none && context.from.DataStorageType != DataStorageTypeDef.Events)
                    {
                        break;
                    }

                    if (context.value != null)
                    {
                        // A record with a rowid goes first to the master as master data. Then it
                        // goes, like every other record, to each control below, the master
                        // included.
                        if (context.value.ContainsKey("rowid") && ControlsWithMasterDataSource)
                        {
                            // Update master data set...
                            ((IUserControlComponent)m_controlsList[m_MasterDataSourceControlAtIndex].Control).SetValues(context.value, DataExchangeType.masterdata, true);
                        }
                    }

                    // Records reach the controls through SetValues, whose last argument is true
                    // only for the first record.
                    for (int i = 0; i < m_controlsList.Count; i++)
                    {
                        // Events go to each control in the list.
                        if (context.operationType == TransmisionDataOperationType.doEvent)
                        {
                            ((IUserControlComponent)m_controlsList[i].Control).OnDataExchangeEvent(context.eventToExchange, context.to.param);
                        }
                        else
                        {
                            ((IUserControlComponent)m_controlsList[i].Control).SetValues(context.value, context.exchangeType, context.step == TransmisionDataStep.FIRST_DATA);
                        }
                    }

                    break;

                case DataStorageTypeDef.UpdateMasterControl:                     
                {
                    // Only events reach the master here; records are not passed on.
                    if (context.operationType == TransmisionDataOperationType.doEvent)
                    {
                        if (m_MasterDataSourceControlAtIndex >= 0)
                        {
                            ((IUserControlComponent)m_controlsList[m_MasterDataSourceControlAtIndex].Control).OnDataExchangeEvent(context.eventToExchange, context.to.param);
                        }

                    }
                    break;
                }

                case DataStorageTypeDef.DEVICE_PROTOCOL:
                    Packet pra = null ;

                    if (context.value != null)
                    {
                        // The packet is found by the record's collection name, so the record must
                        // carry a known packet id.
                        pra = m_listOfPacketsForDBReference[context.value.DataCollectionName];
                        // Task and Action are set only when neither already holds 2 or more, and
                        // never for packet "V#01". Packets with ProgramMarker 0 get Task 1 and
                        // Action 1 when writing, and 0 and 0 otherwise. Other packets get 0 and 0
                        // when writing; otherwise they get Action 1 with Task 1, or Task 2 for
                        // "%#00".
                        if (!((context.value.ContainsKey("Task") && int.Parse(context.value.Get("Task").Value.ToString()) >= 2) ||
                            (context.value.ContainsKey("Action") && int.Parse(context.value.Get("Action").Value.ToString()) >= 2)))
                        {
                            if (pra.PacketID != "V#01")
                            {
                                if (pra.ProgramMarker == 0)
                                {
                                    if (context.operationType == TransmisionDataOperationType.doWrite)
                                    {
                                        context.value.UpdateOrAdd("Task", 1, false);
                                        context.value.UpdateOrAdd("Action", 1, false);
                                    }
                                    else
                                    {
                                        context.value.UpdateOrAdd("Task", 0, false);
                                        context.value.UpdateOrAdd("Action", 0, false);
                                    }
                                }
                                else
                                {
                                    // Data according to the specification.
                                    if (context.operationType == TransmisionDataOperationType.doWrite)
                                    {
                                        context.value.UpdateOrAdd("Task", 0, false);
                                        context.value.UpdateOrAdd("Action", 0, false);

                                    }
                                    else
                                    {
                                        if (pra.PacketID.Equals("%#00"))
                                            context.value.UpdateOrAdd("Task", 2, false);
                                        else
                                            context.value.UpdateOrAdd("Task", 1, false);

                                        context.value.UpdateOrAdd("Action", 1, false);
                                    }
                                }
                            }
                        }
                    
                        // A start packet opens each packet type. The progress window is created with
                        // the first packet sent (an earlier packet of a batch may have had no rows),
                        // and later packet types are added to it.
                        if (context.step == TransmisionDataStep.FIRST_DATA || context.step == TransmisionDataStep.NEXT_TYPE_OF_PACKET)
                        {
                            DataCollection values = new DataCollection();
                            if (context.value.ContainsKey("Options"))
                            {
                            }

                            DataCollection startPacket = null;

                            if (!Properties.Settings.Default.TaxiProtocol)
                                startPacket = BuildStartPacket(pra, null, CommunicationDir.OUT);
                            else
                                startPacket = BuildStartPacketTaxi(pra, null, CommunicationDir.OUT);

                            // Special packet types copy each field that has Flags into the start
                            // packet under the Flags name, taking the value from the record. Type
                            // 1 then drops the record, so only the start packet carries the data;
                            // type 2 sends the record as well.
                            if (pra.SpecialPacketType != null)
                            {
                                switch (pra.SpecialPacketType)
                                {
                                    case 1: // tour list
                                    
                                        for (int loop = 0; loop < pra.PacketFields.Count; loop++)
                                         {
                                             if (pra.PacketFields[loop].Flags.Length > 0)
                                             {
                                                 startPacket.UpdateOrAdd(pra.PacketFields[loop].Flags, context.value.Get(pra.PacketFields[loop].Name).Value.ToString());
                                             }
                                         }
                                        context.value = null;
                                        break;

                                    case 2: // tour write
                                    
                                        for (int loop = 0; loop < pra.PacketFields.Count; loop++)
                                        {
                                            if (pra.PacketFields[loop].Flags.Length > 0)
                                            {
                                                startPacket.UpdateOrAdd(pra.PacketFields[loop].Flags, context.value.Get(pra.PacketFields[loop].Name).Value.ToString());
                                            }
                                        }

                                        break;

                                }
                            }
                        

                            if (context.m_FormDataExchangeWithDevice == null)
                            {
                                context.m_FormDataExchangeWithDevice = new CommunicationProgressWindow(CommunicationProgressWindow.CommunicationDir.OUT, DataExchangeProcedure, context, m_listOfPacketsForDBReference, m_commMedium, m_DeviceErrorCodes, mainWindow);
                            }

                            // The start packet is queued with the count expected for this packet
                            // type.
                            context.m_FormDataExchangeWithDevice.AddStartPacket(pra.PacketDescription, startPacket, true, context.m_ExceptedTotalDataCount);
                        }

                        if (context.value != null)
                            context.value.DataCollectionName = context.value.DataCollectionName;
                    }
                    

                    // If no record has created the window yet, there is nothing to feed, and false
                    // ends the exchange.
                    if (context.m_FormDataExchangeWithDevice == null)
                    {
                        // Dialog is closed.
                        return (false);
                    }

                    // Queues the record for the device; the second argument tells the window that
                    // a new packet type starts.
                    CommunicationProgressWindow.CommunicationFeedResult cfResult_out = context.m_FormDataExchangeWithDevice.DataFeeder(context.value, context.step == TransmisionDataStep.NEXT_TYPE_OF_PACKET);
                    if (cfResult_out == CommunicationProgressWindow.CommunicationFeedResult.TRANSMISION_TERMINATED)
                    {
                        // Dialog is closed.
                        return (false);
                    }

                    // A full queue keeps the record. The step is lowered to DATA so the retry does
                    // not build a second start packet, and the wait makes DataExchangeProcedure
                    // return false until it can feed again.
                    if (cfResult_out == CommunicationProgressWindow.CommunicationFeedResult.FIFO_OVERFLOW)
                    {
                        if (context.step == TransmisionDataStep.FIRST_DATA || context.step == TransmisionDataStep.NEXT_TYPE_OF_PACKET)
                        {
                            context.step = TransmisionDataStep.DATA;
                        }

                        context.waitFor = TransmisionDataWaitState.WAIT_FOR_TRANSMITER;
                        return (true);
                    }
                    break;


                case DataStorageTypeDef.DATABASE:
                case DataStorageTypeDef.MergeFromMasterControl:
                    // A null record goes on only for doWrite, which is routed to the drop or
                    // delete branch below.
                    if (context.value == null && context.operationType != TransmisionDataOperationType.doWrite)
                    {
                        break;
                    }

                    // Read, add, update and insert store the record. The first record of each
                    // packet type opens a write handle with the insert rule that matches the
                    // operation, and later records reuse that handle.
                    if  (context.operationType == TransmisionDataOperationType.doRead || context.operationType == TransmisionDataOperationType.doAdd || context.operationType == TransmisionDataOperationType.doUpdate || context.operationType == TransmisionDataOperationType.doInsert )
                    {
                        if (context.step == TransmisionDataStep.FIRST_DATA || context.step == TransmisionDataStep.NEXT_TYPE_OF_PACKET)
                        {
                            DBDataExchange.InsertChekMode insertMode = DBDataExchange.InsertChekMode.NO_CHECK;

                            switch (context.operationType)
                            {
                                case TransmisionDataOperationType.doAdd:
                                    insertMode = DBDataExchange.InsertChekMode.ONLY_ADD_ALLOWED; break;
                                case TransmisionDataOperationType.doUpdate:
                                    insertMode = DBDataExchange.InsertChekMode.ONLY_UPDATE_ALLOWED; break;
                                case TransmisionDataOperationType.doInsert:
                                    insertMode = DBDataExchange.InsertChekMode.UPDATE_BY_ROWID; break;
                                default:
                                    insertMode = DBDataExchange.InsertChekMode.NO_CHECK; break;
                            }

                            Packet pd = null;

                            // The packet comes from the record's name, or from to.param when the
                            // record has none.
                            if (context.value.DataCollectionName != null && context.value.DataCollectionName.Length > 0)
                            {
                                pd = m_listOfPacketsForDBReference[context.value.DataCollectionName];
                            }
                            else
                            {
                                pd = m_listOfPacketsForDBReference[context.to.param];
            
                            }

                            context.m_DbQueryHandle = m_dataBaseExchange.FirstAddOrUpdateInDB(pd.DbTablename, pd, context.value, pd.SingleRowTable, insertMode);
                            // No handle: for a single-row table the record is dropped and the
                            // exchange goes on; for any other table the exchange ends.
                            if (context.m_DbQueryHandle == null)
                            {
                                context.value = null;
                                if (pd.SingleRowTable)
                                    return (true);

                                return (false);
                            }
                            else
                            {
                                // A handle carrying an error becomes an exception: the row already
                                // exists for add-only, it is missing for update-only, or there is
                                // no rowid.
                                switch (context.m_DbQueryHandle.LastError )
                                {
                                    case DBDataExchange.Errors.ONLY_ADD_ALLOWED:
                                        throw new ClassGlobalException(ClassGlobalException.ExceptionType.AlreadyExists, "");
         
                                    case DBDataExchange.Errors.ONLY_UPDATE_ALLOWED:
                                        throw new ClassGlobalException(ClassGlobalException.ExceptionType.DoesNotExists, "");
         
                                    case DBDataExchange.Errors.NO_ROW_ID:
                                        throw new Exception("Logical error: no rowid. Probability missing hiden rowid container on form with grid");

                                }
                            }
                        }
                        else
                        {
                            // A handle must have been opened by the first record of the packet
                            // type; without one, the exchange ends.
                            if (context.m_DbQueryHandle != null)
                            {
                                if (!m_dataBaseExchange.AddOrUpdateInDB(context.m_DbQueryHandle, context.value))
                                {
                                    switch (context.m_DbQueryHandle.LastError)
                                    {
                                        case DBDataExchange.Errors.ONLY_ADD_ALLOWED:
                                            throw new ClassGlobalException(ClassGlobalException.ExceptionType.AlreadyExists, "");

                                        case DBDataExchange.Errors.ONLY_UPDATE_ALLOWED:
                                            throw new ClassGlobalException(ClassGlobalException.ExceptionType.DoesNotExists, "");

                                        case DBDataExchange.Errors.NO_ROW_ID:
                                            throw new Exception("Logical error: no rowid. Probability missing hiden rowid container on form with grid");

                                    }
                                }
                            }
                            else
                            {
                                return (false);
                            }
                        }
                    }
                    else
                    {
                        // Other operations with no source drop the whole table of from.param, or
                        // of to.param when from.param is empty, and end the exchange. With a
                        // source, each record is deleted from the table of from.param.
                        if (context.from.DataStorageType == DataStorageTypeDef.none)
                        {
                                if (context.from.param.Length > 0)
                                    m_dataBaseExchange.DropWholeTableInDB(toDbTableName(context.from.param));
                                else if (context.to.param.Length > 0)
                                    m_dataBaseExchange.DropWholeTableInDB(toDbTableName(context.to.param));

                                context.step = TransmisionDataStep.END_OF_DATA;
                        }
                        else
                        {
                            if (context.value != null)
                            {
                                Packet pd = null;
                                try
                                {
                                    // A record whose name is not a known packet falls back to the
                                    // packet of to.param.
                                    pd = m_listOfPacketsForDBReference[context.value.DataCollectionName];
                                }
                                catch
                                {
                                    pd = m_listOfPacketsForDBReference[context.to.param]; // exception is handled by call
                                }

                                m_dataBaseExchange.DeleteDCinDB(toDbTableName(context.from.param), context.value, pd);
                            }
                        }
                    }

                    // A merge target also collects every record handled here in the list held by
                    // to.Data.
                    if (context.to.DataStorageType == DataStorageTypeDef.MergeFromMasterControl)
                         ((List<DataCollection>)context.to.Data).Add(context.value);

                    break;


                case DataStorageTypeDef.XMLReport:

                    // The first record of each packet type is appended with a first argument of
                    // true, and later records with false.
                    if (context.step == TransmisionDataStep.FIRST_DATA || context.step == TransmisionDataStep.NEXT_TYPE_OF_PACKET)
                    {
                        ((ReceivedPacketsToXmlConverter)context.to.Data).appendToReport(true, context.value, 1);
                    }
                    else
                    {
                        ((ReceivedPacketsToXmlConverter)context.to.Data).appendToReport(false, context.value, 1);
                    }
                    break;


                // Records are collected in the list held by to.Data.
                case DataStorageTypeDef.Events:
                    ((List<DataCollection>)context.to.Data).Add(context.value);
                    break;

                case DataStorageTypeDef.FSIMPEXPFile:
                    // Each packet type goes to its own file: the first record opens one, a new
                    // packet type closes it and opens the next, and the end of data closes the
                    // last one.
                    switch (context.step)
                    {
                        case TransmisionDataStep.FIRST_DATA:
                            OpenInpExpFileForWrite(context);
                            WriteDataToFile(context);
                            break;
                        case TransmisionDataStep.DATA:
                            WriteDataToFile(context);
                            break;
                        case TransmisionDataStep.NEXT_TYPE_OF_PACKET:
                            if (context.m_FileForFsImpExp != null)
                                ((StreamWriter)context.m_FileForFsImpExp).Close();
                            OpenInpExpFileForWrite(context);
                            WriteDataToFile(context);
                            break;
                        case TransmisionDataStep.END_OF_DATA:
                            
                            if (context.m_FileForFsImpExp != null)
                                ((StreamWriter)context.m_FileForFsImpExp).Close();
                            break;
                    }

                    break;
            }


            return (true);
        }

        /// <summary>
        /// Signature used to marshal DataExchangeProcedure onto the UI thread.
        /// </summary>
        delegate bool onDataExchangeEvent_Delegate(object c);


        /// <summary>
        /// Runs an exchange as a loop of DoDataIn and DoDataOut on one context until the exchange
        /// ends or must wait. Returns true when the exchange is over, whether it finished or was
        /// stopped by a false DoDataOut. Returns false while waiting for the device;
        /// DoDataExchange_Internal then pumps UI messages and calls again. The progress window is
        /// also given this procedure. Each call resumes from the state kept in the context.
        /// </summary>
        bool DataExchangeProcedure(object c)
        {

            CommunicationContext context = (CommunicationContext)c;


            // Calls from another thread run the procedure on the UI thread through Invoke and
            // give back its result.
            if (m_mainFormToSynchronize.Thread != System.Threading.Thread.CurrentThread)
            {
                return (bool)m_mainFormToSynchronize.Invoke(new onDataExchangeEvent_Delegate(DataExchangeProcedure), c);
            }


            // UI messages are pumped only when 100 ms or more have passed, so the windows stay
            // responsive without pumping on every record.
            int tickCount_invalidateRep = System.Environment.TickCount;
            
            while (true)
            {
                if (Math.Abs(System.Environment.TickCount - tickCount_invalidateRep) > 100)
                {                    
                    System.Windows.Forms.Application.DoEvents();
                    tickCount_invalidateRep = System.Environment.TickCount;
                }

                // A record held back by a full device queue is sent again before any new record is
                // read.
                if (context.waitFor == TransmisionDataWaitState.WAIT_FOR_TRANSMITER)
                {
                    // False from the retry ends the exchange at once, and no EOT is sent.
                    if (!DoDataOut(context))
                    {
                        return (true);
                    }

                    if (context.waitFor == TransmisionDataWaitState.WAIT_FOR_TRANSMITER)
                    {
                        return (false);
                    }

                    if (context.step == TransmisionDataStep.END_OF_DATA)
                    {
                        if (context.m_FormDataExchangeWithDevice != null)
                        {
                            context.m_FormDataExchangeWithDevice.EOT();
                        }

                        context = null;

                        return (true);
                    }
                }

                // Reads the next record, or resumes a device read that was waiting.
                DoDataIn(context);

                // The device has no data yet; return and resume on the next call.
                if (context.waitFor == TransmisionDataWaitState.WAIT_FOR_RECEIVER)
                {
                    return (false);
                }

                // With merge collections and a database or merge target, each merge collection is
                // added to the record, and the record is written once per merge, each write in its
                // own transaction. A false result or an exception rolls that write back and ends
                // the exchange.
                if (context.to.merge != null && context.value != null && (context.to.DataStorageType == DataStorageTypeDef.DATABASE || context.to.DataStorageType == DataStorageTypeDef.MergeFromMasterControl))
                {
                    for (int mergeIterator = 0; mergeIterator < context.to.merge.Length; mergeIterator++)
                    {
                        context.value.Add(context.to.merge[mergeIterator], true);

                        m_dataBaseExchange.BeginTransaction();
                        try
                        {
                            if (!DoDataOut(context))
                            {
                                m_dataBaseExchange.RollbackTransaction();
                                return (true);
                            }
                        }
                        catch (Exception ex)
                        {
                            m_dataBaseExchange.RollbackTransaction();
                            throw ex;
                        }

                        m_dataBaseExchange.CommitTransaction();
                        
                    }
                }
                else
                {
                    // False from the target ends the exchange at once.
                    if (!DoDataOut(context))
                    {
                        return (true);
                    }
                }

                // The device queue is full; return and send the same record again later.
                if (context.waitFor == TransmisionDataWaitState.WAIT_FOR_TRANSMITER)
                {
                    return (false);
                }

                // At the end of data, the device window is told EOT and the exchange is over.
                if (context.step == TransmisionDataStep.END_OF_DATA)
                {
                    if (context.m_FormDataExchangeWithDevice != null)
                    {
                        context.m_FormDataExchangeWithDevice.EOT();
                    }

                    context = null;

                    return (true);
                }


                // After the first record of a packet type, the following records are plain DATA.
                if (context.step == TransmisionDataStep.FIRST_DATA || context.step == TransmisionDataStep.NEXT_TYPE_OF_PACKET)
                {
                    context.step = TransmisionDataStep.DATA;
                }


                if (context.step == TransmisionDataStep.END_OF_DATA)
                {
                    if (context.m_FormDataExchangeWithDevice != null)
                    {
                        context.m_FormDataExchangeWithDevice.EOT();
                    }

                    return (true);
                }
                // Not allowed to disable to communicaton cycle - no 'Task'... 
                // 31.07.2013 reactivated again!!!, should fits all old code

                if (context.exchangeType == DataExchangeType.initial)
                {
                    // An initial exchange stops after its first record.
                    context.step = TransmisionDataStep.END_OF_DATA;

                    if (context.m_FormDataExchangeWithDevice != null)
                    {
                        context.m_FormDataExchangeWithDevice.EOT();
                    }
                    context = null;
                    return (true);
                }
            }
        }

        /// <summary>
        /// Public entry for every transfer, also given to the controls as a provider. Once any
        /// exchange has run, the controls are told the source and target types first. Events run at
        /// once. Other operations wait up to one second for the mutex and then up to one second for
        /// no exchange to be running, and return without doing anything if either wait fails. A
        /// nested call on the thread that holds the mutex gets the mutex again but finds the done
        /// event reset, so it gives up after a second.
        /// </summary>
        public void DoDataExchange(object sender, DataExchangeIO from, DataExchangeIO to, DataExchangeType exchangeType, TransmisionDataOperationType operationType)
        {

            
            if (m_controlsList != null)
            {
                for (int i = 0; i < m_controlsList.Count; i++)
                {
                    if (m_controlsList[i].Control is IUserControlComponent && m_CommunicationContext != null)
                    {
                        ((IUserControlComponent)m_controlsList[i].Control).OnDataExchangeEventEx(sender, from.DataStorageType, to.DataStorageType);
                    }
                }
            }


            if (operationType == TransmisionDataOperationType.doEvent)
            {
                DoDataExchange_Internal(sender, from, to, exchangeType, operationType);
            }
            else
            { 
                // Lock mutex for for writing ...
                if (!m_DataExchangeMutex.WaitOne(1000))
                {
                    return;
                }

                if (!m_ExchangeDoneEvent.WaitOne(1000))
                {
                    m_DataExchangeMutex.ReleaseMutex();
                    return;
                }

               // The event is reset before the work and set again in finally, so an exception
               // still lets the next exchange start.
               m_ExchangeDoneEvent.Reset();

               try
               {
                   DoDataExchange_Internal(sender, from, to, exchangeType, operationType);
               }
               finally
               {
                   // Uvolni - zpristupni ExchangeVolatileResourceEvent
                   m_ExchangeDoneEvent.Set();
                   m_DataExchangeMutex.ReleaseMutex();
               }
            }
        }

        /// <summary>
        /// Runs one exchange to its end on the calling thread. DATABASE_NO_FOLLOW is a database
        /// target whose controls are not told the result afterwards. Source and target must differ,
        /// and controls cannot be the target of doWrite. Empty params take the form's packet id, a
        /// new context replaces the previous one, and DataExchangeProcedure is called, with UI
        /// messages pumped between calls, until it returns true.
        /// </summary>
        private void DoDataExchange_Internal(object sender, DataExchangeIO from, DataExchangeIO to, DataExchangeType exchangeType, TransmisionDataOperationType operationType)
        {


            bool isCheckCheckNoFollow = false;
            if (to.DataStorageType == DataStorageTypeDef.DATABASE_NO_FOLLOW)
            {
                isCheckCheckNoFollow = true;
                to.DataStorageType = DataStorageTypeDef.DATABASE;
            }


            if (m_CommunicationContext != null)
            {
                m_CommunicationContext = null;
            }

            if (from.DataStorageType == to.DataStorageType) throw new Exception("This transmision type is not supported");
            if (operationType == TransmisionDataOperationType.doWrite && to.DataStorageType == DataStorageTypeDef.CONTROL) throw new Exception("This transmision type is not supported");

            if (from.param.Length == 0) from.param = m_defaultPacketId;
            if (to.param.Length == 0) to.param = m_defaultPacketId;

            m_CommunicationContext = new CommunicationContext(sender, from, to, exchangeType, operationType);
            if (from.DataStorageType != DataStorageTypeDef.none && m_CommunicationContext.step != ControlsDataExchange.TransmisionDataStep.FIRST_DATA)
            {
                if (m_CommunicationContext.value == null)
                    m_CommunicationContext.step = ControlsDataExchange.TransmisionDataStep.END_OF_DATA;
            }

            while (!DataExchangeProcedure(m_CommunicationContext))
            {
                System.Windows.Forms.Application.DoEvents();
            }

            // After a database target has been filled, each control hears dataEnd when the data
            // came from the device, and dataNotAvailable for any other source.
            if (!isCheckCheckNoFollow)
            {
                if (to.DataStorageType == DataStorageTypeDef.DATABASE)
                {
                    if (m_controlsList != null) // treatment for "if table has no rows ..." should stay used for db manager so it is desided to let it unchanged....
                    {
                        for (int i = 0; i < m_controlsList.Count; i++)
                        {
                            if (from.DataStorageType == DataStorageTypeDef.DEVICE_PROTOCOL || from.DataStorageType == DataStorageTypeDef.DEVICE_PROTOCOL_AUTO)
                                ((IUserControlComponent)m_controlsList[i].Control).OnDataExchangeEvent(DataExchangeEvents.dataEnd, null);
                            else
                                ((IUserControlComponent)m_controlsList[i].Control).OnDataExchangeEvent(DataExchangeEvents.dataNotAvailable, null); // old value ... returning from file dialog .. workaround ...
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles Escape, Return and Insert for a form with a master control, sending
        /// insertCancel, insertOk or addNew to the master. Insert then focuses the visible control
        /// with the lowest TabIndex. Example: visible controls at indexes 0 and 2 with TabIndex 5
        /// and 3 give index 2.
        /// </summary>
        public void OnGlobalKey(Key key)
        {
            if (key != Key.Escape && key != Key.Return && key != Key.Insert)
                return;

            if (ControlsWithMasterDataSource)
            {
                if (key == Key.Escape)
                    ((IUserControlComponent)m_controlsList[m_MasterDataSourceControlAtIndex].Control).OnDataExchangeEvent(DataExchangeEvents.insertCancel, null);
                else
                    if (key == Key.Return)
                        ((IUserControlComponent)m_controlsList[m_MasterDataSourceControlAtIndex].Control).OnDataExchangeEvent(DataExchangeEvents.insertOk, null);
                    else
                        if (key == Key.Insert)
                        { 
                            ((IUserControlComponent)m_controlsList[m_MasterDataSourceControlAtIndex].Control).OnDataExchangeEvent(DataExchangeEvents.addNew, null);

                            int counter = 0;
                            // Keys are list indexes, counted over all controls so that they stay
                            // valid for m_controlsList; values are the TabIndex of the visible
                            // controls.
                            Dictionary<int, int> Availablecontrols = new Dictionary<int, int>();
                            foreach (ControlInformation p in m_controlsList)
                            {
                                if (p.Control.Visible)
                                {
                                    Availablecontrols.Add(counter, p.Control.TabIndex);
                                }
                                counter++;
                            }

                            var MinV = Availablecontrols.Values.Min();
                            int index = Availablecontrols.FirstOrDefault(x => x.Value == MinV).Key;

                            m_controlsList[index].Control.Focus();
                            m_controlsList[index].Control.Select();
                        }
            }
        }

        /// <summary>
        /// State of one running exchange, passed between DataExchangeProcedure, DoDataIn, DoDataOut
        /// and the device progress window, so that the exchange can stop on a wait and later resume
        /// where it was.
        /// </summary>
        public class CommunicationContext
        {
            public  DataExchangeEvents eventToExchange;
            /// <summary>
            /// Current record, moved from source to target; null when the source gives nothing.
            /// </summary>
            public DataCollection value         = null;
            /// <summary>
            /// Position in the array of an Events source.
            /// </summary>
            public int            currentItem   = 0;
            public TransmisionDataStep step = TransmisionDataStep.FIRST_DATA;
            public TransmisionDataWaitState waitFor = TransmisionDataWaitState.NO_WAIT;
            /// <summary>
            /// Expected record count for the current packet type, given to the progress window; -1
            /// when unknown.
            /// </summary>
            public int m_ExceptedTotalDataCount = -1;
            public DataExchangeIO from;
            public DataExchangeIO to;
            public TransmisionDataOperationType operationType;
            public DataExchangeType exchangeType;
            /// <summary>
            /// Device window, created with the first device request or record and told EOT at the
            /// end.
            /// </summary>
            public CommunicationProgressWindow m_FormDataExchangeWithDevice = null;
            /// <summary>
            /// Database handle for the current table: a read handle for a database source, a write
            /// handle for a database target.
            /// </summary>
            public DBDataExchange.DataHandle m_DbQueryHandle = null;

            /// <summary>
            /// Packet groups read from the controls for a control source.
            /// </summary>
            public Dictionary<string, DataCollectionWithInfo> valuesByPackets = null;
            /// <summary>
            /// Position over the packets or tables of the source: group keys, device packet names,
            /// DbDataInItem entries or file entries, depending on the source type.
            /// </summary>
            public IEnumerator DataEnumerator = null;

            /// <summary>
            /// Device packets to request, each with its start input and expected count.
            /// </summary>
            public Dictionary<string, DataCollectionWithInfo> startPacketsForInProcess = null;

            object sender;

            /// <summary>
            /// Collection name of the previous record, used to detect a change of packet type.
            /// </summary>
            public string prevDataCollectionName = "";
            /// <summary>
            /// Set in DEVICE_PROTOCOL_AUTO mode when the current packet is to be requested again
            /// once its data ends.
            /// </summary>
            public bool reReadOnDataEnd = false;

            /// <summary>
            /// StreamWriter or StreamReader of the import/export file being processed.
            /// </summary>
            public object m_FileForFsImpExp;

            public CommunicationContext (object sender, DataExchangeIO from, DataExchangeIO to, DataExchangeType exchangeType, TransmisionDataOperationType operationType)
            {
                this.sender         = sender;
                this.from            = from;
                this.to         = to;
                this.exchangeType   = exchangeType;
                this.operationType  = operationType;
            }
        }

        /// <summary>
        /// Steps of an exchange: FIRST_DATA for the first record, DATA for later ones,
        /// NEXT_TYPE_OF_PACKET when a record starts a new packet type, and END_OF_DATA when nothing
        /// is left. Targets use FIRST_DATA and NEXT_TYPE_OF_PACKET to open a handle, start packet
        /// or file for the packet type.
        /// </summary>
        public enum TransmisionDataStep
        {
            FIRST_DATA = 0,
            DATA,
            END_OF_DATA,
            NEXT_TYPE_OF_PACKET,
        }
        /// <summary>
        /// Reason an exchange paused: WAIT_FOR_RECEIVER while the device has not yet delivered
        /// data, WAIT_FOR_TRANSMITER when the device queue was full and the current record must be
        /// sent again.
        /// </summary>
        public enum TransmisionDataWaitState
        {
            NO_WAIT = 0,
            WAIT_FOR_RECEIVER,
            WAIT_FOR_TRANSMITER,
        }

        /// <summary>
        /// One table to read for a database source: the packet, plus where and order conditions,
        /// which are null when none apply.
        /// </summary>
        public struct DbDataInItem
        {
            public Packet PacketDef;
            public  string WhereCondition;
            public string OrderBy;
        }
       
 
        /// <summary>
        /// Writes the device defaults for a packet into its table, unless the table already has
        /// valid data. Defaults are found by the packet id with every "#" removed, so "V#01" uses
        /// the key "V01". Fixed rows are written as given, and each auto-item template is written
        /// AutoItemsCount times.
        /// </summary>
        public void FillDefaultTableWithDefaultsIfNeed(Dictionary<string, DefaultDataForDeviceDef> defaultValue, Packet packetForFill)
        {
            if (defaultValue == null)
                return;

            bool changedData = false;

            if (packetForFill == null) return;

            if (m_dataBaseExchange.GetDataTableState(packetForFill.DbTablename, packetForFill).state == DBDataExchange.DataTableState.HAVE_VALID_DATA ) return;

            // add default where missing... 

            string packetType = (packetForFill.PacketID.Replace("#", ""));
            // Packets with no default entry are left as they are.
            if (defaultValue.ContainsKey(packetType))
            {
                DBDataExchange.DataHandle dh = null;
                DefaultDataForDeviceDef ddfdd = defaultValue[packetType];
 
                if (ddfdd.DefaultFieldsValues != null)
                {
                    foreach (DataCollection dc in ddfdd.DefaultFieldsValues)
                    {
                        changedData = true;

                        // The first row opens the write handle with no insert check; later rows,
                        // fixed or auto, reuse it.
                        if (dh == null)
                        {
                            dh = m_dataBaseExchange.FirstAddOrUpdateInDB(packetForFill.DbTablename, packetForFill, dc, false, DBDataExchange.InsertChekMode.NO_CHECK);
                        }
                        else
                        {
                            m_dataBaseExchange.AddOrUpdateInDB(dh, dc);
                        }
                    }
                }

                if (ddfdd.DefaultAutoItemFieldsValues != null)
                {
                    foreach (DataCollection dc in ddfdd.DefaultAutoItemFieldsValues)
                    {
                        changedData = true;

                        // Each auto-item row gets its position as two parameters, counted from 0
                        // and from 1: with AutoItemsCount 3, the clones get ("0","1"), ("1","2")
                        // and ("2","3").
                        for (int ac = 0; ac < ddfdd.AutoItemsCount; ac++)
                        {
                            DataCollection dc2 = dc.Clone();
                            dc2.ParametrizationValues = new string[] { ac.ToString(), (ac+1).ToString() }; //has been introduced ac+1 ... to be able to use in db item template definition '#A2' and counter items index values started from 1... everytging works fine -  now... (was 0).

                            if (dh == null)
                            {
                                dh = m_dataBaseExchange.FirstAddOrUpdateInDB(packetForFill.DbTablename, packetForFill, dc2, false, DBDataExchange.InsertChekMode.NO_CHECK);
                            }
                            else
                            {
                                m_dataBaseExchange.AddOrUpdateInDB(dh, dc2);
                            }
                        }

                    }
                }

                // Sending master data event...
                if (changedData)
                {
                    // When any default list held entries, the master control, if there is one,
                    // hears dataNotAvailable.
                    if (m_MasterDataSourceControlAtIndex >= 0)
                    {
                        ((IUserControlComponent)m_controlsList[m_MasterDataSourceControlAtIndex].Control).OnDataExchangeEvent(DataExchangeEvents.dataNotAvailable, null);
                    }
                }
            }
        }

    }
}
