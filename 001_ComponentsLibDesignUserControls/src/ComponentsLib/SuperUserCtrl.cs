using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TypesLib;

namespace ComponentsLib
{
    /// <summary>
    /// Base of every device form control. A control that overrides nothing takes no part in the
    /// exchange: GetValues gives null and SetValues accepts anything.
    /// </summary>
    public class SuperUserCtrl : UserControl, IUserControlComponent
    {
        protected string xmlName;
        protected GlobalDbDataAccess dbaCallback = null;
        protected CallCallback multicastCallback = null;

        public SuperUserCtrl()
        {
        }

        [Category("GeneralProperties")]
        [Description("Name of the packet field the control shows")]
        public string ConnectionWithField { get; set; }

        [Category("GeneralProperties")]
        public string Description { get; set; }

        [Category("GeneralProperties")]
        public bool ExcludeWhenSending { get; set; }

        [Category("GeneralProperties")]
        public bool InDesignMode { get; set; }

        [Category("GeneralProperties")]
        public bool IsMasterDataSource { get; set; }

        [Category("GeneralProperties")]
        public object PacketsForDataExchange { get; set; }

        [Category("GeneralProperties")]
        public object PropertiesObject { get; set; }

        /// <summary>
        /// Left edge of the control in its parent.
        /// </summary>
        [Category("GeneralProperties")]
        public int X
        {
            get { return Left; }
            set { Left = value; }
        }

        /// <summary>
        /// Top edge of the control in its parent.
        /// </summary>
        [Category("GeneralProperties")]
        public int Y
        {
            get { return Top; }
            set { Top = value; }
        }

        public virtual void SetGlobalProviders(GlobalDbDataAccess dbaCallback, CallCallback multicastCallback, StoreValueInConfigDB storeValueInConfigDB, GetValueFromConfigDB getValueFromConfigDB)
        {
            this.dbaCallback = dbaCallback;
            this.multicastCallback = multicastCallback;
        }

        public virtual void Init(string packetIdOrTableName)
        {
        }

        public virtual int GetExceptedDataCount(DataExchangeType exchangeType)
        {
            return -1;
        }

        public virtual DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
            return null;
        }

        public virtual bool SetValues(DataCollection values, DataExchangeType exchangeType, bool firstWrite)
        {
            return true;
        }

        public virtual bool ShouldPerformDropTable()
        {
            return false;
        }

        public virtual void DeleteAllClicked()
        {
        }

        public virtual List<string> getPacketIDSequence()
        {
            return null;
        }

        public virtual void SetVisible(bool visible)
        {
            Visible = visible;
        }

        public virtual string GetWherConditionForDirectDataExchange()
        {
            return null;
        }

        public virtual string GetOrderConditionForDirectDataExchange()
        {
            return null;
        }

        public virtual void OnDataExchangeEvent(DataExchangeEvents dataExchangeEvent, string param)
        {
        }

        public virtual void OnDataExchangeEventEx(object sender, DataStorageTypeDef from, DataStorageTypeDef to)
        {
        }
    }
}
