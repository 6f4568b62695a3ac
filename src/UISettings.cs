using System;
using System.Xml;
using System.Linq;
using System.IO;
using System.Collections;
using Siemens.Welrator.Hmi.Utah.Common.InterfacesUI;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Library;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region UISettingsEx

    /// <summary>
    /// Class to manage several settings of the UI.
    /// This class contains the new settings which are persisted in the XML.
    /// </summary>
    internal class UISettingsEx 
    {
        #region Member

        // hash table with the content control states
        private Hashtable _hashTableSettings = null; // hash table containing IPaneSettings objects

        // snap-in settings
        private SnapInSettings _snapInSettings = new SnapInSettings();

        // frame settings
        private FrameSettings _frameSettings = new FrameSettings();
        #endregion

        #region Methods

        #region public UISettingsEx(UISettings inUISettings)
        /// <summary>
        /// Converts settings read in the older format into the XML-backed form; a null argument
        /// keeps the default snap-in and frame settings from the field initializers.
        /// </summary>
        public UISettingsEx(UISettings inUISettings)
        {
            if (inUISettings != null)
            {
                // Copies every snap-in name and default pane from the old settings, including any
                // snap-ins the old file added beyond the two defaults.
                _snapInSettings = new SnapInSettings(inUISettings);
                // migration
                _frameSettings = new FrameSettings(inUISettings);
            }
        }
        #endregion

        
        #region public UISettingsEx()
        /// <summary>
        /// Starts with the two default snap-ins and the default toolbox and library frames; pane
        /// settings stay null until the first SetContentControlSettings call or Load.
        /// </summary>
        public UISettingsEx()
        {
        }
        #endregion        

        #region public UISettingsEx(SnapInSettings inSnapInSettings, FrameSettings inFrameSettings)
        /// <summary>
        /// Copy constructor; if either argument is null the defaults from the field initializers
        /// are kept and neither argument is copied.
        /// </summary>
        public UISettingsEx(SnapInSettings inSnapInSettings, FrameSettings inFrameSettings)
        {
            if (inSnapInSettings == null || inFrameSettings == null)
            {
                return;
            }

            _snapInSettings = new SnapInSettings(inSnapInSettings);
            _frameSettings = new FrameSettings(inFrameSettings);
        }
        #endregion

    
        #region private void LoadPaneSettings(XmlNode node)
        /// <summary>
        /// Only a "ContentControlSettings" node with children is read; each child becomes a
        /// PaneSettings stored under its Name, so a later duplicate name replaces an earlier one.
        /// </summary>
        private void LoadPaneSettings(XmlNode xmlNode)
        {
            if (xmlNode == null || (xmlNode.Name != "ContentControlSettings") 
                || xmlNode.HasChildNodes == false)
            {
                return;
            }

            PaneSettings paneSettings = null;
            // A comment or text node directly under ContentControlSettings is skipped.
            foreach (XmlNode xel in xmlNode.ChildNodes)
            {
                // A child that is not "ContentControl" yields a PaneSettings with a null Name,
                // which is skipped.
                paneSettings = new PaneSettings(xel);

                if (paneSettings.Name != null)
                {
                    // set pane settings                    
                    SetContentControlSettings(paneSettings.Name, paneSettings);
                }
            }
        }
        #endregion

        #region private void SavePaneSettings(XmlNode node)
        /// <summary>
        /// Each stored pane appends its own "ContentControl" element; a pane with no settings that
        /// have values writes nothing.
        /// </summary>
        private void SavePaneSettings(XmlNode xmlNode)
        {
            if (_hashTableSettings == null || xmlNode == null)
            {
                return;
            }

            IPaneSettings pane = null;
            foreach (string key in _hashTableSettings.Keys)
            {
                pane = _hashTableSettings[key] as IPaneSettings;
                if (pane != null)
                {
                    pane.SaveToXML(xmlNode);
                }
            }
        }
        #endregion
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets the snap-in settings
        /// </summary>
        public SnapInSettings SnapInSettings
        {
            get
            {
                return _snapInSettings;
            }
        }

        /// <summary>
        /// Get frame settings (frame visibility and config settings)
        /// </summary>
        public FrameSettings FramesSettings
        {
            get
            {
                return _frameSettings;
            }
        }
        #endregion

        #region ICommonUISettingsEx Member

        /// <summary>
        /// Returns the instance of a content control's state.
        /// </summary>
        /// <param name="key">key of the sate hash table</param>
        /// <returns>IPaneSettings instance or null</returns>
        public IPaneSettings GetContentControlSettings(string key)
        {
            if (_hashTableSettings == null)
            {
                return null;
            }
            // Hashtable returns null for a missing key, so an unknown key gives null rather than
            // throwing; a null key throws ArgumentNullException.
            return _hashTableSettings[key] as IPaneSettings;
        }

        /// <summary>
        /// Sets the instance of a content control's state.
        /// </summary>
        /// <param name="key">key in the settings hash table</param>
        /// <param name="paneSettings">instance of IPaneSettings</param>
        public void SetContentControlSettings(string key, IPaneSettings paneSettings)
        {
            // The table is created lazily, so Get and Save must tolerate it being null.
            if (_hashTableSettings == null)
            {
                // Capacity 5 is only an initial size; the table grows as needed.
                _hashTableSettings = new Hashtable(5);
            }

            // Replaces an existing entry instead of calling Add, which would throw on a duplicate
            // key.
            if (_hashTableSettings.ContainsKey(key))
            {
                _hashTableSettings[key] = paneSettings;
            }
            else
            {
                _hashTableSettings.Add(key, paneSettings);
            }
        }

        /// <summary>
        /// Loads the current UI settings from the file defined by path.
        /// </summary>
        /// <param name="path">Path and name of the settings file</param>
        /// <returns>true - the file exists and could be loaded, false - the file doesn't exists (default settings are used instead) 
        /// or couldn't be loaded</returns>
        public bool Load(string path)
        {
            // Returns false when the file is missing or unreadable, so the caller keeps the
            // settings it already has.
            XmlDocument xmlDocument = null;

            // Load settings from disk and initialize the xmlDocument
            if (FileSystemHelper.FileExists(path) == false)
            {
                return false;  // do not return null since this can happen regularly (user settings don't exists yet)
            }

            try 
            {
                xmlDocument = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(path);
            }
            catch (XmlException xmlException)
            {  
                ToolboxConstants.LogMessageError("XML-Exception loading UI settings", this, xmlException);
                xmlDocument = null;
            }
            catch (Exception exception)
            {
                ToolboxConstants.LogMessageError("Exception loading UI settings", this, exception);
                xmlDocument = null;
            }

            if (xmlDocument == null)
            {
                return false;
            }
            
            // Each section replaces only its own part; a missing section leaves the current or
            // default values in place, and pane settings are merged into any already stored.
            XmlNode rootNode = xmlDocument.DocumentElement;
            if (rootNode != null)
            {
                XmlNode framesNode = rootNode.SelectSingleNode("Frames");
                if (framesNode != null)
                {
                    _frameSettings = new FrameSettings(framesNode);
                }
                XmlNode snapInStatesNode =
                    rootNode.SelectSingleNode("SnapInStates");
                if (snapInStatesNode != null)
                {
                    _snapInSettings = new SnapInSettings(snapInStatesNode);
                }

                // -- Content Control States -------
                XmlNode contentControlSettingsNode =
                    rootNode.SelectSingleNode("ContentControlSettings");
                if (contentControlSettingsNode != null)
                {
                    LoadPaneSettings(contentControlSettingsNode);
                }
            }

            // True even when the root has none of the expected sections.
            return true;
        }

        /// <summary>
        /// Saves the current UI settings to the file given in path.
        /// </summary>
        /// <param name="path">Path and name of the settings file</param>
        /// <returns>true - saving successful, false - not save</returns>
        public bool Save(string path, ArrayList contentControls)
        {
            // Writes all three sections into a fresh document; the contentControls argument is not
            // used.
            XmlDocument xmlDocument = new XmlDocument();

            //initializes the xmlDocument to make sure that creating nodes works properly
            try
            {
                // The skeleton is created first so each section can find its parent node with
                // SelectSingleNode.
                xmlDocument.LoadXml("<UISettings>" +
                                            "<Frames></Frames>" +
                                            "<SnapInStates></SnapInStates>" + 
                                            "<ContentControlSettings></ContentControlSettings>" + 
                                        "</UISettings>");
            }
            catch(XmlException xmlException)
            {
                ToolboxConstants.LogMessageError("Exception while saving UI settings.", this, xmlException);
                return false;
            }

            XmlNode rootNode = xmlDocument.DocumentElement;
            if (rootNode != null)
            {
                if (_frameSettings != null)
                {
                    XmlNode frameNode = rootNode.SelectSingleNode("Frames");
                    if (frameNode != null)
                    {
                        _frameSettings.SaveToXML(frameNode);
                    }
                }
                if (_snapInSettings != null)
                {
                    XmlNode snapInStatesNode = rootNode.SelectSingleNode("SnapInStates");
                    if (snapInStatesNode != null)
                    {
                        _snapInSettings.SaveToXML(snapInStatesNode);
                    }
                }

                #region -- Content Control States -------
               
                if (_hashTableSettings != null)
                {
                    XmlNode contentControlSettingsNode = 
                        rootNode.SelectSingleNode("ContentControlSettings");
                    if (contentControlSettingsNode != null)
                    {
                        SavePaneSettings(contentControlSettingsNode); 
                    }
                }
                #endregion
            }

            // The result of XmlSave is not checked, so true is returned once the document has been
            // built.
            FileSystemHelper.XmlSave(xmlDocument, path, "UI Settings");

            // Pane settings are cleared after saving, so a second Save writes an empty
            // ContentControlSettings section unless panes are set again in between.
            if (_hashTableSettings != null)
            {
                _hashTableSettings.Clear();
            }

            return true;
        }
        #endregion
    }
    #endregion 
        
    #region UISettings

    /// <summary>
    /// Class To Display and Save the Library_SnapInUI
    /// :<br></br>:Important Note:<br></br>
    /// The toolbox-container is the client of the framework layout manager adapter for the 
    /// "Toolbox" client (toolbar area). The library is the client if the adapter for the 
    /// „Library“ client (Library area).<br></br>
    /// A library should show up in the toolbox, if the "_libraryInToolbox"-flag is set.<br></br>
    /// The toolbox container doesn't have to worry which toolbar should be shown currently. 
    /// That will be taken care by the snap-ins and the framework. 
    /// The library manages it settings of how to show items ("_showText", "_largeIcons") like always.
    /// </summary>
    internal class UISettings 
    {
        #region private members

        /// <summary>
        /// Large icons are off by default for both panels; the library shows in the toolbox and
        /// text is shown in both.
        /// </summary>
        private bool _largeIconsToolbox;
        private bool _largeIconsLibrary;
        private bool _libraryInToolbox = true;
        private bool _showTextToolbox = true;
        private bool _showTextLibrary = true;

        // names and default panes of all snap-ins
        private Hashtable _snapInStates = new Hashtable(10);

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes the library settings
        /// </summary>
        public UISettings()
        {
            // if SnapIns are added
            _snapInStates.Add("RuntimeSnapIn", "Report Objects");
            // Default snap-ins and their default panes; ReadFromDisk overwrites these panes or
            // adds further snap-ins from the file.
            _snapInStates.Add("ScreenSnapIn", "Simple Objects");
        }

        #endregion

        #region Library settings

        /// <summary>
        /// Gets or sets the libraries visibility in the toolbox.
        /// <param name="libraryInToolbox">If true sets the library to be visible in the toolbox, 
        /// else if false it makes no difference, how the variable "_libraryInToolbox" is 
        /// set, because the library is not visible in the toolbox.
        /// </param>
        /// </summary>
        internal bool LibraryInToolbox
        {
            get
            {
                return _libraryInToolbox;
            }
            set
            {
                _libraryInToolbox = value;
            }
        }

        /// <summary>
        /// Gets or sets the status of big icons in the toolbox snap-in.
        /// </summary>
        internal bool LargeIconsForToolbox
        {
            get
            {
                return _largeIconsToolbox;
            }
            set
            {
                _largeIconsToolbox = value;
            }
        }

        /// <summary>
        /// Gets the current status of the large icons in the library snap-in.
        /// </summary>
        internal bool LargeIconsForLibrary
        {
            get
            {
                return _largeIconsLibrary;
            }
            set
            {
                _largeIconsLibrary = value;
            }
        }

        /// <summary>
        /// Gets or sets the current status of display text in the library snap-in.
        /// </summary>
        internal bool ShowTextInLibrary
        {
            get
            {
                return _showTextLibrary;
            }
            set
            {
                _showTextLibrary = value;
            }
        }

        /// <summary>
        /// Gets or sets the current status of display text in the toolbox snap-in.
        /// </summary>
        internal bool ShowTextInToolbox
        {
            get
            {
                return _showTextToolbox;
            }
            set
            {
                _showTextToolbox = value;
            }
        }

        /// <summary>
        /// Gets the names of all snap-ins
        /// </summary>
        /// <returns></returns>
        internal string[] GetSnapIns()
        {
            string[] snapInNames = null;
            // Returns null rather than an empty array when no snap-ins are stored, so callers must
            // check for null.
            if (_snapInStates != null && _snapInStates.Count > 0)
            {
                snapInNames = new string[_snapInStates.Keys.Count];
                _snapInStates.Keys.CopyTo(snapInNames, 0);
            
            }
            return snapInNames;
        }

        /// <summary>
        /// Gets the default pane of the snap-in with the given name
        /// </summary>
        /// <param name="SnapInName"></param>
        /// <returns></returns>
        internal string GetSnapInDefaultPane(string SnapInName)
        {
            if (_snapInStates.ContainsKey(SnapInName))
            {
                return _snapInStates[SnapInName] as string;
            }
            // An unknown snap-in gives an empty string, not null.
            return string.Empty;
        }

        /// <summary>
        /// Set the default pane of the snap-in with the given name
        /// </summary>
        /// <param name="SnapInName"></param>
        /// <param name="DefaultPane"></param>
        internal void SetSnapInState(string SnapInName, string DefaultPane)
        {
            if (_snapInStates.ContainsKey(SnapInName))
            {
                _snapInStates[SnapInName] = DefaultPane;
            }
            else
            {
                _snapInStates.Add(SnapInName, DefaultPane);
            }
        }
        #endregion

        #region Settings-Files
        /// <summary>
        /// Loads the Settings from the given Path and sets the appearance accordingly.
        /// </summary>
        /// <param name="path"></param>
        /// <returns>True if the settings were loaded.</returns>
        internal bool ReadFromDisk(string path)
        {
            // Reads the older settings format, whose root is "UISettings" with "Toolbox" and
            // "Library" children; returns false and keeps the defaults when the file is missing,
            // unreadable or has another root name.
            XmlDocument settingsDoc = null;

            // loading the settings from the given path
            try
            {
                settingsDoc = new XmlDocument();
                settingsDoc.XmlResolver = null;
                if (FileSystemHelper.FileExists(path))
                {
                    settingsDoc.Load(path);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exception)
            {
                ToolboxConstants.LogMessageError("Exception loading UI settings", this, exception);
                settingsDoc = null;
            }

            if (null == settingsDoc)
            {
                // settings document couldn't be loaded.
                return false; // use default settings.
            }

            XmlNode rootNode = settingsDoc.DocumentElement;
            if (null != rootNode)
            {
                if (rootNode.Name == "UISettings")
                {
                    // the toolbox settings are saved in a "Toolbox" node
                    XmlNode toolboxNode = rootNode.SelectSingleNode("Toolbox");

                    // the library settings are saved in a "Library" node
                    XmlNode libraryNode = rootNode.SelectSingleNode("Library");

                    // Snap-in entries sit directly under the root but are only read when a
                    // "Toolbox" node exists.
                    if (toolboxNode != null)
                    {
                        // handle current snap-ins
                        XmlNodeList snapIns = rootNode.SelectNodes("SnapIn");
                        foreach (XmlNode snapIn in snapIns)
                        {
                            // check if the snap-in is dynamically
                            XmlAttribute nameAttr = snapIn.Attributes["Name"];
                            XmlAttribute paneAttr = snapIn.Attributes["DefaultPane"];
                            if (null != nameAttr && null != paneAttr)
                            {
                                if (_snapInStates.ContainsKey(nameAttr.Value))
                                {
                                    // set default pane from xml node
                                    _snapInStates[nameAttr.Value] = paneAttr.Value;
                                }
                                else
                                {
                                    // new snap-in (is not supported in the current entry point architecture)
                                    _snapInStates.Add(nameAttr.Value, paneAttr.Value);
                                }
                            }
                        }

                        // reads the "LibToolbox" boolean node in the settings
                        XmlNode libraryInToolboxNode = toolboxNode.SelectSingleNode("LibraryInToolbox");
                        // A missing element makes InnerText throw a NullReferenceException and a
                        // non-boolean text makes Convert throw; either is logged and the default
                        // value is kept, so each flag is read on its own.
                        try
                        {
                            _libraryInToolbox = Convert.ToBoolean(libraryInToolboxNode.InnerText);
                        }
                        catch (Exception exception)
                        {
                            ToolboxConstants.LogMessageError("Exception loading UI settings", this, exception);
                        }

                        // reads the "LargeIcons" boolean node in the settings
                        XmlNode largeIconsToolboxNode = toolboxNode.SelectSingleNode("LargeIcons");
                        try
                        {
                            _largeIconsToolbox = Convert.ToBoolean(largeIconsToolboxNode.InnerText);
                        }
                        catch (Exception exception)
                        {
                            ToolboxConstants.LogMessageError("Exception loading UI settings", this, exception);
                        }

                        // reads the "ShowText" boolean node in the settings
                        XmlNode showTextToolboxNode = toolboxNode.SelectSingleNode("ShowText");
                        try
                        {
                            _showTextToolbox = Convert.ToBoolean(showTextToolboxNode.InnerText);
                        }
                        catch (Exception exception)
                        {
                            ToolboxConstants.LogMessageError("Exception loading UI settings", this, exception);
                        }
                    }

                    if (libraryNode != null)
                    {
                        // reads the "LargeIcons" boolean node in the settings
                        XmlNode largeIconsLibraryNode = libraryNode.SelectSingleNode("LargeIcons");
                        try
                        {
                            _largeIconsLibrary = Convert.ToBoolean(largeIconsLibraryNode.InnerText);
                        }
                        catch (Exception exception)
                        {
                            ToolboxConstants.LogMessageError("Exception loading UI settings", this, exception);
                        }

                        // reads the "ShowText" boolean node in the settings
                        XmlNode showTextLibraryNode = libraryNode.SelectSingleNode("ShowText");
                        try
                        {
                            _showTextLibrary = Convert.ToBoolean(showTextLibraryNode.InnerText);
                        }
                        catch (Exception exception)
                        {
                            ToolboxConstants.LogMessageError("Exception loading UI settings", this, exception);
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // True once the root is "UISettings", even if some flags failed to parse.
            return true;
        }

        /// <summary>
        /// Saves the library settings under the given path.
        /// </summary>
        /// <param name="path"></param>
        internal void SaveToDisk(string path)
        {
            XmlDocument settingsDoc = new XmlDocument();

            try
            {
                // The skeleton gives each flag a fixed element for the XPath lookups below; SnapIn
                // elements are appended to the root after Toolbox and Library.
                settingsDoc.LoadXml(
                    "<UISettings><Toolbox><LibraryInToolbox></LibraryInToolbox><LargeIcons></LargeIcons><ShowText></ShowText></Toolbox><Library><LargeIcons></LargeIcons><ShowText></ShowText></Library></UISettings>");
            }
            catch (Exception exception)
            {
                ToolboxConstants.LogMessageError("Exception while saving UI settings", this, exception);
                return;
            }

            XmlNode rootNode = settingsDoc.DocumentElement;
            if (null != rootNode)
            {
                if (_snapInStates.Count > 0)
                {
                    // save snap-ins and default panes
                    foreach (string snapInName in _snapInStates.Keys)
                    {
                        XmlElement snapInNode = settingsDoc.CreateElement("SnapIn");
                        if (null != snapInNode)
                        {
                            snapInNode.SetAttribute("Name", snapInName);
                            snapInNode.SetAttribute("DefaultPane", _snapInStates[snapInName] as string);

                            rootNode.AppendChild(snapInNode);
                        }
                    }
                }

                XmlNode libraryInToolboxNode = rootNode.SelectSingleNode("Toolbox/LibraryInToolbox");  
                if (null != libraryInToolboxNode)
                {
                    // bool.ToString writes "True" or "False", which Convert.ToBoolean reads back
                    // in ReadFromDisk.
                    libraryInToolboxNode.InnerText = _libraryInToolbox.ToString();
                }

                XmlNode largeIconsNode = rootNode.SelectSingleNode("Toolbox/LargeIcons");  
                if (null != largeIconsNode)
                {
                    largeIconsNode.InnerText = _largeIconsToolbox.ToString();
                }
                
                XmlNode showTextNode = rootNode.SelectSingleNode("Toolbox/ShowText");  
                if (null != showTextNode)
                {
                    showTextNode.InnerText = _showTextToolbox.ToString();
                }

                largeIconsNode = rootNode.SelectSingleNode("Library/LargeIcons");  
                if (null != largeIconsNode)
                {
                    largeIconsNode.InnerText = _largeIconsLibrary.ToString();
                }

                showTextNode = rootNode.SelectSingleNode("Library/ShowText");  
                if (null != showTextNode)
                {
                    showTextNode.InnerText = _showTextLibrary.ToString();
                }
            }

            // A failure to build the skeleton returns before this point, so no file is written in
            // that case.
            FileSystemHelper.XmlSave(settingsDoc, path, "UI Settings");
        }

        #endregion
    }
    #endregion 
}
