/*
 * Holds a key code, a key type and a string for an EAN or function code, all set once in the
 * constructor and exposed through get-only properties.
 */
namespace ComponentsLib
{
    internal class KeyEANFunctionTriplet
    {
        private int keyCode;
        private int keyType;
        private string eanOrFunctionCode;

        /// <summary>
        /// Values are stored unchecked; a null string is kept as is.
        /// </summary>
        public KeyEANFunctionTriplet(int keyCode, int keyType, string eanOrFunctCode)
        {
            this.keyCode = keyCode;
            this.keyType = keyType;
            eanOrFunctionCode = eanOrFunctCode;
        }

        public int KeyCode
        {
            get
            {
                return keyCode;
            }
        }

        public int KeyType
        {
            get
            {
                return keyType;
            }
        }

        public string EanOrFunctionCode
        {
            get
            {
                return eanOrFunctionCode;
            }
        }
    }
}
