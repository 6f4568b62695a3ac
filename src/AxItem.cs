using System;
using System.Xml;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// AxItem represents a activex control represented in the toolbox.
    /// To be more specific it goes further up to the level before it is transformed to IHmiXXX representatives.
    /// </summary>
    public class AxItem
    {
        #region Fields

        /// <summary>
        /// The ProgID, IconPath and OCXFileName setters ignore null, so those three fields never
        /// hold null. DisplayName, LibraryName, Language and Version accept null.
        /// </summary>
        private string _displayName = string.Empty;
        private string _progID      = string.Empty;

        private string _iconPath    = string.Empty;
        private string _ocxFileName = string.Empty;

        /// <summary>
        /// Whether an item must be added to the toolbox.
        /// </summary>
        private bool _hasToBeAdded;

        /// <summary>
        /// Whether an item must be removed from the toolbox.
        /// </summary>
        private bool _hasToBeRemoved;

        /// <summary>
        /// This item is in the project added black list.
        /// Implies not added to the toolbox.
        /// </summary>
        private bool _inBlackList;

        /// <summary>
        /// True if this item is already part of a toolbox tab.
        /// </summary>
        private bool _alreadyInToolbox;

        /// <summary>Version of the OCX.</summary>
        private string _version = "Unknown";
        /// <summary>To which library this OCX belongs.</summary>
        private string _library = string.Empty;
        /// <summary>Version of language of OCX.</summary>
        private string _language = "Unknown";
        /// <summary>ResourceID for the icon image list item.</summary>
        private int _iconResourceID = -1;
        /// <summary>The guid of the good old com object.</summary>
        private Guid _guid = Guid.Empty;

        /// <summary>
        /// The underlying toolbox data item.
        /// </summary>
        private AxToolboxDataItem _axToolboxDataItem;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for supplying an AxToolBoxItem.
        /// </summary>
        /// <param name="inAxToolboxDataItem"></param>
        public AxItem(AxToolboxDataItem inAxToolboxDataItem)
        {
            // Leaves _guid as Guid.Empty. The item counts as already in the toolbox even when the
            // data item passed in is null.
            _axToolboxDataItem = inAxToolboxDataItem;
            _alreadyInToolbox = true;
        }
        /// <summary>
        /// Constructor good old waterline style.
        /// </summary>
        /// <param name="inGuid">The guid.</param>
        /// <param name="inAlreadyInToolbox">Because the toolbox already knows this guy great.</param>
		public AxItem(string inGuid, bool inAlreadyInToolbox)
        {
			// new Guid(string) throws ArgumentNullException on null and FormatException on
			// malformed text. None of the constructors catch either one.
			_guid = new System.Guid(inGuid);
            _alreadyInToolbox = inAlreadyInToolbox;
        }

        /// <summary>
        /// Constructor good old waterline style.
        /// </summary>
        /// <param name="inGuid">The guid.</param>
        /// <param name="inPathToOCX">The filename of the corresponding ocx.</param>
        /// <param name="inAlreadyInToolbox">Because the toolbox already knows this guy great.</param>
        public AxItem(string inGuid, string inPathToOCX, bool inAlreadyInToolbox)
        {
			_guid = new System.Guid(inGuid);
            // A null path is ignored by the setter, so OCXFileName stays empty.
            OCXFileName = inPathToOCX;
            _alreadyInToolbox = inAlreadyInToolbox;
        }

        /// <summary>
        /// Traditional contructor.
        /// </summary>
        /// <param name="inGuid"></param>
        /// <param name="inProgID"></param>
        /// <param name="inPathToOCX"></param>
        public AxItem(string inGuid, string inProgID, string inPathToOCX)
        {
			// This constructor and the next leave _alreadyInToolbox false. Later, HasToBeAdded can
			// be set but HasToBeRemoved cannot.
			_guid = new System.Guid(inGuid);
            ProgID = inProgID;
            OCXFileName = inPathToOCX;
        }

        /// <summary>
        /// Traditional contructor with icon path and resource ID.
        /// </summary>
        /// <param name="inGuid"></param>
        /// <param name="inProgID"></param>
        /// <param name="inPathToOCX"></param>
        /// <param name="inPathToIcon"></param>
        /// <param name="inResourceID"></param>
        public AxItem(string inGuid, string inProgID, string inPathToOCX, string inPathToIcon, int inResourceID)
        {
			_guid = new System.Guid(inGuid);
            ProgID = inProgID;
            OCXFileName = inPathToOCX;
            IconPath = inPathToIcon;
            // Without this constructor, IconResourceID keeps its default of -1.
            IconResourceID = inResourceID;
        }
        #endregion

        #region Accessor and Mutator methods

            /// <summary>
            /// The underlying AxToolboxItem.
            /// </summary>
            public AxToolboxDataItem AxToolboxItem
            {
                get { return _axToolboxDataItem; }
                set
                {
                    _axToolboxDataItem = value;
                    // Only a non-null item marks this entry as in the toolbox. Assigning null
                    // keeps the previous flag.
                    if (value != null)
                    {
                        _alreadyInToolbox = true;
                    }
                }
            }

            /// <summary>
            /// The guid of the COM object.
            /// </summary>
			public Guid Guid
            {
                get { return _guid; }
            }

            /// <summary>
            /// Exposes the flag whether this activeX control is already in a toolbox category or not.
            /// </summary>
            public bool AlreadyInToolbox
            {
                get { return _alreadyInToolbox; }
                set { _alreadyInToolbox = value; }
            }

            /// <summary>
            /// Exposes the display name of the corresponding activeX control.
            /// </summary>
            public string DisplayName
            {
                get { return _displayName; }
                set { _displayName = value;
                }
            }

            /// <summary>
            /// Exposes the flag whether this activeX control needs to be added to the toolbox or not.
            /// </summary>
            public bool HasToBeAdded
            {
                get { return _hasToBeAdded; }
                // Writes are ignored while the item is already in the toolbox. Set
                // AlreadyInToolbox first. Changing it later does not clear a flag already set, so
                // HasToBeAdded and HasToBeRemoved can both end up true.
                set { if (!_alreadyInToolbox) { _hasToBeAdded = value; } }
            }

            /// <summary>
            /// Exposes the flag whether this activeX control is black-listed or not.
            /// </summary>
            public bool InBlackList
            {
                get { return _inBlackList; }
                set { _inBlackList = value; }
            }

            /// <summary>
            /// Exposes the flag whether this activeX control needs to be removed to the toolbox or not.
            /// </summary>
            public bool HasToBeRemoved
            {
                get { return _hasToBeRemoved; }
                // Mirror of HasToBeAdded: writes are ignored unless the item is already in the
                // toolbox.
                set { if (_alreadyInToolbox) { _hasToBeRemoved = value; } }
            }

            /// <summary>
            /// Exposes the ProgID of the corresponding activeX control.
            /// </summary>
            public string ProgID
            {
                get { return _progID; }
                set
                {
                    if (value != null)
                    {
                        _progID = value;
                    }
                }
            }

            /// <summary>
            /// Exposes the path to the corresponding activeX control's icon attached.
            /// </summary>
            public string IconPath
            {
                get { return _iconPath; }
                set
                {
                    if (value != null)
                    {
                        _iconPath = value;
                    }
                }
            }

            /// <summary>
            /// Exposes the resource ID of the corresponding activeX control's icon attached.
            /// </summary>
            public int IconResourceID
            {
                get { return _iconResourceID; }
                set { _iconResourceID = value; }
            }

            /// <summary>
            /// Exposes the file-name of the corresponding activeX control.
            /// </summary>
            public string OCXFileName
            {
                get { return _ocxFileName; }
                set
                {
                    if (value != null)
                    {
                        _ocxFileName = value;
                    }
                }
            }

            /// <summary>
            /// The library where the OCX is currently named after.
            /// </summary>
            public string LibraryName
            {
                get { return _library; }
                set { _library = value; }
            }

        /// <summary>
        /// Language of the current OCX.
        /// </summary>
        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }

        /// <summary>
        /// Version of the current OCX.
        /// </summary>
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        #endregion
        #region Limited output capabilities

        /// <summary>
        /// Output to a xml node.
        /// </summary>
        /// <param name="xmlDocument">The Xml document in charge.</param>
        /// <returns>The new node or null if xmlDocument was null.</returns>
        internal XmlNode GenerateXmlOutput(XmlDocument xmlDocument)
        {
            // Returns null rather than throwing when there is no document to create nodes in.
            if (xmlDocument == null)
            {
                return null;
            }

            XmlElement axItemNode = xmlDocument.CreateElement("AxItem");

            if (axItemNode != null)
            {
                // When present, the black-list comment is always the first child, ahead of the
                // Guid element.
                if (InBlackList)
                {
                    XmlComment blackListedReason = xmlDocument.CreateComment("Info: Control is black-listed!");
                    axItemNode.AppendChild(blackListedReason);
                }

                // Add this to the AxItem element node.
                axItemNode.SetAttribute("DisplayName", _displayName);
                axItemNode.SetAttribute("ProgID", _progID);
                axItemNode.SetAttribute("FileName", _ocxFileName);
                // Add the guid of the COM object to the AxItem element node.
                XmlElement axItemGuidNode = xmlDocument.CreateElement("Guid");
                if (axItemGuidNode != null)
                {
                    // Guid.ToString() uses the default "D" format: 32 lowercase hex digits in
                    // 8-4-4-4-12 groups, without braces.
                    axItemGuidNode.InnerText = _guid.ToString();
                    axItemNode.AppendChild(axItemGuidNode);
                }
            }
            return axItemNode;
        }

        /// <summary>
        /// Output to the given parent xml node.
        /// </summary>
        /// <param name="xmlDocument">The Xml document in charge.</param>
        /// <param name="parentNode">The node the output is appended to.</param>
        internal void GenerateBlackListOutput(XmlDocument xmlDocument, XmlNode parentNode)
        {
            // Writes nothing when either argument is null.
            if (xmlDocument == null || parentNode == null)
            {
                return;
            }

            // Unlike GenerateXmlOutput, the display name and ProgID are written only as XML
            // comments. Only the Guid element follows as data.
            XmlComment displayNameComment = xmlDocument.CreateComment(_displayName);
            if (displayNameComment != null)
            {
                parentNode.AppendChild(displayNameComment);
            }
            XmlComment progIDComment = xmlDocument.CreateComment(_progID);
            if (progIDComment != null)
            {
                parentNode.AppendChild(progIDComment);
            }
            // Add the guid of the COM object to the parent node.
            XmlElement axItemGuidNode = xmlDocument.CreateElement("Guid");
            if (axItemGuidNode != null)
            {
                axItemGuidNode.InnerText = _guid.ToString();
                parentNode.AppendChild(axItemGuidNode);
            }
        }
        #endregion
    }
}
