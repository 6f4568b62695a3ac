/*
 * Keeps each UI frame's display settings, one FrameSetting per frame name, and reads and writes
 * them as Frame elements. A FrameSettings can be built with defaults, copied from another
 * instance, migrated from a UISettings, or parsed from an XML node whose children are Frame
 * elements. The default constructor, a null source and an empty source fall back to Init, which
 * creates ToolboxFrame and LibraryFrame. Each FrameSetting holds a name, a visibility flag and a
 * NameValueCollection of string values such as BigIcons and ShowText, stored as the inner XML of
 * Setting elements. SaveToXML on the container asks each frame to append its own Frame element,
 * and the FrameSetting XML constructor reads that same shape back.
 */
using System;
using System.Xml;
using System.Collections.Specialized;
using System.Collections;
using Siemens.Welrator.Hmi.Utah.Common.InterfacesUI;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region FrameSettings

    /// <summary>
    /// This class represents all frames's settings.
    /// </summary>
    internal class FrameSettings
    {
        
        #region private attributes
        /// <summary>
        /// Maps frame name to FrameSetting; Hashtable compares string keys by Equals, so names are
        /// case-sensitive, and GetSetting, SetSetting and Frames all work on this one table.
        /// </summary>
        private Hashtable _hashTableFrames = new Hashtable();
        #endregion
        
        #region Constructor

        #region public FrameSettings()
        public FrameSettings()
        {
            Init();
        }
        #endregion

        #region public FrameSettings(FrameSettings inFrameSettings)
        /// <summary>
        /// Copies the entries of another instance, but the FrameSetting objects themselves are
        /// shared, so changing Visible or Settings on a frame of one instance changes it in the
        /// other. A null source, or one with no frames (Frames then returns null), gets the Init
        /// defaults instead.
        /// </summary>
        public FrameSettings(FrameSettings inFrameSettings)
        {
            if (inFrameSettings == null)
            {
                Init();
                return;
            }

            string[] frameNames = inFrameSettings.Frames;

            if (frameNames != null)
            {
                FrameSetting frameSetting = null;

                foreach (string frameName in frameNames)
                {
                    frameSetting = inFrameSettings.GetSetting(frameName);
                    // GetSetting yields null for an entry stored as null through SetSetting, so
                    // such entries are not copied.
                    if (frameSetting != null)
                    {
                        _hashTableFrames.Add(frameName, frameSetting);
                    }
                }
            }
            else
            {
                Init();
            }
        }
        #endregion

        #region public FrameSettings(UISettings oldSettings)
        /// <summary>
        /// Init first creates both default frames, then their Settings are replaced with the old
        /// BigIcons and ShowText flags, written as bool.ToString text ("True" or "False"). With a
        /// null source the plain defaults remain.
        /// </summary>
        public FrameSettings(UISettings oldSettings)
        {
            // create a default frame setting structure
            Init();

            // migrate from old settings
            if (oldSettings == null)
            {
                return;
            }

            // init toolbox frame
            FrameSetting setting = GetSetting("ToolboxFrame");
            if (setting != null)
            {
                NameValueCollection config = new NameValueCollection(2);
                config.Add("BigIcons", oldSettings.LargeIconsForToolbox.ToString());
                config.Add("ShowText", oldSettings.ShowTextInToolbox.ToString());
             
                // The Settings setter keeps this collection itself, not a copy.
                setting.Settings = config;
            }

            // init library frame
            setting = GetSetting("LibraryFrame");
            if (setting != null)
            {
                NameValueCollection config = new NameValueCollection(2);
                config.Add("BigIcons", oldSettings.LargeIconsForLibrary.ToString());
                config.Add("ShowText", oldSettings.ShowTextInLibrary.ToString());

                setting.Settings = config;

                // The library frame is shown only when the library was not in the toolbox; for
                // example LibraryInToolbox true gives Visible false, the same as the Init default.
                setting.Visible = (!oldSettings.LibraryInToolbox);
            }
        }
        #endregion

        #region public FrameSettings(XmlNode inNode)
        /// <summary>
        /// A null or childless node gets the defaults, but a node whose children are all skipped
        /// leaves the table empty, without defaults.
        /// </summary>
        public FrameSettings(XmlNode inNode)
        {
            if (inNode == null || inNode.HasChildNodes == false)
            {
                Init();
                return;
            }

            FrameSetting frameSetting = null;
            foreach (XmlNode xmlnode in inNode.ChildNodes)
            {
                // A non-element child casts to null and yields a frame with a null name, which is
                // skipped; two frames with the same Name make Add throw ArgumentException.
                frameSetting = new FrameSetting(xmlnode as XmlElement);
                // A Frame element lacking a Name attribute gets an empty-string Name, because
                // GetAttribute returns empty rather than null, so it is still added under that
                // key.
                if (frameSetting.Name != null)
                {
                    _hashTableFrames.Add(frameSetting.Name, frameSetting);
                }
            }
        }
        #endregion

        #region private void Init()
        /// <summary>
        /// Defaults: ToolboxFrame visible with small icons and text, LibraryFrame hidden with big
        /// icons and text. Add throws on an existing key, and every caller runs this while the
        /// table is still empty.
        /// </summary>
        private void Init()
        {
            // initialize all frames with default settings

            // init toolbox frame (name, is visible, configuration settings)
            NameValueCollection settings = new NameValueCollection(2);
            settings.Add("BigIcons", false.ToString());
            settings.Add("ShowText", true.ToString());
            FrameSetting frameSettings = new FrameSetting("ToolboxFrame", true, settings);   // default is true for toolbox
            _hashTableFrames.Add("ToolboxFrame", frameSettings);

            // init library frame (name, is visible, configuration settings)
            settings = new NameValueCollection(2);
            settings.Add("BigIcons", true.ToString());
            settings.Add("ShowText", true.ToString());
            frameSettings = new FrameSetting("LibraryFrame", false, settings);   // default is false for library
            _hashTableFrames.Add("LibraryFrame", frameSettings);
        }
        #endregion
        #endregion

        #region Methods

        #region public bool SetXml(XmlNode parentNode)
        /// <summary>
        /// Appends one Frame element per entry in Hashtable enumeration order, not insertion order.
        /// Returns false for a null parentNode; the frames' own SaveToXML results are ignored.
        /// </summary>
        public bool SaveToXML(XmlNode parentNode)
        {
            if (parentNode == null || _hashTableFrames == null)
            {
                return false;
            }

            foreach (FrameSetting value in _hashTableFrames.Values)
            {
                // create frame element in Frames element                
                value.SaveToXML(parentNode);
            }

            return true;
        }
        #endregion

        #region public FrameSetting GetSetting(string name)
        /// <summary>
        /// Returns null for an unknown name, while a null name makes the Hashtable indexer throw
        /// ArgumentNullException. The stored instance is returned, so changes to it act on this
        /// table directly.
        /// </summary>
        public FrameSetting GetSetting(string name)
        {
            return _hashTableFrames[name] as FrameSetting;
        }
        #endregion

        #region public void SetSetting(string name, FrameSetting newSetting)
        /// <summary>
        /// Adds or replaces the entry. The key is not compared with newSetting.Name, and SaveToXML
        /// writes the frame's own Name, so a mismatched pair is reloaded under that Name, not under
        /// this key.
        /// </summary>
        public void SetSetting(string name, FrameSetting newSetting)
        {
            if (_hashTableFrames.ContainsKey(name))
            {
                _hashTableFrames[name] = newSetting;
            }
            else
            {
                _hashTableFrames.Add(name, newSetting);
            }
        }
        #endregion
        
        #endregion

        #region Properties

        #region public string[] Frames
        /// <summary>
        /// Contains the names of all frames
        /// </summary>
        public string[] Frames
        {
            get
            {
                string[] names = null;
                // Returns null rather than an empty array when there are no frames, which the copy
                // constructor checks for; key order is the Hashtable's.
                if (_hashTableFrames.Count > 0)
                {
                    names = new string[_hashTableFrames.Count];
                    _hashTableFrames.Keys.CopyTo(names, 0);
                }

                return names;
            }
        }
        #endregion

        #endregion
    }
    #endregion

    #region FrameSetting

    /// <summary>
    /// This class represents a single frame settings.
    /// </summary>
    internal class FrameSetting
    {        
        #region private attributes

        /// <summary>
        /// Stays null when the XML constructor rejects its element; the FrameSettings XML
        /// constructor uses that to skip the entry.
        /// </summary>
        private string _name;
        private bool _visible;

        /// <summary>
        /// Stays null when built from XML without a non-empty Settings child; the Settings getter
        /// and SaveToXML both allow for that.
        /// </summary>
        private NameValueCollection _nameValueCollection;      
        #endregion 

        #region Constructor

        #region public FrameSetting(string name, bool isVisible, NameValueCollection settings)
        /// <summary>
        /// Copies the given entries, so later changes to the caller's collection do not reach this
        /// frame; a null collection gives an empty one.
        /// </summary>
        public FrameSetting(string name, bool isVisible, NameValueCollection settings)
        {
            _name = name;
            _visible = isVisible;

            // Creates a new instance of the NameValueCollection class that is empty, has the default initial capacity, 
            // and uses the default case-insensitive hash code provider and the default case-insensitive comparer.
            if (settings != null)
            {
                _nameValueCollection = new NameValueCollection(settings);
            }
            else
            {
                _nameValueCollection = new NameValueCollection();
            }
        }
        #endregion

        #region public FrameSetting(XmlElement inNode)
        /// <summary>
        /// For null or any element not named Frame it returns with Name and the settings collection
        /// null and Visible false.
        /// </summary>
        public FrameSetting(XmlElement inNode)
        {
            if (inNode == null)
            {
                return;
            }

            //Frame Settings
            if (inNode.Name != "Frame")
                return;

            _name = inNode.GetAttribute("Name");
            try
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case; a missing
                // attribute gives an empty string, which throws FormatException and leads to
                // false. The first two catch clauses pass those two exception types on, and any
                // other failure means hidden.
                _visible = System.Convert.ToBoolean(inNode.GetAttribute("Visible"));
            }
            catch(StackOverflowException) { throw; }
            catch (System.OutOfMemoryException) { throw; }
            catch (Exception)
            {
                _visible = false;
            }

            //Frame Settings
            XmlNode SettingsNode = inNode.SelectSingleNode("Settings");
            // SelectSingleNode takes the first child element named Settings; if it is missing or
            // empty the collection stays null.
            if (SettingsNode != null && SettingsNode.HasChildNodes)
            {
                _nameValueCollection = new NameValueCollection(SettingsNode.ChildNodes.Count);
                // A comment or text node in Settings is skipped.
                foreach (XmlNode settingNode in SettingsNode.ChildNodes)
                {
                    XmlElement fSettingS = settingNode as XmlElement;
                    if (fSettingS != null && fSettingS.Name == "Setting")
                    {
                        string name = fSettingS.GetAttribute("Name");
                        // InnerXml keeps the value as markup text, matching SaveToXML, which
                        // writes it back through InnerXml.
                        string innerXml = fSettingS.InnerXml;

                        AddSetting(name, innerXml);
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Methods

        #region private void AddSetting(string key, string inValue)
        private void AddSetting(string key, string inValue)
        {
            if (key == null | key.Length == 0)
            {
                return;
            }

            // Set replaces rather than appends, so each key keeps one value and, of two Setting
            // elements with the same Name, the later one wins; empty names are dropped above.
            _nameValueCollection.Set(key, inValue);
        }
        #endregion
        
        #region public bool SaveToXML(XmlNode parentNode)
        /// <summary>
        /// Appends a Frame element with Name and Visible attributes and, when there are entries, a
        /// Settings child with one Setting element per key. parentNode must belong to a document,
        /// since its OwnerDocument creates the elements.
        /// </summary>
        public bool SaveToXML(XmlNode parentNode)
        {
            if (parentNode == null)
            {
                return false;
            }

            XmlDocument ownerDoc = parentNode.OwnerDocument;

            XmlElement frameNode = ownerDoc.CreateElement("Frame");
            if (frameNode == null)
            {
                return false;
            }

            //set frame attributes
            frameNode.SetAttribute("Name", _name);
            // bool.ToString writes "True" or "False", which the XML constructor reads back through
            // Convert.ToBoolean.
            frameNode.SetAttribute("Visible", _visible.ToString());

            //setting data
            if (_nameValueCollection != null && _nameValueCollection.Count > 0)
            {
                XmlElement settingsNode = ownerDoc.CreateElement("Settings");

                XmlElement settingNode = null;
                for (int i = 0; i < _nameValueCollection.Count; i++)
                {
                    settingNode = ownerDoc.CreateElement("Setting");
                    if (settingNode != null)
                    {
                        settingNode.SetAttribute("Name", _nameValueCollection.GetKey(i));
                        // The positional indexer returns the value of the i-th key; assigning it
                        // to InnerXml parses it as markup.
                        settingNode.InnerXml = _nameValueCollection[i];
                        settingsNode.AppendChild(settingNode);
                    }
                }

                // Settings is attached only when it received children; with no entries no Settings
                // element is written, and reading that Frame back leaves the collection null.
                if (settingsNode.HasChildNodes)
                {
                    frameNode.AppendChild(settingsNode);
                }
            }
            parentNode.AppendChild(frameNode);

            return true;
        }
        #endregion
        
        #endregion

        #region Properties

        #region public bool Visible
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }
        #endregion

        #region public string Name
        public string Name
        {
            get
            {
                return _name;
            }
        }
        #endregion
       
        #region public NameValueCollection Settings
        public NameValueCollection Settings
        {
            get
            {
                // Returns a copy, so editing the result does not change this frame; the caller
                // must assign it back through the setter. A null collection yields a new empty
                // one.
                return _nameValueCollection == null ? new NameValueCollection() : new NameValueCollection(_nameValueCollection);
            }
            set
            {
                // Stores the given reference without copying, unlike the constructor.
                _nameValueCollection = value;
            }
        }
        #endregion
        
        #endregion
    }
    #endregion 
}
