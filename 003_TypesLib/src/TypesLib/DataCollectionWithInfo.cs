/*
 * Pairs a DataCollection with an expected data count.
 */
namespace TypesLib {
    public struct DataCollectionWithInfo {
        public DataCollection Data;
        public int ExceptedDataCountOfThis;

        public DataCollectionWithInfo(DataCollection data, int exceptedDataCountOfThis) {
            this.Data = data;
            this.ExceptedDataCountOfThis = exceptedDataCountOfThis;
        }
        /// <summary>
        /// As a struct method, it changes only the copy it is called on.
        /// </summary>
        public void SetExceptedDataCountOfThis(int exceptedDataCountOfThis) {
            this.ExceptedDataCountOfThis = exceptedDataCountOfThis;
        }
    }
}
