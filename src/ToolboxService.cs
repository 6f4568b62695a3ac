using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Framework;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region ToolboxService

    /// <summary>
    /// The toolbox service of the snap-in: panes, items, selection and the toolbox configuration files.
    /// </summary>
    public class ToolboxService : IToolboxService
    {
        #region Member

        // installed default configuration (ToolboxSystemRoot) and the user's changes (WorkingDir)
        private const string SystemFileName = "StandardPanes.xml";
        private const string UserFileName = "UserPanes.xml";

        private IContext _context;
        private ArrayList _panes = new ArrayList();
        private string _selectedCategory = string.Empty;
        private bool _stamping;
        private bool _changingCultureInProgress;
        private bool _hidingPanes;
        #endregion

        #region Events

        public event ToolboxServiceEventHandler Events;
        #endregion

        #region Constructor

        /// <summary>
        /// The context may be null; paths then fall back to the application base and
        /// ApplicationData folders, and ConnectToProjectEvents does nothing.
        /// </summary>
        public ToolboxService(IContext context)
        {
            _context = context;
        }
        #endregion

        #region Properties

        /// <summary>
        /// All panes (Pane objects) in registration order.
        /// </summary>
        public ICollection Panes
        {
            get { return _panes; }
        }

        /// <summary>
        /// Key of the active pane; setting it raises ActivePaneChanged.
        /// </summary>
        public string SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                // Null is stored as the empty string, because a null key passed to GetPane would
                // mean "the active pane" rather than "no pane".
                string newCategory = value != null ? value : string.Empty;
                if (newCategory == _selectedCategory)
                {
                    return;
                }
                // The old pane is looked up before the key changes, so its active item can be
                // dropped and the tool does not stay selected in a pane that is no longer active.
                Pane oldPane = GetPane(_selectedCategory, false);
                if (oldPane != null)
                {
                    oldPane.DropActiveItem();
                }
                _selectedCategory = newCategory;
                // The event carries the new pane. That pane is null when no registered pane has
                // the key.
                FireEvent(ToolboxServiceEvents.ActivePaneChanged, GetPane(newCategory, false));
            }
        }

        /// <summary>
        /// True: the selected tool stays selected after a use.
        /// </summary>
        public bool Stamping
        {
            get { return _stamping; }
            set { _stamping = value; }
        }

        public bool ChangingCultureInProgress
        {
            get { return _changingCultureInProgress; }
        }
        #endregion

        #region Panes

        /// <summary>
        /// Registers a pane created elsewhere; a pane with the same key is kept.
        /// </summary>
        internal void AddPane(Pane pane)
        {
            // If a key is registered twice, the first pane wins; the second is ignored without an
            // event.
            if (pane == null || GetPane(pane.name, false) != null)
            {
                return;
            }
            _panes.Add(pane);
            FireEvent(ToolboxServiceEvents.ItemInsert, pane);
        }

        /// <summary>
        /// Returns the pane with the given key (null: the active pane); ignoreCase compares the key ignoring case.
        /// </summary>
        public Pane GetPane(string name, bool ignoreCase)
        {
            // A null name stands for the active pane, and the stored key is compared
            // case-sensitively.
            if (name == null)
            {
                name = _selectedCategory;
                ignoreCase = false;
            }
            foreach (Pane pane in _panes)
            {
                // The invariant culture keeps key matching independent of the UI language. With a
                // case-insensitive compare, "i" and "I" match under every culture.
                if (string.Compare(pane.name, name, ignoreCase, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    return pane;
                }
            }
            return null;
        }

        internal void FireEvent(ToolboxServiceEvents action, Pane pane)
        {
            // Handlers run synchronously on the calling thread; without subscribers nothing
            // happens.
            if (Events != null)
            {
                Events(this, new ToolboxServiceEventArgs(action, pane));
            }
        }

        /// <summary>
        /// Shows the panes that offer something to the view (all without a view) and selects the default pane.
        /// </summary>
        public void HidePanes(IView view, string defaultPaneName)
        {
            // the event below makes the toolbox refresh its state, which calls HidePanes again
            if (_hidingPanes)
            {
                return;
            }
            _hidingPanes = true;
            try
            {
                foreach (Pane pane in _panes)
                {
                    if (IsSpecialPane(pane))
                    {
                        continue;
                    }
                    // A pane is visible without a view, or when at least one of its items is
                    // Ready. Special panes keep whatever visibility they already had.
                    pane.SetVisible(view == null || HasReadyItem(pane));
                }

                Pane defaultPane = string.IsNullOrEmpty(defaultPaneName) ? null : GetPane(defaultPaneName, false);
                // The default pane is selected only if it is still visible after the pass above.
                // Otherwise the current selection stays.
                if (defaultPane != null && defaultPane.Visible)
                {
                    // This raises ActivePaneChanged and drops the previous pane's active item.
                    SelectedCategory = defaultPane.name;
                }
                FireEvent(ToolboxServiceEvents.PaneItemsChanged, null);
            }
            finally
            {
                // Cleared in finally so that an exception cannot leave HidePanes permanently
                // disabled.
                _hidingPanes = false;
            }
        }

        /// <summary>
        /// Raises PaneItemsChanged for a pane (null: all panes) so its items are evaluated again.
        /// </summary>
        public void Refresh(Pane pane)
        {
            FireEvent(ToolboxServiceEvents.PaneItemsChanged, pane);
        }

        public void RefreshPane(Pane pane)
        {
            Refresh(pane);
        }

        public void RefreshActivePane()
        {
            Pane pane = GetPane(null, false);
            // Without an active pane nothing is raised. Refresh(null) would mean all panes
            // instead.
            if (pane != null)
            {
                Refresh(pane);
            }
        }

        /// <summary>
        /// Empties all panes filled from the configuration.
        /// </summary>
        public void ResetToolbox()
        {
            foreach (Pane pane in _panes)
            {
                // Library panes are not filled from the configuration, so their items stay.
                if (!(pane is LibraryPane))
                {
                    pane.ClearItems();
                }
            }
            FireEvent(ToolboxServiceEvents.ItemsCleared, null);
        }

        private static bool IsSpecialPane(Pane pane)
        {
            // These panes keep their visibility when HidePanes runs.
            return pane is LibraryPane
                || pane.name == ToolboxConstants.MyControlsPaneName
                || pane.name == ToolboxConstants.ImageFileBrowserPaneName;
        }

        private static bool HasReadyItem(Pane pane)
        {
            foreach (PaneItem item in pane.Items)
            {
                if (item.State == ToolboxItemState.Ready)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Selection

        /// <summary>
        /// The data item of the active pane's active item, or null.
        /// </summary>
        public ToolboxItem GetSelectedToolboxItem()
        {
            Pane pane = GetPane(null, false);
            if (pane == null || pane.ActiveItem == null)
            {
                return null;
            }
            return pane.ActiveItem.ToolboxDataItem;
        }

        /// <summary>
        /// Called after the selected tool was used; drops it unless stamping.
        /// </summary>
        public void SelectedToolboxItemUsed()
        {
            if (_stamping)
            {
                return;
            }
            Pane pane = GetPane(null, false);
            if (pane != null)
            {
                pane.ActiveItem = null;
            }
        }

        /// <summary>
        /// Makes the given item (a PaneItem or its data item) the tool of the active pane; null drops the tool.
        /// </summary>
        public void FireSelectedItemChanged(object item)
        {
            Pane pane = GetPane(null, false);
            if (pane == null)
            {
                return;
            }
            PaneItem found = null;
            if (item != null)
            {
                foreach (PaneItem paneItem in pane.Items)
                {
                    // Matches either the PaneItem itself or its data item; the first hit wins.
                    if (paneItem == item || paneItem.ToolboxDataItem == item)
                    {
                        found = paneItem;
                        break;
                    }
                }
            }
            // An item that is not in the active pane leaves found null, so the tool is dropped.
            pane.ActiveItem = found;
        }
        #endregion

        #region ActiveX items

        /// <summary>
        /// All ActiveX items now in the toolbox.
        /// </summary>
        public ArrayList GetAxToolboxDataItems()
        {
            ArrayList result = new ArrayList();
            foreach (Pane pane in _panes)
            {
                if (pane is LibraryPane)
                {
                    continue;
                }
                foreach (PaneItem item in pane.Items)
                {
                    if (item.ToolboxDataItem is AxToolboxDataItem)
                    {
                        result.Add(item.ToolboxDataItem);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds ActiveX items to a pane (created if missing); controls already there are skipped.
        /// </summary>
        public void AddAxToolboxDataItems(AxToolboxDataItem[] items, string paneName)
        {
            // A missing pane is created with paneName as key and display name and index 0; AddPane
            // raises ItemInsert for it.
            Pane pane = GetOrCreateMyControlsPane(paneName);
            foreach (AxToolboxDataItem item in items)
            {
                // Null entries are skipped. Duplicates are detected by GUID, both against the pane
                // and within the array, because items added earlier are found by later lookups.
                // The array itself must not be null.
                if (item != null && FindAxItem(pane, item.GUID) == null)
                {
                    pane.AddItem(new PaneItem(pane, item));
                }
            }
            // Raised even when every item was already present.
            FireEvent(ToolboxServiceEvents.PaneItemsChanged, pane);
        }

        /// <summary>
        /// Removes every item whose data item is marked ToBeDeleted; saves when asked.
        /// </summary>
        public void DeleteItems(bool save)
        {
            foreach (Pane pane in _panes)
            {
                if (pane is LibraryPane)
                {
                    continue;
                }
                // Matching items are collected first, so Items is not changed while it is being
                // enumerated.
                ArrayList removed = new ArrayList();
                foreach (PaneItem item in pane.Items)
                {
                    if (item.ToolboxDataItem != null && item.ToolboxDataItem.ToBeDeleted)
                    {
                        removed.Add(item);
                    }
                }
                foreach (PaneItem item in removed)
                {
                    pane.RemoveItem(item);
                }
                // PaneItemsChanged is raised only for panes that actually lost items.
                if (removed.Count > 0)
                {
                    FireEvent(ToolboxServiceEvents.PaneItemsChanged, pane);
                }
            }
            if (save)
            {
                Configuration_Save();
            }
        }

        private Pane GetOrCreateMyControlsPane(string paneName)
        {
            Pane pane = GetPane(paneName, false);
            if (pane == null)
            {
                pane = new Pane(this, paneName, paneName, 0);
                AddPane(pane);
            }
            return pane;
        }

        private static PaneItem FindAxItem(Pane pane, Guid guid)
        {
            foreach (PaneItem item in pane.Items)
            {
                AxToolboxDataItem axItem = item.ToolboxDataItem as AxToolboxDataItem;
                if (axItem != null && axItem.GUID == guid)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion

        #region Configuration

        public string Configuration_GetPath(ConfigurationPathType pathType)
        {
            return Configuration_GetPath(pathType, false);
        }

        /// <summary>
        /// Folder of the given kind (WorkingDir ends with a separator); create=true creates it.
        /// </summary>
        public string Configuration_GetPath(ConfigurationPathType pathType, bool create)
        {
            // With no context or no IConfiguration service, the application base folder and the
            // roaming ApplicationData folder are used.
            IConfiguration configuration = _context != null ? _context.GetService(typeof(IConfiguration)) as IConfiguration : null;
            string baseDirectory = configuration != null ? configuration.BaseDirectory : AppDomain.CurrentDomain.BaseDirectory;
            string path;
            switch (pathType)
            {
                case ConfigurationPathType.ConfigurationPathTypeDataSystemRoot:
                    path = Path.Combine(baseDirectory, "Data");
                    break;
                case ConfigurationPathType.ConfigurationPathTypeToolboxSystemRoot:
                    path = Path.Combine(baseDirectory, "Toolbox");
                    break;
                case ConfigurationPathType.ConfigurationPathTypeDataUserRoot:
                    path = Path.Combine(GetUserDirectory(configuration), "Data");
                    break;
                // WorkingDir and any other value map to the user's Toolbox folder.
                default:
                    path = Path.Combine(GetUserDirectory(configuration), "Toolbox");
                    break;
            }
            // Only Configuration_Save asks for creation, so reading never creates folders.
            if (create && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // WorkingDir is the only kind returned with a trailing separator, so callers can
            // append a file name with +. The folder is created before the separator is added.
            if (pathType == ConfigurationPathType.WorkingDir)
            {
                path += Path.DirectorySeparatorChar;
            }
            return path;
        }

        private static string GetUserDirectory(IConfiguration configuration)
        {
            if (configuration != null)
            {
                return configuration.GetSubdirectory("UserApplicationData");
            }
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        /// <summary>
        /// Reads the installed panes and merges the user's changes; registered panes are filled, the others created.
        /// </summary>
        public void Configuration_Load()
        {
            ArrayList newPanes = new ArrayList();
            ArrayList filledPanes = new ArrayList();

            string systemFile = Path.Combine(Configuration_GetPath(ConfigurationPathType.ConfigurationPathTypeToolboxSystemRoot), SystemFileName);
            XmlDocument systemDocument = LoadDocument(systemFile);
            // A missing or unreadable installed file adds no panes, but the user file is still
            // merged.
            if (systemDocument != null)
            {
                foreach (XmlElement paneElement in systemDocument.DocumentElement.SelectNodes("Pane"))
                {
                    string key = paneElement.GetAttribute("Name");
                    // Library panes are never filled from the configuration; their element and its
                    // items are skipped.
                    Pane pane = GetPane(key, false);
                    if (pane is LibraryPane)
                    {
                        continue;
                    }
                    // New panes are added directly instead of through AddPane. That defers their
                    // ItemInsert until the user file has been merged.
                    if (pane == null)
                    {
                        string displayName = paneElement.GetAttribute("DisplayName");
                        // DisplayName falls back to the key. A missing or non-integer Index
                        // becomes 0.
                        pane = new Pane(this, key, displayName.Length > 0 ? displayName : key, ReadInt(paneElement, "Index"));
                        // Only the exact value "false" hides a pane; a missing attribute means
                        // visible.
                        pane.SetVisible(paneElement.GetAttribute("Visible") != "false");
                        _panes.Add(pane);
                        newPanes.Add(pane);
                    }
                    else
                    {
                        // A registered pane is emptied before it is refilled, so loading twice
                        // does not duplicate its items.
                        pane.ClearItems();
                        filledPanes.Add(pane);
                    }
                    // Only the exact value "true" counts. Any other value, or no attribute, clears
                    // the flag.
                    pane.IsPreconfigurable = paneElement.GetAttribute("Preconfigurable") == "true";

                    foreach (XmlElement itemElement in paneElement.SelectNodes("Item"))
                    {
                        ToolboxDataItem dataItem = new ToolboxDataItem(itemElement.GetAttribute("Type"));
                        // The DisplayName attribute serves as the resource key. An unknown key
                        // keeps the attribute text as the name.
                        dataItem.DisplayName = GetDisplayNameFromResource(itemElement.GetAttribute("DisplayName"), dataItem.LoadItemType());
                        PaneItem item = new PaneItem(pane, dataItem);
                        item.SnapIn = itemElement.GetAttribute("SnapIn");
                        pane.AddItem(item);
                    }
                }
            }

            // The user file is merged before any event is raised, so listeners see the final
            // items. Panes created there for ActiveX items are appended to newPanes.
            LoadUserFile(newPanes);

            // Panes created by this load get ItemInsert; panes that were refilled get
            // ItemResolveData.
            foreach (Pane pane in newPanes)
            {
                FireEvent(ToolboxServiceEvents.ItemInsert, pane);
            }
            foreach (Pane pane in filledPanes)
            {
                FireEvent(ToolboxServiceEvents.ItemResolveData, pane);
            }
        }

        /// <summary>
        /// Merges the user's file: preconfigured data descriptions and ActiveX items.
        /// </summary>
        private void LoadUserFile(ArrayList newPanes)
        {
            // The WorkingDir path already ends with a separator, so the file name is simply
            // appended.
            XmlDocument userDocument = LoadDocument(Configuration_GetPath(ConfigurationPathType.WorkingDir) + UserFileName);
            if (userDocument == null)
            {
                return;
            }
            foreach (XmlNode node in userDocument.DocumentElement.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                // Comments, whitespace and other non-element nodes are skipped.
                if (element == null)
                {
                    continue;
                }
                string paneName = element.GetAttribute("Pane");
                if (element.Name == "Item")
                {
                    // An Item entry for a pane that no longer exists is ignored.
                    Pane pane = GetPane(paneName, false);
                    if (pane == null)
                    {
                        continue;
                    }
                    foreach (PaneItem item in pane.Items)
                    {
                        // Items are matched by type name and default name. Only the first match
                        // receives the stored description.
                        if (item.ToolboxDataItem != null
                            && item.ToolboxDataItem.TypeName == element.GetAttribute("Type")
                            && item.DefaultName == element.GetAttribute("DefaultName"))
                        {
                            // The description is replaced. It becomes null when no Format child
                            // could be read.
                            item.ToolboxDataItem.DataDescription = ReadDescription(element);
                            break;
                        }
                    }
                }
                else if (element.Name == "AxItem")
                {
                    Pane pane = GetPane(paneName, false);
                    if (pane == null)
                    {
                        // An ActiveX item recreates its pane if missing, with the key as display
                        // name and index 0. The pane is added to newPanes so the caller raises
                        // ItemInsert for it.
                        pane = new Pane(this, paneName, paneName, 0);
                        _panes.Add(pane);
                        newPanes.Add(pane);
                    }
                    AxToolboxDataItem axItem = new AxToolboxDataItem();
                    // A missing or malformed Guid attribute throws FormatException, which is not
                    // caught in this method.
                    axItem.GUID = new Guid(element.GetAttribute("Guid"));
                    axItem.Name = element.GetAttribute("Name");
                    axItem.DisplayName = element.GetAttribute("DisplayName");
                    string bitmap = element.GetAttribute("Bitmap");
                    if (bitmap.Length > 0)
                    {
                        axItem.Bitmap = BitmapFromBase64(bitmap);
                    }
                    axItem.DataDescription = ReadDescription(element);
                    // If a GUID appears more than once in the file, the first entry wins.
                    if (FindAxItem(pane, axItem.GUID) == null)
                    {
                        pane.AddItem(new PaneItem(pane, axItem));
                    }
                }
            }
        }

        /// <summary>
        /// Writes the user's changes: preconfigured data descriptions and the ActiveX items.
        /// </summary>
        public void Configuration_Save()
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = document.CreateElement("UserToolbox");
            document.AppendChild(root);

            // Library panes are not part of the user file.
            foreach (Pane pane in _panes)
            {
                if (pane is LibraryPane)
                {
                    continue;
                }
                foreach (PaneItem item in pane.Items)
                {
                    ToolboxDataItem dataItem = item.ToolboxDataItem;
                    if (dataItem == null)
                    {
                        continue;
                    }
                    AxToolboxDataItem axItem = dataItem as AxToolboxDataItem;
                    XmlElement element;
                    // ActiveX items are always written, other items only when predefined;
                    // everything else is left out of the file.
                    if (axItem != null)
                    {
                        element = document.CreateElement("AxItem");
                        element.SetAttribute("Guid", axItem.GUID.ToString());
                        // A null name is written as an empty attribute.
                        element.SetAttribute("Name", axItem.Name != null ? axItem.Name : string.Empty);
                        element.SetAttribute("DisplayName", axItem.DisplayName);
                        if (axItem.Bitmap != null)
                        {
                            element.SetAttribute("Bitmap", BitmapToBase64(axItem.Bitmap));
                        }
                    }
                    else if (dataItem.IsPredefined)
                    {
                        element = document.CreateElement("Item");
                        element.SetAttribute("Type", dataItem.TypeName);
                        element.SetAttribute("DefaultName", item.DefaultName);
                    }
                    else
                    {
                        continue;
                    }
                    element.SetAttribute("Pane", pane.name);
                    // An ActiveX item gets Format children only when it is also predefined,
                    // although loading reads them for every AxItem.
                    if (dataItem.IsPredefined)
                    {
                        WriteDescription(element, dataItem.DataDescription);
                    }
                    root.AppendChild(element);
                }
            }

            // Creates the user folder if needed and rewrites the whole user file. The installed
            // file is never written.
            document.Save(Configuration_GetPath(ConfigurationPathType.WorkingDir, true) + UserFileName);
        }

        /// <summary>
        /// Writes the toolbox after a change of the ActiveX items.
        /// </summary>
        public void Configuration_SaveOCX()
        {
            Configuration_Save();
        }

        /// <summary>
        /// Deletes the user's file, so the next load restores the defaults.
        /// </summary>
        public void Configuration_RemoveFiles()
        {
            // Only the user file is removed, so the next load uses the installed panes alone.
            string userFile = Configuration_GetPath(ConfigurationPathType.WorkingDir) + UserFileName;
            if (File.Exists(userFile))
            {
                File.Delete(userFile);
            }
        }

        /// <summary>
        /// Follows language changes of the workbench.
        /// </summary>
        public void ConnectToProjectEvents()
        {
            IEventManager eventManager = _context != null ? _context.GetService(typeof(IEventManager)) as IEventManager : null;
            if (eventManager == null)
            {
                return;
            }
            IEvent cultureChanged = eventManager.GetEvent("CultureChanged", true, EventPromoteFlags.Cool);
            // Removing the handler before adding it means a repeated call still leaves exactly one
            // subscription, so OnCultureChanged runs once per language change.
            cultureChanged.Targets -= new HmiObjectEventHandler(OnCultureChanged);
            cultureChanged.Targets += new HmiObjectEventHandler(OnCultureChanged);
        }

        private void OnCultureChanged(object sender, HmiObjectEventArgs e)
        {
            // ChangingCultureInProgress reads true while the ItemResolveData events below are
            // raised. The finally block clears it even if a listener throws.
            _changingCultureInProgress = true;
            try
            {
                foreach (Pane pane in _panes)
                {
                    if (pane is LibraryPane)
                    {
                        continue;
                    }
                    foreach (PaneItem item in pane.Items)
                    {
                        ToolboxDataItem dataItem = item.ToolboxDataItem;
                        if (dataItem != null && !(dataItem is AxToolboxDataItem))
                        {
                            // The display name is looked up again in the type's resources, with
                            // DefaultName as the key. ActiveX items are skipped because their
                            // names come from the user's file, not from resources.
                            dataItem.DisplayName = GetDisplayNameFromResource(item.DefaultName, dataItem.LoadItemType());
                        }
                    }
                    FireEvent(ToolboxServiceEvents.ItemResolveData, pane);
                }
            }
            finally
            {
                _changingCultureInProgress = false;
            }
        }

        private static XmlDocument LoadDocument(string fileName)
        {
            // A missing file returns null without a warning.
            if (!File.Exists(fileName))
            {
                return null;
            }
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(fileName);
                return document;
            }
            catch (Exception exception)
            {
                ToolboxConstants.LogMessageWarning("Toolbox configuration " + fileName + " not readable", null, exception);
                return null;
            }
        }

        private static int ReadInt(XmlElement element, string attribute)
        {
            int value;
            // A missing attribute reads as the empty string and yields 0.
            return int.TryParse(element.GetAttribute(attribute), out value) ? value : 0;
        }

        /// <summary>
        /// Writes each format of a data description as a Format child (strings as text, other values binary).
        /// </summary>
        private static void WriteDescription(XmlElement element, IDataObject data)
        {
            if (data == null)
            {
                return;
            }
            // Passing false lists only the formats stored directly, not the ones they could be
            // converted to.
            foreach (string format in data.GetFormats(false))
            {
                object value = data.GetData(format, false);
                if (value == null)
                {
                    continue;
                }
                XmlElement formatElement = element.OwnerDocument.CreateElement("Format");
                formatElement.SetAttribute("Name", format);
                // Strings are stored as text and serializable values as base64 binary. All other
                // values are dropped without a message.
                if (value is string)
                {
                    formatElement.SetAttribute("Kind", "String");
                    formatElement.InnerText = (string)value;
                }
                else if (value.GetType().IsSerializable)
                {
                    try
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            new BinaryFormatter().Serialize(stream, value);
                            // Kind and text are set only after serialization succeeds. A failure
                            // skips the element entirely.
                            formatElement.SetAttribute("Kind", "Binary");
                            formatElement.InnerText = Convert.ToBase64String(stream.ToArray());
                        }
                    }
                    catch (Exception exception)
                    {
                        ToolboxConstants.LogMessageWarning("Data format " + format + " not saved", null, exception);
                        continue;
                    }
                }
                else
                {
                    continue;
                }
                element.AppendChild(formatElement);
            }
        }

        private static IDataObject ReadDescription(XmlElement element)
        {
            UtahDataObject data = null;
            foreach (XmlElement formatElement in element.SelectNodes("Format"))
            {
                object value;
                // Every Kind other than "String", including a missing one, is read as binary.
                if (formatElement.GetAttribute("Kind") == "String")
                {
                    value = formatElement.InnerText;
                }
                else
                {
                    try
                    {
                        using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(formatElement.InnerText)))
                        {
                            value = new BinaryFormatter().Deserialize(stream);
                        }
                    }
                    catch (Exception exception)
                    {
                        ToolboxConstants.LogMessageWarning("Data format " + formatElement.GetAttribute("Name") + " not loaded", null, exception);
                        continue;
                    }
                }
                // The data object is created on the first readable format, so an element without
                // readable formats yields null.
                if (data == null)
                {
                    data = new UtahDataObject();
                }
                data.SetData(formatElement.GetAttribute("Name"), false, value);
            }
            return data;
        }

        private static string BitmapToBase64(Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Stored as PNG; reading accepts any format Image.FromStream recognizes.
                bitmap.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        private static Bitmap BitmapFromBase64(string text)
        {
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(text)))
            using (Image image = Image.FromStream(stream))
            {
                // Image.FromStream needs its stream for the image's lifetime. Copying into a new
                // Bitmap lets the stream and the image be disposed here.
                return new Bitmap(image);
            }
        }
        #endregion

        #region Static helpers

        /// <summary>
        /// A deep copy of a toolbox data item.
        /// </summary>
        public static ToolboxDataItem CreateToolboxDataItem(ToolboxDataItem item)
        {
            if (item == null)
            {
                return null;
            }
            ToolboxDataItem copy;
            AxToolboxDataItem axItem = item as AxToolboxDataItem;
            if (axItem != null)
            {
                // An ActiveX copy keeps GUID and Name, so it is found as the same control by GUID.
                AxToolboxDataItem axCopy = new AxToolboxDataItem();
                axCopy.GUID = axItem.GUID;
                axCopy.Name = axItem.Name;
                copy = axCopy;
            }
            else
            {
                copy = new ToolboxDataItem(item.TypeName);
            }
            copy.DisplayName = item.DisplayName;
            if (item.Bitmap != null)
            {
                copy.Bitmap = (Bitmap)item.Bitmap.Clone();
            }
            // A SmallImage that is the same object as Bitmap is not cloned a second time.
            if (item.SmallImage != null && item.SmallImage != item.Bitmap)
            {
                copy.SmallImage = (Image)item.SmallImage.Clone();
            }
            if (item.LargeImage != null)
            {
                copy.LargeImage = (Image)item.LargeImage.Clone();
            }
            // The data description is copied only for predefined items.
            if (item.IsPredefined)
            {
                copy.DataDescription = ToolboxDataItem.CloneDataObject(item.DataDescription);
            }
            return copy;
        }

        /// <summary>
        /// The localized display name from the resources of the item type; the given name if there is none.
        /// </summary>
        public static string GetDisplayNameFromResource(string displayName, Type itemType)
        {
            if (itemType != null && !string.IsNullOrEmpty(displayName))
            {
                try
                {
                    // ResourceManager(itemType) looks up resources named after the type in the
                    // type's assembly. A type without them throws, which is caught below.
                    string localized = new ResourceManager(itemType).GetString(displayName);
                    if (!string.IsNullOrEmpty(localized))
                    {
                        return localized;
                    }
                }
                catch (Exception)
                {
                    // the type has no resources
                }
            }
            // The input comes back unchanged when there is no type, no key or no resource string,
            // including null and the empty string.
            return displayName;
        }

        /// <summary>
        /// The 16x16 toolbox bitmap of a type (ToolboxBitmapAttribute).
        /// </summary>
        public static Image ToolboxbitmapFromType(Type type)
        {
            if (type == null)
            {
                return null;
            }
            ToolboxBitmapAttribute attribute = TypeDescriptor.GetAttributes(type)[typeof(ToolboxBitmapAttribute)] as ToolboxBitmapAttribute;
            if (attribute == null)
            {
                // Types without the attribute use the default toolbox bitmap.
                attribute = ToolboxBitmapAttribute.Default;
            }
            try
            {
                // Passing false requests the small image. Any load failure returns null.
                return attribute.GetImage(type, false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// True if the list holds the same library (same object, the project library, or the same file).
        /// </summary>
        public static bool LibraryContained(ArrayList libraries, Library library)
        {
            if (libraries == null || library == null)
            {
                return false;
            }
            foreach (Library other in libraries)
            {
                if (other == null)
                {
                    continue;
                }
                if (ReferenceEquals(other, library))
                {
                    return true;
                }
                // Any two Internal libraries count as the same library.
                if (other.LibraryType == LibraryTypes.Internal && library.LibraryType == LibraryTypes.Internal)
                {
                    return true;
                }
                string path = ((ILibrary)library).PathName;
                string otherPath = ((ILibrary)other).PathName;
                // An empty path never matches. Paths are compared ignoring case.
                if (!string.IsNullOrEmpty(path) && string.Equals(path, otherPath, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region IToolboxService

        CategoryNameCollection IToolboxService.CategoryNames
        {
            get { return null; }
        }

        void IToolboxService.Refresh()
        {
            // A null pane means all panes are evaluated again.
            Refresh(null);
        }

        ToolboxItem IToolboxService.GetSelectedToolboxItem(IDesignerHost host)
        {
            return null;
        }

        void IToolboxService.SetSelectedToolboxItem(ToolboxItem toolboxItem)
        {
        }

        ToolboxItemCollection IToolboxService.GetToolboxItems()
        {
            return null;
        }

        ToolboxItemCollection IToolboxService.GetToolboxItems(IDesignerHost host)
        {
            return null;
        }

        ToolboxItemCollection IToolboxService.GetToolboxItems(string category)
        {
            return null;
        }

        ToolboxItemCollection IToolboxService.GetToolboxItems(string category, IDesignerHost host)
        {
            return null;
        }

        void IToolboxService.AddToolboxItem(ToolboxItem toolboxItem)
        {
        }

        void IToolboxService.AddToolboxItem(ToolboxItem toolboxItem, string category)
        {
        }

        void IToolboxService.AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host)
        {
        }

        void IToolboxService.AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host)
        {
        }

        void IToolboxService.RemoveToolboxItem(ToolboxItem toolboxItem)
        {
        }

        void IToolboxService.RemoveToolboxItem(ToolboxItem toolboxItem, string category)
        {
        }

        void IToolboxService.AddCreator(ToolboxItemCreatorCallback creator, string format)
        {
        }

        void IToolboxService.AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host)
        {
        }

        void IToolboxService.RemoveCreator(string format)
        {
        }

        void IToolboxService.RemoveCreator(string format, IDesignerHost host)
        {
        }

        object IToolboxService.SerializeToolboxItem(ToolboxItem toolboxItem)
        {
            return null;
        }

        ToolboxItem IToolboxService.DeserializeToolboxItem(object serializedObject)
        {
            return serializedObject as ToolboxItem;
        }

        ToolboxItem IToolboxService.DeserializeToolboxItem(object serializedObject, IDesignerHost host)
        {
            return null;
        }

        bool IToolboxService.IsSupported(object serializedObject, IDesignerHost host)
        {
            return false;
        }

        bool IToolboxService.IsSupported(object serializedObject, ICollection filterAttributes)
        {
            return false;
        }

        bool IToolboxService.IsToolboxItem(object serializedObject)
        {
            return serializedObject is ToolboxItem;
        }

        bool IToolboxService.IsToolboxItem(object serializedObject, IDesignerHost host)
        {
            return false;
        }

        bool IToolboxService.SetCursor()
        {
            return false;
        }
        #endregion
    }
    #endregion
}
