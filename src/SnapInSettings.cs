/*
 * Keeps the default pane chosen for each snap-in as a map from snap-in name to pane name, and
 * reads and writes it as SnapIn elements with Name and DefaultPane attributes. An instance is
 * filled with two built-in entries by Init, copied from another instance, migrated from the older
 * UISettings, or parsed from an XML node; Init runs from the default constructor and for a null
 * source. SaveToXML writes one element per entry and the XML constructor reads that shape back,
 * while GetDefaultPane and SetDefaultPane give lookup and add-or-replace access in between.
 */
using System;
using System.Xml;
using System.Collections;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region SnapInSettings

    /// <summary>
    /// Class to handle the states of the snap-ins.
    /// </summary>
    internal class SnapInSettings
    {
        #region private attributes

        // names and default panes of all snap-ins
        private System.Collections.Hashtable _snapInStates = new System.Collections.Hashtable(10);

        #endregion
        
        #region Constructor

        #region public SnapInSettings()
        public SnapInSettings()
        {
            Init();
        }
        #endregion

        #region public SnapInSettings(UISettings oldSettings)
        /// <summary>
        /// A null source gets the Init defaults. When the old table is empty, GetSnapIns returns
        /// null and this table stays empty, without the Init entries.
        /// </summary>
        public SnapInSettings(UISettings oldSettings)
        {
            if (oldSettings == null)
            {
                Init();
                return;
            }

            string[] snapInNames = oldSettings.GetSnapIns();
            if (snapInNames != null)
            {
                for (int j = 0; j < snapInNames.Length; j++)
                {
                    // Add throws on a duplicate key, but the names come from another Hashtable's
                    // keys, so each one is distinct.
                    _snapInStates.Add(snapInNames[j], oldSettings.GetSnapInDefaultPane(snapInNames[j]));
                }
            }
        }
        #endregion

        #region public SnapInSettings(SnapInSettings inSnapInSettings)
        /// <summary>
        /// Pane values are strings, so after copying this instance keeps its own table of name and
        /// pane pairs.
        /// </summary>
        public SnapInSettings(SnapInSettings inSnapInSettings)
        {
            if (inSnapInSettings == null)
            {
                Init();
                return;
            }

            string defaultPane;
            // SnapIns returns an empty array, never null, so an empty source gives an empty table
            // here.
            foreach (string snapInName in inSnapInSettings.SnapIns)
            {               
                defaultPane = inSnapInSettings.GetDefaultPane(snapInName);
                _snapInStates.Add(snapInName, defaultPane);
            }
        }
        #endregion

        #region public SnapInSettings(XmlNode inNode)
        /// <summary>
        /// Init is not run for a non-null node, so a node with no usable SnapIn children leaves the
        /// table empty.
        /// </summary>
        public SnapInSettings(XmlNode inNode)
        {
            if (inNode == null)
            {
                Init();
                return;
            }

            // handle current snap-in states
            XmlNodeList snapInsNodes = inNode.SelectNodes("SnapIn");
            XmlAttribute nameAttr, paneAttr;
            foreach (XmlNode snapInNode in snapInsNodes)
            {
                nameAttr = snapInNode.Attributes["Name"];
                paneAttr = snapInNode.Attributes["DefaultPane"];
                // Elements lacking Name or DefaultPane are skipped. Since the table starts empty
                // here, the ContainsKey branch is reached for a repeated Name, and the later
                // element's pane wins.
                if (nameAttr != null && paneAttr != null)
                {
                    if (_snapInStates.ContainsKey(nameAttr.Value))
                    {
                        // set default pane from xml node
                        _snapInStates[nameAttr.Value] = paneAttr.Value;
                    }
                    else
                    {
                        // new snap-in (this can happen if new snap-ins are added to the toolbox/library and the
                        // component settings are not inspected)
                        _snapInStates.Add(nameAttr.Value, paneAttr.Value);
                    }
                }
            }
        }
        #endregion 

        #region private void Init()
        /// <summary>
        /// Add throws on an existing key; every caller runs this while the table is still empty.
        /// </summary>
        private void Init()
        {
            // if SnapIns are added
            _snapInStates.Add("RuntimeSnapIn", "Report Objects");
            _snapInStates.Add("ScreenSnapIn", "Simple Objects");
        }
        #endregion

        #endregion

        #region Methods

        #region public bool SetXml(XmlNode parentNode)
        /// <summary>
        /// Appends one SnapIn element per entry in Hashtable order and returns true for any
        /// non-null parentNode; an empty table writes nothing.
        /// </summary>
        public bool SaveToXML(XmlNode parentNode)
        {
            if (parentNode == null || _snapInStates == null)
            {
                return false;
            }

            // save snap-ins and default panes
            if (_snapInStates.Count > 0)
            {
                // save snap-ins and default panes
                foreach (string snapInName in _snapInStates.Keys)
                {
                    XmlElement snapInNode = parentNode.OwnerDocument.CreateElement("SnapIn");
                    if (null != snapInNode)
                    {
                        snapInNode.SetAttribute("Name", snapInName);
                        snapInNode.SetAttribute("DefaultPane", _snapInStates[snapInName] as string);

                        parentNode.AppendChild(snapInNode);
                    }
                }
            }

            return true;
        }
        #endregion

        #region public string GetDefaultPane(string SnapInName)
        /// <summary>
        /// Gets the default pane of the snap-in with the given name
        /// </summary>
        /// <param name="SnapInName"></param>
        /// <returns></returns>
        public string GetDefaultPane(string SnapInName)
        {
            // Unknown names give an empty string rather than null; a null name makes ContainsKey
            // throw ArgumentNullException.
            if (_snapInStates.ContainsKey(SnapInName))
            {
                return _snapInStates[SnapInName] as string;
            }
            return string.Empty;
        }
        #endregion

        #region public void SetDefaultPane(string SnapInName, string DefaultPane)
        /// <summary>
        /// Set the default pane of the snap-in with the given name
        /// </summary>
        /// <param name="SnapInName"></param>
        /// <param name="DefaultPane"></param>
        public void SetDefaultPane(string SnapInName, string DefaultPane)
        {
            // Replaces the pane of a known snap-in, otherwise adds the snap-in.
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
        
        #endregion

        #region Properties

        #region public string[] SnapIns
        /// <summary>
        /// Gets the names of all snap-ins
        /// </summary>
        /// <returns></returns>
        public string[] SnapIns
        {
            get
            {
                // Unlike FrameSettings.Frames, this returns an array in every case, empty when
                // there are no snap-ins.
                string[] snapInNames = new string[_snapInStates.Count];
                _snapInStates.Keys.CopyTo(snapInNames, 0);
                return snapInNames;
            }
        }
        #endregion

        #endregion
    }
    #endregion
}
