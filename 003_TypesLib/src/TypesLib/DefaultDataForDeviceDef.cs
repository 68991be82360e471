/*
 * Turns one XML element into default field data for a device. The element's count attribute
 * becomes AutoItemsCount. Each AutoItem or Item child becomes a DataCollection of string fields
 * named after that child's own nodes, and these are gathered into two arrays. Other children are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace TypesLib
{
    public class DefaultDataForDeviceDef
    {
        private DataCollection[] m_DefaultFieldsValues = null;
        private long m_AutoItemsCount;
        private DataCollection[] m_DefaultAutoItemFieldsValues = null;
        

        public DataCollection[] DefaultFieldsValues
        {
            get
             {
                 return m_DefaultFieldsValues;
             }
        }

        public DataCollection[] DefaultAutoItemFieldsValues
        {
            get
            {
                return m_DefaultAutoItemFieldsValues;
            }
        }

        public Int64 AutoItemsCount
        {
            get
            {
                return m_AutoItemsCount;
            }
        }

        public DefaultDataForDeviceDef(XmlNode node)
        {
            // A missing count attribute makes the indexer return null, so reading Value throws
            // NullReferenceException; non-numeric text makes long.Parse throw.
            m_AutoItemsCount = long.Parse(node.Attributes["count"].Value);
            List<DataCollection> defDataList = new List<DataCollection>();
            List<DataCollection> defaultAutoItemsDataList = new List<DataCollection>();
            foreach (XmlNode itemNode in node)
            {
                switch (itemNode.Name)
                {
                    case "AutoItem":
                        DataCollection AiData = new DataCollection();
                        foreach (XmlNode field in itemNode)
                        {
                            // Every child node, including text or comment nodes, is added under
                            // its Name with its InnerText, and repeated names are appended side by
                            // side rather than merged.
                            AiData.Add(field.Name, field.InnerText);
                        }
                        defaultAutoItemsDataList.Add(AiData);
                        break;
                    case "Item":
                        DataCollection itemData = new DataCollection();
                        foreach (XmlNode field in itemNode)
                        {
                            itemData.Add(field.Name, field.InnerText);
                        }
                        defDataList.Add(itemData);
                        break;
                    default:
                        break;
                }
            }
            // An array stays null rather than empty when no child of that kind exists, so readers
            // must check for null.
            if(defaultAutoItemsDataList.Count>0)
                m_DefaultAutoItemFieldsValues = defaultAutoItemsDataList.ToArray();
            if(defDataList.Count>0)
                m_DefaultFieldsValues = defDataList.ToArray();            
        }
    }
}
