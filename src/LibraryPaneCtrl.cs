/*
 * Shows the open libraries as a tree of libraries and subcategories above a pane of library items,
 * and turns menu, toolbar, keyboard, mouse, clipboard and drag-and-drop input into library
 * operations. A tree selection is pushed into the shared LibraryPane, and the list and toolbox are
 * then refreshed. Library, item and category change events flow back from each registered library
 * to update the tree and the list. Pastes and drops all go through DoPaste, which tries data
 * formats in a fixed order, and most changes run inside a transaction on the cached transaction
 * host so that they can be undone.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Siemens.Welrator.Hmi.Utah.Common;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Common.UI;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls;
using Siemens.Welrator.Hmi.Utah.Common.Utils;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;
using Siemens.Welrator.Hmi.Utah.Framework.UI;
using Siemens.Welrator.Hmi.Utah.Project;
using Siemens.Welrator.Hmi.Utah.Modules.ScreenModules;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Summary description for LibraryPaneCtrl.
    /// </summary>
    public sealed class LibraryPaneCtrl : PaneCtrl, IDisposable, IContentControlDragDrop
    {
        // Access to toolbar indices
        private const int toolbarButtonIndexSave = 4;
        /// <summary>
        /// These indices address toolbarItems in ForceUpdateOfToolbar and must match the positions
        /// in toolbarItemNames set in the constructor: index 4 is "Save", 5 is "SaveAsVersion" and
        /// 6 is "SaveAll". Reordering that name array without changing these constants would enable
        /// or disable the wrong buttons.
        /// </summary>
        private const int toolbarButtonIndexSaveAsVersion = 5;
        private const int toolbarButtonIndexSaveAll = 6;

        // The control for the library tree
        private LibraryTreeView treeSubCategories = new LibraryTreeView();
        // The Splitter to change the height of the library tree
        private Splitter splitter = new Splitter();

        // Variables for the default item-names (later localization)
        private String _defaultText = "Text_";
        /// <summary>
        /// These English defaults are overwritten by ReadResources with localized strings.
        /// _defaultPicture names pasted bitmaps and metafiles, _defaultText prefixes pasted text,
        /// the multiselection and library-object strings are handed to
        /// DataObjectHelpers.ExtractInformation, and _defaultNewLibraryName prefills the
        /// new-library dialog.
        /// </summary>
        private String _defaultPicture = "Picture";
        private String _defaultMultiselection = "Selection of";
        private String _defaultLibraryObject = "Library Object";
        private String _defaultNewLibraryName = "NewLibrary";

        /// <summary>
        /// Counts DragOver events while the pane is inactive. OnDragEnter resets it to 0, and once
        /// it exceeds 25 the toolbox switches to this pane's category.
        /// </summary>
        private uint dd_count = 0;

        // Icons for drag & drop cursor
        private Bitmap _defaultIconUnknownObject = null;
        /// <summary>
        /// Both bitmaps are converted from resource icons in ReadDefaultIcons and belong to this
        /// control, which disposes them in Dispose. They stay null when the resources are missing,
        /// and DoPaste_Text then falls back to the toolbox bitmap of Component.
        /// </summary>
        private Bitmap _defaultIconText = null;

        // height of the library tree (0 = hidden)
        private int treeHeight = 65;
        /// <summary>
        /// Set only on the disposing path of Dispose, so the managed cleanup (unregistering
        /// services, events and menus) runs at most once.
        /// </summary>
        private bool disposed = false;

        // variables for loading libraries and ...
        private bool _loadedProjectLibraries = false;
        /// <summary>
        /// Both context menus are resources fetched in InitializePaneControls. Their item lists are
        /// rebuilt on every popup, and Dispose releases them. _contextMenuTreeViewVisible is set by
        /// the tree popup handler and cleared on close-up and just before the tree menu is shown.
        /// </summary>
        private IContextMenuResource contextMenu = null;
        private IContextMenuResource contextMenuTreeView = null;
        private bool _contextMenuTreeViewVisible = false;

        // ... the disabling of menu items
        private string[] _contextMenuVagueEntries = new string[] { "FlatCopy", "Replace", "DoCrossReference", "PrintViewMenuItem", "OnPrintViewID" };

        // variables needed for paste of category/item
        private bool _insertingCategory = false;
        /// <summary>
        /// _insertingCategory brackets category pastes so OnItemChanged skips the per-item cache
        /// work, and the pane is then refreshed once. _creatingCategory is set by
        /// OnCommand_NewCategory and cleared in OnAfterLabelEdit, and it changes how
        /// OnCategroyChanged inserts and resorts nodes. _multiSelectionDelete makes
        /// CheckSelectedItem skip its work while several items are deleted.
        /// </summary>
        private bool _creatingCategory = false;
        private bool _multiSelectionDelete = false;

        /// <summary>
        /// dummyUndoContext is created by Register_Undo and is registered as IUndoContext in place
        /// of the pane's own context while this control is inactive (see the Active setter);
        /// Unregister_Undo disposes it. transactionHost is the pane's host, cached once and used by
        /// every transaction this control opens.
        /// </summary>
        private IUndoContext dummyUndoContext = null;
        private ITransactionHost transactionHost = null;

        // These DllImports are needed to read the enhanced metafile from the Windows clipboard.
        [DllImport("user32")]
        private static extern IntPtr GetClipboardData(int wFormat);

        /// <summary>
        /// OpenClipboard returns false when another window holds the clipboard; DoPaste_Metafile
        /// then builds no metafile and DoPaste goes on to the bitmap and text formats.
        /// </summary>
        [DllImport("user32")]
        private static extern bool OpenClipboard(IntPtr hwnd);

        [DllImport("user32")]
        private static extern int CloseClipboard(IntPtr hwnd);

        // variables for the last selected "LibraryObject" for load and save
        private string _recentLibraryPath = String.Empty;
        /// <summary>
        /// Stays false until the RecentFilePath getter has seeded _recentLibraryPath from the
        /// library service's MyLibrariesPath. After that, the dialogs overwrite the path with the
        /// folder the user last chose.
        /// </summary>
        private bool _recentFilePathSet = false;

        // ------------------------------------------------------------------
        internal bool ContextMenuTreeViewIsVisible
        {
            get
            {
                return _contextMenuTreeViewVisible;
            }
        }

        /// <summary>
        /// Access to the Library service container
        /// </summary>
        public IServiceContainer ServiceContainer
        {
            get
            {
                return serviceContainer;
            }
        }

        #region IPaneCtrl
        /// <summary>
        /// Switching activation swaps the IUndoContext service between the pane's real undo context
        /// (active) and the dummy context (inactive), so undo requests made while another pane is
        /// active do not reach this library's history.
        /// </summary>
        public override bool Active
        {
            get
            {
                return base.Active;
            }
            set
            {
                // Assigning the current value again does nothing, so the tree refresh and the undo
                // re-registration happen only on a real change. The old service is removed before
                // each add so that the add never meets an existing entry for the same type.
                if (Active != value)
                {
                    // set the flag
                    base.Active = value;

                    // refresh the tree
                    RefreshTreeView();

                    if (Active)
                    {
                        // register the undo context of the pane
                        serviceContainer.RemoveService(typeof(IUndoContext));
                        serviceContainer.AddService(typeof(IUndoContext), this.LibraryPane.UndoContext);
                    }
                    else
                    {
                        // register the dummy undo context
                        serviceContainer.RemoveService(typeof(IUndoContext));
                        serviceContainer.AddService(typeof(IUndoContext), this.dummyUndoContext);
                    }
                }
            }
        }
        #endregion


        #region IPaneShow
        /// <summary>
        /// The selected library (the shown library)
        /// </summary>
        public ILibrary SelectedLibrary
        {
            get
            {
                return this.LibraryPane.SelectedLibrary;
            }
        }

        /// <summary>
        /// The selected category (the shown subcategory)
        /// </summary>
        public ILibraryCategory SelectedCategory
        {
            get
            {
                return this.LibraryPane.SelectedSubCategory;
            }
        }
        #endregion

        private LibraryPane LibraryPane
        {
            get
            {
                // pane is the base class's pane object, and the as-cast yields null if it is not a
                // LibraryPane. Most members here dereference the result without a check, so they
                // rely on the constructor having been given a LibraryPane.
                return this.pane as LibraryPane;
            }
        }

        /// <summary>
        /// Get the current items in libraries pane (validated with selected library, cat, item count from selected folder)
        /// </summary>
        private IList LibraryPaneItems
        {
            get
            {
                // Requests pane.ItemCount items, starting at index 0, from the selected library,
                // filtered by the selected subcategory. The EnsureVisibility overloads scan this
                // list to find where an item sits.
                return this.LibraryPane.SelectedLibrary.GetPaneItems(this.LibraryPane.SelectedSubCategory, 0, this.pane.ItemCount);
            }
        }

        protected sealed override string InfoOnNoItems
        {
            get
            {
                ResourceManager resourceManager = new ResourceManager(this.GetType());

                // Translate the info text with the current language
                if (null != resourceManager)
                {
                    string myInfoText = string.Empty;
                    // The order picks the most specific message: a selected subcategory wins over
                    // a selected library, and with neither selected the "no library" text is
                    // shown.
                    if (null != this.SelectedCategory)
                    {
                        myInfoText = resourceManager.GetString("InfoNoItems_Category");
                    }
                    else if (null != this.SelectedLibrary)
                    {
                        myInfoText = resourceManager.GetString("InfoNoItems_Library");
                    }
                    else
                    {
                        myInfoText = resourceManager.GetString("InfoNoItems_NoLibrary");
                    }

                    return myInfoText;
                }

                if (this.SelectedCategory != null)
                {
                    return "No items to display in the selected category.";
                }
                else if (this.SelectedLibrary != null)
                {
                    return "No items to display in the selected library.";
                }
                else
                {
                    return "No libraries opened.\n\nUse the context menu, the toolbar or drop objects here to create or open libraries!";
                }
            }
        }

        /// <summary>
        /// Both overrides are blank, so base-class calls have no effect here. Icon size and text
        /// display are toggled through the BigIcons and ShowText properties in OnCommand_BigIcons
        /// and OnCommand_ShowText instead.
        /// </summary>
        public sealed override void SetBigIcons(bool newValue)
        {
            // intentionally blank
        }

        public sealed override void SetShowText(bool newValue)
        {
            // intentionally blank
        }

        //-----------------------------------------------------------------------------
        // Construction/Destruction
        //-----------------------------------------------------------------------------

        public LibraryPaneCtrl(LibraryPane p, IResourceManager utahResourceManager, IServiceContainer sc)
            : base(p, utahResourceManager, sc)
        {
            // Avoid needless repainting
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            // Large icons are the starting state; ImportOldUISettings may replace it later with a
            // stored setting.
            BigIcons = true;

            // we can accept items for createing library items ...
            this.AllowDrop = true;

            // read the icons and the localized strings
            ReadResources();
            // ReadResources runs first and replaces the default item names, then the drag-and-drop
            // icons are loaded from the same resource set.
            ReadDefaultIcons();

            // register to the services
            Register_Help();
            // Each Register_ call has an Unregister_ counterpart that Dispose calls. Register_Undo
            // also caches the transaction host that every later transaction here uses, so it runs
            // before the libraries are loaded and inserted.
            Register_Events();
            Register_Undo();

            // Load the libraries not opened by the pane
            LoadLibrariesLinks();

            // create the pane data
            GetLibraryDataFromPane(true);

            // The three arrays are parallel: entry i of the names, the button styles and the check
            // flags describes the same button, so "ProjectLib" is the only toggle. toolbarItems is
            // allocated with room for seven entries and is filled elsewhere; ForceUpdateOfToolbar
            // later reads entries 4 to 6 of it.
            this.toolbarItemNames = new string[] { "ProjectLib", "New", "Open", "Close", "Save", "SaveAsVersion", "SaveAll" };
            this.toolbarItemButtonStyles = new string[] { "Toggle", "PushButton", "PushButton", "PushButton", "PushButton", "PushButton","PushButton" };
            this.toolbarItemIsCheckButton = new bool[] { true, false, false, false, false, false, false };
            this.toolbarItemsNumber = 7;
            this.toolbarItems = new ArrayList(this.toolbarItemsNumber);

        }

        /// <summary>
        /// Without old settings the current icon size is kept; otherwise the stored library icon
        /// size is taken over.
        /// </summary>
        internal sealed override void ImportOldUISettings(UISettings oldSettings)
        {
            if (oldSettings == null)
                return;

            this.BigIcons = oldSettings.LargeIconsForLibrary;
        }

        /// <summary>
        /// Reached through the "LibCMD.LibToggleBigIcons" command, and flips the current icon size.
        /// </summary>
        protected sealed override void OnCommand_BigIcons()
        {
            this.BigIcons = !this.BigIcons;
        }

        protected sealed override void OnCommand_ShowText()
        {
            this.ShowText = !this.ShowText;
        }

        /// <summary>
        /// Initialize the GUI-Controls of the pane and set up the event handlers
        /// </summary>
        protected sealed override void InitializePaneControls()
        {
            // The base controls are set up first. The tree then gets in-place label editing,
            // handled by OnAfterLabelEdit, a selection handler that feeds the pane, and a mouse-up
            // handler for its context menu.
            base.InitializePaneControls();

            //------------------------------------------------
            this.SuspendLayout();
            //------------------------------------------------

            // init treeview control
            treeSubCategories.Name = "treeSubCategories";
            // The tree starts with height 0 and is not added to Controls here; RefreshTreeView
            // inserts it together with the splitter once a library exists and gives it the
            // remembered height.
            treeSubCategories.Height = 0;
            treeSubCategories.TabIndex = 1;
            treeSubCategories.LabelEdit = true;
            treeSubCategories.AfterLabelEdit += new NodeLabelEditEventHandler(OnAfterLabelEdit);
            treeSubCategories.AfterSelect += new TreeViewEventHandler(OnSelectedNodeChanged);
            treeSubCategories.MouseUp += new MouseEventHandler(OnTreeViewMouseUpEvent);

            // the Splitter between treeview and pane
            splitter.Dock = DockStyle.Top;
            splitter.Name = "libSplitter";
            splitter.BorderStyle = BorderStyle.FixedSingle;
            splitter.Height = 3;
            splitter.TabIndex = 2;
            splitter.BorderStyle = BorderStyle.None;
            splitter.BackColor = SystemColors.Control;
            // Moving the splitter changes how much room the item pane has, so the handler reruns
            // the size-change layout.
            splitter.SplitterMoved += new SplitterEventHandler(OnSplitterMoved);

            // context menu
            contextMenuTreeView = UtahResourceManager.GetResource("ctxLibraryTreeView", typeof(LibrarySnapIn)) as IContextMenuResource;
            // A missing tree menu resource leaves contextMenuTreeView null, and a right-click on
            // the tree then shows nothing.
            if (contextMenuTreeView != null)
            {
                contextMenuTreeView.PopupContextMenu += new EventHandler(OnContextMenuTreeViewPopup);
                contextMenuTreeView.CloseUp += new EventHandler(OnContextMenuTreeViewClose);
            }

            // A pane menu left from an earlier call is released before a fresh one is fetched, so
            // repeated initialization does not keep the old resource.
            if (this.contextMenu != null)
                this.contextMenu.Release();

            this.contextMenu = UtahResourceManager.GetResource("ctxLibraryPane", typeof(LibrarySnapIn)) as IContextMenuResource;
            if (contextMenu != null)
            {
                contextMenu.PopupContextMenu += new EventHandler(OnContextMenuPopup);
                contextMenu.CloseUp += new EventHandler(OnContextMenuClose);
            }

            // Library insert and remove notifications from the pane arrive in OnLibraryPaneEvent;
            // Dispose detaches this handler again.
            this.LibraryPane.Events += new LibraryPaneEventHandler(OnLibraryPaneEvent);

            //------------------------------------------------
            this.ResumeLayout(false);
            //------------------------------------------------
        }


        /// <summary>
        /// Registers the pane's undo context and transaction host as services in the container and
        /// caches the host for this control's transactions. If no IUndoContextCreateService exists,
        /// dummyUndoContext stays null, and the Active setter then registers null while the control
        /// is inactive.
        /// </summary>
        private void Register_Undo()
        {
            serviceContainer.AddService(typeof(IUndoContext), this.LibraryPane.UndoContext);
            serviceContainer.AddService(typeof(ITransactionHost), this.LibraryPane.TransactionHost);

            this.transactionHost = this.LibraryPane.TransactionHost;

            IUndoContextCreateService ucs = serviceContainer.GetService(typeof(IUndoContextCreateService)) as IUndoContextCreateService;
            if (ucs != null)
            {
                // Dummy undocontext, avoid switching between real context and null
                this.dummyUndoContext = ucs.CreateUndoContext(false);
            }
        }

        /// <summary>
        /// The false argument removes the services from this container only, without promoting the
        /// removal to a parent container. The dummy context is disposed here because this control
        /// created it.
        /// </summary>
        private void Unregister_Undo()
        {
            serviceContainer.RemoveService(typeof(IUndoContext), false);
            serviceContainer.RemoveService(typeof(ITransactionHost), false);
            if (this.dummyUndoContext != null)
            {
                this.dummyUndoContext.Dispose();
                this.dummyUndoContext = null;
            }
        }

        /// <summary>
        /// Uses the same lookup chain as Unregister_Help, so both reach the same help interface.
        /// When both lookups fail, the tree gets no help registration and there is nothing to
        /// unregister later.
        /// </summary>
        private void Register_Help()
        {
            IHmiHelp hmiHelpService = serviceContainer.GetService(typeof(IHmiHelp)) as IHmiHelp;
            // if the HMI help is not available try to get the help system interface from the HelpIDResolver
            if (hmiHelpService == null)
            {
                HelpIDResolver resolver = HelpIDResolver.GetInstance();
                hmiHelpService = resolver.IHelp;
            }
            // register the help interface for the treeview

            if (hmiHelpService != null)
            {
                hmiHelpService.RegisterHelpInterface(treeSubCategories, treeSubCategories, 0, true);
            }
        }

        private void Unregister_Help()
        {
            IHmiHelp hmiHelpService = serviceContainer.GetService(typeof(IHmiHelp)) as IHmiHelp;
            // if the HMI help is not available try to get the help system interface from the HelpIDResolver
            if (hmiHelpService == null)
            {
                HelpIDResolver resolver = HelpIDResolver.GetInstance();
                hmiHelpService = resolver.IHelp;
            }
            // unregister the help interface of the treeview

            if (hmiHelpService != null)
            {
                hmiHelpService.UnregisterHelp(treeSubCategories);
            }
        }

        /// <summary>
        /// Library-link creation, deletion and loading all go to one handler, OnLibraryLinkEvents,
        /// which tells them apart by the type of their event arguments. A change to the language
        /// settings object goes to OnLanguageSettingsManagerChanged.
        /// </summary>
        private void Register_Events()
        {
            // register for events
            IManagerHost managers = serviceContainer.GetService(typeof(IManagerHost)) as IManagerHost;
            if (managers != null)
            {
                IHmiObjectManagerEvents libraryLinkEvents = managers[TypeResolver.LibraryLink] as IHmiObjectManagerEvents;
                if (libraryLinkEvents != null)
                {
                    libraryLinkEvents.ObjectCreatedEvent += new HmiObjectEventHandler(OnLibraryLinkEvents);
                    libraryLinkEvents.ObjectDeletedEvent += new HmiObjectEventHandler(OnLibraryLinkEvents);
                    libraryLinkEvents.ObjectLoadedEvent += new HmiObjectEventHandler(OnLibraryLinkEvents);
                }

                IHmiObjectManagerEvents languageLinkEvents = managers[TypeResolver.TextHmiUiLanguageSettings] as IHmiObjectManagerEvents;
                if (languageLinkEvents != null)
                {
                    languageLinkEvents.ObjectChangedEvent += new ObjectChangedEventHandler(OnLanguageSettingsManagerChanged);
                }
            }
        }

        private void Unregister_Events()
        {
            // unregister from events
            IManagerHost managers = serviceContainer.GetService(typeof(IManagerHost)) as IManagerHost;
            if (managers != null)
            {
                IHmiObjectManagerEvents libraryLinkEvents = managers[TypeResolver.LibraryLink] as IHmiObjectManagerEvents;
                if (libraryLinkEvents != null)
                {
                    // Removing a newly created delegate works because C# delegates compare equal
                    // when they have the same target and method, so each -= detaches the handler
                    // added in Register_Events.
                    libraryLinkEvents.ObjectCreatedEvent -= new HmiObjectEventHandler(OnLibraryLinkEvents);
                    libraryLinkEvents.ObjectDeletedEvent -= new HmiObjectEventHandler(OnLibraryLinkEvents);
                    libraryLinkEvents.ObjectLoadedEvent -= new HmiObjectEventHandler(OnLibraryLinkEvents);
                }

                IHmiObjectManagerEvents languageLinkEvents = managers[TypeResolver.TextHmiUiLanguageSettings] as IHmiObjectManagerEvents;
                if (languageLinkEvents != null)
                {
                    languageLinkEvents.ObjectChangedEvent -= new ObjectChangedEventHandler(OnLanguageSettingsManagerChanged);
                }
            }
        }

        /// <summary>
        /// Managed cleanup runs once and in this order: UnInitialize, the service and event
        /// unregistrations, then the context menus, the pane events and cache, each library's
        /// handlers and undo context, the tree and splitter handlers, and finally the owned
        /// bitmaps. base.Dispose runs on every call, including repeated ones and the finalizer
        /// path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    //===========================================================
                    // Dispose all used managed objects
                    //===========================================================

                    //
                    // dispose utah custom fonts etc.
                    //
                    this.UnInitialize();

                    //
                    // unregister from services
                    //
                    Unregister_Undo();
                    Unregister_Events();
                    Unregister_Help();

                    if (this.contextMenuTreeView != null)
                    {
                        this.contextMenuTreeView.PopupContextMenu -= new EventHandler(OnContextMenuTreeViewPopup);
                        this.contextMenuTreeView.CloseUp -= new EventHandler(OnContextMenuTreeViewClose);
                        this.contextMenuTreeView.Release();
                        this.contextMenuTreeView = null;
                    }
                    if (this.contextMenu != null)
                    {
                        this.contextMenu.PopupContextMenu -= new EventHandler(OnContextMenuPopup);
                        this.contextMenu.CloseUp -= new EventHandler(OnContextMenuClose);
                        this.contextMenu.Release();
                        this.contextMenu = null;
                    }

                    //
                    // events and cache structure
                    //
                    if (this.LibraryPane != null)
                    {
                        this.LibraryPane.ResetCache();
                        this.LibraryPane.Events -= new LibraryPaneEventHandler(OnLibraryPaneEvent);

                        ArrayList libraries = LibraryPane.Libraries;
                        if (libraries != null)
                        {
                            foreach (Library library in libraries)
                            {
                                this.Unregister_Library(library);
                            }
                        }
                    }
                    if (treeSubCategories != null)
                    {
                        treeSubCategories.AfterSelect -= new TreeViewEventHandler(OnSelectedNodeChanged);
                        treeSubCategories.AfterLabelEdit -= new NodeLabelEditEventHandler(OnAfterLabelEdit);
                        treeSubCategories.MouseUp -= new MouseEventHandler(OnTreeViewMouseUpEvent);
                    }

                    if (this.splitter != null)
                    {
                        splitter.SplitterMoved -= new SplitterEventHandler(OnSplitterMoved);
                    }

                    if (_defaultIconText != null)
                    {
                        _defaultIconText.Dispose();
                        _defaultIconText = null;
                    }

                    if (_defaultIconUnknownObject != null)
                    {
                        _defaultIconUnknownObject.Dispose();
                        _defaultIconUnknownObject = null;
                    }

                    // disposed is set only on the disposing path, so a call with disposing false
                    // leaves it false and skips all managed cleanup.
                    GC.SuppressFinalize(this);
                    disposed = true;
                }
            }

            base.Dispose(disposing);
        }

        protected sealed override void OnChildKeyHandling(KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+A does not select all. F2
            // renames the active pane item, not a tree node; tree nodes are renamed through the
            // category rename command.
            if (e.KeyCode == Keys.A && e.Modifiers == Keys.Control)
            {
                OnCommand_SelectAll();
            }
            else if (e.KeyCode == Keys.F2)
            {
                OnCommand_RenameItem();
            }
            else
            {
                base.OnChildKeyHandling(e);
            }
        }

        #region OpenPaneFunctionality

        protected sealed override PaneItemCtrl CreatePaneItemControl(PaneItem pi)
        {
            // Every item control shares the pane's transaction host, so edits made inside an item
            // control join the same undo history as this control's own transactions.
            return new LibraryPaneItemCtrl(pi, transactionHost);
        }

        /// <summary>
        /// Show the context menu
        /// </summary>
        protected sealed override void ShowContextMenu()
        {
            // The flag is cleared before showing; OnContextMenuPopup sets it again once the menu's
            // items have been rebuilt.
            this.contextMenuVisible = false;
            
            if (contextMenu != null)
            {
                contextMenu.Show(this, Cursor.Position);
            }
        }

        #region Context Menu Tree View

        /// <summary>
        /// Hide the flag, which indicates, that the treeview-contextmenu was visible 
        /// </summary>
        /// <param name="sender">Which sent the corresponding message</param>
        /// <param name="e">Event in more detail</param>
        private void OnContextMenuTreeViewClose(object sender, EventArgs e)
        {
            _contextMenuTreeViewVisible = false;
        }

        private void ContextMenu_DisableItems(IContextMenuResource inContextMenu)
        {
            // Removes, rather than disables, every menu link whose internal name is in
            // _contextMenuVagueEntries. The links are copied into a separate ArrayList first
            // because RemoveLink changes menu.ItemLinks, and enumerating a collection while it
            // changes throws. Menus that are not ContextMenuX are left as they are.
            if (inContextMenu == null || inContextMenu.ListOfItems == null)
                return;
            ArrayList toCheck = new ArrayList(_contextMenuVagueEntries);

            ContextMenuX menu = inContextMenu as ContextMenuX;
            if (menu != null)
            {
                ArrayList copyOfItemsList = new ArrayList(menu.ItemLinks);
                foreach (DevExpress.XtraBars.BarItemLink mi in copyOfItemsList)
                {
                    if (mi != null && toCheck.Contains(mi.ItemInternalName))
                    {
                        menu.RemoveLink(mi);
                    }
                }
            }
        }

        /// <summary>
        /// Reopen the contextmenu and show only selected items. Hide empty separations
        /// </summary>
        /// <param name="sender">Which sent the corresponding message</param>
        /// <param name="e">Event in more detail</param>
        private void OnContextMenuTreeViewPopup(object sender, EventArgs e)
        {
            // The tree menu is rebuilt from the snap-in's resources on every popup. Vague entries
            // are then removed, and four library commands are inserted at indices 0 to 3: show
            // project library, library submenu, new category and category rename. A missing
            // resource is simply skipped, so the commands after it take lower positions.
            Type thisType = typeof(LibrarySnapIn);
            if (thisType != null)
            {
                UtahResourceManager.CreateContextMenuForInstance(thisType, this.contextMenuTreeView);
                IMenuItemResource menuItem = null;

                // disable item for flat copy
                ContextMenu_DisableItems(contextMenuTreeView);

                // the library which is not a library
                menuItem = UtahResourceManager.GetResource("LibCMD_ShowProjectLibrary", thisType) as IMenuItemResource;
                if (menuItem != null)
                    this.contextMenuTreeView.AddItem(menuItem, 0);

                // library items
                menuItem = UtahResourceManager.GetResource("LibCMD_LibrarySubMenu", thisType) as IMenuItemResource;
                if (menuItem != null)
                    this.contextMenuTreeView.AddItem(menuItem, 1);

                // create category items
                menuItem = UtahResourceManager.GetResource("LibCMD_NewCategory", thisType) as IMenuItemResource;
                if (menuItem != null)
                    this.contextMenuTreeView.AddItem(menuItem, 2);

                // rename item
                menuItem = UtahResourceManager.GetResource("LibCMD_CategoryRename", thisType) as IMenuItemResource;
                if (menuItem != null)
                    contextMenuTreeView.AddItem(menuItem, 3);
            }
            this._contextMenuTreeViewVisible = true;
        }
        #endregion

        /// <summary>
        /// Reopen the contextmenu and show only selected items. Hide empty separations
        /// </summary>
        /// <param name="sender">Which sent the corresponding message</param>
        /// <param name="e">Event in more detail</param>
        //-------------------------------------------------------------------------------------------------
        protected sealed override void OnContextMenuPopup(object sender, EventArgs e)
        {
            // The pane menu is rebuilt the same way on every popup. Show project library, the
            // library submenu, item rename and the display submenu are inserted at indices 0 to 3;
            // edit type, print and properties are added without an index. Edit type is added
            // before the display submenu is inserted at index 3, so their final order depends on
            // how AddItem places items without an index.
            Type thisType = typeof(LibrarySnapIn);
            if (thisType != null)
            {
                UtahResourceManager.CreateContextMenuForInstance(thisType, this.contextMenu);
                IMenuItemResource menuItem = null;

                // disable item for flat copy
                ContextMenu_DisableItems(contextMenu);

                // the library which is not a library
                menuItem = UtahResourceManager.GetResource("LibCMD_ShowProjectLibrary", thisType) as IMenuItemResource;
                if (menuItem != null)
                    contextMenu.AddItem(menuItem, 0);

                // library items
                menuItem = UtahResourceManager.GetResource("LibCMD_LibrarySubMenu", thisType) as IMenuItemResource;
                if (menuItem != null)
                    contextMenu.AddItem(menuItem, 1);

                // rename item
                menuItem = UtahResourceManager.GetResource("LibCMD_ItemRename", thisType) as IMenuItemResource;
                if (menuItem != null)
                    contextMenu.AddItem(menuItem, 2);

                // edit type item
                menuItem = UtahResourceManager.GetResource("LibCMD_EditType", thisType) as IMenuItemResource;
                if (menuItem != null)
                    contextMenu.AddItem(menuItem);

                // language dependent items 
                menuItem = UtahResourceManager.GetResource("LibCMD_DisplaySubMenu", thisType) as IMenuItemResource;
                if (menuItem != null)
                    contextMenu.AddItem(menuItem, 3);

                // print
                menuItem = UtahResourceManager.GetResource("LibCMD_Print", thisType) as IMenuItemResource;
                if (menuItem != null)
                    contextMenu.AddItem(menuItem);

                // properties - dont't forget to separate this one, if this has changed
                menuItem = UtahResourceManager.GetResource("LibCMD_PropertiesLibItem", thisType) as IMenuItemResource;
                if (menuItem != null)
                    contextMenu.AddItem(menuItem);
            }
            this.contextMenuVisible = true;
        }
        #endregion

        protected sealed override void HandleItemDoubleClick()
        {
            // Double-clicking an item opens the same properties dialog as the
            // "LibCMD.PropertiesLibItem" command.
            OnCommand_PropertiesLibraryItem();
        }

        //------------------------------------
        // Event procedures for pane
        //------------------------------------
        protected sealed override void OnDoubleClickOnEmptyPane(object sender, EventArgs e)
        {
            // Double-clicking the empty pane area offers to create a new library.
            ShowNewLibraryDialog();
        }

        protected sealed override void Item_BeginDrag(PaneItemCtrl sender, ItemDragEventArgs e)
        {
            // Disabled item controls never start a drag. The formatter is null when no library is
            // selected (see GetFormatter), and then no drag starts either.
            if (!sender.Enable)
            {
                return;
            }

            IUtahFormatter utahFormatter = GetFormatter();

            if (utahFormatter != null)
            {
                IDataObject dataObject = utahFormatter.GetEmptyDataObject();

                LibraryPaneItem paneItem = sender.Item as LibraryPaneItem;
                if (paneItem != null)
                {
                    // The item is packed with the drag-and-drop flag set and the cut flag clear.
                    // All effects are offered, so the drop target's DoPaste decides between move
                    // and copy.
                    FillDataObject(dataObject, sender.Item as LibraryPaneItem, true, false);
                    utahFormatter.DoDragDrop(this, DragDropEffects.All);
                }
            }
        }

        protected sealed override void HandleUncheckedItemMouseDown(PaneItemCtrl paneItemCtrl, MouseEventArgs eventArgs)
        {
            // A null control hands a null item to LibraryPane.Handle. The third argument is true
            // for both mouse-down handlers and false for the mouse-up call in
            // HandleCheckedItemMouseUp.
            if (paneItemCtrl == null)
            {
                this.LibraryPane.Handle(ModifierKeys, null, true);
                return;
            }
            this.LibraryPane.Handle(ModifierKeys, paneItemCtrl.Item as LibraryPaneItem, true);
        }

        protected sealed override void HandleCheckedItemMouseDown(PaneItemCtrl paneItemCtrl, MouseEventArgs eventArgs)
        {
            // Same handling as for unchecked items: the modifier keys and the pressed item go to
            // LibraryPane.Handle with the mouse-down flag.
            if (paneItemCtrl == null)
            {
                this.LibraryPane.Handle(ModifierKeys, null, true);
                return;
            }
            this.LibraryPane.Handle(ModifierKeys, paneItemCtrl.Item as LibraryPaneItem, true);
        }

        protected sealed override void HandleCheckedItemMouseUp(PaneItemCtrl paneItemCtrl, MouseEventArgs eventArgs)
        {
            // if something else except left mouse button is pressed,
            // do NOT cancel the selection
            // (1092) inhibits drag and drop of a multi-selection 
            if (paneItemCtrl != null && eventArgs.Button == MouseButtons.Left)
            {
                this.LibraryPane.Handle(ModifierKeys, paneItemCtrl.Item as LibraryPaneItem, false);
            }
        }

        /// <summary>
        /// Releasing an unchecked item changes nothing; its selection was already handled on
        /// mouse-down.
        /// </summary>
        protected sealed override void HandleUncheckedItemMouseUp(PaneItemCtrl paneItemCtrl, MouseEventArgs eventArgs)
        {
            // intentionally blank
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Reached only for clicks on this control's own surface; item controls are separate
            // child controls and receive their own mouse events, so a click here always ends with
            // no selection.
            base.OnMouseDown(e);

            // Take focus if the Pane is clicked upon
            this.Focus();

            // reset the pane selection
            SetSelection(null);
            // make pane to "no-active"
            pane.ActiveItem = null;

            // redraw-them
            this.RedrawItemControls();
        }

        internal void ForcedSetSelection(object selectedObject)
        {
            // Gives code outside this class access to the protected SetSelection without going
            // through a mouse or keyboard event.
            this.SetSelection(selectedObject);
        }

        /// <summary>
        /// Recognize, if [CTRL] were pressed and select all items in the pane
        /// </summary>
        /// <param name="e">Event in more detail</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Covers Ctrl+A while the control itself has focus; OnChildKeyHandling covers the same
            // keys when they arrive from a child control.
            if (e != null && e.Modifiers == Keys.Control && e.KeyCode == Keys.A)
            {
                OnCommand_SelectAll();
            }

            base.OnKeyUp(e);	// send to base
        }

        /// <summary>
        /// Handle collecting data from the Library or from Project when resource file has been changed
        /// </summary>
        private void LoadLibrariesLinks()
        {
            // _loadedProjectLibraries ensures OpenAllLibraries runs only once. When the project is
            // not ready yet (no IHmiProject, or an empty start-folder GUID), the global
            // "ProjectOpened" event is subscribed instead. OnProjectOpened unsubscribes and calls
            // this method again, and if the project is still not ready, it subscribes once more.
            if (!this._loadedProjectLibraries)
            {
                LibraryService libraryService = LibraryPane.LibraryService;
                if (libraryService != null)
                {
                    // handle the case that the UI is opened before project ...
                    IHmiProject myHmiProject = (libraryService.Context.Project as IHmiProject);
                    if (myHmiProject != null && myHmiProject.GuidofStartFolder != Guid.Empty)
                    {
                        // ... and now we try to open the Project library libraries
                        this._loadedProjectLibraries = true;
                        libraryService.OpenAllLibraries();
                    }

                    // handle the case that the UI is opened first and the project opened later
                    // wait for this event and try it a second time
                    else
                    {
                        HmiSimplifier hmiSimplifier = new HmiSimplifier(this.SnapInContext);
                        IEventManager eventManager = hmiSimplifier.Services.EventManager;
                        if (eventManager != null)
                        {
                            IEvent openProjectEvent = eventManager.GetEvent("ProjectOpened", true, EventPromoteFlags.Global);
                            openProjectEvent.Targets += new HmiObjectEventHandler(OnProjectOpened);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Try once again to open library links of library folder ...
        /// </summary>
        private void OnProjectOpened(object sender, HmiObjectEventArgs ea)
        {
            // deregister, we need it only once
            HmiSimplifier hmiSimplifier = new HmiSimplifier(this.SnapInContext);
            // The subscription made in LoadLibrariesLinks is found again by looking up the same
            // event name and flags through a new HmiSimplifier, and is removed before the retry so
            // the handler fires only once per subscription.
            IEventManager eventManager = hmiSimplifier.Services.EventManager;
            if (eventManager != null)
            {
                IEvent openProjectEvent = eventManager.GetEvent("ProjectOpened", true, EventPromoteFlags.Global);
                openProjectEvent.Targets -= new HmiObjectEventHandler(OnProjectOpened);
            }

            // continue
            LoadLibrariesLinks();
        }

        #region Tree View / SplitterMoved

        /// <summary>
        /// Refresh the tree view.
        /// </summary>
        private void RefreshTreeView()
        {
            // The tree is visible exactly when the pane holds at least one library. Hiding saves
            // the current height in treeHeight before removing the splitter and the tree, and
            // showing restores that height. For example, a tree dragged to 120 pixels is shown
            // again at 120 after the last library is closed and a new one opened; the first
            // showing uses 65. The Parent checks make repeated calls with an unchanged library
            // count do nothing.
            bool visible = true;

            if (LibraryPane.Libraries.Count == 0)
            {
                // no library is loaded the tree should be hidden
                visible = false;
            }

            if (!visible)
            {
                if (treeSubCategories.Parent != null)
                {
                    // Remember the current tree height
                    treeHeight = treeSubCategories.Height;
                    // and hide the tree
                    treeSubCategories.Height = 0;
                    Controls.Remove(splitter);
                    Controls.Remove(treeSubCategories);

                    // and do the work which is normally done when calling onpaint
                    OnSizeChanged(new System.EventArgs());
                }
            }
            else
            {
                if (treeSubCategories.Parent == null)
                {
                    this.Controls.AddRange(new System.Windows.Forms.Control[] { splitter, treeSubCategories });
                    treeSubCategories.Height = treeHeight;

                    // and do the work which is normally done when calling onpaint
                    OnSizeChanged(new System.EventArgs());
                }
            }
        }

        /// <summary>
        /// This method is called when the treeview selected node has changed
        /// Selected a Library Content, a new Category or Library has to be provided
        /// to the Pane which shows the Items
        /// </summary>
        /// <param name="sender">Which sent the corresponding message</param>
        /// <param name="e">Event in more detail</param>
        private void OnSelectedNodeChanged(object sender, TreeViewEventArgs e)
        {
            SelectedTreeNodeChanged();
        }

        internal void ForceTreeViewUpdate()
        {
            // The cache is reset first, so the reselection reloads the items from the library
            // instead of showing cached ones.
            LibraryPane.ResetCache();
            SelectedTreeNodeChanged();
        }

        private void SelectedTreeNodeChanged()
        {
            // WasInternallyForced lets selection changes the tree makes itself skip this method,
            // so they do not reset the pane's selection and scroll position.
            if (treeSubCategories.WasInternallyForced)
            {
                return;
            }

            // Select Library-Content from TreeView
            LibraryPane.SetSelection(treeSubCategories.SelectedLibrary, treeSubCategories.SelectedSubcategory);
            // Reset the last selected item
            pane.ActiveItem = null;
            // set intern var. to nothing selected
            SetSelection(null);

            // show first page in pane
            ResetTopItemIndex();

            // The pane is cleared and redrawn; the flag is true when the tree has no nodes left.
            // The toolbox is then refreshed for this pane.
            ClearAndRefreshControls(treeSubCategories.Nodes.Count == 0);
            this.Pane.ToolboxService.Refresh(pane);
        }

        /// <summary>
        /// Handle the treeview context menu
        /// </summary>
        /// <param name="sender">Which sent the corresponding message</param>
        /// <param name="e">Event in more detail</param>
        private void OnTreeViewMouseUpEvent(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Right == e.Button)
            {
                // The pane selection and the visible flag are cleared before the menu is shown;
                // OnContextMenuTreeViewPopup sets the flag again. The menu opens at the cursor
                // position at the moment the button is released.
                SetSelection(null);
                this._contextMenuTreeViewVisible = false;

                if (this.contextMenuTreeView != null)
                {
                    this.contextMenuTreeView.Show(this, Cursor.Position);
                }
            }
        }
        #endregion

        //************************** Drag & Drop ****************************************************
        #region Drag&Drop, Move/Paste

        /// <summary>
        /// Move an LibraryItem (using the providedDataobject) to a given Library.
        /// </summary>
        private void LibraryItem_Move(bool isSameLibrary, LibraryClipboardInfo clipboardInfo, Library targetLibrary, SubCategory targetSubCategory)
        {
            // A null target library means the project library: ToggleProjectLibraryVisibility
            // creates it when it is missing, or closes it when it is open, and the pane's selected
            // library after that becomes the target, at its root. If there is still no target,
            // nothing is moved. The transaction label is "Items_Move" for more than one data
            // object and "Item_Move" otherwise.
            ICollection collection = clipboardInfo.LibraryItemCollection;

            // check for project library
            if (targetLibrary == null)
            {
                ToggleProjectLibraryVisibility();
                targetLibrary = LibraryPane.SelectedLibrary;
                targetSubCategory = null;
                Cursor.Current = Cursors.WaitCursor;
            }

            if (targetLibrary == null)
            {
                return;
            }

            if (collection != null)
            {
                IHmiFolder targetFolder = targetLibrary.LibraryLink.RootLibraryFolder;
                IContext context = targetFolder.Context;
                if (targetSubCategory != null)
                {
                    targetFolder = targetSubCategory.LibraryCategory;
                }

                string transactionLabel = "Item_Move";
                if (collection.Count > 1)
                {
                    transactionLabel = "Items_Move";
                }

                IFormatterService formatterService = serviceContainer.GetService(typeof(IFormatterService)) as IFormatterService;
                bool merged = false;
                using (UtahTransaction trans = TransactionString.CreateUtahTransaction(transactionLabel, this.transactionHost))
                {
                    foreach (IDataObject data in collection)
                    {
                        // Every data object is merged even after one has succeeded; merged ends up
                        // true if any merge succeeded. The transaction is committed only then and
                        // is otherwise cancelled, so a move where nothing merged leaves no undo
                        // step.
                        bool tmpMerged = MergeLibraryItem(isSameLibrary, formatterService, data, targetFolder, true);
                        merged = merged ? true : tmpMerged;
                    }

                    if (merged)
                    {
                        trans.Commit();
                    }
                    else
                    {
                        trans.Cancel();
                    }
                }
            }
        }

        private bool MergeLibraryItem(bool isSameLibrary, IFormatterService formatterService, IDataObject dataObject, IHmiFolder targetFolder, bool isMove)
        {
            // Returns false when the formatter service or data object is missing, when no merger
            // can be made, or when the merger yields no root objects. For a move into another
            // library, the objects are reparented and pasted into the target and then deleted
            // through the source context. For a move inside one library, each object is only moved
            // to the target folder. For a copy, the objects are reparented and pasted with undo
            // recording switched on.
            bool mergeSuccess = false;

            if (formatterService == null || dataObject == null)
            {
                return mergeSuccess;
            }

            IContext targetContext = targetFolder.Context;
            IProjectMerger projectMerger = formatterService.GetProjectMerger(targetContext, dataObject);
            if (projectMerger != null)
            {
                IList rootObjects = projectMerger.GetRootObjects();
                if (rootObjects != null && rootObjects.Count != 0)
                {
                    if (isMove)
                    {
                        if (!isSameLibrary)
                        {
                            projectMerger.SetParent(rootObjects, targetFolder.Handle);
                            projectMerger.PasteObjects(targetFolder.Handle, null, rootObjects, CanPasteResults.ValidForMove);
                        }

                        // delete the objects in the source library ...
                        ICopierContextProvider copierContextProvider = projectMerger as ICopierContextProvider;
                        if (copierContextProvider != null)
                        {
                            // ... using the source context
                            for (int i = 0; i < rootObjects.Count; i++)
                            {
                                // Empty handles are skipped. Each object is resolved in the
                                // merger's source context, because it still lives in the source
                                // library at this point. Two items moved inside one library give
                                // two handles, and each gets hmiObject.Move to the target folder.
                                HmiObjectHandle handle = (HmiObjectHandle)rootObjects[i];
                                if (!handle.IsEmpty)
                                {
                                    IHmiObject hmiObject = handle.GetHmiBaseObject(copierContextProvider.SourceContext);
                                    if (hmiObject != null)
                                    {
                                        if (isSameLibrary)
                                        {
                                            // move inside one library
                                            hmiObject.Move(targetFolder.Handle);
                                        }
                                        else
                                        {
                                            // move to another library
                                            hmiObject.Delete();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // copy
                        projectMerger.NoUndoRecording = false;
                        projectMerger.SetParent(rootObjects, targetFolder.Handle);
                        projectMerger.PasteObjects(rootObjects);
                    }

                    mergeSuccess = true;
                }

                // Undo recording is switched off again after every use of a merger, including the
                // copy path that switched it on.
                projectMerger.NoUndoRecording = true;
            }
            return mergeSuccess;
        }

        private void LibraryItem_Paste(LibraryClipboardInfo clipboardInfo, Library targetLibrary, SubCategory targetSubCategory)
        {
            // Works like LibraryItem_Move, but always copies: MergeLibraryItem is called with the
            // same-library and move flags both false. The cursor is set back to the default while
            // the project library is toggled, then to the wait cursor again; DoPaste restores the
            // original cursor afterwards.
            ICollection collection = clipboardInfo.LibraryItemCollection;

            // check for project library
            if (targetLibrary == null)
            {
                Cursor.Current = Cursors.Default;
                ToggleProjectLibraryVisibility();

                targetLibrary = LibraryPane.SelectedLibrary;
                targetSubCategory = null;
                Cursor.Current = Cursors.WaitCursor;
            }

            if (targetLibrary == null)
            {
                return;
            }

            if (collection != null)
            {
                IHmiFolder targetFolder = targetLibrary.LibraryLink.RootLibraryFolder;
                IContext context = targetFolder.Context;
                if (targetSubCategory != null)
                {
                    targetFolder = targetSubCategory.LibraryCategory;
                }

                string transactionLabel = "Item_Create";
                if (collection.Count > 1)
                {
                    transactionLabel = "Items_Create";
                }

                IFormatterService formatterService = serviceContainer.GetService(typeof(IFormatterService)) as IFormatterService;
                bool merged = false;
                using (UtahTransaction trans = TransactionString.CreateUtahTransaction(transactionLabel, this.transactionHost))
                {
                    foreach (IDataObject data in collection)
                    {
                        bool tmpMerged = MergeLibraryItem(false, formatterService, data, targetFolder, false);
                        merged = merged ? true : tmpMerged;
                    }
                    if (merged)
                    {
                        trans.Commit();
                    }
                    else
                    {
                        trans.Cancel();
                    }
                }
            }
        }

        private void SubCategory_Move(IDataObject dataObject, SubCategory sourceSubCategory, Library targetLibrary, SubCategory targetSubCategory)
        {
            IContext targetContext = null;
            IHmiFolder targetFolder = null;

            // Unlike the item paths, a missing target library does not fall back to the project
            // library: without a library context or target folder, nothing happens. A target
            // subcategory replaces the library's root folder as the destination.
            if (targetLibrary != null && targetLibrary.LibraryLink != null)
            {
                targetContext = targetLibrary.LibraryContext;
                targetFolder = targetLibrary.LibraryLink.RootLibraryFolder;
            }
            if (targetSubCategory != null)
            {
                targetFolder = targetSubCategory.LibraryCategory;
            }

            if (targetContext != null && targetFolder != null)
            {
                // The merger is taken from the target library's own context, so pasted objects are
                // created in that library.
                IFormatterService formatterService = targetContext.GetService(typeof(IFormatterService)) as IFormatterService;
                IProjectMerger projectMerger = formatterService.GetProjectMerger(targetContext);
                projectMerger.DataObject = dataObject;
                IList rootObjects = projectMerger.GetRootObjects();
                if (rootObjects != null && rootObjects.Count != 0)
                {
                    // don't update the pane twice
                    _insertingCategory = true;
                    if (sourceSubCategory != null)
                    {
                        // Pasting under the target and deleting the source subcategory share one
                        // "Category_Move" transaction, so a single undo restores both. Without a
                        // source subcategory the data is only pasted, as in SubCategory_Paste.
                        using (UtahTransaction myTransmove = TransactionString.CreateUtahTransaction("Category_Move", this.transactionHost))
                        {
                            projectMerger.SetParent(rootObjects, targetFolder.Handle);
                            projectMerger.PasteObjects(rootObjects);
                            sourceSubCategory.Delete();
                            myTransmove.Commit();
                        }
                    }
                    else
                    {
                        using (UtahTransaction myTrans = TransactionString.CreateUtahTransaction("Category_Paste", this.transactionHost))
                        {
                            projectMerger.SetParent(rootObjects, targetFolder.Handle);
                            projectMerger.PasteObjects(rootObjects);
                            myTrans.Commit();
                        }
                    }

                    // Once the flag is cleared, the cache is forced to refresh and the item
                    // controls are rebuilt once for the whole paste, instead of once per item
                    // notification.
                    _insertingCategory = false;
                    // update the list control
                    LibraryPane.ForceCacheRefresh();
                    RefreshItemControls();
                }
            }
        }

        private void SubCategory_Paste(IDataObject dataObject, Library targetLibrary, SubCategory targetSubCategory)
        {
            IContext targetContext = null;
            IHmiFolder targetFolder = null;

            if (targetLibrary != null && targetLibrary.LibraryLink != null)
            {
                targetContext = targetLibrary.LibraryContext;
                targetFolder = targetLibrary.LibraryLink.RootLibraryFolder;
            }
            if (targetSubCategory != null)
            {
                targetFolder = targetSubCategory.LibraryCategory;
            }

            if (targetContext != null && targetFolder != null)
            {
                // Same steps as the copy branch of SubCategory_Move: the objects are reparented
                // under the target folder and pasted in a "Category_Paste" transaction, with
                // _insertingCategory set so the list is refreshed only once.
                IFormatterService formatterService = targetContext.GetService(typeof(IFormatterService)) as IFormatterService;
                IProjectMerger projectMerger = formatterService.GetProjectMerger(targetContext);
                projectMerger.DataObject = dataObject;
                IList rootObjects = projectMerger.GetRootObjects();
                if (rootObjects != null && rootObjects.Count != 0)
                {
                    // don't update the pane twice
                    _insertingCategory = true;
                    using (UtahTransaction myTrans = TransactionString.CreateUtahTransaction("Category_Paste", this.transactionHost))
                    {
                        projectMerger.SetParent(rootObjects, targetFolder.Handle);
                        projectMerger.PasteObjects(rootObjects);
                        myTrans.Commit();
                    }
                    _insertingCategory = false;
                    // update the list control
                    LibraryPane.ForceCacheRefresh();
                    RefreshItemControls();
                }
            }
        }

        /// <summary>
        /// Paste a picture from a given file to a given library or project library
        /// </summary>
        /// <param name="filename">The bitmap filename</param>
        /// <param name="targetLibrary">The library or no library in case of project library</param>
        /// <param name="targetSubCategory">The selected subcategory</param>
        private bool PastePictureFromFile(string filename, Library targetLibrary, SubCategory targetSubCategory)
        {
            // Returns false when the file cannot be read as an image; DoPaste_FileDrop then treats
            // it as not pasted.
            Image tmp = Tools.GetBitmapFromFile(filename);

            if (tmp != null)
            {
                ToolboxDataItem toolboxDataItem = new ToolboxDataItem("NewItem");
                if (tmp != null)
                {
                    // The clone is kept and the loaded image is disposed at once, so only the
                    // clone lives on in the new item's data. The display name comes from the file
                    // name: "C:\pics\valve.png" becomes "valve". The large image is a 48 by 48
                    // thumbnail.
                    Image pic = tmp.Clone() as Image;
                    tmp.Dispose();
                    tmp = null;

                    // set large icon
                    toolboxDataItem.LargeImage = pic.GetThumbnailImage(48, 48, null, new IntPtr());
					toolboxDataItem.DisplayName = FileSystemHelper.PathGetFileNameWithoutExtension(filename);

                    // set the picture as userdata
                    IDataObject dataObject = new UtahDataObject();
                    dataObject.SetData(pic);
                    toolboxDataItem.DataDescription = dataObject;

                    PasteToolboxDataItem(toolboxDataItem, targetLibrary, targetSubCategory);
                    return true;
                }
            }
            return false;
        }

        private void PasteToolboxDataItem(ToolboxDataItem toolboxDataItem, Library targetLibrary, SubCategory targetSubCategory)
        {
            // Uses the same project-library fallback as the move and paste paths when no target
            // library is given. The item is added in an "Item_Create" transaction that is
            // committed even when AddLibraryItem returns null; only a non-null result is shown and
            // scrolled to through UpdatePane.
            LibraryPaneItem newLibraryPaneItem = null;

            // check for project library
            if (targetLibrary == null)
            {
                Cursor.Current = Cursors.Default;
                ToggleProjectLibraryVisibility();
                targetLibrary = LibraryPane.SelectedLibrary;
                targetSubCategory = null;
                Cursor.Current = Cursors.WaitCursor;
            }

            if (targetLibrary == null)
            {
                return;
            }

            // add item to selected library
            using (UtahTransaction myTrans = TransactionString.CreateUtahTransaction("Item_Create", this.transactionHost))
            {
                newLibraryPaneItem = LibraryPane.LibraryService.AddLibraryItem(targetLibrary, targetSubCategory, toolboxDataItem);
                myTrans.Commit();
            }

            if (newLibraryPaneItem != null)
            {
                UpdatePane(newLibraryPaneItem);
            }
        }

        private void UpdateUI_CloseLibrary(IMenuItemResource item, bool isToolbar)
        {
            if (null == item)
            {
                return;
            }

            // Enabled whenever the tree has a selected node (IsRemoveable(null)), but visible only
            // when that node is a library node, so Close never appears for a subcategory.
            item.Enabled = IsRemoveable(null);
            item.Visible = (this.treeSubCategories.SelectedNode is LibraryTreeNode);
        }
        #endregion

        private void OnSplitterMoved(object sender, SplitterEventArgs e)
        {
            // The splitter arguments are passed on as plain EventArgs to rerun the pane layout.
            this.OnSizeChanged(e);
        }

        private bool UpdateUI_PropertiesLibraryItem()
        {
            // Properties are offered only for exactly one selected item, because the dialog shows
            // and edits a single item.
            return LibraryPane.SelectedPaneItemsCount == 1;
        }

        //------------------------------------

        private void UpdateUI_RelocatePane(IMenuItemResource menuItem)
        {
            if (menuItem == null)
            {
                return;
            }

            // The menu item is checked unless the content control service reports the frame ID
            // "LibraryFrame". A missing service also leaves it checked.
            bool libraryShownInToolbox = false;
            IContentControlService relocator = GetService(typeof(IContentControlService)) as IContentControlService;
            if (relocator != null)
            {
                if (relocator.FrameID == "LibraryFrame")
                {
                    libraryShownInToolbox = true;
                }
            }

            menuItem.Checked = !libraryShownInToolbox;
        }

        private void OnCommand_RelocatePane()
        {
            // relocate the frame between the toolbox and the library
            IContentControlService relocator = GetService(typeof(IContentControlService)) as IContentControlService;
            if (relocator != null)
            {
                // Any frame ID other than "LibraryFrame" counts as the toolbox frame, so the
                // command always moves the pane to the other of the two frames.
                if (relocator.FrameID == "LibraryFrame")
                {
                    relocator.Relocate("ToolboxFrame");
                }
                else
                {
                    relocator.Relocate("LibraryFrame");
                }
            }
        }
        private void OnCommand_PropertiesLibraryItem()
        {
            // Does nothing without an active library item. The item's large image is drawn onto a
            // 48 by 48 WhiteSmoke background and saved as img.bmp in the user's temp folder; each
            // call overwrites the file from the previous call.
            LibraryPaneItem paneItem = pane.ActiveItem as LibraryPaneItem;
            if (null == paneItem)
                return;
            Bitmap imagetoSave = new Bitmap(48, 48);
            Graphics imagetoSaveGraph = Graphics.FromImage(imagetoSave);

            SolidBrush b = new SolidBrush(Color.WhiteSmoke);
            imagetoSaveGraph.FillRectangle(b, 0, 0, 48, 48);
            b.Dispose();
            imagetoSaveGraph.DrawImage(paneItem.LargeImage, 0, 0, 48, 48);

            IConfiguration configurationService = serviceContainer.GetService(typeof(IConfiguration)) as IConfiguration;
            string pathstring = configurationService.BaseDirectory + "\\StartHTML\\library\\";

            string icopath = System.IO.Path.GetTempPath();
            imagetoSave.Save(icopath + "img.bmp", ImageFormat.Bmp);
            imagetoSaveGraph.Dispose();
            imagetoSave.Dispose();

            // build a XML document because of later xsl-transformation to html :-)
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.LoadXml("<ItemProperties/>");
            XmlNode root = doc.DocumentElement;
            // The xml-stylesheet processing instruction points at props.xsl in the
            // StartHTML\library folder under the configured base directory, so the document is
            // rendered through that stylesheet when the form loads props.xml.
            doc.InsertBefore(doc.CreateProcessingInstruction("xml-stylesheet", "type='text/xsl' href='" + pathstring + "props.xsl'"), root);

            // get local language strings
            ResourceManager resourceManager = new ResourceManager(this.GetType());

            string creatorString = "Creator:";
            string datecreatedString = "Creation Date:";
            string commentsString = "Comment:";
            string okString = " OK ";
            string cancelString = "Cancel";
            string propertiesString = "Properties: ";

            // ResourceManager.GetString reads the current UI culture, so the labels follow the
            // interface language. A key missing from the resources yields null instead of the
            // English default.
            if (resourceManager != null)
            {
                creatorString = resourceManager.GetString("localized_Creator");
                datecreatedString = resourceManager.GetString("localized_CreationDate");
                resourceManager.GetString("localized_ModificationDate");
                resourceManager.GetString("localized_Modificator");
                commentsString = resourceManager.GetString("localized_Comment");
                cancelString = resourceManager.GetString("localized_Cancel");
                okString = resourceManager.GetString("localized_OK");
                propertiesString = resourceManager.GetString("localized_Properties");
            }

            // fill information into document
            XmlNode information = doc.CreateElement("name");
            information.InnerText = paneItem.DisplayName;
            root.AppendChild(information);

            information = doc.CreateElement("creator");
            information.InnerText = paneItem.Creator;
            root.AppendChild(information);

            information = doc.CreateElement("creationdate");
            // The stored creation time is converted to local time and formatted with the current
            // culture's default date and time pattern.
            information.InnerText = paneItem.DateOfCreation.ToLocalTime().ToString();
            root.AppendChild(information);

            information = doc.CreateElement("comment");
            information.InnerText = paneItem.Comment;
            root.AppendChild(information);

            information = doc.CreateElement("libraryitemtype");
            // The type element lets the stylesheet tell screen modules apart from plain library
            // items.
            information.InnerText = paneItem.IsModule ? "ScreenModule" : "LibraryItem";
            root.AppendChild(information);

            information = doc.CreateElement("localized_creator");
            information.InnerText = creatorString;
            root.AppendChild(information);

            information = doc.CreateElement("localized_creationdate");
            information.InnerText = datecreatedString;
            root.AppendChild(information);

            information = doc.CreateElement("localized_comment");
            information.InnerText = commentsString;
            root.AppendChild(information);

            information = doc.CreateElement("localized_libraryitemtype");
            information.InnerText = "Type:";
            root.AppendChild(information);

            information = doc.CreateElement("localized_OK");
            information.InnerText = okString;
            root.AppendChild(information);

            information = doc.CreateElement("localized_Cancel");
            information.InnerText = cancelString;
            root.AppendChild(information);

            information = doc.CreateElement("Path");
            information.InnerText = pathstring;
            root.AppendChild(information);

            information = doc.CreateElement("ReadOnly");
            // The read-only marker comes from the selected library, the one whose items the pane
            // is showing.
            if (SelectedLibrary.Readonly)
            {
                information.InnerText = "readonly";
            }
            else
            {
                information.InnerText = "readwrite";
            }

            root.AppendChild(information);

            // Show the form
            PropertyForm myForm = new PropertyForm();
            myForm.Text = propertiesString + " " + paneItem.DisplayName;
            FileSystemHelper.XmlSave(doc, icopath + "props.xml", "Properties for Lib item ");
            myForm.URL = icopath + "props.xml";
            myForm.ShowDialog();

            // only change the item if the form was confirmed
            if (myForm.DialogResult == DialogResult.OK)
            {
                using (UtahTransaction transaction = TransactionString.CreateUtahTransaction("Item_Change", this.transactionHost))
                {
                    paneItem.Comment = myForm.Comment;
                    transaction.Commit();
                }
            }

            myForm.Dispose();
            (this.Pane.ToolboxService as IToolboxService).SelectedToolboxItemUsed();
        }

        private void UpdateUI_EditType(IMenuItemResource item)
        {
            if (item == null)
            {
                return;
            }

            // Hidden unless exactly one item is selected. An item from a library that is not
            // Internal is shown but disabled. A screen module in an Internal library is shown and
            // enabled. Any other item is disabled, with its visibility left as it was.
            if (LibraryPane.SelectedPaneItemsCount != 1)
            {
                item.Visible = false;
                return;
            }

            LibraryPaneItem paneItem = pane.ActiveItem as LibraryPaneItem;
            ILibraryObject libraryObject = paneItem;
            if (libraryObject != null && libraryObject.Library.LibraryType != LibraryTypes.Internal)
            {
                item.Visible = true;
                item.Enabled = false;
            }
            else if (paneItem != null && paneItem.IsModule)
            {
                item.Visible = true;
                item.Enabled = true;
            }
            else
            {
                item.Enabled = false;
            }
        }

        private void OnCommand_EditType()
        {
            LibraryPaneItem paneItem = pane.ActiveItem as LibraryPaneItem;
            // Only a module whose type is an IHmiScreenModuleType can be edited. It is converted
            // to a ScreenModuleType and opened for editing through the command router; without a
            // router nothing happens.
            if (paneItem != null && paneItem.IsModule && paneItem.ModuleType is IHmiScreenModuleType)
            {
                ScreenModuleType sm = ScreenModuleType.FromHmiScreenModuleType(paneItem.ModuleType as IHmiScreenModuleType);
                ICommandRouter commandRouter = this.serviceContainer.GetService(typeof(ICommandRouter)) as ICommandRouter;
                if (commandRouter != null)
                {
                    sm.Edit(commandRouter);
                }
            }
        }
        #region Event hadlers for Resource-File Events

        /// <summary>
        /// LibraryPane events
        /// </summary>
        private void OnLibraryPaneEvent(object sender, LibraryPaneEventArgs e)
        {
            // Insert and Remove carry the library in e.data. A payload that is not a Library
            // becomes null, and InsertLibrary then returns at once; other actions are ignored.
            switch (e.action)
            {
                case LibraryPaneEvents.Insert:
                    this.InsertLibrary(e.data as Library);
                    break;
                case LibraryPaneEvents.Remove:
                    this.RemoveLibrary(e.data as Library);
                    break;
                default:
                    break;
            }
        }
        #endregion


        #region Language dependent

        /// <summary>
        /// Read the bitmaps for the Drag&Drop-cursor
        /// </summary>
        private void ReadDefaultIcons()
        {
            ResourceManager resourceManager = new ResourceManager(this.GetType());
            if (resourceManager != null)
            {
                Icon icon = null;

                try
                {
                    // Each icon is converted to a bitmap and disposed right away, so only the
                    // bitmaps are kept. A missing key or an object that is not an Icon leaves the
                    // field null. A missing resource set throws MissingManifestResourceException,
                    // which is swallowed and leaves both fields at their current values.
                    icon = resourceManager.GetObject("defaultIcon_UnknownObject") as Icon;
                    if (icon != null)
                    {
                        _defaultIconUnknownObject = icon.ToBitmap();
                        icon.Dispose();
                    }

                    icon = resourceManager.GetObject("defaultIcon_Text") as Icon;
                    if (icon != null)
                    {
                        _defaultIconText = icon.ToBitmap();
                        icon.Dispose();
                    }
                }
                catch (MissingManifestResourceException)
                {
                }
            }
        }

        /// <summary>
        /// Read the localized default names
        /// </summary>
        private void ReadResources()
        {
            ResourceManager resourceManager = new ResourceManager(this.GetType());
            if (resourceManager != null)
            {
                try
                {
                    // GetString uses the thread's current UI culture, so calling this again after
                    // a language change rereads the names in the new language. If the resource set
                    // is missing, the exception is swallowed and all names keep their current
                    // values.
                    _defaultPicture = resourceManager.GetString("localizedDefault_Picture");
                    _defaultText = resourceManager.GetString("localizedDefault_Text");
                    _defaultMultiselection = resourceManager.GetString("localizedDefault_MultiSelection");
                    _defaultLibraryObject = resourceManager.GetString("localizedDefault_Library");
                    _defaultNewLibraryName = resourceManager.GetString("localizedDefault_NewLibraryName");
                }
                catch (MissingManifestResourceException)
                {
                }
            }
        }

        private void OnLanguageSettingsManagerChanged(object sender, ObjectChangedEventArgs args)
        {
            // Only a change of EditingLanguageName matters. Every open library gets the thread's
            // UI culture name (for example "de-DE"), and the default names are reread. The cache
            // is reset before the tree names are refreshed and resorted and the list is redrawn,
            // so nothing is shown with names from the old language.
            if (args.PropertyName == "EditingLanguageName")
            {
                String culture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                foreach (Library library in this.LibraryPane.Libraries)
                {
                    library.Culture = culture;
                }

                ReadResources();

                // Just a hint: as we receive the Culture name change, we
                // have to reinit the tree and the list.
                LibraryPane.ResetCache();

                if (treeSubCategories != null)
                {
                    treeSubCategories.RefreshTreeViewDisplayName();
                    treeSubCategories.Resort(null);
                }
                RefreshListControl();
            }
        }
        #endregion

        #region Library Events

        /// <summary>
        /// After an item was removed, select the item at the same position
        /// (or the last one, if the removed item was the last one)
        /// </summary>
        /// <param name="deletedILibraryItem">The removed library item</param>
        private void CheckSelectedItem(ILibraryItem deletedILibraryItem)
        {
            // Skipped during a multi-item delete; the final refresh in LibraryItem_Delete handles
            // that case. After a single removal the same index is kept, so the following item
            // becomes selected, and the index is clamped to the last item. For example, with 5
            // items and the one at index 4 removed, the count is 4, so index 4 becomes 3; with
            // index 2 removed, index 2 stays and now holds the former third item.
            if (this._multiSelectionDelete)
                return;

            // determine selected item
            int index = pane.SelectedIndexOfVisible;

            // determine the total count of items to check
            int numberVisibleItems = pane.ItemCount;

            // if all items are removed, no selection is valid
            if (numberVisibleItems == 0)
            {
                pane.ActiveItem = null;
                return;
            }
            else if (index >= numberVisibleItems)
            {
                // one item is removed, choose the next in order
                index = numberVisibleItems - 1;
            }

            this.pane.SelectedIndexOfVisible = index;
        }

        /// <summary>
        /// At some time a library item has chanded: Update Pane and ...
        /// </summary>
        /// <param name="sender">Which sent the corresponding message</param>
        /// <param name="e">Event in more detail</param>
        private void OnItemChanged(object sender, LibraryItemChangedEventArgs e)
        {
            IHmiObjectState state = e.libraryItem as IHmiObjectState;
            // Insert notifications for objects that are already marked deleted are ignored, so a
            // deleted item is not put back into the cache.
            if (e.changeType.Equals(LibraryChangeTypes.InsertItem))
            {
                if (state != null && state.Deleted == true)
                {
                    return;
                }
            }

            // While a category paste runs, item notifications are ignored; SubCategory_Move and
            // SubCategory_Paste refresh the pane once afterwards. Otherwise the cache entry is
            // invalidated first, the selection is adjusted for removals, the list is redrawn, and
            // an updated item is scrolled into view by its Id.
            if (!this._insertingCategory)
            {
                // invalidate items in cache
                LibraryPane.InvalidateCache(e.libraryItem, e.library, e.changeType);

                // if selected item was removed choose an other one
                if (e.changeType.Equals(LibraryChangeTypes.RemoveItem))
                {
                    CheckSelectedItem(e.libraryItem);
                }

                // refresh list with items
                RefreshListControl();
                
                // ensure the updated item is visible
                if (e.changeType.Equals(LibraryChangeTypes.Update))
                {
                    EnsureVisibility(e.libraryItem.Id);
                }
            }
        }

        /// <summary>
        /// ... a category has changed. Update Tree, too.
        /// </summary>
        /// <param name="sender">Which sent the corresponding message</param>
        /// <param name="e">Event in more detail</param>
        private void OnCategroyChanged(object sender, LibraryCategoryChangedEventArgs e)
        {
            // Both AddSubCategory and Insert add a tree node and pass the creation flag on to the
            // tree. During category creation, Update does not resort, because OnAfterLabelEdit
            // resorts once the user has named the new category. Other change types are ignored.
            switch (e.changeType)
            {
                case LibraryChangeTypes.AddSubCategory:
                    treeSubCategories.InsertSubCategory(e, this._creatingCategory);
                    break;

                case LibraryChangeTypes.Insert:
                    treeSubCategories.InsertSubCategory(e, this._creatingCategory);
                    break;

                case LibraryChangeTypes.RemoveSubCategory:
                    treeSubCategories.RemoveSubCategory(e.library, e.category);
                    break;

                case LibraryChangeTypes.Update:
                    if (!this._creatingCategory)
                        treeSubCategories.Resort(null);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Handle LibraryLink events
        /// </summary>
        private void OnLibraryLinkEvents(object sender, HmiObjectEventArgs args)
        {
            // Only library links are handled. A created link adds a library to the pane only when
            // the Recreated flag is set, and a deleted link is removed from the pane. Created
            // events without that flag and any other event kinds change nothing here.
            if (args.Object is ILibraryLink)
            {
                if (args is ObjectCreatedEventArgs && ((ObjectCreatedEventArgs)args).Recreated)
                {
                    Library library = Library.LoadFromLibraryLink((ILibraryLink)(args.Object));

                    if (LibraryPane != null)
                    {
                        LibraryPane.AddLibrary(library);
                    }
                }
                else if (args is ObjectDeletedEventArgs && LibraryPane != null)
                {
                    LibraryPane.RemoveLibraryLink((ILibraryLink)(args.Object));
                }
            }
        }

        /// <summary>
        /// Handle updating of the list; get all libraries from pane and add them to cache for displaying
        /// </summary>
        private void GetLibraryDataFromPane(bool bClear)
        {
            // Hands every library of the pane to InsertLibrary, which does nothing for a library
            // whose node already exists, so calling this again adds only the new libraries.
            foreach (Library lib in LibraryPane.Libraries)
            {
                InsertLibrary(lib);
            }
        }

        public void InsertLibraries(bool clear)
        {
            // Public entry point for inserting the pane's libraries into the tree.
            this.GetLibraryDataFromPane(clear);
        }

        /// <summary>
        /// ... a library has to be inserted into the pane .
        /// </summary>
        private void InsertLibrary(Library lib)
        {
            if (lib == null || treeSubCategories == null)
                return;

            // Everything below runs only when AddLibraryNode reports a new node: the tree's
            // selected library is pushed into the pane with no subcategory, the tree is shown if
            // it was hidden, and the library's events are hooked up.
            bool newLibrary = treeSubCategories.AddLibraryNode(lib);
            if (newLibrary)
            {
                // Set the last selected libraries ...
                LibraryPane.SetSelection(treeSubCategories.SelectedLibrary, null);

                // ... to the tree view
                this.RefreshTreeView();

                this.Register_Library(lib);
            }
        }

        private void Register_Library(Library library)
        {
            // Only open libraries are hooked up. For libraries that are not Internal and have a
            // link with a root folder, the library's context is also added to the pane's undo
            // context, so changes made in that context can be undone from this pane.
            if (library != null && library.State == LibraryStates.Open)
            {
                library.LibraryCategoryChanged += new LibraryCategoryChangedEventHandler(OnCategroyChanged);
                library.LibraryItemChanged += new LibraryItemChangedEventHandler(OnItemChanged);

                if (library.LibraryType != LibraryTypes.Internal &&
                    library.LibraryLink != null && library.LibraryLink.RootLibraryFolder != null)
                {
                    IContext libraryContext = library.LibraryContext;
                    if (LibraryPane != null && LibraryPane.UndoContext != null)
                    {
                        LibraryPane.UndoContext.AddContext(libraryContext);
                    }
                }
            }
        }

        private void Unregister_Library(Library library)
        {
            if (library != null && library.State == LibraryStates.Open)
            {
                // Undoes exactly what Register_Library did, using the same conditions on the
                // library's current state.
                library.LibraryCategoryChanged -= new LibraryCategoryChangedEventHandler(OnCategroyChanged);
                library.LibraryItemChanged -= new LibraryItemChangedEventHandler(OnItemChanged);

                if (library.LibraryType != LibraryTypes.Internal &&
                    library.LibraryLink != null && library.LibraryLink.RootLibraryFolder != null)
                {
                    IContext libraryContext = library.LibraryContext;
                    if (LibraryPane != null && LibraryPane.UndoContext != null)
                    {
                        LibraryPane.UndoContext.RemoveContext(libraryContext);
                    }
                }
            }
        }

        private void RemoveLibrary(Library library)
        {
            // The handlers are detached before the node is removed, so later change events of this
            // library no longer reach the tree or the list.
            this.Unregister_Library(library);
            treeSubCategories.RemoveLibraryNode(library);

            // adjust the height of the tree view: If there are no more libraries, hide the tree view;
            // if there are libraries, show the tree view with the remembered height
            this.RefreshTreeView();

            // if the last library is deleted, the selected library must be reset to null
            // (tree node changed event is not called, because the selected library is null
            // and the tree node is deleted silently)
            if (treeSubCategories.Nodes.Count == 0)
            {
                this.SelectedTreeNodeChanged();
            }
        }

        #region Load / UnloadLibrary / RenameLibrary / RenameCategory

        /// <summary>
        /// This method is called when the tree nodes label ist edited and some chars were changed
        /// (subcategory renaming)
        /// </summary>
        /// <param name="e">Event in more detail</param>
        private bool RenameSubcategoryNode(NodeLabelEditEventArgs e)
        {
            // Returns true only when a changed name was accepted. After assigning the name, it is
            // read back: if the subcategory did not take the new name as given, the label edit and
            // the transaction are both cancelled. For example, renaming "Valves" to "Pumps"
            // commits and returns true, which makes OnAfterLabelEdit resort.
            if (e == null)
            {
                return false;
            }

            LibraryTreeNodeBase treeNode = e.Node as LibraryTreeNodeBase;
            if (treeNode == null)
            {
                return false;
            }

            string newName = e.Label;
            string oldName = treeNode.SubCategory.DisplayName;
            // only rename if changed
            if (oldName != newName)
            {
                using (UtahTransaction myTrans = TransactionString.CreateUtahTransaction("Category_Rename", this.transactionHost))
                {
                    treeNode.SubCategory.DisplayName = newName;
                    if (treeNode.SubCategory.DisplayName != newName)
                    {
                        e.CancelEdit = true;
                        myTrans.Cancel();
                        return false;
                    }
                    myTrans.Commit();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method is called when the tree nodes label ist edited and some chars were changed
        /// (library renaming)
        /// </summary>
        /// <param name="e">Event in more detail</param>
        private bool RenameLibraryNode(NodeLabelEditEventArgs e)
        {
            // Always returns false, so OnAfterLabelEdit never resorts after a library rename.
            // CheckAndBuildPath has already shown its own error when it returns an empty string,
            // and the edit is then cancelled. For example, "New" typed for C:\Libs\Old.wlf becomes
            // C:\Libs\New.wlf.
            if (e == null)
            {
                return false;
            }

            LibraryTreeNodeBase treeNode = e.Node as LibraryTreeNodeBase;
            if (treeNode == null)
            {
                return false;
            }

            string newName = e.Label;

            Library library = treeNode.Library;
            if (library == null)
            {
                return false;
            }

            string oldName = library.DisplayName;
            if (oldName != newName && library.LibraryLink != null)
            {
                string newPathName = CheckAndBuildPath(newName, library.LibraryLink.PathName);

                if (newPathName == string.Empty)
                {
                    // got error message, so break
                    e.CancelEdit = true;
                    return false;
                }
                // Nicht schoen aber funzt: Bei der direkten Ausfuehrung stuerzt
                // das Ganze ab, wenn waehrend des Renamings versucht wird den aktiven Tabb
                // zu wechseln. Mit dieser Asynchonen Ausfuehrung funktioniert das
                RenameLibraryDelegate myfunc = new RenameLibraryDelegate(RenameLibrary);
                object[] arguments = new object[] { library, newPathName };
                // BeginInvoke queues RenameLibrary on this control's message loop, so it runs only
                // after the label-edit event has finished.
                BeginInvoke(myfunc, arguments);
                return false;
            }
            return false;
        }

        private delegate void RenameLibraryDelegate(ILibrary library, string newPathName);
        private void RenameLibrary(ILibrary library, string newPathName)
        {
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            // A modified library is saved before it is closed, so its pending changes are in the
            // file that gets moved.
            if (library.Modified)
            {
                library.Save();
            }

            // Close Library
            string oldPathName = ((Library)library).LibraryLink.PathName;

            // The library must be closed before its files are moved, because File.Move fails on
            // files that are still held open. If either move throws, the error is logged and the
            // library is reopened where its file lies.
            library.Close();
            try
            {
                File.Move(oldPathName, newPathName);
                string newPath = FileSystemHelper.PathGetDirectoryName(newPathName);
                string newName = FileSystemHelper.PathGetFileNameWithoutExtension(newPathName);
                // The log file sits next to the library under the library's base name. For
                // C:\Libs\New.wlf the new log is C:\Libs\New_log.LDF, and the old one is
                // Old_log.LDF; because CheckAndBuildPath keeps the directory, newPath is also the
                // old folder.
                string newLogFileName = newPath + "\\" + newName + "_log.LDF";

                string oldPath = FileSystemHelper.PathGetDirectoryName(oldPathName);
                string oldName = FileSystemHelper.PathGetFileNameWithoutExtension(oldPathName);
                string oldLogFileName = newPath + "\\" + oldName + "_log.LDF";

                File.Move(oldLogFileName, newLogFileName);
            }
            catch (Exception e)
            {
                LibraryConstants.LogMessageWarning("LibraryPaneCtrl.RenameLibrary : " + oldPathName, this, e);
                // After a failure the library is reopened from wherever its file now is. If the
                // library file was moved but the log move failed, the new path exists and is used;
                // if the first move failed, the old path is used.
                newPathName = FileSystemHelper.FileExists(newPathName) ? newPathName : oldPathName;
            }

            // Without a library service the library stays closed. The cursor is restored in either
            // case.
            if (LibraryService != null)
            {
                LibraryService.OpenLibraryFromFile(newPathName);
            }
            Cursor.Current = oldCursor;
        }

        /// <summary>
        /// Selected a new name for an existing node (tree node or category)
        /// </summary>
        /// <param name="sender">Which sent the corresponding message</param>
        /// <param name="e">Event in more detail</param>
        private void OnAfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            LibraryTreeNodeBase treeNode = e.Node as LibraryTreeNodeBase;
            bool resort = false;

            // WinForms reports a null Label when the user leaves the text unchanged or cancels,
            // and an empty label is never accepted. A new category is always resorted, even when
            // it keeps its default name, so it lands in its sorted position. _creatingCategory is
            // cleared after every edit, whatever its outcome.
            if (e.Label != null && e.Label.Length != 0)
            {
                if (treeNode is SubcategoryTreeNode)
                {
                    resort = RenameSubcategoryNode(e) || this._creatingCategory;
                }
                else
                {
                    resort = RenameLibraryNode(e);
                }
            }
            else
            {
                e.CancelEdit = true;
                resort = this._creatingCategory;
            }
            this._creatingCategory = false;
            if (resort)
            {
                if (treeNode != null)
                {
                    // The edited node is selected again before resorting, so it stays selected
                    // after the nodes are reordered.
                    treeSubCategories.SelectedNode = treeNode;
                }
                treeSubCategories.Resort(null);
            }
        }
        #endregion

        private bool IsRenameable(TreeNode tn)
        {
            if (tn == null)
            {
                tn = treeSubCategories.SelectedNode;
            }

            // A null argument means the selected node. The direct cast requires every node in this
            // tree to derive from LibraryTreeNodeBase.
            return (tn != null && ((LibraryTreeNodeBase)tn).Renameable);
        }

        private bool IsRemoveable(TreeNode tn)
        {
            // True whenever there is a node, the given one or the selected one; the node's kind is
            // not checked here.
            if (tn == null)
            {
                tn = treeSubCategories.SelectedNode;
            }

            if (tn == null)
            {
                return false;
            }
            return true;
        }

        private bool IsConvertible(TreeNode tn)
        {
            // Unlike the two checks above, a null node does not fall back to the selected node and
            // simply gives false.
            return (tn != null && ((LibraryTreeNodeBase)tn).IsConvertible);
        }

        #region Methods from IContentControlDragDrop

        /// <summary>
        /// Called, when a dragging enters the list 
        /// </summary>
        /// <param name="drgevent">Eventargs of the event</param>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            // Set type to additional drawing
            this.dd_count = 0;
            // The counter for the delayed pane switch starts again. The effect comes from the
            // data, the key state and the selected library; no tree node is passed, because drops
            // on the pane go to the selected library.
            drgevent.Effect = DataObjectHelpers.GetEffects(serviceContainer, drgevent.Data, drgevent.KeyState, null, SelectedLibrary);
        }

        /// <summary>
        /// Set a new effect for the drag & drop view
        /// </summary>
        /// <param name="drgevent">DragEventArgs</param>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            // The effect is recomputed on every move because the modifier keys can change during a
            // drag. For an inactive pane, the 26th DragOver event is the first to raise the count
            // above 25; from then on every event selects this pane's toolbox category.
            drgevent.Effect = DataObjectHelpers.GetEffects(serviceContainer, drgevent.Data, drgevent.KeyState, null, SelectedLibrary);

            // Wait to change to LibraryView until mouse is in view for some time.
            if (!this.pane.Active)
            {
                if (++this.dd_count > 25)
                {
                    (this.Pane.ToolboxService as IToolboxService).SelectedCategory = this.pane.name;
                }
            }
        }

        public void HandleDragOver(DragEventArgs drgevent)
        {
            // Public entry points of IContentControlDragDrop, so another control can forward its
            // drag events to the same logic used for drags over this control.
            OnDragOver(drgevent);
        }

        /// <summary>
        /// Called, when the data is left
        /// </summary>
        /// <param name="e">Eventargs of the event</param>
        protected override void OnDragLeave(EventArgs e)
        {
            // intentionally blank
        }

        /// <summary>
        /// Called, when the data is released (dropped) 
        /// </summary>
        /// <param name="drgevent">Eventargs of the event</param>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            if (drgevent != null && drgevent.Data != null)
            {
                // A drop always goes to the library and subcategory selected in the tree, not to
                // the position under the mouse, and no source subcategory is passed. For a move
                // inside the same library with no target subcategory, DoPaste_LibraryData
                // therefore refuses the drop as not allowed.
                DoPaste(null, LibraryPane.SelectedLibrary, LibraryPane.SelectedSubCategory, drgevent.Data, drgevent.Effect, true);
            }

            // Restore the drop to the drag source if possible
            IContentControlService dragService = this.GetService(typeof(IContentControlService)) as IContentControlService;
            if (dragService != null)
            {
                dragService.Activate();
            }
        }

        public void HandleDragDrop(DragEventArgs drgevent)
        {
            OnDragDrop(drgevent);
        }

        #endregion

        #region Select object in the tree
        #region Methods to handle selection from comparison tree
        /// <summary>
        /// Select a library item or a folder of the project library
        /// </summary>
        private bool SelectLibraryObject(ILibraryItem libraryItem, IHmiFolder folder)
        {

            // show the library frame
            (this.Pane.ToolboxService as IToolboxService).SelectedCategory = this.pane.name;

            // get the library service
            if (LibraryService == null)
            {
                return false;
            }

            Library projectLibrary = LibraryService.GetProjectLibrary();
            if (projectLibrary == null)
            {
                projectLibrary = LibraryService.CreateNewProjectLibrary(LibraryPane);
                if (projectLibrary == null)
                {
                    return false;
                }
            }

            SearchResults searchResults = null;
            // find the library item in the library
            if (libraryItem != null)
            {
                searchResults = LibraryPane.SearchLibraryPaneItem(projectLibrary, libraryItem);
            }
            else if (folder != null)
            {
                searchResults = LibraryPane.SearchLibraryCategory(projectLibrary, folder);
            }

            // if the item or the folder can be found ...
            if (searchResults != null)
            {
                // ... find the suitable tree node

                TreeNode foundNode = null;
                if (searchResults.SubCategory != null)
                {
                    foundNode = treeSubCategories.Find(searchResults.SubCategory);
                }
                else
                {
                    foundNode = treeSubCategories.Find(searchResults.Library);
                }

                if (foundNode != null)
                {
                    // select the tree node
                    treeSubCategories.SelectedNode = foundNode;

                    // if a lib item or a screen module has been found ...
                    LibraryPaneItem currentLibraryPaneItem = searchResults.LibraryPaneItem;
                    if (currentLibraryPaneItem != null)
                    {
                        pane.ActiveItem = currentLibraryPaneItem;
                        this.EnsureVisibility(currentLibraryPaneItem);
                    }
                    else
                    {
                        pane.ActiveItem = null;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This method is called by project navigation control to select an item in the library
        /// </summary>
        /// <param name="libraryItem">the library item need to be edited by user in the library ctrl</param>
        /// <returns></returns>
        public bool SelectLibraryItem(ILibraryItem libraryItem)
        {
            return this.SelectLibraryObject(libraryItem, null);
        }

        /// <summary>
        /// This method is called by project navigation control to select a folder in the library
        /// </summary>
        /// <param name="folder">the library folder need to be edited by user in the library ctrl</param>
        /// <returns></returns>
        public bool SelectLibraryCategory(IHmiFolder folder)
        {
            return this.SelectLibraryObject(null, folder);
        }

        #endregion
        #endregion




        protected sealed override IUtahFormatter GetFormatter()
        {
            // Returns the formatter for the selected library's context, or null when there is no
            // container or no selected library.
            if (serviceContainer != null && this.SelectedLibrary != null)
            {
                IFormatterService formatterService = serviceContainer.GetService(typeof(IFormatterService)) as IFormatterService;
                return formatterService.GetFormatter(this.SelectedLibrary.LibraryContext);
            }

            return null;
        }

        private bool OnUpdateUI_ContextMenu(string commandID)
        {
            // True only when commandID equals entry 3 of _contextMenuVagueEntries, which is
            // "PrintViewMenuItem", and at least one open library is modified; every other ID gives
            // false.
            bool retVal = false;

            // Check if there are modified libraries and allow Commit All in this case
            if (commandID == _contextMenuVagueEntries[3])
            {
                ICollection libraries = this.LibraryPane.Libraries;
                if (libraries != null && libraries.Count > 0)
                {
                    foreach (ILibrary library in libraries)
                    {
                        if (library.Modified)
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Get the current clipboard data
        /// wasDragDropData: TRUE = DataObject used for drag-Drop operation. Data is sent
        ///                  with LinkDescription and not as Metafile (because drawing is
        ///                  done by LibraryPaneItemCtrl, not by Link description).
        ///                  FALSE= Data is used for get the Clipboard for treeview or 
        ///                  unselected item(s)
        /// </summary>
        internal IDataObject GetClipboardDataCopy(Library sourceLibrary, SubCategory sourceSubCategory, string sourcePath, bool wasDragDropData)
        {
            IDataObject retValue = null;

            // The source is chosen by focus. With the tree focused, the selected category is
            // packed, with the cut flag set to the opposite of wasDragDropData, and a
            // LibraryClipboardInfo is attached under "utah_library_data". With the pane focused,
            // the active item and the rest of the selection are packed, and the selection is then
            // cleared.
            if (treeSubCategories.ContainsFocus)
            {
                //--------- Treeview ----------------------
                retValue = GetData_Category(sourceSubCategory, wasDragDropData, !wasDragDropData);
                if (retValue == null)
                    return null;

                LibraryTreeNodeBase dragDropNodeStart = treeSubCategories.DragDropNodeStart as LibraryTreeNodeBase;

                // The node where the drag started supplies the source path and library when the
                // caller gave none.
                if (dragDropNodeStart != null)
                {
                    if (sourcePath.Equals(string.Empty))
                    {
                        sourcePath = dragDropNodeStart.FullPathHashCode;
                    }

                    if (null == sourceLibrary)
                    {
                        sourceLibrary = dragDropNodeStart.Library;
                    }
                }
                // Reached only when a drag start node exists but gave an empty path or no library;
                // the selected node then fills the gap.
                if (sourcePath.Equals(string.Empty) && null != dragDropNodeStart)
                {
                    sourcePath = ((LibraryTreeNodeBase)treeSubCategories.SelectedNode).FullPathHashCode;
                }
                if (null == sourceLibrary && null != dragDropNodeStart)
                {
                    sourceLibrary = ((LibraryTreeNodeBase)treeSubCategories.SelectedNode).Library;
                }


                LibraryClipboardInfo clipboardInfo = new LibraryClipboardInfo(sourcePath, sourceLibrary, wasDragDropData);
                retValue.SetData("utah_library_data", clipboardInfo);
            }
            else
            {
                //--------- Pane ---------------------------
                if (pane.ActiveItem == null)
                {
                    return null;
                }

                retValue = new UtahDataObject();
                LibraryPaneItem libraryPaneItem = pane.ActiveItem as LibraryPaneItem;

                FillDataObject(retValue, libraryPaneItem, false, false);

                // delete selection
                pane.ActiveItem = null;
                RedrawItemControls();
            }

            return retValue;
        }


        private PasteResult DoPaste_FileDrop(
            IDataObject dataObject,
            Library targetLibrary, SubCategory targetSubCategory)
        {
            // Returns Library whenever the data holds a file-drop array, even when nothing could
            // be opened or pasted, and Nothing otherwise.
            if (dataObject == null)
            {
                return PasteResult.Nothing;
            }

            Array fileDrop = dataObject.GetData(DataFormats.FileDrop) as Array;
            if (fileDrop != null)
            {
                string filename = string.Empty;
                bool librarOpened = false;
                bool pictureOpened = false;
                for (int i = 0; i < fileDrop.Length; i++)
                {
                    filename = fileDrop.GetValue(i).ToString();
                    string extension = FileSystemHelper.PathGetExtension(filename);

                    // The first kind of file that succeeds decides the drop. For example, [a.wlf,
                    // b.png] opens the library and skips the picture, while [b.png, a.wlf] pastes
                    // the picture and ignores the library. A file that cannot be read as a picture
                    // leaves pictureOpened false, so a later .wlf still opens.
                    if (extension == ".wlf" && !pictureOpened)
                    {
                        LibraryService libraryService = this.LibraryPane.LibraryService;
                        if (libraryService != null)
                        {
                            libraryService.OpenLibraryFromFile(filename);
                            librarOpened = true;
                        }
                    }
                    else if (!librarOpened)
                    {
                        // try to paste the file as a bitmap
                        pictureOpened |= this.PastePictureFromFile(filename, targetLibrary, targetSubCategory);
                    }
                }
                return PasteResult.Library;
            }
            return PasteResult.Nothing;
        }

        private PasteResult DoPaste_LibraryData(
            IDataObject dataObject,
            ref ToolboxDataItem toolboxDataItem,
            SubCategory sourceSubCategory,
            Library targetLibrary,
            SubCategory targetSubCategory,
            DragDropEffects effects)
        {
            if (dataObject == null)
            {
                return PasteResult.Nothing;
            }

            // A category returns Category whatever the effect; only an exact Move or an exact Copy
            // does any work.
            LibraryClipboardInfo libraryClipboardInfo = dataObject.GetData("utah_library_data") as LibraryClipboardInfo;
            if (libraryClipboardInfo != null)
            {
                if (libraryClipboardInfo.ContainsCategory)
                {
                    if (effects.Equals(DragDropEffects.Move))
                    {
                        this.SubCategory_Move(dataObject, sourceSubCategory, targetLibrary, targetSubCategory);
                    }
                    if (effects.Equals(DragDropEffects.Copy))
                    {
                        this.SubCategory_Paste(dataObject, targetLibrary, targetSubCategory);
                    }
                    return PasteResult.Category;
                }
                // Library and subcategory identity are compared through hash codes stored in the
                // clipboard info when the data was created.
                bool isSameLibrary = targetLibrary != null && targetLibrary.GetHashCode() == libraryClipboardInfo.LibraryHashCode;

                bool hasSubCategory = targetSubCategory != null;
                bool isSameSubCategory = hasSubCategory && targetSubCategory.GetHashCode() == libraryClipboardInfo.SubCategoryHashCode;

                if (libraryClipboardInfo.ContainsLibraryItem || libraryClipboardInfo.SelectedObjectsCount > 0)
                {
                    // Two moves are refused inside one library: onto the subcategory the items
                    // came from, and onto the root when no source subcategory is given. For
                    // example, dropping items from category "Pumps" back onto "Pumps" returns
                    // NotAllowed.
                    if (effects.Equals(DragDropEffects.Move))
                    {
                        if (isSameLibrary)
                        {
                            if (hasSubCategory)
                            {
                                if (isSameSubCategory)
                                {
                                    return PasteResult.NotAllowed;
                                }
                            }
                            else if (sourceSubCategory == null)
                            {
                                return PasteResult.NotAllowed;
                            }
                        }

                        LibraryItem_Move(isSameLibrary, libraryClipboardInfo, targetLibrary, targetSubCategory);
                    }
                    if (effects.Equals(DragDropEffects.Copy))
                    {
                        LibraryItem_Paste(libraryClipboardInfo, targetLibrary, targetSubCategory);
                    }
                    // Effects other than exactly Move or Copy change nothing but still return
                    // Item, which ends DoPaste.
                    pane.ActiveItem = null;
                    return PasteResult.Item;
                }
                else
                {
                    // Otherwise the data carries a toolbox item. Its display name is resolved from
                    // resources for its item type, and DoPaste adds it to the library.
                    toolboxDataItem = libraryClipboardInfo.ToolboxDataItem;
                    if (toolboxDataItem == null)
                    {
                        return PasteResult.NotAllowed;
                    }
                    toolboxDataItem.DisplayName = ToolboxService.GetDisplayNameFromResource(toolboxDataItem.DisplayName, toolboxDataItem.LoadItemType());
                    return PasteResult.ToolboxItem;
                }
            }
            return PasteResult.Nothing;
        }

        private PasteResult DoPaste_UtahData(
            IDataObject dataObject,
            ref ToolboxDataItem toolboxDataItem)
        {
            if (dataObject == null)
            {
                return PasteResult.Nothing;
            }

            if (dataObject.GetDataPresent("utah_root_objects"))
            {
                toolboxDataItem = new ToolboxDataItem("NewItem");
                // ExtractInformation fills the new toolbox item from the root objects and returns
                // the snap-in that owns them. If that snap-in implements ILibraryItemCallback, it
                // may adjust the item before it is added.
                ISnapIn snapin = DataObjectHelpers.ExtractInformation(this._defaultMultiselection, dataObject, this._defaultLibraryObject, toolboxDataItem);

                ILibraryItemCallback callback = snapin as ILibraryItemCallback;
                if (callback != null)
                {
                    callback.CustomizeLibraryItem(toolboxDataItem);
                }
                return PasteResult.ToolboxItem;
            }
            return PasteResult.Nothing;
        }

        private PasteResult DoPaste_UtahExtensions(
            IDataObject dataObject,
            ref ToolboxDataItem toolboxDataItem)
        {
            if (dataObject == null) 
                return PasteResult.Nothing;

            IFormatterService formatterService = this.serviceContainer.GetService(typeof(IFormatterService)) as IFormatterService;
            IContext context = this.serviceContainer.GetService(typeof(IContext)) as IContext;

            // Uses the project-level context from the container. Only data that the formatter
            // service reports as supported is handled.
            if (formatterService != null && context != null && formatterService.IsDataObjectSupported(dataObject, context))
            {
                IProjectMerger projectMerger = formatterService.GetProjectMerger(context);
                if (projectMerger != null)
                {
                    projectMerger.DataObject = dataObject;
                    projectMerger.RenderMiniProject();
                    // Reassigning the parameter changes only this method's local reference;
                    // DoPaste keeps its own data object. The rendered data is read from it here to
                    // name and fill the toolbox item.
                    dataObject = projectMerger.DataObject;

                    toolboxDataItem = new ToolboxDataItem("Simotion");
                    // this automatically gets the Name of the MiniProject as the default name
                    DataObjectHelpers.ExtractInformation(this._defaultMultiselection, dataObject, this._defaultLibraryObject, toolboxDataItem);
                    return PasteResult.ToolboxItem;
                }
            }
            return PasteResult.Nothing;
        }

        private PasteResult DoPaste_Text(
            IDataObject dataObject,
            ref ToolboxDataItem toolboxDataItem)
        {
            if (dataObject == null) 
                return PasteResult.Nothing;

            if (dataObject.GetDataPresent(DataFormats.Text))
            {
                toolboxDataItem = new ToolboxDataItem("NewItem");
                // new Bitmap copies the default icon, so each item owns its own image and
                // disposing the field in Dispose does not affect items already created.
                if (this._defaultIconText != null)
                {
                    toolboxDataItem.SmallImage = new Bitmap(this._defaultIconText);
                }
                else
                {
                    toolboxDataItem.SmallImage = ToolboxService.ToolboxbitmapFromType(typeof(System.ComponentModel.Component));
                }
                // The name is the default prefix plus the whole text; with the default prefix,
                // "Hello" becomes "Text_Hello".
                toolboxDataItem.DisplayName = this._defaultText + (string)dataObject.GetData(typeof(string));
                // set the clipboard data object as user data
                toolboxDataItem.DataDescription = ToolboxDataItem.CloneDataObject(dataObject);
                return PasteResult.ToolboxItem;
            }
            return PasteResult.Nothing;
        }

        private PasteResult DoPaste_Bitmap(
            IDataObject dataObject,
            ref ToolboxDataItem toolboxDataItem)
        {
            if (dataObject == null) 
                return PasteResult.Nothing;

            // Checks for the Bitmap type. If the data is not a Bitmap after all, the item gets the
            // Component toolbox image instead of a 48 by 48 thumbnail; the picture name is always
            // the localized default.
            if (dataObject.GetDataPresent(typeof(System.Drawing.Bitmap)))
            {
                toolboxDataItem = new ToolboxDataItem("NewItem");

                Bitmap bitmap = dataObject.GetData(typeof(Bitmap)) as Bitmap;
                if (bitmap != null)
                {
                    toolboxDataItem.LargeImage = bitmap.GetThumbnailImage(48, 48, null, new IntPtr());
                }
                else
                {
                    toolboxDataItem.SmallImage = ToolboxService.ToolboxbitmapFromType(typeof(System.ComponentModel.Component));
                }
                toolboxDataItem.DisplayName = this._defaultPicture;
                // set the clipboard data object as user data
                toolboxDataItem.DataDescription = ToolboxDataItem.CloneDataObject(dataObject);
                return PasteResult.ToolboxItem;
            }
            return PasteResult.Nothing;
        }

        private PasteResult DoPaste_Metafile(
            IDataObject dataObject,
            ref ToolboxDataItem toolboxDataItem,
            bool wasDragDrop)
        {
            if (dataObject == null)
            {
                return PasteResult.Nothing;
            }

            if (dataObject.GetDataPresent(DataFormats.MetafilePict))
            {
                IntPtr enh = IntPtr.Zero;
                Metafile metafile = null;
                WmfPlaceableFileHeader placeHeader = null;

                // Clipboard pastes read the enhanced metafile directly from the Windows clipboard,
                // while drag-and-drop reads the MetafilePict stream. If the clipboard cannot be
                // opened, no metafile is built and the method returns Nothing, so DoPaste goes on
                // to the bitmap and text formats.
                if (!wasDragDrop)
                {
                    if (LibraryPaneCtrl.OpenClipboard(this.Handle))
                    {
                        // Clipboard format 14 is the Win32 enhanced metafile format
                        // (CF_ENHMETAFILE). The clipboard must stay open until the handle has been
                        // wrapped in a Metafile, and it is closed on every path once it was
                        // opened. The handle stays the clipboard's, so the Metafile must not
                        // delete it.
                        enh = LibraryPaneCtrl.GetClipboardData(14);
                        if (enh != IntPtr.Zero)
                        {
                            metafile = new Metafile(enh, false);
                        }
                        LibraryPaneCtrl.CloseClipboard(this.Handle);
                    }
                }
                else
                {
                    MemoryStream stream = dataObject.GetData(DataFormats.MetafilePict) as MemoryStream;
                    BinaryReader reader;
                    // The stream must hold at least four 32-bit values (16 bytes): the first three
                    // are skipped and the fourth is read as the metafile handle.
                    if (stream != null && stream.Length >= 16)
                    {
                        reader = new BinaryReader(stream);
                        for (int i = 0; i < 3; i++)
                        {
                            reader.ReadInt32();
                        }

                        // Get the enhanced metafile handle from
                        // the embedded enhanced metafile bits.
                        enh = new IntPtr(reader.ReadInt32());
                        placeHeader = null;
                        metafile = new Metafile(enh, placeHeader);
                    }
                }
                if (metafile != null)
                {
                    toolboxDataItem = new ToolboxDataItem("NewItem");
                    // The metafile is needed only for the 48 by 48 thumbnail and is disposed right
                    // after it; the item keeps the original data object as its data.
                    toolboxDataItem.LargeImage = metafile.GetThumbnailImage(48, 48, null, new IntPtr());
                    metafile.Dispose();
                    toolboxDataItem.DisplayName = this._defaultPicture;
                    // set the clipboard data object as user data
                    toolboxDataItem.DataDescription = ToolboxDataItem.CloneDataObject(dataObject);
                     return PasteResult.ToolboxItem;
                }
            }
            return PasteResult.Nothing;
        }
        
        internal PasteResult DoPaste(
                    SubCategory sourceSubCategory,
                    Library targetLibrary,
                    SubCategory targetSubCategory,
                    IDataObject dataObject,
                    DragDropEffects effects,
                    bool wasDragDrop)
        {
            // Null input means a clipboard paste, and the data is read from the clipboard. A
            // result that is not a UtahDataObject becomes null, and nothing is pasted. This early
            // return does not change the cursor and does not call SaveToSession; every later
            // return path restores the cursor and calls it.
            dataObject = this.GetUtahDataObject(dataObject);
            if (dataObject == null)
            {
                return PasteResult.Nothing;
            }

            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            // Analyze which data is available

            // Sample File drop -result
            if (dataObject.GetDataPresent(DataFormats.FileDrop))
            {
                // A file drop is handled on its own; any other formats in the same data object are
                // ignored.
                PasteResult pasteResult = this.DoPaste_FileDrop(dataObject, targetLibrary, targetSubCategory);
                Cursor.Current = oldCursor;
                this.SaveToSession(targetLibrary);
                return pasteResult;
            }

            // Now determine the item to be paste
            ToolboxDataItem toolboxDataItem = null;

            // Category, NotAllowed and Item end the paste here. A ToolboxItem result leaves
            // toolboxDataItem set, so the format checks below are skipped and the item is added at
            // the end; Nothing falls through to the other formats.
            if (dataObject.GetDataPresent("utah_library_data"))
            {
                PasteResult pasteResult = this.DoPaste_LibraryData(dataObject, ref toolboxDataItem, sourceSubCategory, targetLibrary, targetSubCategory, effects);
                switch (pasteResult)
                {
                    case PasteResult.Category:
                    case PasteResult.NotAllowed:
                    case PasteResult.Item:
                        Cursor.Current = oldCursor;
                        this.SaveToSession(targetLibrary);
                        return pasteResult;

                    default:
                        break;
                }
            }

            // The first format that yields an item wins, in this order: root objects, supported
            // extension data, metafile, bitmap, text. For example, clipboard data holding both a
            // bitmap and text becomes a picture item.
            if (toolboxDataItem == null && dataObject.GetDataPresent("utah_root_objects"))
            {
                this.DoPaste_UtahData(dataObject, ref toolboxDataItem);
            }

            if (toolboxDataItem == null)
            {
                this.DoPaste_UtahExtensions(dataObject, ref toolboxDataItem);
            }

            if (toolboxDataItem == null && dataObject.GetDataPresent(DataFormats.MetafilePict))
            {
                this.DoPaste_Metafile(dataObject, ref toolboxDataItem, wasDragDrop);
            }

            if (toolboxDataItem == null && dataObject.GetDataPresent(DataFormats.Bitmap))
            {
                this.DoPaste_Bitmap(dataObject, ref toolboxDataItem);
            }

            if (toolboxDataItem == null && dataObject.GetDataPresent(DataFormats.Text))
            {
                this.DoPaste_Text(dataObject, ref toolboxDataItem);
            }

            // ok, we got some data - paste it now
            if (toolboxDataItem != null)
            {
                PasteToolboxDataItem(toolboxDataItem, targetLibrary, targetSubCategory);
                Cursor.Current = oldCursor;
                this.SaveToSession(targetLibrary);
                return PasteResult.Item;
            }

            Cursor.Current = oldCursor;
            this.SaveToSession(targetLibrary);
            return PasteResult.Nothing;
        }

        protected override void RefreshItemControls()
        {
            // Every refresh of the item controls first marks the selected library as needing a
            // save.
            this.SaveToSession();
            base.RefreshItemControls();
        }

        private void SaveToSession()
        {
            this.SaveToSession(this.SelectedLibrary as Library);
        }

        private void SaveToSession(Library lib)
        {
            // Does nothing for null or Internal libraries. For other libraries, the library-item
            // manager is looked up in the library's project context and its database access is
            // told that it needs saving.
            if (lib != null && lib.LibraryType != LibraryTypes.Internal)
            {
                IHmiProject project = lib.LibraryLink.LibraryContext.Project as IHmiProject;
                IManagerHost managerHost = project.ProjectContext.GetService(typeof(IManagerHost)) as IManagerHost;
                HmiObjectManager parentManager = managerHost[TypeResolver.LibraryItem] as HmiObjectManager;
                if (parentManager != null && parentManager.DataAccess != null && parentManager.DataAccess.DatabaseAccess != null)
                {
                    parentManager.DataAccess.DatabaseAccess.OnNeedsSave(typeof(Object));
                }
            }
        }

        private IDataObject GetClipboardDataCut(Library sourceLibrary, SubCategory sourceSubCategory, string sourcePath, bool wasDragDropData)
        {
            IDataObject retValue = null;

            // With the tree focused, only a non-root node of a writable selected library can be
            // cut; otherwise null is returned and the clipboard stays unchanged. The category data
            // object is built before the subcategory is deleted in its own "Category_Cut"
            // transaction, so the data is captured first.
            if (treeSubCategories.ContainsFocus)
            {
                if (treeSubCategories.SelectedNode != null && treeSubCategories.SelectedNode.Parent != null && this.SelectedLibrary != null &&!this.SelectedLibrary.Readonly)
                {
                    SubcategoryTreeNode treeNode = treeSubCategories.SelectedNode as SubcategoryTreeNode;
                    retValue = GetData_Category(sourceSubCategory, false, true);
                    if (sourcePath.Equals(string.Empty) &&
                        treeSubCategories.SelectedNode != null)
                    {
                        sourcePath = ((LibraryTreeNodeBase)treeSubCategories.SelectedNode).FullPathHashCode;
                    }

                    if (null == sourceLibrary &&
                        treeSubCategories.SelectedNode != null)
                    {
                        sourceLibrary = ((LibraryTreeNodeBase)treeSubCategories.SelectedNode).Library;
                    }

                    LibraryClipboardInfo clipboardInfo = new LibraryClipboardInfo(sourcePath, sourceLibrary, false);
                    retValue.SetData("utah_library_data", clipboardInfo);

                    using (UtahTransaction myTrans = TransactionString.CreateUtahTransaction("Category_Cut", transactionHost))
                    {
                        treeNode.SubCategory.Delete();
                        myTrans.Commit();
                    }
                }
            }
            else
            {
                if (pane.ActiveItem == null)
                    return null;

                retValue = new UtahDataObject();
                LibraryPaneItem libraryPaneItem = pane.ActiveItem as LibraryPaneItem;
                
                // The selection is packed with the cut flag set, and LibraryItem_Delete then
                // removes the whole selection, asking first if screen modules still have
                // instances.
                FillDataObject(retValue, libraryPaneItem, false, true);
                LibraryItem_Delete();
                pane.ActiveItem = null;
            }

            return retValue;
        }

        /// <summary>
        /// Paste the current contents of the Clipboard to the selected category
        /// </summary>
        private void OnCommand_Paste()
        {
            // Without a selected library, the paste goes to the root of the project library. The
            // null data object makes DoPaste read the clipboard, and wasDragDrop false makes a
            // metafile be read from the Windows clipboard.
            Library lib = this.SelectedLibrary as Library;
            SubCategory cat = this.SelectedCategory as SubCategory;
            if (null == lib)
            {
                lib = this.LibraryService.GetProjectLibrary();
                cat = null;
            }
            DoPaste(null, lib, cat, null, DragDropEffects.Copy, false);
        }

        /// <summary>
        /// Copy a Library Item to the application Clipboard
        /// </summary>
        private void OnCommand_Copy()
        {
            // A null result, such as no active item in the pane, leaves the clipboard unchanged.
            IDataObject clipboard = this.GetClipboardDataCopy(this.SelectedLibrary as Library, this.SelectedCategory as SubCategory, string.Empty, false);

            if (clipboard != null)
            {
                UtahClipboard.SetDataObject(clipboard);
            }
        }

        /// <summary>
        /// Copy a Library Item to the application Clipboard and delete it
        /// </summary>
        private void OnCommand_Cut()
        {
            IDataObject clipboard = this.GetClipboardDataCut(this.SelectedLibrary as Library, this.SelectedCategory as SubCategory, string.Empty, false);
            if (clipboard != null)
            {
                UtahClipboard.SetDataObject(clipboard);
            }
        }

        /// <summary>
        /// Delete the selected library pane item or category
        /// </summary>
        private void OnCommand_Delete()
        {
            // With the tree focused, a non-root node of a writable library is deleted in its own
            // transaction; a root node is a library and is never deleted here. Otherwise the
            // pane's selected items are deleted.
            if (treeSubCategories.ContainsFocus)
            {
                // deal with subcategory delete
                if (treeSubCategories.SelectedNode != null && treeSubCategories.SelectedNode.Parent != null && this.SelectedLibrary != null && !this.SelectedLibrary.Readonly)
                {
                    using (UtahTransaction myTrans = TransactionString.CreateUtahTransaction("Category_Delete", this.transactionHost))
                    {
                        SubcategoryTreeNode treeNode = treeSubCategories.SelectedNode as SubcategoryTreeNode;

                        treeNode.SubCategory.Delete();
                        myTrans.Commit();
                    }
                }
            }
            else
            {
                // deal with item delete
                LibraryItem_Delete();
            }
        }

        /// <summary>
        /// Deleta a item or more library items from the library
        /// </summary>
        private void LibraryItem_Delete()
        {
            // handle for library item selected in the pane
            if (pane.ActiveItem == null)
                return;

            // Deletes the whole pane selection, not just the active item, as one undo step
            // labelled "Item_Delete" or "Items_Delete". With three selected items the label is
            // "Items_Delete", and _multiSelectionDelete suppresses selection fixing until the
            // final refresh.
            ICollection collection = this.LibraryPane.SelectedPaneItems;

            if (collection != null && collection.Count > 0)
            {
                string transaction = "Item_Delete";

                if (collection.Count > 1)
                {
                    transaction = "Items_Delete";
                    _multiSelectionDelete = true;
                }

                // patch for delete screen modules
                bool hasInstances = false;
                // The loop stops at the first screen module that has instances. A module with no
                // instances continues to the next item. The warning is reached only when the
                // module's type cannot be resolved, because a resolved type always continues or
                // breaks.
                foreach (LibraryPaneItem libItem in collection)
                {
                    if (libItem.IsModule)
                    {
                        ScreenModuleType screenModuleType = ScreenModuleType.FromHmiScreenModuleType(libItem.ModuleType as IHmiScreenModuleType);
                        if (screenModuleType != null)
                        {
                            IList instances = screenModuleType.GetInstances(false);
                            if (instances.Count == 0)
                            {
                                continue;
                            }

                            hasInstances = true;
                            break;
                        }
                        LibraryConstants.LogMessageWarning("LibraryPaneCtrl.LibraryPaneItem_Delete : Cannot create ScreenModuleType from HmiObject", this);
                    }
                }

                if (hasInstances)
                {
                    IUIErrorService errorService = serviceContainer.GetService(typeof(IUIErrorService)) as IUIErrorService;
                    ResourceManager resourceManager = new ResourceManager(this.GetType());

                    string title = "Deleting ScreenModuleType";
                    string text = "Deleting this ScreenModule will delete all instances";

                    if (resourceManager != null)
                    {
                        try
                        {
                            title = resourceManager.GetString("Message_ScreenModulesDelete_Title");
                            text = resourceManager.GetString("Message_ScreenModulesDelete");
                        }
                        catch (MissingManifestResourceException)
                        {
                        }
                    }

                    // Answering No clears the multi-delete flag and leaves every selected item in
                    // place; Yes deletes the modules together with their instances.
                    if (errorService.DisplayErrorMessage(
                        this,
                        MessageBoxButtons.YesNo,
                        Siemens.Welrator.Hmi.Utah.Common.Services.UIErrorServiceLevel.Warning,
                        title,
                        text) == DialogResult.No)
                    {
                        _multiSelectionDelete = false;
                        return;
                    }
                }

                using (UtahTransaction myTrans = TransactionString.CreateUtahTransaction(transaction, this.transactionHost))
                {
                    foreach (LibraryPaneItem libPaneItem in collection)
                    {
                        Cursor oldCursor = Cursor.Current;
                        Cursor.Current = Cursors.WaitCursor;
                        libPaneItem.Delete();
                        Cursor.Current = oldCursor;
                    }

                    myTrans.Commit();
                    RefreshListControl();
                    _multiSelectionDelete = false;
                }
            }
        }

        /// <summary>
        /// Rename a category
        /// </summary>
        /// <param name="treeNode">The tree node to rename (optional)</param>
        internal void OnCommand_RenameCategory(TreeNode treeNode)
        {
            // With the tree focused, label editing starts on the given node or on the selected
            // one, if it is renameable; OnAfterLabelEdit finishes the edit. Without tree focus,
            // the active pane item is renamed instead, even when a node was passed.
            if (treeSubCategories.ContainsFocus)
            {
                // rename subcategory - treenode is selected and it gets rename
                if (treeNode == null)
                {
                    treeNode = treeSubCategories.SelectedNode;
                }
                if (!IsRenameable(treeNode))
                {
                    return;
                }

                treeNode.BeginEdit();
            }
            else
            {
                OnCommand_RenameItem();
            }

        }

        /// <summary>
        /// Select all items from the selected library 
        /// </summary>
        private void OnCommand_SelectAll()
        {
            // Select-all works on the item panel of the base control.
            this._contentPanel.SelectAll();
        }

        /// <summary>
        /// External API to cause a Select All
        /// </summary>
        public void SelectAll()
        {
            this.OnCommand_SelectAll();
        }

        private void OnCommand_RenameItem()
        {
            ILibrary library = this.SelectedLibrary;
            // Only items of a writable library are renamed. The active item is cleared afterwards.
            if (library != null && !library.Readonly && this.pane.ActiveItem != null)
            {
                pane.ActiveItem.DoRename();
                // avoid rename again
                pane.ActiveItem = null;
            }
        }

        private IHmiFolder GetCategory()
        {
            IHmiFolder hmiCategory = null;

            return hmiCategory;
        }

        #region Add new library item

        /// <summary>
        /// Update the child controls
        /// </summary>
        private void UpdatePane(LibraryPaneItem newLibraryPaneItem)
        {
            // Select the library view
            (this.Pane.ToolboxService as IToolboxService).SelectedCategory = this.pane.name;
            // The Save buttons are re-evaluated right away, so they reflect the state of the
            // library after the addition.
            this.ForceUpdateOfToolbar();

            // ensure only 1 new item is added via copy paste drag & drop
            this.EnsureVisibility(newLibraryPaneItem);
        }

        private void EnsureVisibility(LibraryPaneItem newLibraryPaneItem)
        {
            // Looks up the item by reference in the current visible list and redraws the list
            // positioned at its index; an item that is not in the list changes nothing.
            if (newLibraryPaneItem == null)
            {
                return;
            }

            IList visibleItems = this.LibraryPaneItems;
            if (visibleItems == null)
            {
                return;
            }

            //loop through all visible items
            for (int i = 0; i < visibleItems.Count; i++)
            {
                LibraryPaneItem current = visibleItems[i] as LibraryPaneItem;
                if (current == newLibraryPaneItem)
                {
                    int index = this.pane.GetIndexOfVisible(current);
                    // refresh list to layout new ctrl
                    RefreshListControl(index);
                    return;
                }
            }
        }

        private void EnsureVisibility(Guid compareGuid)
        {
            // Matches items by Id instead of by reference, for change notifications that carry
            // only the library item.
            IList visibleItems = this.LibraryPaneItems;
            if (visibleItems == null)
            {
                return;
            }

            for (int i = 0; i < visibleItems.Count; i++)
            {
                LibraryPaneItem current = visibleItems[i] as LibraryPaneItem;
                if (current != null && compareGuid.Equals(current.Id))
                {
                    int index = this.pane.GetIndexOfVisible(current);
                    // refresh list to layout new ctrl
                    RefreshListControl(index);
                    return;
                }
            }
        }

        internal void FillDataObject(IDataObject dataObject, LibraryPaneItem libraryPaneItem, bool isDragDrop, bool isCut)
        {
            // The toolbox data item is created from the pane item when it has none, and otherwise
            // produced from the existing one by ToolboxService. If items are selected, each
            // selected item's data goes into the list, and the passed item contributes only the
            // toolbox item, name, library and category; with no selection, only the passed item's
            // data is used.
            if (dataObject == null || libraryPaneItem == null)
            {
                return;
            }

            ToolboxDataItem tdi;
            if (libraryPaneItem.ToolboxDataItem == null)
            {
                tdi = libraryPaneItem.CreateToolboxDataItem();
            }
            else
            {
                tdi = ToolboxService.CreateToolboxDataItem(libraryPaneItem.ToolboxDataItem);
            }

            if (tdi == null)
            {
                return;
            }

            IDataObject libraryItemData = null;
            ArrayList arrayListDataObjects = null;

            // Weiterschicken einzelner LibraryItems in einem DataObject plus gesamten DataObject in ArrayList
            // here for copy/drag&drop/cut multiselection of library items
            ICollection collection = this.LibraryPane.SelectedPaneItems;
            if (collection != null && collection.Count > 0)
            {
                IDataObject selectedItemData = null;

                arrayListDataObjects = new ArrayList(collection.Count);

                foreach (LibraryPaneItem libPaneItem in collection)
                {
                    selectedItemData = GetData_LibraryItem(libPaneItem.GetLibraryItem(), isDragDrop, isCut);
                    if (selectedItemData != null)
                    {
                        arrayListDataObjects.Add(selectedItemData);
                    }
                }
            }
            else
            {
                libraryItemData = GetData_LibraryItem(libraryPaneItem.GetLibraryItem(), isDragDrop, isCut);
            }

            DataObjectHelpers.Fill(dataObject, arrayListDataObjects, libraryItemData, tdi, libraryPaneItem.DisplayName, libraryPaneItem.Library, libraryPaneItem.Category, true, libraryPaneItem.IsModule);

        }

        private IDataObject GetData_LibraryItem(ILibraryItem hmiLibraryItem, bool isDragDrop, bool isCut)
        {
            // A null library item falls back to the active pane item's library item.
            if (hmiLibraryItem == null && null != pane)
            {
                LibraryPaneItem paneItem = pane.ActiveItem as LibraryPaneItem;
                if (paneItem != null)
                {
                    hmiLibraryItem = paneItem.GetLibraryItem();
                }
            }

            return DataObjectHelpers.Create(hmiLibraryItem, isDragDrop, isCut);
        }

        private IDataObject GetData_Category(SubCategory subCategory, bool isDragDrop, bool isCut)
        {
            // A null subcategory falls back to the subcategory selected in the tree.
            if (subCategory == null)
            {
                subCategory = this.SelectedCategory as SubCategory;
            }

            return DataObjectHelpers.Create(subCategory, isDragDrop, isCut);
        }

        private IDataObject GetUtahDataObject(IDataObject dataObject)
        {
            // if no data is provided by a drag and drop operation,
            // get the current data from the Windows clipboard
            if (null == dataObject)
            {
                // Clipboard content is first offered to the project merger of the main project
                // context, and its mini project is rendered early. Otherwise the plain clipboard
                // is read, and an ExternalException, thrown when the clipboard cannot be accessed,
                // leaves the data null.
                IFormatterService formatterService = serviceContainer.GetService(typeof(IFormatterService)) as IFormatterService;

                IProjectMerger projectMerger = null;

                if (formatterService != null)
                {
                    projectMerger = formatterService.GetProjectMerger(HmiSimplifier.GetMainProjectContext());
                }

                if (projectMerger != null && projectMerger.AttachToClipboard())
                {
                    dataObject = projectMerger.DataObject;

                    // do this now to get the right mouse cursor
                    projectMerger.RenderMiniProject();
                }
                else
                {
                    try
                    {
                        dataObject = UtahClipboard.GetDataObject();
                    }
                    catch (ExternalException)
                    {
                    }
                }
            }

            return ToolboxDataItem.CloneDataObject(dataObject) as UtahDataObject;
        }

        /// <summary>
        /// Try to build a path including library filename from file IO_Open dialog (".wlf" is added "
        /// </summary>
        /// <param name="newFileName">Filename without extension</param>
        /// <param name="pathName">Pathname including extension which is changed</param>
        /// <returns>String.Empty if failed</returns>
        private string CheckAndBuildPath(string newFileName, string pathName)
        {
            string newPathName = string.Empty;

            // Returns the new path, or an empty string after showing an error. The name must not
            // be empty, must use only valid file-name characters and must fit the path and
            // file-name length limits, and the target must not exist yet. The new path keeps the
            // old directory and adds ".wlf": "New" with C:\Libs\Old.wlf gives C:\Libs\New.wlf.
            if (newFileName == string.Empty)
            {
                return string.Empty;
            }

            if (!FileSystemHelper.FileNameIsValid(newFileName))
            {
                LibraryConstants.LogUserMessageError(new MultiLanguageString(Siemens.Welrator.Hmi.Utah.Library.ErrorMessages.libInvalidCharacters, typeof(Siemens.Welrator.Hmi.Utah.Library.ErrorMessages)), this);
                return newPathName;
            }

            newPathName = FileSystemHelper.PathGetDirectoryName(pathName) + "\\" + newFileName + ".wlf";
            if (newPathName.Length >= FileSystemHelper.MAXPATHLENGTH || FileSystemHelper.PathGetFileNameWithoutExtension(newPathName).Length > FileSystemHelper.MAXFILENAMELENGTH)
            {
                LibraryConstants.LogUserMessageError(new MultiLanguageString("Error_PathTooLong", typeof(Localization)), this);
                return string.Empty;
            }

            if (FileSystemHelper.FileExists(newPathName))
            {
                LibraryConstants.LogUserMessageError(new MultiLanguageString(Siemens.Welrator.Hmi.Utah.Library.ErrorMessages.libFileAlreadyExists, typeof(Siemens.Welrator.Hmi.Utah.Library.ErrorMessages)), this);
                return string.Empty;
            }

            return newPathName;
        }

        /// <summary>
        /// Called by Nav-ToolBar: A Menu-command was triggered. Return true, if commands handled
        /// </summary>
        public sealed override bool HandleToolbarCommand(object sender, string commandID)
        {
            bool retVal = false;
            MenuItemX menuItem = sender as MenuItemX;
            // Only menu items of type MenuItemX are handled. An unknown command ID returns false,
            // so it counts as not handled here.
            if (menuItem == null)
            {
                return retVal;
            }

            switch (commandID)
            {
                case "LibCMD.Toolbar.ProjectLib":
                    ToggleProjectLibraryVisibility();
                    retVal = true;
                    break;
                case "LibCMD.Toolbar.New":
                    ShowNewLibraryDialog();
                    retVal = true;
                    break;
                case "LibCMD.Toolbar.Open":
                    ShowOpenLibraryDialog();
                    retVal = true;
                    break;
                case "LibCMD.Toolbar.Save":
                    OnCommand_SaveLibrary();
                    retVal = true;
                    break;
                case "LibCMD.Toolbar.SaveAll":
                    OnCommand_SaveAllLibraries();
                    retVal = true;
                    break;
                case "LibCMD.Toolbar.SaveAsVersion":
                    this.OnCommand_SaveAsVersionLibrary();
                    retVal = true;
                    break;
                case "LibCMD.Toolbar.Close":
                    OnCommand_CloseLibrary();
                    retVal = true;
                    break;
                case "LibCMD.Toolbar.Reports":
                    this.OnCommand_Print(this);
                    retVal = true;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Called by Nav-ToolBar: The UpdateUI of a toolbar command was triggered. Return true, if command processed
        /// </summary>
        public sealed override bool HandleToolbarUpdateUICommand(object sender, string commandID)
        {
            bool retVal = false;

            MenuItemX menuItem = sender as MenuItemX;
            if (menuItem == null)
            {
                return retVal;
            }

            // Report printing is always hidden and New and Open are always enabled. The Save
            // commands are enabled from the current library state, and the project library toggle
            // is checked exactly when a project library exists.
            switch (commandID)
            {
                case "LibCMD.Toolbar.Pointer.UpdateCommandUI":
                case "LibCMD.Toolbar.Stamping.UpdateCommandUI":
                    menuItem.Visible = true;
                    retVal = true;
                    break;

                case "LibCMD.Toolbar.New.UpdateCommandUI":
                case "LibCMD.Toolbar.Open.UpdateCommandUI":
                    menuItem.Enabled = true;
                    menuItem.Visible = true;
                    retVal = true;
                    break;
                case "LibCMD.Toolbar.ProjectLib.UpdateCommandUI":
                    menuItem.Checked = UpdateUI_ProjectLibrary();
                    menuItem.Visible = true;
                    retVal = true;
                    break;
                case "LibCMD.Toolbar.Reports.UpdateCommandUI":
                    menuItem.Visible = false;
                    retVal = true;
                    break;
                //--------------------------
                case "LibCMD.Toolbar.Save.UpdateCommandUI":
                    menuItem.Enabled = UpdateUI_Save();
                    menuItem.Visible = true;
                    retVal = true;
                    break;
                case "LibCMD.Toolbar.SaveAll.UpdateCommandUI":
                    menuItem.Enabled = UpdateUI_SaveAll();
                    menuItem.Visible = true;
                    retVal = true;
                    break;
                case "LibCMD.Toolbar.SaveAsVersion.UpdateCommandUI":
                    menuItem.Enabled = UpdateUI_SaveAsVersion();
                    menuItem.Visible = true;
                    retVal = true;
                    break;
                case "LibCMD.Toolbar.Close.UpdateCommandUI":
                    this.UpdateUI_CloseLibrary(menuItem, true);
                    retVal = true;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// This method is called when a menu command is given
        /// </summary>
        //-------------------------------------------------------------------------------------------------
        public sealed override bool HandleCommand(object sender, CommandArgs commandArgs)
        {
            // While this control is not visible, every command is declined with false.
            if (!Visible)
            {
                return false;
            }

            IMenuItemResource menuItem = sender as IMenuItemResource;
            if (sender == null)
            {
                return false;
            }

            bool retVal = false;

            switch (commandArgs.CommandID)
            {
                case "Edit.Copy":
                    OnCommand_Copy();
                    retVal = true;
                    break;
                case "Edit.Cut":
                    OnCommand_Cut();
                    retVal = true;
                    break;
                case "Edit.Paste":
                    OnCommand_Paste();
                    retVal = true;
                    break;
                case "Edit.Delete":
                    OnCommand_Delete();
                    retVal = true;
                    break;
                case "LibCMD.ShowProjectLibrary":
                    ToggleProjectLibraryVisibility();
                    retVal = true;
                    break;
                case "LibCMD.NewLibrary":
                    ShowNewLibraryDialog();
                    retVal = true;
                    break;
                case "LibCMD.OpenLibrary":
                    ShowOpenLibraryDialog();
                    retVal = true;
                    break;
                case "LibCMD.SaveLibrary":
                    OnCommand_SaveLibrary();
                    retVal = true;
                    break;
                case "LibCMD.SaveAsVersionLibrary":
                    this.OnCommand_SaveAsVersionLibrary();
                    retVal = true;
                    break;
                case "LibCMD.SaveAllLibrary":
                    OnCommand_SaveAllLibraries();
                    retVal = true;
                    break;
                case "LibCMD.ConvertLibrary":
                    OnCommand_ConvertLibrary();
                    retVal = true;
                    break;
                case "LibCMD.CloseLibrary":
                    OnCommand_CloseLibrary();
                    retVal = true;
                    break;
                case "LibCMD.NewCategory":
                    OnCommand_NewCategory();
                    retVal = true;
                    break;
                case "LibCMD.CategoryRename":
                    OnCommand_RenameCategory(null);
                    retVal = true;
                    break;
                case "LibCMD.ItemRename":
                    OnCommand_RenameItem();
                    retVal = true;
                    break;
                case "LibCMD.EditType":
                    OnCommand_EditType();
                    retVal = true;
                    break;
                case "LibCMD.PropertiesLibItem":
                    OnCommand_PropertiesLibraryItem();
                    retVal = true;
                    break;
                case "LibCMD.LibraryInToolbox":
                    OnCommand_RelocatePane();
                    retVal = true;
                    break;
                case "LibCMD.LibToggleBigIcons":
                    OnCommand_BigIcons();
                    retVal = true;
                    break;
                case "LibCMD.LibToggleText":
                    OnCommand_ShowText();
                    retVal = true;
                    break;
                case "LibCMD.Print":
                    OnCommand_Print(menuItem);
                    retVal = true;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// This method is called when to update the UI from a menu command
        /// </summary>
        //-------------------------------------------------------------------------------------------------
        public sealed override bool HandleUpdateUICommand(object sender, CommandArgs commandArgs)
        {
            // While this control is not visible, no menu state is updated and false is returned.
            if (!Visible)
            {
                return false;
            }

            IMenuItemResource menuItem = sender as IMenuItemResource;
            if (sender == null)
            {
                return false;
            }

            bool retVal = false;

            switch (commandArgs.CommandID)
            {
                case "Edit.Delete.UpdateCommandUI":
                    menuItem.Enabled = UpdateUI_Delete();
                    retVal = true;
                    break;
                case "Edit.Paste.UpdateCommandUI":
                    menuItem.Enabled = UpdateUI_Paste();
                    retVal = true;
                    break;
                case "Edit.Copy.UpdateCommandUI":
                    menuItem.Enabled = UpdateUI_Copy();
                    retVal = true;
                    break;
                case "Edit.Cut.UpdateCommandUI":
                    menuItem.Enabled = UpdateUI_Cut();
                    retVal = true;
                    break;
                case "LibCMD.Print.UpdateCommandUI":
                    menuItem.Enabled = UpdateUI_Print();
                    retVal = true;
                    break;
                //-------------------------------
                // Called from context menu: always disabled
                case "OnPrintViewID.UpdateCommandUI":
                    menuItem.Enabled = false;
                    retVal = true;
                    break;
                case "LibCMD.ShowProjectLibrary.UpdateCommandUI":
                    menuItem.Checked = UpdateUI_ProjectLibrary();
                    retVal = true;
                    break;
                case "LibCMD.NewLibrary.UpdateCommandUI":
                case "LibCMD.OpenLibrary.UpdateCommandUI":
                    menuItem.Enabled = true;
                    retVal = true;
                    break;
                case "LibCMD.SaveLibrary.UpdateCommandUI":
                    menuItem.Enabled = UpdateUI_Save();
                    retVal = true;
                    break;
                case "LibCMD.SaveAsVersionLibrary.UpdateCommandUI":
                    menuItem.Enabled = UpdateUI_SaveAsVersion();
                    retVal = true;
                    break;
                case "LibCMD.SaveAllLibrary.UpdateCommandUI":
                    menuItem.Enabled = UpdateUI_SaveAll();
                    retVal = true;
                    break;
                case "LibCMD.ConvertLibrary.UpdateCommandUI":
                    UpdateUI_Convert(menuItem);
                    retVal = true;
                    break;
                case "LibCMD.CloseLibrary.UpdateCommandUI":
                    UpdateUI_CloseLibrary(menuItem, false);
                    retVal = true;
                    break;
                case "LibCMD.NewCategory.UpdateCommandUI":
                    UpdateUI_NewCategory(menuItem);
                    retVal = true;
                    break;
                case "LibCMD.ItemRename.UpdateCommandUI":
                case "LibCMD.CategoryRename.UpdateCommandUI":
                    UpdateUI_Rename(menuItem);
                    retVal = true;
                    break;
                case "LibCMD.EditType.UpdateCommandUI":
                    UpdateUI_EditType(menuItem);
                    retVal = true;
                    break;
                case "LibCMD.PropertiesLibItem.UpdateCommandUI":
                    menuItem.Enabled = UpdateUI_PropertiesLibraryItem();
                    retVal = true;
                    break;
                case "LibCMD.LibraryInToolbox.UpdateCommandUI":
                    UpdateUI_RelocatePane(menuItem);
                    retVal = true;
                    break;
                case "LibCMD.LibToggleBigIcons.UpdateCommandUI":
                    UpdateUI_BigIcons(menuItem);
                    retVal = true;
                    break;
                case "LibCMD.LibToggleText.UpdateCommandUI":
                    UpdateUI_ShowText(menuItem);
                    retVal = true;
                    break;
            }
            return retVal;
        }

        #endregion


        /// <summary>
        /// The context of the snap-in
        /// </summary>
        private IContext SnapInContext { get { return this.GetContext(); } }

        /// <summary>
        /// The library service of the pane
        /// </summary>
        private LibraryService LibraryService
        {
            get
            {
                // Null when the pane is not a LibraryPane; callers check it before use.
                if (this.LibraryPane != null)
                {
                    return this.LibraryPane.LibraryService;
                }
                return null;
            }
        }

        #region Which LibraryDialog-Path is to use?

        /// <summary>
        /// Handels the current path for the library sna in
        /// </summary>
        /// <returns></returns>
        private string RecentFilePath
        {
            get
            {
                // take the standard path for the libraries
                if (!this._recentFilePathSet)
                {
                    if (null != this.LibraryService)
                    {
                        this._recentLibraryPath = this.LibraryService.MyLibrariesPath;

                        // Create MyLibrary directorys if necessary
                        if (string.Empty != this._recentLibraryPath && !Directory.Exists(this._recentLibraryPath))
                        {
                            try
                            {
                                Directory.CreateDirectory(this._recentLibraryPath);
                            }
                            catch (Exception e)
                            {
                                ToolboxConstants.LogMessageError("ToolboxCtrl.Context : Error while creating directory :" + _recentLibraryPath, this, e);
                                this._recentLibraryPath = string.Empty;
                                return this._recentLibraryPath;
                            }
                        }
                    }
                    this._recentFilePathSet = true;
                }

                return this._recentLibraryPath;
            }
            set
            {
                this._recentLibraryPath = value;
            }
        }
        #endregion

        private void ForceUpdateOfToolbar()
        {
            MenuItemX menuItem;

            // Save
            menuItem = toolbarItems[toolbarButtonIndexSave] as MenuItemX;
            if (menuItem != null)
            {
                menuItem.Enabled = UpdateUI_Save();
            }

            // SaveAsVersion
            menuItem = toolbarItems[toolbarButtonIndexSaveAsVersion] as MenuItemX;
            if (menuItem != null)
            {
                menuItem.Enabled = UpdateUI_SaveAsVersion();
            }

            // SaveAll
            menuItem = toolbarItems[toolbarButtonIndexSaveAll] as MenuItemX;
            if (menuItem != null)
            {
                menuItem.Enabled = UpdateUI_SaveAll();
            }

        }

        /// <summary>
        /// Toggle the project library 'Library' folder
        /// </summary>
        private void ToggleProjectLibraryVisibility()
        {
            if (this.LibraryService != null)
            {
                // Creates the project library in the service's pane when it is missing and closes
                // it when it is open; the toolbar button shows which state applies.
                Library projectLibrary = this.LibraryService.GetProjectLibrary();

                if (projectLibrary == null)
                {
                    LibraryPane libraryPane = this.LibraryService.GetOrCreatePane();
                    this.LibraryService.CreateNewProjectLibrary(libraryPane);
                }
                else
                {
                    projectLibrary.Close();
                }
            }
        }

        /// <summary>
        /// Show the library new dialog
        /// </summary>
        private void ShowNewLibraryDialog()
        {
            if (this.LibraryService != null)
            {
                // The pane is obtained, or created, before the dialog opens, because the new
                // library is created in it. On OK the chosen folder is remembered and the file
                // library is created inside a transaction on that pane's host. The dialog is
                // disposed whichever button was pressed.
                LibraryPane pane = this.LibraryService.GetOrCreatePane();
                if (null == pane)
                {
                    return;
                }
                LibraryNewDialog myDialog = new LibraryNewDialog(this.SnapInContext, this.RecentFilePath, this.LibraryService);
                myDialog.FileName = this._defaultNewLibraryName;
                if (myDialog.Show() == DialogResult.OK)
                {
                    Cursor oldCursor = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;

                    this.RecentFilePath = myDialog.Path;
                    using (UtahTransaction myTrans = TransactionString.CreateUtahTransaction("Library_CreateFileLibrary", pane.TransactionHost))
                    {
                        this.LibraryService.CreateNewFileLibrary(pane, myDialog.FullFileName);
                        myTrans.Commit();
                    }

                    Cursor.Current = oldCursor;
                }

                myDialog.Dispose();
            }
        }

        /// <summary>
        /// Show the library save as dialog
        /// </summary>
        private void ShowSaveLibraryDialog(bool saveAsVersion, ILibrary inLibrary)
        {
            if (this.LibraryService == null || inLibrary == null)
            {
                return;
            }

            // Without any exportable version no dialog appears. The dialog's selected filter index
            // picks the version directly as a zero-based index: with versions [A, B], choosing the
            // second filter exports as B.
            UtahVersion[] exportableVersions = inLibrary.GetExportableVersions();

            if (exportableVersions == null || exportableVersions.Length <= 0)
            {
                return;
            }

            LibrarySaveAsVersionDialog myDialog = new LibrarySaveAsVersionDialog(exportableVersions, this.SnapInContext, RecentFilePath, this.LibraryService);
            myDialog.FileName = inLibrary.DisplayName;
            if (myDialog.Show() == DialogResult.OK)
            {
                Cursor oldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                int selectedFileType = myDialog.SelectedFileFilterIndex;
                if (exportableVersions != null)
                {
                    UtahVersion exportedVersion = exportableVersions[selectedFileType];
                    inLibrary.ExportAs(myDialog.FullFileName, exportedVersion);
                }
                this.RecentFilePath = myDialog.Path;

                Cursor.Current = oldCursor;
            }

            myDialog.Dispose();
        }

        /// <summary>
        /// Show the library open dialog
        /// </summary>
        private void ShowOpenLibraryDialog()
        {
            if (this.LibraryService == null)
            {
                return;
            }

            LibraryOpenDialog myDialog = new LibraryOpenDialog(this.SnapInContext, this.RecentFilePath, this.LibraryService);
            if (myDialog.Show() == DialogResult.OK)
            {
                Cursor oldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                // The chosen file is opened and its folder becomes the start folder for the next
                // library dialog.
                this.LibraryService.OpenLibraryFromFile(myDialog.FullFileName);
                RecentFilePath = myDialog.Path;

                Cursor.Current = oldCursor;
            }

            myDialog.Dispose();
        }

        private void OnCommand_Print(object sender)
        {
            // Selects the "Library\LibraryLinks\" folder object through the global focus service
            // and then dispatches "OnPrintViewID". The direct cast requires that service to
            // implement ISelectionService as well.
            IManagerHost managerHost = serviceContainer.GetService(typeof(IManagerHost)) as IManagerHost;
            if (managerHost != null)
            {
                IHmiObjects folderManager = managerHost[TypeResolver.Folder];
                if (folderManager != null)
                {
                    IHmiObject root = folderManager.GetHmiObject("Library\\LibraryLinks\\");
                    if (root != null)
                    {
                        ArrayList selection = new ArrayList();
                        selection.Add(root);

                        // inform global focus service about the selection
                        IGlobalFocusService globalFocusService = serviceContainer.GetService(typeof(IGlobalFocusService)) as IGlobalFocusService;
                        if (globalFocusService != null)
                        {
                            ((ISelectionService)globalFocusService).SetSelectedComponents(selection);
                            this.DispatchPrintCommand(sender, "OnPrintViewID");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Save the library base on the HMI standard 
        /// </summary>
        private void OnCommand_SaveLibrary()
        {
            // Saves only the selected library, then re-evaluates the toolbar so Save reflects the
            // saved state.
            Library library = this.LibraryPane.SelectedLibrary;
            if (library != null)
            {
                library.Save();
            }
            this.ForceUpdateOfToolbar();
        }

        /// <summary>
        /// Save the library in an exportable version
        /// </summary>
        private void OnCommand_SaveAsVersionLibrary()
        {
            Library library = this.LibraryPane.SelectedLibrary;
            if (library != null)
            {
                this.ShowSaveLibraryDialog(true, library);
            }
        }

        /// <summary>
        /// Save all loaded libraries
        /// </summary>
        private void OnCommand_SaveAllLibraries()
        {
            // Saves every library in the pane, whatever its type or read-only state, then
            // re-evaluates the toolbar.
            LibraryPane pane = this.LibraryPane;
            if (pane != null)
            {
                foreach (Library library in pane.Libraries)
                {
                    library.Save();
                }
                this.ForceUpdateOfToolbar();
            }
        }

        private void Convert_Library(LibraryTreeNode treeNode)
        {
            if (treeNode == null)
            {
                return;
            }

            // After conversion, the tree node is updated for the converted library, which is
            // selected again with no subcategory. The library's events are registered again, and
            // the library is saved.
            ILibrary library = treeNode.Library;
            LibraryService libraryService = this.LibraryPane.LibraryService;
            if (libraryService != null && library != null)
            {
                Cursor oldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                libraryService.ConvertLibrary(library);
                this.treeSubCategories.UpdateLibraryNode(library, treeNode);

                LibraryPane.SetSelection(treeSubCategories.SelectedLibrary, null);

                this.RefreshTreeView();

                Register_Library(library as Library);
                library.Save();

                Cursor.Current = oldCursor;
            }
        }

        internal void OnCommand_ConvertLibrary()
        {
            // Only a selected library node that reports itself convertible is converted.
            LibraryTreeNode treeNode = treeSubCategories.SelectedNode as LibraryTreeNode;

            if (!IsConvertible(treeNode))
            {
                return;
            }

            Convert_Library(treeNode);
        }

        /// <summary>
        /// Close the selected library 
        /// </summary>
        //-------------------------------------------------------------------------------------------------
        private void OnCommand_CloseLibrary()
        {
            IUIErrorService iUIErrorService = null;
            IWorkbenchFrame iMainFrame = null;
            IContext context = null;

            // Better use the project level service since this may be used
            // even before the HmiRuntime object has been initialized
            context = HmiSimplifier.GetMainProjectContext();
            if (context == null)
            {
                return;
            }


            iUIErrorService = context.GetService(typeof(IUIErrorService)) as IUIErrorService;
            iMainFrame = context.GetService(typeof(IWorkbenchFrame)) as IWorkbenchFrame;

            if (iUIErrorService == null || iMainFrame == null)
            {
                return;
            }

            TreeNode treeNode = treeSubCategories.SelectedNode;
            // Only a selected library node can be closed. A writable, modified library that is not
            // Internal prompts first: Yes saves and closes, No closes without saving, and Cancel
            // keeps the library open. The question's {0} becomes the library's display name, for
            // example "Do you want to save the library 'Pumps' before closing?".
            if (treeNode is LibraryTreeNode)
            {
                ILibrary library = ((LibraryTreeNode)treeNode).Library;
                if (
                    !library.Readonly &&
                    library.Modified &&
                    library.LibraryType != LibraryTypes.Internal
                    )
                {
                    ResourceManager resourceManager = new ResourceManager(this.GetType());
                    string tmpTitle = "WinCC Flexible ES";
                    string tmpQuestion = "Do you want to save the library '{0}' before closing?";

                    if (resourceManager != null)
                    {
                        try
                        {
                            tmpTitle = resourceManager.GetString("Message_SaveLibrary_Title");
                            tmpQuestion = resourceManager.GetString("Message_SaveLibrary");
                        }
                        catch (MissingManifestResourceException)
                        {
                        }
                    }

                    tmpQuestion = String.Format(tmpQuestion, library.DisplayName);
                    DialogResult dlgResult = iUIErrorService.DisplayErrorMessage(
                        iMainFrame.MainFrame,
                        MessageBoxButtons.YesNoCancel, 
                        Siemens.Welrator.Hmi.Utah.Common.Services.UIErrorServiceLevel.Warning, 
                        tmpTitle, 
                        tmpQuestion);
                    if (dlgResult == DialogResult.Yes)
                    {
                        library.Save();
                    }
                    else if (dlgResult == DialogResult.Cancel)
                    {
                        return;
                    }
                }

                library.Close();
                this.Refresh();
            }
        }
        #region Methods which are used for internal Category/Library handling (create/rename/save/destroy)

        /// <summary>
        /// Create new category entry
        /// </summary>
        //-------------------------------------------------------------------------------------------------
        private void OnCommand_NewCategory()
        {
            // Creation and the start of renaming share one "Category_Create" transaction. The new
            // category is a child of the selected subcategory, or else sits at the root of the
            // selected library. _creatingCategory is set before creation so that OnCategroyChanged
            // sees it. Label editing started here ends later in OnAfterLabelEdit, which opens its
            // own rename transaction.
            using (UtahTransaction myTrans = TransactionString.CreateUtahTransaction("Category_Create", this.transactionHost))
            {
                string name = "New category";
                ResourceManager resourceManager = new ResourceManager(typeof(LibrarySnapIn));

                if (resourceManager != null)
                {
                    name = resourceManager.GetString("LibCMD_NewCategory.Text");
                }

                this._creatingCategory = true;

                SubCategory subCategory = this.LibraryPane.SelectedSubCategory;
                ILibraryCategory retVal = null;

                if (null != subCategory)
                {
                    retVal = subCategory.CreateCategory(name);
                }
                else
                {
                    Library library = this.LibraryPane.SelectedLibrary;
                    if (null != library)
                    {
                        retVal = library.CreateCategory(name, null);
                    }
                }
                TreeNode treeNode = this.treeSubCategories.Find(retVal);
                if (treeNode != null)
                {
                    if (treeNode.Parent != null)
                        treeNode.Parent.Expand();

                    this.OnCommand_RenameCategory(treeNode);
                }

                myTrans.Commit();
            }
        }
        #endregion

        #region Menu item are updated on their corrresponding events, return flase, if update failed

        /// <summary>
        /// Get the path, specified by the kind of requested
        /// </summary>
        /// <param name="kindOfPath"> Specified the kind of requested path</param>
        //----------------------------------------------------------------------------------
        private string GetLibraryPath(LibraryPath kindOfPath)
        {
            // Returns an empty string when there is no library service.
            ILibraryService libService = LibraryService;
            if (libService == null)
            {
                return string.Empty;
            }

            return libService.GetLibraryPath(kindOfPath);
        }

        /// <summary>
        /// Return the pane action state for print
        /// </summary>
        private bool UpdateUI_Print()
        {
            // Printing is enabled as soon as at least one library is open.
            bool retVal = false;

            LibraryPane libPane = this.LibraryPane;
            if (libPane != null)
            {
                ArrayList libraries = libPane.Libraries;
                if (libraries != null && libraries.Count > 0)
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Return the pane action state for project library
        /// </summary>
        private bool UpdateUI_ProjectLibrary()
        {
            // The project library toggle is checked exactly when a project library exists.
            bool projectLibraryExists = false;
            Library projectLibrary = null;
            if (this.LibraryService != null)
            {
                projectLibrary = this.LibraryService.GetProjectLibrary();
            }
            projectLibraryExists = (projectLibrary != null);

            return projectLibraryExists;
        }

        /// <summary>
        /// Return the pane action state for save
        /// </summary>
        private bool UpdateUI_Save()
        {
            // Save is enabled only for a selected library that is not Internal, is modified and is
            // writable.
            bool retVal = false;

            LibraryPane libPane = this.LibraryPane;
            if (libPane != null)
            {
                Library library = libPane.SelectedLibrary;
                if (library != null && library.LibraryType != LibraryTypes.Internal &&
                    library.Modified && !library.Readonly)
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        private void UpdateUI_Convert(IMenuItemResource menuItem)
        {
            if (menuItem == null)
            {
                return;
            }

            // Visibility and enabled state both follow IsConvertible of the selected node; with no
            // node selected, the item is hidden.
            LibraryTreeNodeBase libraryTreeNode = treeSubCategories.SelectedNode as LibraryTreeNodeBase;
            if (libraryTreeNode != null)
            {
                bool conversionPossible = libraryTreeNode.IsConvertible;
                menuItem.Enabled = conversionPossible;
                menuItem.Visible = conversionPossible;
            }
            else
            {
                menuItem.Visible = false;
            }
        }

        /// <summary>
        /// Return the pane action state for save in an exportable version
        /// </summary>
        private bool UpdateUI_SaveAsVersion()
        {
            // Enabled for any selected library that is not Internal and has at least one
            // exportable version, whether or not it is read-only or modified.
            bool retVal = false;

            LibraryPane libPane = this.LibraryPane;
            if (libPane != null)
            {
                Library library = libPane.SelectedLibrary;
                if (library != null && library.LibraryType != LibraryTypes.Internal)
                {
                    UtahVersion[] versions = library.GetExportableVersions();
                    if (versions != null && versions.Length > 0)
                    {
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Return the pane action state for save all
        /// </summary>
        private bool UpdateUI_SaveAll()
        {
            // Enabled as soon as one library is modified, writable and not Internal; the search
            // stops at the first such library.
            bool retVal = false;

            LibraryPane libPane = this.LibraryPane;
            if (libPane != null)
            {
                ArrayList libraries = libPane.Libraries;
                if (libraries != null)
                {
                    foreach (Library library in libraries)
                    {
                        if (library.Modified && library.LibraryType != LibraryTypes.Internal && !library.Readonly)
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }

            return retVal;
        }

        private void UpdateUI_NewCategory(IMenuItemResource item)
        {
            if (item == null)
            {
                return;
            }

            // Disabled when the selected library is read-only or missing. Visible whenever a
            // library or subcategory is selected.
            if (this.ActiveLibraryIsReadOnly)
            {
                item.Enabled = false;
            }
            else
            {
                item.Enabled = true;
            }

            item.Visible = (null != this.LibraryPane.SelectedSubCategory || null != this.LibraryPane.SelectedLibrary);
        }

        private void UpdateUI_Rename(IMenuItemResource menuItem)
        {
            if (menuItem == null)
            {
                return;
            }

            // A read-only or missing library disables the item and leaves its visibility
            // unchanged. With the tree focused, the item stays visible and is enabled for a
            // renameable node; in the pane, it is shown and enabled only for exactly one selected
            // item.
            if (this.ActiveLibraryIsReadOnly)
            {
                menuItem.Enabled = false;
                return;
            }

            bool renameable = false;
            bool visible = true;

            if (treeSubCategories.ContainsFocus)
            {
                renameable = IsRenameable(null);
                visible = true;
            }
            else
            {
                renameable = LibraryPane.SelectedPaneItemsCount == 1;
                visible = renameable;
            }

            menuItem.Enabled = renameable;
            menuItem.Visible = visible;
        }

        private bool ActiveLibraryIsReadOnly
        {
            get
            {
                // Having no selected library counts as read-only, so every write command is
                // disabled when no library is selected.
                ILibrary library = this.SelectedLibrary;
                if (library == null || library.Readonly)
                {
                    return true;
                }
                return false;
            }
        }

        private bool UpdateUI_Delete()
        {
            bool retVal = false;
            // Nothing can be deleted from a read-only or missing library. In the tree, the root
            // node is a library and cannot be deleted; in the pane, an active item is required.
            if (this.ActiveLibraryIsReadOnly)
            {
                return retVal;
            }

            if (treeSubCategories.ContainsFocus)
            {
                if (treeSubCategories.SelectedNode != null && treeSubCategories.SelectedNode.Parent != null)
                {
                    if (null != this.SelectedLibrary)
                    {
                        retVal = true;
                    }
                }
                else
                {
                    // is not allowed to remove the root node
                    retVal = false;
                }
            }
            else
            {
                retVal = (this.pane.ActiveItem != null);

            }

            return retVal;
        }

        private bool UpdateUI_Paste()
        {
            IDataObject dataObject;
            DragDropEffects effects;

            Library lib = this.SelectedLibrary as Library;
            // Only a read-only selected library blocks pasting; with no library selected, pasting
            // goes to the project library. The clipboard is read on every update, and the paste is
            // enabled only when the computed effect is exactly Copy, Move or Link.
            if (lib != null && lib.Readonly)
            {
                return false;
            }

            dataObject = null;
            try
            {
                dataObject = UtahClipboard.GetDataObject();
            }
            catch (ExternalException)
            {
            }

            if (dataObject == null)
            {
                return false;
            }

            effects = DataObjectHelpers.GetEffects(serviceContainer, dataObject, 0, treeSubCategories.SelectedNode, lib);
            if (effects.Equals(DragDropEffects.Copy) || effects.Equals(DragDropEffects.Move) || effects.Equals(DragDropEffects.Link))
            {
                return true;
            }
            return false;
        }

        private bool UpdateUI_Copy()
        {
            bool retVal = false;

            // Copying has no read-only check, so items and categories of read-only libraries can
            // still be copied. In the tree, the root library node is excluded.
            if (treeSubCategories.ContainsFocus)
            {
                if (treeSubCategories.SelectedNode != null && treeSubCategories.SelectedNode.Parent != null)
                {
                    retVal = true;
                }
            }
            else
            {
                retVal = (pane.ActiveItem != null);
            }

            return retVal;
        }

        private bool UpdateUI_Cut()
        {
            bool retVal = false;

            // Needs a writable library. In the tree, the root node is excluded; in the pane,
            // screen modules cannot be cut, only plain items.
            if (this.ActiveLibraryIsReadOnly)
            {
                return retVal;
            }

            if (treeSubCategories.ContainsFocus)
            {
                if (treeSubCategories.SelectedNode != null && treeSubCategories.SelectedNode.Parent != null)
                {
                    retVal = true;
                }
            }
            else
            {
                LibraryPaneItem item = pane.ActiveItem as LibraryPaneItem;
                if ((item != null) && !item.IsModule)
                {
                    retVal = true;
                }
            }

            return retVal;
        }
        #endregion 
    }
}
