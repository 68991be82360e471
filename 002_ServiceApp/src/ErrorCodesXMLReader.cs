/*
 * Loads error codes, with their texts in one language, from an XML file in the data folder and
 * returns them as ErrorCode objects. The constructor loads the file and takes the language from
 * application settings, lowercased, or from its argument. getErrorCodes then walks every Error
 * element. It keeps Code, plus only those Description and AdditionalDescription children whose
 * lang attribute equals that language exactly.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Xml;
using TypesLib;

namespace ServiceApp
{
    /// <summary>
    /// Holds a code with its description and additional description; the parameterless constructor
    /// starts all three as empty strings, while the two-argument one leaves AdditionalDescription
    /// null.
    /// </summary>
    public class ErrorCode
    {
        private string code;
        private string description;
        private string additionalDescription;

        public ErrorCode(string code, string description)
        {
            this.code = code;
            this.description = description;
        }
        public ErrorCode(string code, string description, string additionalDescription)
        {
            this.code = code;
            this.description = description;
            this.additionalDescription = additionalDescription;
        }
        public ErrorCode()
        {
            code = "";
            description = "";
            additionalDescription = "";
        }


        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public string AdditionalDescription
        {
            get
            {
                return additionalDescription;
            }
            set
            {
                additionalDescription = value;
            }
        }
    }

    class ErrorCodesXMLReader
    {
        XmlDocument errorCodesDoc;
        List<ErrorCode> listOfPossibleCommunicationErrors;
        ServiceApp.Properties.Settings AppSettings = ServiceApp.Properties.Settings.Default;
        string language = ServiceApp.Properties.Settings.Default.Language.ToLower();

        public ErrorCodesXMLReader()
        {
            errorCodesDoc = new XmlDocument();
            listOfPossibleCommunicationErrors = new List<ErrorCode>();

            string filename = Application.StartupPath + "\\" + GlobalSettings.DATA_FOLDER + "\\" + GlobalSettings.ERROR_CODES_FILENAME;

            try
            {
                errorCodesDoc.Load(filename);
            }
            catch (XmlException ex)
            {
                MessageBox.Show("Problem loading xml file: " + ex.StackTrace);
            }
            
        }

        /// <summary>
        /// lang replaces the settings language only after the file loads; on XmlException the
        /// constructor returns early and the settings language stays. lang is used as given, not
        /// lowercased, so it must match the lang attributes in their exact case.
        /// </summary>
        public ErrorCodesXMLReader(string lang)
        {
            errorCodesDoc = new XmlDocument();
            listOfPossibleCommunicationErrors = new List<ErrorCode>();

            string filename = Application.StartupPath + "\\" + GlobalSettings.DATA_FOLDER + "\\" + GlobalSettings.ERROR_CODES_FILENAME;

            try
            {
                errorCodesDoc.Load(filename);
            }
            catch (XmlException ex)
            {
                MessageBox.Show("Problem loading xml file: " + ex.StackTrace);
                return;
            }
            language = lang;
        }

        public List<ErrorCode> getErrorCodes()
        {
            // The same list instance is cleared and refilled on each call, so a list returned by
            // an earlier call changes along with it.
            listOfPossibleCommunicationErrors.Clear();

            XmlNodeList nodes = errorCodesDoc.GetElementsByTagName("Error");

            ErrorCode EC;

            foreach (XmlNode node in nodes)
            {
                EC = new ErrorCode();
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    switch (childNode.Name)
                    {
                        case "Code":
                            EC.Code = childNode.InnerText;
                            break;

                        case "Description":
                            // Elements with no lang attribute or with another language are
                            // skipped, leaving that text empty; if several match, the last one
                            // wins.
                            if (childNode.Attributes["lang"] != null && childNode.Attributes["lang"].Value == language)
                                EC.Description = childNode.InnerText;
                            break;
                        case "AdditionalDescription":
                            if (childNode.Attributes["lang"] != null && childNode.Attributes["lang"].Value == language)
                                EC.AdditionalDescription = childNode.InnerText;
                            break;
                        default:
                            // Any other child, including an XML comment node (named #comment),
                            // raises one message box per occurrence, and the ErrorCode is still
                            // added.
                            MessageBox.Show("Unknown tag: " + childNode.Name);
                            break;
                    }
                }
                listOfPossibleCommunicationErrors.Add(EC);
            }

            return listOfPossibleCommunicationErrors;

        }

    }
}
