/*
 * Keeps process-wide application state as public static fields: the UI language, the selected
 * device's file names and limits, protocol switches, and default names of configuration and data
 * files. None of the fields is readonly or const, so any code can reassign them and every reader
 * sees the latest assignment, with no locking. The constructor is empty and all members are
 * static, so instances carry no state.
 */
using System.Collections.Generic;
using System.Globalization;

namespace TypesLib
{
    /// <summary>
    /// Global application settings
    /// </summary>
    public class GlobalSettings
    {
        public GlobalSettings()
        {

        }

        /// <summary>
        /// Captured once, when the class's static fields are initialised, from the current
        /// culture's two-letter ISO code; later culture changes do not update it.
        /// </summary>
        public static string language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        public static string selectedDeviceName="";
        public static string selectedDeviceOptionsConfigFilename = "";
        public static string selectedDeviceKeyboardFilename = "";            
        public static string advTxtFilename = "AdvTexts.xml";            
        public static string advTxtFilenameOld = "AdvTexts_Old.xml";            
        public static string selectedDeviceNotActiveRightsIndices = "";            
        public static string selectedDeviceNotActiveKeyFunctionsIndices = "";
        /// <summary>
        /// Counts for the selected device are held as numeric strings defaulting to "0", so readers
        /// must parse them before use.
        /// </summary>
        public static string selectedDeviceNumberOfUsers = "0";
        public static string selectedDeviceNumberOfDepartments = "0";
        public static string selectedDeviceNumberOfDiscounts_Markups = "0";
        public static string selectedDeviceNumberOfRoles = "0";
        public static string selectedDeviceNumberOfArticleDescriptions = "0";
        public static string packetId = "";
        /// <summary>
        /// Logo dimensions, like the line length below, are integers that start at 0.
        /// </summary>
        public static int selectedDeviceGraphicLogoHeight = 0;
        public static int selectedDeviceGraphicLogoWidth = 0;
        public static string selectedDeviceRoleRightsFile = "";
        public static bool isValue=true;

        public static bool isTaxiService = false;
        public static bool isEditTextBox = false;
        public static bool isOnlineDevice = false;

        public static string advertType = "";
        public static string advGraphicFilename = "AdvGraph.xml";  
        public static string appVersion = "";
        public static string formName = "";
        public static bool ReadFromTaxi = false;
        public static int startReadCount = 0;
        
        public static bool REQ_SYN = false;
        public static bool TXE_PROTOCOL = false;
        public static string TXE_PORT = "";
        public static bool isTxeCriteriumActive = false;

        public static int selectedDeviceLineLength = 0;
        /// <summary>
        /// Two separate header line counts start at 6 and 8; which one applies is left to the code
        /// reading these fields.
        /// </summary>
        public static int selectedDeviceHeaderLineCount = 6;
        public static int selectedDeviceHeaderLineCountOnline = 8;
        public static int selectedDeviceNumberOfHaloItems = 15;
        /// <summary>
        /// These names carry no directory; the folder names FOLDER_OF_CONFIG_FILES, DATA_FOLDER and
        /// DEV_IMAGES_FOLDER are kept in separate fields.
        /// </summary>
        public static string defaultDBlocationAndName = "test.db";
        public static string DEFAULT_OPTIONS_UC_FILENAME = "defaultOptionsUCConfig.xml";     
        public static string FOLDER_OF_CONFIG_FILES = "configuration";
        
        public static string customMenuFunctionsFilename = "customMenuItems.xml";
   
        public static string functionsFilenameSoleoLanE = "keyFunctionsSoleoLanE.xml";
        public static string functionsFilenameTaxiE = "keyFunctionsTaxiE.xml";
        public static string functionsFilenameVegaTaxiE2 = "keyFunctionsVegaTaxiE2.xml";
        public static string functionsFilenameVegaOnline = "keyFunctionsVegaOnline.xml";
        public static string functionsFilenameSento2 = "keyFunctionsSentoLan2.xml";
        public static string functionsFilenameSentoOnline = "keyFunctionsSentoLanOnline.xml";
        public static string functionsFilename = "keyFunctions.xml";
        public static string functionsFilenameSento = "keyFunctionsSento.xml";
                

        public static string XML_PACKETS_FILENAME = "packetDefinitions.xml";

        public static string XML_FORMS_FILENAME = "Forms.xml";
        public static string MENU_XML_FILENAME = "MenuConfig_VEGA.xml";

        /// <summary>
        /// COLLAPSED and EXPANDED are mutable string fields rather than constants, so, like the
        /// rest, they can be reassigned at run time.
        /// </summary>
        public static string COLLAPSED = "COLLAPSED";
        public static string EXPANDED = "EXPANDED";

        public static string DEV_IMAGES_FOLDER = "deviceImages";
        public static string DATA_FOLDER = "data";
        public static string DEVICES_CONFIG_FILENAME = "Devices_VEGA.xml";
        
        public static string ERROR_CODES_FILENAME = "ErrorCodes.xml";  

        /// <summary>
        /// Maps string keys to parsed DefaultDataForDeviceDef objects. It starts null, so readers
        /// must check it before indexing.
        /// </summary>
        public static Dictionary<string, DefaultDataForDeviceDef> defaultDataForSelectedDevice = null;

       

    }
}
