using System.Collections.Generic;
using TypesLib;

namespace ComponentsLib
{
    /// <summary>
    /// What ControlsDataExchange asks of every control it hosts: the control's place in the
    /// exchange, its data in both directions, and the events of the exchange.
    /// </summary>
    public interface IUserControlComponent
    {
        string Name { get; }
        bool IsMasterDataSource { get; }
        bool ExcludeWhenSending { get; }

        void SetGlobalProviders(GlobalDbDataAccess dbaCallback, CallCallback multicastCallback, StoreValueInConfigDB storeValueInConfigDB, GetValueFromConfigDB getValueFromConfigDB);
        /// <summary>
        /// Gets the packet id, or for the master data source its table name ("" when the form has
        /// no default packet).
        /// </summary>
        void Init(string packetIdOrTableName);
        /// <summary>
        /// -1 when the count is not known.
        /// </summary>
        int GetExceptedDataCount(DataExchangeType exchangeType);
        DataCollection GetValues(DataExchangeType exchangeType, bool firstRead);
        bool SetValues(DataCollection values, DataExchangeType exchangeType, bool firstWrite);
        List<string> getPacketIDSequence();
        string GetWherConditionForDirectDataExchange();
        string GetOrderConditionForDirectDataExchange();
        void OnDataExchangeEvent(DataExchangeEvents dataExchangeEvent, string param);
        void OnDataExchangeEventEx(object sender, DataStorageTypeDef from, DataStorageTypeDef to);
    }
}
