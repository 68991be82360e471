using System;
using System.Linq;


namespace TypesLib
{
    /// <summary>
    /// A default instance holds a null handleObject, so an unset handle is not an error at the type
    /// level.
    /// </summary>
    public struct DbDataCallbackHandle
    {
        public Object handleObject;
    }
    public delegate void CallCallback(Object sender, DataExchangeIO from, DataExchangeIO to, DataExchangeType exchangeType, TransmisionDataOperationType operationType);
    /// <summary>
    /// The handle is passed by ref, so the callee can replace handleObject and the caller keeps the
    /// new value for later calls with the same handle.
    /// </summary>
    public delegate DataCollection GlobalDbDataAccess(ref DbDataCallbackHandle dbDataCallbackHandle, String TableName, String[] Columns, String SelectCondition, Boolean GetFirst, String orderBy, String groupBy);

    public delegate ValidateResult isValidDelegate();
    public delegate void isKindPayFormNoDelegate();

    /// <summary>
    /// Category, scope, caller name and value name together name one stored value; the get call
    /// takes the same four keys, without the value.
    /// </summary>
    public delegate void StoreValueInConfigDB(String callerName, ValueStoredInDb_Category category, ValueStoredInDb_Scope scope, String valueName, String value);
    public delegate String GetValueFromConfigDB(String callerName, ValueStoredInDb_Category category, ValueStoredInDb_Scope scope, String valueName);
    public enum ValueStoredInDb_Category
    {
        DefaultFieldValue,
        // name used by ControlsDataExchange and DBDataExchange
        COMMON = DefaultFieldValue
    };

    public enum ValueStoredInDb_Scope
    {
        Global,
        Form,
        Control,
        // names used by ControlsDataExchange
        Default = Global,
        PerPacket = Form,
        PerOcurrence = Control
    };
    /// <summary>
    /// This enumeration hold data exchange IO places in the 4 layers
    /// </summary>
    public enum DataStorageTypeDef
    {
        /// <summary>
        /// NULL is the zero member, so an unassigned field of this type reads as NULL rather than a
        /// real storage place.
        /// </summary>
        NULL,
        DATABASE,
        DEVICE,
        CONTROLS,
        PARAM,
        CONTROLS_EXCLUDING_MASTERDATASOURCER,
        TO_REAPORT_IN_PARAM,
        TO_MASTERDATASOURCE,
        TO_DATABASE_AND_PARAMS,
        DATABASE_WITHOUT_NOTIFICATION,
        DEVICE_UNTIL_ANY_DATA,
        FILE_SYSTEM,
        // names of other versions of the controls
        Config,
        Db,
        stdUint32,
        stdNone,
        // names used by ControlsDataExchange
        none = NULL,
        DEVICE_PROTOCOL = DEVICE,
        CONTROL = CONTROLS,
        Events = PARAM,
        MasterControlData = CONTROLS_EXCLUDING_MASTERDATASOURCER,
        XMLReport = TO_REAPORT_IN_PARAM,
        UpdateMasterControl = TO_MASTERDATASOURCE,
        MergeFromMasterControl = TO_DATABASE_AND_PARAMS,
        DATABASE_NO_FOLLOW = DATABASE_WITHOUT_NOTIFICATION,
        DEVICE_PROTOCOL_AUTO = DEVICE_UNTIL_ANY_DATA,
        FSIMPEXPFile = FILE_SYSTEM,
        // names used by MainWindow
        BD_STORAGE = NULL,
        CONTROLS_STORAGE = DATABASE,
        TEMPORARY_IN_CONTROLS_STORAGE = DEVICE,
        NO_DATA = CONTROLS,
        OPERATORS_RAPORT = TO_REAPORT_IN_PARAM,
        CONTROLS_CRITERIA_SINGLE_PERIOD = DEVICE_UNTIL_ANY_DATA,
        FS_STORAGE = FILE_SYSTEM
    }

    /// <summary>
    /// This enumeration hold valid response on isValid function
    /// </summary>
    public enum ValidateResult
    {
        /// <summary>
        /// NONE is the zero member, so a default ValidateResult means no result was given, not OK.
        /// </summary>
        NONE,
        OK,
        WARNING,
        ERROR
    }

    /// <summary>
    /// This enumeration hold possibly states of Data exchange communication
    /// if user component is master data source or slave data source
    /// </summary>
    public enum CommunicationDir
    {
        IN,
        OUT
    };
    /// <summary>
    /// This enumeration hold source of specific data
    /// Used on Data validation, when is validation was requested by 
    /// state machine or by user - special                        
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// DATA_SOURCE_NONE is the zero member and is therefore the default of any uninitialised
        /// DataSource.
        /// </summary>
        DATA_SOURCE_NONE,
        DATA_SOURCE_DB_SINGLE,
        DATA_SOURCE_DB_MULTIPLE,
        DATA_SOURCE_FISCAL_DEVICE_SINGLE,
        DATA_SOURCE_FISCAL_DEVICE_MULTIPLE,
        DATA_SOURCE_OTHER_USERCOMPOENT_MULTICAST,      
        DATA_SOURCE_FOR_START_PACKET,
        DATA_SOURCE_FOR_SINGLE_DELETE,
        DATA_SOURCE_FOR_MULTIPLE_DELETE,
        DATA_SOURCE_FOR_DELETE_IN_DB,
        DATA_SOURCE_DEFAULT_VALUES,
        DATA_SOURCE_FISCAL_DEVICE_SELECTED        
    };

    /// <summary>
    /// This enumeration hold the name of TransnDataBase 
    /// events, there are exchange data event
    /// </summary>
    public enum DataExchangeEvents
    {
        START_EDITING,
        DB_WAS_UPDATED,
        DB_WAS_UPDATED_FROM_DEVICE,
        ABORT_CURRENT_EDITING_IN_GRID,
        SAVE_CURRENT_EDITING_IN_GRID,
        INSERT_NEW,
        REMOVE_SELECTED_ROW,
        // name of other versions of the controls
        deeValueChanged,
        // names used by ControlsDataExchange
        dataNotAvailable = DB_WAS_UPDATED,
        dataEnd = DB_WAS_UPDATED_FROM_DEVICE,
        insertCancel = ABORT_CURRENT_EDITING_IN_GRID,
        insertOk = SAVE_CURRENT_EDITING_IN_GRID,
        addNew = INSERT_NEW
    }

    /// <summary>
    /// This enumeration hold possibly callback operation
    /// in service and in ComDeviceControllerBase class
    /// REQUEST_Direct_Multicast - if data was in Time DB
    /// and must be send to in CommControllerClient immediatelly calculated or 
    /// any other requests when data ready to create transport packet
    /// and want to request standalone data to other CommControllerClients
    /// - dont update TransDB
    /// REQUEST_Update - if happens in user component
    /// REQUEST_Delete - if happens in user component
    /// REQUEST_Insert - if happens in user component
    /// </summary>
    public enum CallbackRequestType
    {
        /// <summary>
        /// Members have implicit values in declaration order, so inserting or reordering members
        /// changes the numbers of every later member wherever these are cast to int.
        /// </summary>
        DIRECT_MULTICAST,        
        UPDATE_IN_DB,
        DELETE_FROM_DB,
        ADD_TO_DB,
        PREPARE_TO_ADD_NEW,
        REMOVE_SELECTED_FROM_DEVICE,
        ADD_SELECTED_TO_DEVICE
                
    }
   
    /// <summary>
    /// This enumeration hold possible communication operation types
    /// Is used by DataTransport element thet information about requested operation
    /// where data must be stored after it is received on some state machine layer
    /// and how send on the next layer, used by APPLICATION_CONFIGURATION class
    /// </summary>
    public enum TransmisionDataOperationType
    {
        ADD_OR_UPDATE,
        DELETE,
        EVENT,
        ADD,
        UPDATE,
        UPDATE_BY_ROWID,
        // names of other versions of the controls
        Insert,
        odtEditRequest,
        // names used by ControlsDataExchange
        doRead = ADD_OR_UPDATE,
        doWrite = DELETE,
        doEvent = EVENT,
        doAdd = ADD,
        doUpdate = UPDATE,
        doInsert = UPDATE_BY_ROWID,
        // names used by MainWindow
        NO_OPERATION = ADD_OR_UPDATE,
        DROP_TABLE_CREATE = DELETE
    }

    
    /// <summary>
    /// This enumeration hold possible data exchange communication type
    /// Is used by DataTransport element thet information about requested operation
    /// where data must be stored after it is received on some state machine layer
    /// and how send on the next layer, used by APPLICATION_CONFIGURATION class
    /// </summary>
    public enum DataExchangeType
    {
        /// <summary>
        /// SINGLE is the zero member and is the default exchange type when none is set.
        /// </summary>
        SINGLE,
        SELECTED,        
        MULTIPLE,
        FOR_START,
        SET_DEFAULT,
        MULTIPLE_EDIT_START,
        SET_EMPTY,
        /// <summary>
        /// These two names repeat members of DataSource, but the types are separate enums with
        /// different numbers, so values must not be cast from one to the other.
        /// </summary>
        DATA_SOURCE_FOR_SINGLE_DELETE,
        DATA_SOURCE_FOR_MULTIPLE_DELETE,
        ROWID,
        // names of other versions of the controls
        ClearAllDiscounts,
        Configinit,
        DATA_EXCHANGE_ONLINE_START,
        DELETE_ALL,
        DELETE_DATAGRIDROW,
        DELETE_ONE,
        DeleteAll,
        DeleteDiscounts,
        DeletePluById,
        FacordDataSet,
        FromUIToStorage,
        OFP_Graphic_Logo,
        OFP_Graphic_Logo_No_Stop,
        OpenElzabIIIUpgrade,
        READ,
        READ_FROM_FILE,
        Read,
        Read_OverwriteMode,
        ReadConfig,
        ReadableSchema,
        SET_ONLY,
        Schema,
        SendForUI,
        ShutdownWrite,
        SoftwareProfile,
        UpdateConfig,
        WRITE_TO_DEVICE,
        detErrorMessages,
        detMultimodeEdit,
        detNone,
        detSynonymSelector,
        // names used by ControlsDataExchange
        normal = MULTIPLE,
        initial = SINGLE,
        masterdata = ROWID,
        complete = FOR_START,
        // names used by MainWindow
        DATA_BASE = MULTIPLE,
        CONTROLS = SINGLE
    };    
}
