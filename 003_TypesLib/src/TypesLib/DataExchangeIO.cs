/*
 * Bundles a storage-type tag, an untyped payload and a text parameter, with an optional array of
 * DataCollection objects to merge.
 */
namespace TypesLib {
    // custom objects for exchange data between returning output method and traking out method.
   public struct DataExchangeIO {
       public DataStorageTypeDef DataStorageType;
       public object Data;
       public string param;

       public DataCollection[] merge;

       public DataExchangeIO(DataStorageTypeDef DataStorageType, object Data, string param) {
           this.DataStorageType = DataStorageType;
           this.Data = Data;
           this.param = param;
           // The three-argument form sets merge to null, so readers must treat null as no merge
           // data given.
           merge = null;
       }
       public DataExchangeIO(DataStorageTypeDef DataStorageType, object Data, string param, DataCollection[] merge)
       {
           this.DataStorageType = DataStorageType;
           this.Data = Data;
           this.param = param;
           this.merge = merge;
       }
   }
}
