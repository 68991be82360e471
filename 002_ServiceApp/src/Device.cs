/*
 * Holds the definition of one device model. This covers display and send names, version,
 * application module range, printing and encoding settings, file names for options, keyboard,
 * rights and image, and several limits kept as strings. Most members are plain get/set pairs over
 * private fields, and the constructor sets only some of the strings to empty and creates an empty
 * supported-packet list. setImage resolves an image file under the application's data folder and
 * loads it. setListOfModifiedPackets fills ModifiedPackets from an XML file through
 * PacketsXMLReader.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ServiceApp.Properties;
using System.Windows.Forms;
using TypesLib;

namespace ServiceApp
{
    public class Device 
    {
        private string name;
        private string version;
        private string sendName;
        private int applicationModuleMin;
        private int applicationModuleMax;
        private string type;
        private string imageFileName;
        /// <summary>
        /// Not set in the constructor, so it stays null until assigned, like encoding,
        /// languageVersion, keyFunctionsNotActiveList and the numberOf fields.
        /// </summary>
        private string printingMechanizm;
        private string languageVersion;
        private System.Drawing.Image deviceImage;  
        private string encoding;
        private string optionsConfigFilename;
        private string keyboardFilename;
        private int graphicLogoHeight;
        private int graphicLogoWidth;
        private string rightsIndicesNotActive;
        private string rightsFilename;
        private string keyFunctionsNotActiveList;
        /// <summary>
        /// Kept as text; nothing here parses it to a number.
        /// </summary>
        private string numberOfUsers;
        private string numberOfDepartments;
        private string numberOfDiscounts_Markups;
        private string numberOfRoles;
        private string numberOfArticleDescriptions;
        private string numberOfHaloTableItems;
        private string advertType;
        /// <summary>
        /// Defaults to 0 until set.
        /// </summary>
        private int lineLength;

        /// <summary>
        /// Starts as an empty list; the setter can replace it with any list, including null.
        /// </summary>
        private List<string> listOfSupportedPacketIDs;
        /// <summary>
        /// Null until setListOfModifiedPackets runs; ModifiedPackets has no setter.
        /// </summary>
        private List<Packet> modifiedPackets = null;
        /// <summary>
        /// Null until assigned through DefaultDataForDevice.
        /// </summary>
        private Dictionary<String, DefaultDataForDeviceDef> m_defaultDataForDevice = null;



        public Dictionary<String, DefaultDataForDeviceDef> DefaultDataForDevice
        {
            get { return m_defaultDataForDevice; }
            set { m_defaultDataForDevice = value; }
        }

        /// <summary>
        /// Leaves printingMechanizm, languageVersion, encoding, keyFunctionsNotActiveList, the
        /// numberOf fields and deviceImage null, and lineLength at 0.
        /// </summary>
        public Device()
        {
            name = "";
            type = "";
            sendName = "";
            version = "";
            imageFileName = "";
            optionsConfigFilename = "";
            rightsIndicesNotActive = "";
            rightsFilename = "";
            keyboardFilename = "";
            graphicLogoHeight = 0;
            graphicLogoWidth = 0;
            applicationModuleMin = 0;
            applicationModuleMax = 0;
            advertType = "";

        
            listOfSupportedPacketIDs = new List<string>();
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public string SendName
        {
            get
            {
                return sendName;
            }
            set
            {
                sendName = value;
            }
        }
        public string Version
        {
            get
            {               
                return version;
            }
            set
            {
                version = value;
            }
        }

        /// <summary>
        /// Lower bound of the application module range; nothing in this class checks it against
        /// ApplicationModuleMax.
        /// </summary>
        public int ApplicationModuleMin
        {
            get
            {
                return applicationModuleMin;
            }
            set
            {
                applicationModuleMin = value;
            }
        }
        public int ApplicationModuleMax
        {
            get
            {
                return applicationModuleMax;
            }
            set
            {
                applicationModuleMax = value;
            }
        }


        /// <summary>
        /// Returns the list itself, so callers can change its contents; it is null before
        /// setListOfModifiedPackets.
        /// </summary>
        public List<Packet> ModifiedPackets
        {
            get { return modifiedPackets; }            
        }

        public string Encoding
        {
            get
            {
                return encoding;
            }
            set
            {
                encoding = value;
            }
        }
        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// Returns the stored list, not a copy.
        /// </summary>
        public List<string> ListOfSupportedPacketIDs
        {
            get
            {
                return listOfSupportedPacketIDs;
            }
            set
            {
                listOfSupportedPacketIDs = value;
            }
        }

        public int LineLength
        {
            get { return lineLength; }
            set { lineLength = value; }
        }

        public string PrintingMechanizm
        {
            get { return printingMechanizm; }
            set { printingMechanizm = value; }                
        }
        public string LanguageVersion
        {
            get { return languageVersion; }
            set { languageVersion = value; }                
        }

        public string OptionsConfigFilename
        {
            get { return optionsConfigFilename; }
            set {optionsConfigFilename = value;}                
        }
        public string KeyboardFilename
        {
            get { return keyboardFilename; }
            set { keyboardFilename = value; }
        }

        public int GraphicLogoHeight
        {
            get { return graphicLogoHeight; }
            set { graphicLogoHeight = value; }
        }

        public int GraphicLogoWidth
        {
            get { return graphicLogoWidth; }
            set { graphicLogoWidth = value; }
        }

        public string AdvertType
        {
            get { return advertType; }
            set { advertType = value; }
        }


        private string  fileNameToImagePath(string filename)
        {
            // Joins with backslashes: for file "a.png" the result is
            // StartupPath\DATA_FOLDER\DEV_IMAGES_FOLDER\a.png, with the two folder constants
            // filled in.
            string path = System.Windows.Forms.Application.StartupPath + @"\" + GlobalSettings.DATA_FOLDER + @"\"
                + GlobalSettings.DEV_IMAGES_FOLDER + @"\" + filename;
            return path;
        }

        public string ImageFileName
        {
            get
            {
                return imageFileName;
            }
            set
            {
                
                // Setting the name does not reload DeviceImage; only setImage does that.
                imageFileName = value;
            }
        }

        public string ImagePath
        {
            get
            {
                // Computed on each read from the current ImageFileName; an empty name yields the
                // folder path ending in a backslash.
                return fileNameToImagePath(imageFileName);
            }
        }

        public void setImage(string fileName)
        {
            // Set before loading so that ImagePath points at the new file; if FromFile throws, the
            // new name stays while DeviceImage keeps its previous value.
            ImageFileName = fileName;
            // Image.FromFile keeps the file open until the image is disposed; a missing file
            // throws FileNotFoundException.
            DeviceImage = System.Drawing.Image.FromFile(ImagePath);        
        }
        public System.Drawing.Image DeviceImage
        {
            get
            {
                return deviceImage;
            }
            set
            {
                deviceImage = value;
            }
        }

        public void setListOfModifiedPackets(string filenameOfModifiedPackets)
        {
            PacketsXMLReader reader = new PacketsXMLReader(filenameOfModifiedPackets);
             // Each call replaces any previous list with a newly read one.
             modifiedPackets = reader.getListOfPackets();
        }

        /// <summary>
        /// Kept as a single string; nothing here splits it into indices.
        /// </summary>
        public string RightsIndicesNotActive
        {
            get
            {
                return rightsIndicesNotActive;
            }
            set
            {
                rightsIndicesNotActive = value;
            }
        }

        public string RightsFilename
        {
            get { return rightsFilename; }
            set { rightsFilename = value; }
        }

        public string KeyFunctionsNotActiveList
        {
            get { return keyFunctionsNotActiveList; }
            set { keyFunctionsNotActiveList = value; }
        }

        public string NumberOfUsers
        {
            get { return numberOfUsers; }
            set { numberOfUsers = value; }
        }

        public string NumberOfDepartments
        {
            get { return numberOfDepartments; }
            set { numberOfDepartments = value; }
        }

        public string NumberOfRoles
        {
            get { return numberOfRoles; }
            set { numberOfRoles = value; }
        }

        public string NumberOfArticleDescriptions
        {
            get { return numberOfArticleDescriptions; }
            set { numberOfArticleDescriptions = value; }
        }

        public string NumberOfHaloTableItems
        {
            get { return numberOfHaloTableItems; }
            set { numberOfHaloTableItems = value; }
        }

        public string NumberOfDiscounts_Markups
        {
            get { return numberOfDiscounts_Markups; }
            set { numberOfDiscounts_Markups = value; }
        }
    }
}
