using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Specialized;
using Siemens.Welrator.Hmi.Utah.Common.InterfacesUI;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region PaneSettings

    /// <summary>
    /// Class presents a content control's settings
    /// </summary>
    internal class PaneSettings : IPaneSettings
    {
        #region Member

        // content control's name
        private string _name;

        // all content control's properties
        private StringDictionary _settings = new StringDictionary();       
        #endregion

        #region Constructor

        #region public PaneSettings(string inName)
        public PaneSettings(string inName)
        {
            _name = inName;
        }
        #endregion

        #region public PaneSettings(XmlNode xmlNode)
        /// <summary>
        /// Returns early for null or a non-"ContentControl" node, leaving Name null.
        /// </summary>
        public PaneSettings(XmlNode xmlNode)
        {
            if (xmlNode == null)
            {
                return;
            }

            if (xmlNode.Name != "ContentControl")
            {
                return;
            }

            XmlAttribute nameAttribute = xmlNode.Attributes["Name"];
            if (nameAttribute != null)
            {                
                _name = nameAttribute.InnerText;
            }

            if (xmlNode.HasChildNodes)
            {                
                // get settings
                string name;
                string innerXml;
                // A comment or text node in the control element is skipped.
                foreach (XmlNode settingNode in xmlNode.ChildNodes)
                {
                    XmlElement fSettingS = settingNode as XmlElement;
                    if (fSettingS != null && fSettingS.Name == "Setting")
                    {
                        name = fSettingS.GetAttribute("Name");
                        innerXml = fSettingS.InnerXml;
                        
                        // add settings
                        AddSetting(name, innerXml);
                    }
                }
            }
        }
        #endregion
        #endregion 

        #region Properties

        #region public string Name
        /// <summary>
        /// Gets the name of the settings
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }
        #endregion
       
        #endregion

        #region IPaneSettings Member

        #region public void AddSetting(string key, string inValue)
        /// <summary>
        /// Adds a settings property
        /// </summary>
        /// <param name="key">key of the hash table</param>
        /// <param name="inValue">value of a setting</param>
        public void AddSetting(string key, string inValue)
        {
            // Keys are matched case-insensitively and StringDictionary stores them in lower case,
            // so the saved Name attributes are lower-case.
            if (key == null || key.Length == 0)
            {
                return;
            }

            if (_settings.ContainsKey(key))
            {
                _settings[key] = inValue;
            }
            else
            {
                _settings.Add(key, inValue);
            }
        }
        #endregion

        #region public string GetSetting(string name)
        /// <summary>
        /// Returns a property of the hash table
        /// </summary>
        /// <param name="key">key of the hash table</param>
        /// <returns>settings or null</returns>
        public string GetSetting(string key)
        {
            if (key == null || key.Length == 0)
            {
                return null;
            }

            // Returns null for an unknown key.
            return _settings[key];
        }
        #endregion

        #region public void SaveToXML(XmlNode parentNode)
        /// <summary>
        /// Saves the settings under the given parent node.
        /// </summary>
        /// <param name="parentNode">Xml parent node which gets this settings as children</param>
        public void SaveToXML(XmlNode parentNode)
        {
            if (parentNode == null)
            {
                return;
            }

            XmlElement contentControlNode = parentNode.OwnerDocument.CreateElement("ContentControl");
            contentControlNode.SetAttribute("Name", _name);
            
            // settings saved as child element
            string value;
            XmlElement settingNode = null;
            foreach (string key in _settings.Keys)
            {
                value = _settings[key];
                // Settings stored with a null value are skipped when saving.
                if (value != null)
                {
                    settingNode = parentNode.OwnerDocument.CreateElement("Setting");
                    settingNode.SetAttribute("Name", key);
                    
                    try
                    {
                        // A value that is not well-formed XML is dropped from the saved output
                        // instead of stopping the save; stack overflow and out-of-memory errors
                        // are rethrown.
                        settingNode.InnerXml = value;
                    }
                    catch(StackOverflowException) { throw; }
                    catch (System.OutOfMemoryException) { throw; }
                    catch (Exception) 
                    {
                        settingNode = null; 
                    }
                    
                    if (settingNode != null)
                    {
                        contentControlNode.AppendChild(settingNode);
                    }
                }
            }

            // saved settings element/node has now children
            if (contentControlNode.HasChildNodes)
            {
                parentNode.AppendChild(contentControlNode);
            }
        }
        #endregion

        #endregion
    }
    #endregion
}
