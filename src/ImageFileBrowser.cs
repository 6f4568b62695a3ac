/*
 * Hosts a folder-link tree above an image-file list, split by a splitter, inside a pane-based host
 * that drives it through IContentControl and the toolbar interface. OnInit reads folder links from
 * a system config, from every "toolbox*" file in the toolbox root and from a user config, and
 * hangs each under the tree's first or second root node by link type; OnDestroy writes only the
 * user links back. Selecting a tree node runs BeforeSelect, which checks the directory and may
 * cancel, then AfterSelect, which fills the list view. Host commands arrive as string IDs and go
 * to paired OnCommand_ and OnUpdateUI_ methods. A single selected list item is published as the
 * pane's ActiveItem, and _folderLinkNodes tracks every link node for watching and saving.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;

using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.InterfacesUI;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls;
using Siemens.Welrator.Hmi.Utah.Common.Utils;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Framework.InterfacesUI;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;
using Siemens.Welrator.Hmi.Utah.Framework.Services;

using DevExpress.XtraBars;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region class ImageFileBrowser

    /// <summary>
    /// Main UserControl which provides a means of browsing image files.
    /// </summary>
    public class ImageFileBrowser : ScrollableControl, IContentControl, IContentControlStateChange, IContentControlToolbar
    {
        #region members
        /// <summary>
        /// Host pane, set by the constructor or SetPane. OnInit, OnDestroy and GetCaption skip
        /// their pane work when it is null; Key, Index, OnDeActivate and the list handlers read it
        /// directly.
        /// </summary>
        private Pane _pane;

        /// <summary>
        /// The three child controls are created here but configured and parented in Initialize,
        /// which the constructor calls.
        /// </summary>
        private ImageFileBrowserTreeView _treeView = new ImageFileBrowserTreeView();
        private Splitter _splitter = new Splitter();
        private ImageFileBrowserListView _listView = new ImageFileBrowserListView();

        /// <summary>
        /// Last node stored by AfterSelect, null when a root or other non-folder node was selected;
        /// OnCommand_ListViewRefresh reselects it and RemoveFolderLinkTreeNode resets it to the
        /// tree's current selection.
        /// </summary>
        private FolderLinkTreeNodeBase _selectedTreeNode;
        /// <summary>
        /// Every FolderLinkTreeNode made by AddFolderLink, in the order added;
        /// RemoveFolderLinkTreeNode takes nodes out again. StartWatchers, StopWatchers and
        /// GetUserFolderLinks walk this list, not the tree, so it must be kept in step with the
        /// tree.
        /// </summary>
        private ArrayList _folderLinkNodes = new ArrayList(10);

        /// <summary>
        /// Start folder the dialog offers when a link is added. OnInit sets it to the pictures
        /// folder or the personal folder; a completed Edit replaces it with the edited path, while
        /// Add leaves it unchanged.
        /// </summary>
        private string _recentFilePath;
        /// <summary>
        /// Prepended to each toolbar item's Name in GetToolbarItems, so "FolderLinkNew" becomes
        /// "IFBFolderLinkNew" by default.
        /// </summary>
        private string _commandPrefix = "IFB";

        /// <summary>
        /// Filled lazily by the UtahResourceManager property on first access.
        /// </summary>
        private IResourceManager _utahResourceManager = null;

        private IContextMenuResource _contextMenuListView = null;
        private IContextMenuResource _contextMenuTreeView = null;

        // default values - used if resource values are missing
        private string _defaultFolderLinkName = "NewLink";
        /// <summary>
        /// Passed to string.Format with exactly one argument, the link path, so a replacement text
        /// from resources may use {0} but no higher index.
        /// </summary>
        private string _userMessage_DirectoryInValid = "The underlying directory {0} is not valid.";
        private string _title = "WinCC flexible";

        /// <summary>
        /// Bitmap made from the resource icon in GetResources; UpdateSelectionForToolbox hands each
        /// toolbox item its own copy, and Dispose frees this original.
        /// </summary>
        private Bitmap _defaultIcon_Toolbox;

        // resources for toolbox toolbar
        private string[] _toolbarItemNames =		{
                                                        "FolderLinkNew",		
                                                        "FolderLinkEdit",		
                                                        "FolderLinkDelete"		
                                                    };
        /// <summary>
        /// Parallel to _toolbarItemNames: entry i is the button style for name i.
        /// </summary>
        private string[] _toolbarItemButtonStyles =	{
                                                        "PushButton",
                                                        "PushButton",
                                                        "PushButton"
                                                    };


        /// <summary>
        /// Both loops in GetToolbarItems run to this count and index both arrays with it, so it
        /// must not exceed either array's length.
        /// </summary>
        private readonly int _toolbarItemsNumber = 3;	// to be synchronized with the count of constant arrays above.

        /// <summary>
        /// Replaced by a copy of the freshly built item list on each GetToolbarItems call.
        /// </summary>
        private ArrayList _toolbarItems = new ArrayList(3);
        /// <summary>
        /// Maps a full toolbar command ID such as "LibCMD.Toolbar.FolderLinkNew" to its tooltip
        /// text; GetToolbarItems fills it and HandleTooltipUpdateUICommand reads it.
        /// </summary>
        private StringDictionary _toolbarToolTips = new StringDictionary();

        #endregion

        #region constructors / dispose
        /// <summary>
        /// Only builds the control layout; resources, help, context menus and folder links wait for
        /// the host to call OnInit.
        /// </summary>
        public ImageFileBrowser(Pane inPane)
        {
            _pane = inPane;
            Initialize();
        }

        /// <summary>
        /// Unhooks every handler that Initialize and InitContextMenus attached and releases owned
        /// resources, but only when called with disposing true; base disposal always runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_treeView != null)
                {
                    _treeView.AfterSelect -= new TreeViewEventHandler(OnTreeView_AfterSelect);
                    _treeView.BeforeSelect -= new TreeViewCancelEventHandler(OnTreeView_BeforeSelect);
                    _treeView.MouseUp -= new MouseEventHandler(OnTreeView_MouseUp);
                }

                if (_listView != null)
                {
                    _listView.ItemDrag -= new System.Windows.Forms.ItemDragEventHandler(OnListView_ItemDrag);
                    _listView.ItemActivate -= new EventHandler(OnListView_ItemActivate);
                    _listView.SelectedIndexChanged -= new EventHandler(OnListView_SelectedIndexChanged);
                    _listView.MouseUp -= new MouseEventHandler(OnListView_MouseUp);
                    _listView.MouseDown -= new MouseEventHandler(OnListView_MouseDown);
                }

                if (_contextMenuListView != null)
                {
                    _contextMenuListView.PopupContextMenu -= new EventHandler(OnContextMenuPopupListView);
                    _contextMenuListView.CloseUp -= new EventHandler(OnContextMenuCloseListView);
                    // Releasing and nulling the menu means a second Dispose call skips this block.
                    _contextMenuListView.Release();
                    _contextMenuListView = null;
                }

                if (_contextMenuTreeView != null)
                {
                    _contextMenuTreeView.PopupContextMenu -= new EventHandler(OnContextMenuPopupTreeView);
                    _contextMenuTreeView.CloseUp -= new EventHandler(OnContextMenuCloseTreeView);
                    _contextMenuTreeView.Release();
                    _contextMenuTreeView = null;
                }

                if (_defaultIcon_Toolbox != null)
                {
                    _defaultIcon_Toolbox.Dispose();
                }

                if (_splitter != null)
                {
                    _splitter.SplitterMoved -= new SplitterEventHandler(OnSplitterMoved);
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region IContentControl Members

        /// <summary>
        /// Order matters here: resources and context menus are fetched first, and _treeView.Init()
        /// must run before any AddFolderLink, because AddFolderLink indexes the tree's first two
        /// root nodes.
        /// </summary>
        public void OnInit()
        {
            Register_Help();

            GetResources();

            InitContextMenus();

            _treeView.Init();

            // Without a pane no configuration paths are available, so the tree keeps only the
            // roots Init created.
            if (_pane != null)
            {
                _recentFilePath = FileSystemHelper.EnvironmentGetFolderPath(Environment.SpecialFolder.MyPictures);

                // An empty result means the pictures folder could not be resolved, so the personal
                // folder is used instead.
                if (_recentFilePath.Length == 0)
                {
                    // use home directory instead
                    _recentFilePath = FileSystemHelper.EnvironmentGetFolderPath(Environment.SpecialFolder.Personal);
                }

                // system
                string pathSystem = _pane.ToolboxService.Configuration_GetPath(ConfigurationPathType.ConfigurationPathTypeDataSystemRoot);
                // Links are added in three passes, system, then add-ons, then user, so nodes under
                // each root appear in that order and in file order within each pass.
                ImageFileBrowserConfig sysConfig = new ImageFileBrowserConfig(System.IO.Path.Combine(pathSystem, "SystemFolderLinks.config"));
                ArrayList nodeList = sysConfig.FolderLinks;
                foreach (FolderLink link in nodeList)
                {
                    AddFolderLink(link);
                }

                // addons
                string pathToolbox = _pane.ToolboxService.Configuration_GetPath(ConfigurationPathType.ConfigurationPathTypeToolboxSystemRoot);
                // Every file in the toolbox root whose name starts with "toolbox" is read as a
                // config. Each link is still placed by its own LinkType, so a user-typed link from
                // such a file lands under the user root and is saved with the user links on
                // destroy.
                string[] configNames = FileSystemHelper.DirectoryGetFiles(pathToolbox, "toolbox*");
                foreach (string configName in configNames)
                {
                    sysConfig = new ImageFileBrowserConfig(configName);
                    nodeList = sysConfig.FolderLinks;
                    foreach (FolderLink link in nodeList)
                    {
                        AddFolderLink(link);
                    }
                }

                // user
                string pathUser = _pane.ToolboxService.Configuration_GetPath(ConfigurationPathType.ConfigurationPathTypeDataUserRoot);
                sysConfig = new ImageFileBrowserConfig(System.IO.Path.Combine(pathUser, "UserFolderLinks.config"));
                nodeList = sysConfig.FolderLinks;
                foreach (FolderLink link in nodeList)
                {
                    AddFolderLink(link);
                }
            }
        }

        /// <summary>
        /// Creates a tree node for one link, records it in _folderLinkNodes and hangs it under the
        /// right root; a null link is ignored.
        /// </summary>
        private void AddFolderLink(FolderLink folderLink)
        {
            if (folderLink == null)
            {
                return;
            }

            // determine correct folder for link type "user" or "system"
            TreeNode parentNode = null;

            // System and AddOn links go under root 0; User links and any other type value go under
            // root 1.
            switch (folderLink.LinkType)
            {
                case FolderLinkTypes.System:
                case FolderLinkTypes.AddOn:
                    parentNode = _treeView.Nodes[0];
                    break;
                case FolderLinkTypes.User:
                    parentNode = _treeView.Nodes[1];
                    break;
                default:
                    parentNode = _treeView.Nodes[1];
                    break;
            }

            FolderLinkTreeNode newLinkNode = new FolderLinkTreeNode(folderLink);
            // The node enters the tracking list before the tree, so watchers and the user-link
            // save see it from now on.
            _folderLinkNodes.Add(newLinkNode);
            parentNode.Nodes.Add(newLinkNode);

            // Only nodes that report an attached watcher start watching here; StartWatchers later
            // calls StartWatching on every node without this check.
            if (newLinkNode.IsWatcherAttached)
            {
                newLinkNode.StartWatching();
            }
        }

        /// <summary>
        /// Collects the FolderLink objects, not the nodes, whose type is User, keeping list order.
        /// For nodes added as system A, user B, user C the result is [B, C]; with no nodes it is an
        /// empty list, never null.
        /// </summary>
        private ArrayList GetUserFolderLinks()
        {
            ArrayList resultLinks = new ArrayList();

            if (_folderLinkNodes == null || _folderLinkNodes.Count == 0)
            {
                return resultLinks;
            }

            foreach (FolderLinkTreeNode linkNode in _folderLinkNodes)
            {
                if (linkNode.FolderLink.LinkType == FolderLinkTypes.User)
                {
                    resultLinks.Add(linkNode.FolderLink);
                }
            }

            return resultLinks;
        }

        /// <summary>
        /// Unregisters help, then writes the current user links to UserFolderLinks.config in the
        /// user data root. The save runs even when the list is empty, and is skipped when there is
        /// no pane or the path comes back empty.
        /// </summary>
        public void OnDestroy()
        {
            Unregister_Help();

            // write user config to disk
            ImageFileBrowserConfig userConfig = new ImageFileBrowserConfig();
            userConfig.FolderLinks = GetUserFolderLinks();

            if (_pane != null)
            {
                // The extra true argument differs from the read in OnInit, which calls
                // Configuration_GetPath with the path type only.
                string userConfigFilePath = _pane.ToolboxService.Configuration_GetPath(ConfigurationPathType.ConfigurationPathTypeDataUserRoot, true);
                if (userConfigFilePath.Length > 0)
                {
                    userConfig.SaveConfig(System.IO.Path.Combine(userConfigFilePath, "UserFolderLinks.config"));
                }
            }
        }

        public void OnActivate()
        {
        }

        /// <summary>
        /// Only the tree view is told about the culture change; cached resource strings keep the
        /// values read in GetResources.
        /// </summary>
        public void CultureChanged()
        {
            if (_treeView != null)
            {
                _treeView.CultureChanged();
            }
        }

        public string Key  // implements IContentControlBase methode
        {
            get { return _pane.Name; }
        }

        public int MaxPaneHeight  // implements IContentControl methode
        {
            get { return ToolboxConstants.MaxPaneSize; }
        }

        public void SetBigIcons(bool newValue)
        {
            // big icons not supported.
        }

        /// <summary>
        /// Clearing the pane's active item leaves no image selected for placing once this content
        /// loses activation.
        /// </summary>
        public void OnDeActivate()
        {
            _pane.ActiveItem = null;
        }

        public void OnShow()
        {
        }

        public void OnHide()
        {
        }

        /// <summary>
        /// Maps menu command IDs to command methods. It returns false when the control is hidden or
        /// the sender is null, and true only when the ID matched one of the cases; unknown IDs fall
        /// through and return false.
        /// </summary>
        public bool HandleCommand(object sender, CommandArgs commandArgs)
        {
            if (!Visible)
            {
                return false;
            }

            if (sender == null)
            {
                return false;
            }

            bool commandHandled = false;

            switch (commandArgs.CommandID)
            {
                // TreeView & ListView
                case "LibCMD.AddFolderLink":
                    OnCommand_FolderLinkDialog(FolderLinkDialogModes.Add);
                    commandHandled = true;
                    break;

                case "LibCMD.EditFolderLink":
                    OnCommand_FolderLinkDialog(FolderLinkDialogModes.Edit);
                    commandHandled = true;
                    break;

                case "LibCMD.RenameFolderLink":
                    OnCommand_FolderLinkRename();
                    commandHandled = true;
                    break;

                case "LibCMD.RefreshListView":
                    OnCommand_ListViewRefresh();
                    commandHandled = true;
                    break;

                case "LibCMD.RefreshFolderLink":
                    OnCommand_FolderLinkRefresh();
                    commandHandled = true;
                    break;

                case "LibCMD.RemoveFolderLink":
                    OnCommand_FolderLinkDelete();
                    commandHandled = true;
                    break;

                // Both IDs run the same method, which chooses between the list's path and the tree
                // node's path by which control has focus.
                case "LibCMD.OpenFolderTV":
                case "LibCMD.OpenFolder":
                    OnCommand_OpenFolder();
                    commandHandled = true;
                    break;


                // ListView
                case "LibCMD.EditImage":
                    OnCommand_EditImage();
                    commandHandled = true;
                    break;

                case "LibCMD.CopyLink":
                    OnCommand_CopyLink();
                    commandHandled = true;
                    break;

                case "LibCMD.IFBToggleDisplaymode":
                    OnCommand_ToggleViewMode();
                    commandHandled = true;
                    break;
            }

            return commandHandled;
        }

        public IPane GetPane()
        {
            return _pane;
        }

        /// <summary>
        /// Expanding the pane restarts file watching for every tracked link node; OnCollapse stops
        /// it again, so watchers run only while the content is shown.
        /// </summary>
        public void OnDeCollapse()
        {
            StartWatchers();
        }

        public void SetShowText(bool newValue)
        {
        }

        public IPaneSettings PaneSettings
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Sets the enabled state of context-menu items before they show. The sender must be an
        /// IMenuItemResource or the call returns false; each matched ID returns true.
        /// </summary>
        public bool HandleUpdateUICommand(object sender, CommandArgs commandArgs)
        {
            if (!Visible)
            {
                return false;
            }

            IMenuItemResource menuItem = sender as IMenuItemResource;
            if (menuItem == null)
            {
                return false;
            }

            bool commandHandled = false;

            switch (commandArgs.CommandID)
            {
                // TreeView & ListView
                case "LibCMD.AddFolderLink.UpdateCommandUI":
                    menuItem.Enabled = OnUpdateUI_FolderLinkDialog(false);
                    commandHandled = true;
                    break;

                case "LibCMD.EditFolderLink.UpdateCommandUI":
                    menuItem.Enabled = OnUpdateUI_FolderLinkDialog(true);
                    commandHandled = true;
                    break;

                case "LibCMD.RenameFolderLink.UpdateCommandUI":
                    menuItem.Enabled = OnUpdateUI_FolderLinkRename();
                    commandHandled = true;
                    break;

                case "LibCMD.RemoveFolderLink.UpdateCommandUI":
                    menuItem.Enabled = OnUpdateUI_FolderLinkDelete();
                    commandHandled = true;
                    break;

                case "LibCMD.RefreshListView.UpdateCommandUI":
                    menuItem.Enabled = OnUpdateUI_ListViewRefresh();
                    commandHandled = true;
                    break;

                case "LibCMD.RefreshFolderLink.UpdateCommandUI":
                    menuItem.Enabled = OnUpdateUI_FolderLinkRefresh();
                    commandHandled = true;
                    break;

                case "LibCMD.OpenFolderTV.UpdateCommandUI":
                case "LibCMD.OpenFolder.UpdateCommandUI":
                    menuItem.Enabled = OnUpdateUI_OpenFolder();
                    commandHandled = true;
                    break;


                // ListView
                case "LibCMD.EditImage.UpdateCommandUI":
                    menuItem.Enabled = OnUpdateUI_EditImage();
                    commandHandled = true;
                    break;

                case "LibCMD.CopyLink.UpdateCommandUI":
                    menuItem.Enabled = OnUpdateUI_CopyLink();
                    commandHandled = true;
                    break;

                // This entry sets Checked rather than Enabled: the menu item shows ticked while
                // the list is in LargeIcon view.
                case "LibCMD.IFBToggleDisplaymode.UpdateCommandUI":
                    menuItem.Checked = OnUpdateUI_ToggleViewMode();
                    commandHandled = true;
                    break;
            }
            return commandHandled;
        }

        public bool IsPaneVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Read only by GetToolbarItems when naming items, so a change affects items built after
        /// it, not existing ones.
        /// </summary>
        public string CommandPrefix
        {
            get
            {
                return _commandPrefix;
            }
            set
            {
                _commandPrefix = value;
            }
        }

        public void OnCollapse()
        {
            StopWatchers();
        }

        public int Index
        {
            get
            {
                return _pane.Index;
            }
            set
            {
            }
        }

        public void RefreshContent(bool resetSelection)
        {
        }

        public string GetCaption()
        {
            if (_pane != null)
            {
                return _pane.DisplayName;
            }
            return string.Empty;
        }

        public void SetPane(IPane pane)
        {
            _pane = pane as Pane;
        }
#endregion

        #region image file browser implementation

        #region event handling
        /// <summary>
        /// Runs before each tree selection and cancels it when the directory is gone. Non-folder
        /// nodes such as roots pass untouched, and a link node that is itself invalid passes so
        /// that AfterSelect can clear the list. A link node with a missing directory is cancelled
        /// and refreshed; a subfolder node with a missing directory is removed from the tree.
        /// </summary>
        private void OnTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            FolderLinkTreeNodeBase folderNode = e.Node as FolderLinkTreeNodeBase;

            if (folderNode == null)
                return;

            FolderLinkTreeNode linkNode = folderNode as FolderLinkTreeNode;

            // special handling for foldernodes
            if (linkNode != null)
            {
                // check if folderlinknode itself is ok
                if (!linkNode.IsValid)
                {
                    // this node is invalid, but not the underlying directory
                    return;
                }

                // force busy cursor during reading
                Cursor oldCursor = Cursor.Current;
                // The wait cursor covers the directory check and is restored on both exit paths
                // below.
                Cursor.Current = Cursors.WaitCursor;

                // check the underlying directory
                if (!linkNode.IsPathValid)
                {
                    // the directory is not vailid. pop up a message box to notify the user, but only on a foldernode
                    if (e.Action != TreeViewAction.Unknown)
                    {
                        // pop up a message box valid on user action only
                        DisplayMessage(string.Format(_userMessage_DirectoryInValid, linkNode.LinkPath));
                    }

                    // start asynchronous update of the invalid action
                    MethodInvoker mi = new MethodInvoker(linkNode.UpdateNode);
                    // BeginInvoke queues UpdateNode on the message loop, so the node is rebuilt
                    // after this handler returns rather than while the tree is still processing
                    // the selection.
                    BeginInvoke(mi, new object[0]);

                    _listView.ClearIt();
                    // deselect all objects BEFORE new selection, 
                    // otherwise double-click won't refresh the decorator
                    SetSelection(null);
                    // With the selection cancelled AfterSelect does not run, so the list clearing
                    // and selection reset above are the only cleanup.
                    e.Cancel = true;										// deny use of the node

                    Cursor.Current = oldCursor;
                    return;
                }

                Cursor.Current = oldCursor;
            }

            // normal handling for all nodes
            else
            {
                // force busy cursor during reading
                Cursor oldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                // check if underlying directory is "alive" (same code as above, but copied for better readability)
                if (!folderNode.IsPathValid)
                {
                    // The owning link node is taken before Remove, while the subfolder node is
                    // still in the tree.
                    FolderLinkTreeNode baseNode = folderNode.GetFolderLinkNode();
                    folderNode.Remove();
                    if (baseNode != null)
                    {
                        // start asynchronous collapse of the base node to remove any "plus" signs
                        BeginInvoke(new MethodInvoker(baseNode.Collapse), new object[] { });
                        baseNode.InvalidateIt();
                    }
                    _listView.ClearIt();
                    // deselect all objects BEFORE new selection, 
                    // otherwise double-click won't open the dialog
                    SetSelection(null);
                    e.Cancel = true;                                        // deny use of the node

                    Cursor.Current = oldCursor;
                    return;
                }

                Cursor.Current = oldCursor;
            }
        }

        /// <summary>
        /// Fills the list view for the node just selected and records it for refresh. A valid link
        /// node is read further when needed and its files shown; a subfolder shows its files only
        /// when a link node is above it; a root or other node clears the list. Every path ends by
        /// clearing the selection service so no object from the previous folder stays selected.
        /// </summary>
        private void OnTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            FolderLinkTreeNodeBase folderNode = e.Node as FolderLinkTreeNodeBase;
            // store last selected node for refreshing the listview (null for a root)
            _selectedTreeNode = folderNode;
            if (folderNode != null)
            {
                FolderLinkTreeNode linkNode = folderNode as FolderLinkTreeNode;
                // special handling for foldernodes
                if (linkNode != null)
                {
                    // check if folderlinknode itself is ok
                    if (!linkNode.IsValid)
                    {
                        // this node is invalid, but not the underlying directory
                        // don't reload the listview, any other selection has to be done here
                        _listView.ClearIt();
                        // deselect all objects that possibly belong to the invalid path
                        // so no changes to the decorator are made
                        SetSelection(null);
                        return;
                    }

                    // force busy cursor during reading
                    Cursor oldCursor = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;

                    // check the underlying directory
                    if (!linkNode.IsPathValid)
                    {
                        _listView.ClearIt();
                        // deselect all objects that belongs to the invalid path
                        // so no changes to the decorator are made
                        SetSelection(null);

                        Cursor.Current = oldCursor;
                        return;
                    }

                    Cursor.Current = oldCursor;

                    // Reads subdirectories again when fewer than two levels are loaded: a count of
                    // 0 or 1 triggers UpdateNode, 2 or more skips it.
                    if (linkNode.SubDirectoryLevelsRead < 2)
                    {
                        linkNode.UpdateNode();
                    }
                    _listView.ShowFiles(linkNode.LinkPath);
                    SetSelection(null);
                    // when selecting the node -> populate the flashimagebrowser listview only
                }
                else
                {
                    // A subfolder outside any link node has no ancestor found here, and the list
                    // then keeps its previous contents.
                    FolderLinkTreeNode parentLinkNode = GetFolderLinkTreeNode(folderNode);
                    // don't bother with updating the node, it has been validated by the event BeforeSelect
                    if (parentLinkNode != null)
                    {
                        _listView.ShowFiles(folderNode.LinkPath);
                    }
                }
            }
            else
            {
                // possible case: only nodes with subdirectories are visible
                // which have subdirectories, but are not selectable (yellow nodes)
                // the selection must be cleared in this case
                if (e.Node != null)
                {
                    _listView.ClearIt();
                    // deselect all objects that possibly belong to the invalid path
                    // so no changes to the decorator are made
                    SetSelection(null);
                    return;
                }
            }
            // deselect all objects BEFORE new selection, 
            // otherwise double-click won't refresh the decorator
            SetSelection(null);
        }

        /// <summary>
        /// Walks up from the node's parent, so the node itself is never returned; for Root &gt;
        /// Link &gt; Sub1 &gt; Sub2 it returns Link for Sub2, and null for a node with no link node
        /// above it.
        /// </summary>
        private FolderLinkTreeNode GetFolderLinkTreeNode(FolderLinkTreeNodeBase treeNode)
        {
            if (treeNode == null)
            {
                return null;
            }
            TreeNode parentNode = treeNode.Parent;
            while (parentNode != null)
            {
                FolderLinkTreeNode linkNode = parentNode as FolderLinkTreeNode;
                if (linkNode != null)
                {
                    return linkNode;
                }
                parentNode = parentNode.Parent;
            }
            return null;
        }

        /// <summary>
        /// These four menu handlers are attached in InitContextMenus and detached in Dispose, and
        /// have no body.
        /// </summary>
        private void OnContextMenuPopupListView(object sender, System.EventArgs e)
        {
        }

        private void OnContextMenuCloseListView(object sender, System.EventArgs e)
        {
        }

        private void OnContextMenuPopupTreeView(object sender, System.EventArgs e)
        {
        }

        private void OnContextMenuCloseTreeView(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// DoDragDrop blocks until the drag ends, so the active item is cleared only after the drop
        /// has finished or been cancelled.
        /// </summary>
        private void OnListView_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {
            ImageFileBrowserListViewItem fibItem = e.Item as ImageFileBrowserListViewItem;
            if (fibItem != null)
            {
                System.Windows.Forms.IDataObject dataObj = fibItem.GetDataObject();
                if (dataObj != null)
                {
                    DoDragDrop(dataObj, System.Windows.Forms.DragDropEffects.Copy
                        | System.Windows.Forms.DragDropEffects.Move | System.Windows.Forms.DragDropEffects.Link
                        | System.Windows.Forms.DragDropEffects.Scroll);

                    _pane.ActiveItem = null;
                }
            }
        }

        private void OnListView_ItemActivate(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Exactly one selected item is published to the toolbox; zero or several selected items
        /// clear the active item instead.
        /// </summary>
        private void OnListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if ((_listView.SelectedItems != null) && (_listView.SelectedItems.Count == 1))
            {
                if (_pane != null)
                {
                    UpdateSelectionForToolbox(_listView.SelectedItems[0] as ImageFileBrowserListViewItem);
                }
            }
            else
            {
                _pane.ActiveItem = null;
                return;
            }
        }

        /// <summary>
        /// Treats a splitter move as a resize so the control lays out again; SplitterEventArgs is
        /// passed as the plain event arguments.
        /// </summary>
        private void OnSplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
        {
            OnSizeChanged(e);
        }

        /// <summary>
        /// Wraps the item's data object in an "Image" toolbox item and makes it the pane's active
        /// item. Each call copies the default icon into a new Bitmap so every toolbox item owns its
        /// image; an item without a data object clears the active item.
        /// </summary>
        private void UpdateSelectionForToolbox(ImageFileBrowserListViewItem item)
        {
            System.Windows.Forms.IDataObject dataObj = item.GetDataObject();
            if (dataObj != null)
            {
                ToolboxDataItem toolboxDataItem = new ToolboxDataItem("Image");
                toolboxDataItem.DataDescription = dataObj;
                if (_defaultIcon_Toolbox != null)
                {
                    toolboxDataItem.SmallImage = new Bitmap(_defaultIcon_Toolbox);
                }

                PaneItem paneItem = new PaneItem(_pane, toolboxDataItem);
                _pane.ActiveItem = paneItem;
            }
            else
            {
                _pane.ActiveItem = null;
            }
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Shows an OK-only info message through the host error service and returns its result, or
        /// DialogResult.None without showing anything when no service is found.
        /// </summary>
        private DialogResult DisplayMessage(string message)
        {
            DialogResult result = DialogResult.None;
            IUIErrorService service = GetService(typeof(IUIErrorService)) as IUIErrorService;
            if (service != null)
            {
                result = service.DisplayErrorMessage(this, MessageBoxButtons.OK, UIErrorServiceLevel.Info, _title, message);
            }
            return result;
        }

        /// <summary>
        /// Returns the first selected item, or null when nothing is selected or that item is not an
        /// ImageFileBrowserListViewItem.
        /// </summary>
        private ImageFileBrowserListViewItem GetSelectedListViewItem()
        {
            if ((_listView.SelectedItems == null) || (_listView.SelectedItems.Count == 0))
            {
                return null;
            }
            return _listView.SelectedItems[0] as ImageFileBrowserListViewItem;
        }

        private TreeNode GetSelectedTreeNode()
        {
            return _treeView.SelectedNode;
        }

        /// <summary>
        /// Resolves the tree selection to its owning link node through GetFolderLinkNode; null when
        /// the selection is no folder node.
        /// </summary>
        private FolderLinkTreeNode GetSelectedFolderLinkNode()
        {
            FolderLinkTreeNodeBase base_selection = _treeView.SelectedNode as FolderLinkTreeNodeBase;
            if (base_selection != null)
            {
                return base_selection.GetFolderLinkNode();
            }
            return null;
        }

        #endregion

        #region other methods

        /// <summary>
        /// Overrides the field defaults with localized resources one by one; a value missing from
        /// resources keeps its default. A MissingManifestResourceException stops reading, so the
        /// values after the failing lookup keep their defaults.
        /// </summary>
        private void GetResources()
        {
            ResourceManager rm = new ResourceManager(typeof(Localization));
            if (rm != null)
            {
                try
                {
                    string resValue;

                    // The icon is converted to a bitmap and disposed at once; only the bitmap is
                    // kept.
                    Icon resIcon = rm.GetObject("ImageFileBrowser_IconForToolbox") as Icon;
                    if (resIcon != null)
                    {
                        _defaultIcon_Toolbox = resIcon.ToBitmap();
                        resIcon.Dispose();
                    }

                    // default path for adding new links
                    resValue = rm.GetString("ImageFileBrowser_defaultFolderLinkName");
                    if (resValue != null)
                        _defaultFolderLinkName = resValue;

                    // specific error messages (message box)
                    resValue = rm.GetString("ImageFileBrowser_errDirectoryInvalid");
                    if (resValue != null)
                        _userMessage_DirectoryInValid = resValue;

                    // message box caption
                    resValue = rm.GetString("Title");
                    if (resValue != null)
                        _title = resValue;
                }
                catch (MissingManifestResourceException)
                {
                }
            }
        }

        /// <summary>
        /// Prefers the help service from the container and falls back to the HelpIDResolver
        /// instance; the tree view is registered as both the control and the help key source.
        /// Unregister_Help repeats the same lookup to undo it.
        /// </summary>
        private void Register_Help()
        {
            IHmiHelp hmiHelp = GetService(typeof(IHmiHelp)) as IHmiHelp;
            if (hmiHelp == null)
            {
                HelpIDResolver helpIDResolver = HelpIDResolver.GetInstance();
                hmiHelp = helpIDResolver.IHelp;
            }

            if (hmiHelp != null)
            {
                hmiHelp.RegisterHelpInterface(_treeView, _treeView, HelpKeyModes.CurrentControl, true);
            }
        }

        private void Unregister_Help()
        {
            IHmiHelp hmiHelp = GetService(typeof(IHmiHelp)) as IHmiHelp;
            if (hmiHelp == null)
            {
                HelpIDResolver helpIDResolver = HelpIDResolver.GetInstance();
                hmiHelp = helpIDResolver.IHelp;
            }

            if (hmiHelp != null)
            {
                hmiHelp.UnregisterHelp(_treeView);
            }
        }

        /// <summary>
        /// Starts watching on every tracked link node, whatever its IsWatcherAttached state.
        /// </summary>
        private void StartWatchers()
        {
            foreach (FolderLinkTreeNode linkNode in _folderLinkNodes)
            {
                linkNode.StartWatching();
            }
        }

        private void StopWatchers()
        {
            foreach (FolderLinkTreeNode linkNode in _folderLinkNodes)
            {
                linkNode.StopWatching();
            }
        }

        /// <summary>
        /// Looked up once and cached; when the service is missing the field stays null, the lookup
        /// repeats on each access, and debug builds assert.
        /// </summary>
        private IResourceManager UtahResourceManager
        {
            get
            {
                if (_utahResourceManager == null)
                {
                    _utahResourceManager = GetService(typeof(IResourceManager)) as IResourceManager;
                    Debug.Assert((_utahResourceManager != null), "Couldn't retrieve service object of type IResourceManager");
                }
                return _utahResourceManager;
            }
        }

        /// <summary>
        /// Fetches the list and tree context menus by resource name. Either may be missing, and the
        /// mouse handlers then show no menu.
        /// </summary>
        private void InitContextMenus()
        {
            if (UtahResourceManager != null)
            {
                // get listview context menu
                _contextMenuListView = UtahResourceManager.GetResource("ctxImageFileBrowserListView", typeof(LibrarySnapIn)) as IContextMenuResource;
                if (_contextMenuListView != null)
                {
                    _contextMenuListView.PopupContextMenu += new EventHandler(OnContextMenuPopupListView);
                    _contextMenuListView.CloseUp += new EventHandler(OnContextMenuCloseListView);
                }

                // get treeview context menu
                _contextMenuTreeView = UtahResourceManager.GetResource("ctxImageFileBrowserTreeView", typeof(LibrarySnapIn)) as IContextMenuResource;
                if (_contextMenuTreeView != null)
                {
                    _contextMenuTreeView.PopupContextMenu += new EventHandler(OnContextMenuPopupTreeView);
                    _contextMenuTreeView.CloseUp += new EventHandler(OnContextMenuCloseTreeView);
                }
            }
        }

        private void Initialize()
        {
            // Layout is suspended while the children are set up and resumed once all three are
            // parented.
            this.SuspendLayout();

            //splitter
            _splitter.Dock = DockStyle.Top;
            _splitter.Name = "splitterImageFileBrowser";
            _splitter.BorderStyle = BorderStyle.FixedSingle;
            _splitter.Height = 3;
            _splitter.MinSize = 50;
            _splitter.TabIndex = 2;
            _splitter.BorderStyle = BorderStyle.None;
            _splitter.BackColor = SystemColors.Control;
            _splitter.SplitterMoved += new SplitterEventHandler(OnSplitterMoved);

            //treeView //ImageFileBrowserTreeView
            _treeView.Name = "treeViewImageFileBrowser";
            _treeView.TabIndex = 1;
            // Allows in-place label editing, which OnCommand_FolderLinkRename relies on when it
            // calls BeginEdit.
            _treeView.LabelEdit = true;
            _treeView.AfterSelect += new TreeViewEventHandler(OnTreeView_AfterSelect);
            _treeView.BeforeSelect += new TreeViewCancelEventHandler(OnTreeView_BeforeSelect);
            _treeView.MouseUp += new MouseEventHandler(OnTreeView_MouseUp);

            //listView //ImageFileBrowserListView
            _listView.Dock = DockStyle.Fill;
            _listView.HeaderStyle = ColumnHeaderStyle.None;
            _listView.Location = new System.Drawing.Point(0, 50);
            _listView.Name = "listViewImageFileBrowser";
            _listView.TabIndex = 0;
            _listView.View = System.Windows.Forms.View.LargeIcon;
            _listView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(OnListView_ItemDrag);
            _listView.ItemActivate += new EventHandler(OnListView_ItemActivate);
            _listView.SelectedIndexChanged += new EventHandler(OnListView_SelectedIndexChanged);
            _listView.MouseUp += new MouseEventHandler(OnListView_MouseUp);
            _listView.MouseDown += new MouseEventHandler(OnListView_MouseDown);


            // Parenting order sets docking order: the fill-docked list view goes in first so it
            // gets only the space the top-docked splitter and the tree leave.
            _listView.Parent = this;
            _splitter.Parent = this;
            _treeView.Parent = this;

            this.ResumeLayout();
        }
        #endregion

        #region update UI methods

        /// <summary>
        /// True while the list view is in LargeIcon view; HandleUpdateUICommand uses it as the
        /// checked state.
        /// </summary>
        private bool OnUpdateUI_ToggleViewMode()
        {
            return (_listView.View == System.Windows.Forms.View.LargeIcon);
        }

        private bool OnUpdateUI_CopyLink()
        {
            ImageFileBrowserListViewItem item = GetSelectedListViewItem();
            if (item == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Enabled only when an item is selected and the shell reports an executable for its file;
        /// an empty executable string means none is associated.
        /// </summary>
        private bool OnUpdateUI_EditImage()
        {
            ImageFileBrowserListViewItem item = GetSelectedListViewItem();
            if (item == null)
            {
                return false;
            }

            string executable = ShellWrapper.GetExecuteable(item.FileName);
            if (executable.Length == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows only the tree selection and its IsValid flag, although OnCommand_OpenFolder uses
        /// the list's path when the list has focus.
        /// </summary>
        private bool OnUpdateUI_OpenFolder()
        {
            FolderLinkTreeNodeBase node = GetSelectedTreeNode() as FolderLinkTreeNodeBase;
            if (node == null)
            {
                return false;
            }

            return node.IsValid;
        }

        /// <summary>
        /// With editable false (Add) it is always true; with true (Edit) the selection must be a
        /// link node whose CanBeEdited is set.
        /// </summary>
        private bool OnUpdateUI_FolderLinkDialog(bool editable)
        {
            if (editable == true)
            {
                FolderLinkTreeNode node = GetSelectedTreeNode() as FolderLinkTreeNode;
                if (node == null)
                {
                    return false;
                }

                return node.CanBeEdited;
            }

            // no edit modus -> allow new link
            return true;
        }

        /// <summary>
        /// Refresh needs a link node itself selected; a subfolder or root gives false.
        /// </summary>
        private bool OnUpdateUI_FolderLinkRefresh()
        {
            FolderLinkTreeNode node = GetSelectedTreeNode() as FolderLinkTreeNode;
            if (node == null)
            {
                return false;
            }

            return true;
        }

        private bool OnUpdateUI_ListViewRefresh()
        {
            return true;
        }

        private bool OnUpdateUI_FolderLinkDelete()
        {
            FolderLinkTreeNode node = GetSelectedTreeNode() as FolderLinkTreeNode;
            if (node == null)
            {
                return false;
            }

            return node.CanBeDeleted;
        }

        private bool OnUpdateUI_FolderLinkRename()
        {
            FolderLinkTreeNode node = GetSelectedTreeNode() as FolderLinkTreeNode;
            if (node == null)
            {
                return false;
            }

            return node.CanBeRenamed;
        }
        #endregion

        #region command methods

        /// <summary>
        /// Switches between LargeIcon and Details; any other current mode goes to LargeIcon.
        /// </summary>
        private void OnCommand_ToggleViewMode()
        {
            if (_listView.ViewMode == System.Windows.Forms.View.LargeIcon)
            {
                _listView.ViewMode = System.Windows.Forms.View.Details;
            }
            else
            {
                _listView.ViewMode = System.Windows.Forms.View.LargeIcon;
            }
        }

        /// <summary>
        /// Opens the selected file with the shell's open verb, this control's handle serving as
        /// owner window.
        /// </summary>
        private void OnCommand_EditImage()
        {
            ImageFileBrowserListViewItem item = GetSelectedListViewItem();
            if (item != null)
            {
                ShellWrapper.Execute(this.Handle, ShellWrapper.ShellVerbTypes.SHELL_VERB_OPEN, item.FileName);
            }
        }

        /// <summary>
        /// Puts the item's data object on the clipboard, then clears the list selection and active
        /// item through OnCommand_Pointer so no image stays armed for placing.
        /// </summary>
        private void OnCommand_CopyLink()
        {
            ImageFileBrowserListViewItem item = GetSelectedListViewItem();
            if (item != null)
            {
                System.Windows.Forms.IDataObject dataObject = item.GetDataObject();
                if (dataObject != null)
                {
                    UtahClipboard.SetDataObject(dataObject);
                    OnCommand_Pointer();
                }
            }
        }

        /// <summary>
        /// Opens a folder in the shell's explore view: the list's displayed path when the list has
        /// focus, otherwise the selected tree node's path; an empty path does nothing.
        /// </summary>
        private void OnCommand_OpenFolder()
        {
            string openFolder = string.Empty;
            if (_listView.ContainsFocus)
            {
                openFolder = _listView.DisplayedPath;
            }
            else
            {
                FolderLinkTreeNodeBase node = GetSelectedTreeNode() as FolderLinkTreeNodeBase;
                if (node != null)
                {
                    openFolder = node.LinkPath;
                }
            }

            if (openFolder.Length > 0)
            {
                ShellWrapper.Execute(this.Handle, ShellWrapper.ShellVerbTypes.SHELL_VERB_EXPLORE, openFolder);
            }
        }

        /// <summary>
        /// Rereads the selected link node, shows its files and, unlike AfterSelect, puts the node
        /// itself into the selection service.
        /// </summary>
        private void OnCommand_FolderLinkRefresh()
        {
            FolderLinkTreeNode node = GetSelectedTreeNode() as FolderLinkTreeNode;
            if (node != null)
            {
                // force busy cursor during action
                Cursor oldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                node.UpdateNode();
                _listView.ShowFiles(node.LinkPath);
                SetSelection(node);

                Cursor.Current = oldCursor;
            }
        }

        /// <summary>
        /// Clearing SelectedNode first makes the next assignment a real change, so BeforeSelect and
        /// AfterSelect run again even for the same node. As these are selections made in code,
        /// BeforeSelect shows no message box. When _selectedTreeNode is null the tree ends with no
        /// selection.
        /// </summary>
        private void OnCommand_ListViewRefresh()
        {
            _pane.ActiveItem = null;

            _treeView.SelectedNode = null;
            _treeView.SelectedNode = _selectedTreeNode;
        }

        /// <summary>
        /// Clears the active item and deselects every list item. The loop runs backwards because
        /// each deselected item leaves SelectedItems, which shifts the indices of later entries.
        /// </summary>
        private void OnCommand_Pointer()
        {
            if (_pane != null)
            {
                _pane.ActiveItem = null;
                System.Windows.Forms.ListView.SelectedListViewItemCollection selected = _listView.SelectedItems;
                if (selected != null)
                {
                    if (selected.Count > 0)
                    {
                        for (int index = selected.Count - 1; index >= 0; index--)
                        {
                            selected[index].Selected = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts in-place label editing on the selected link node, only when the node allows
        /// renaming.
        /// </summary>
        private void OnCommand_FolderLinkRename()
        {
            FolderLinkTreeNode linkNode = GetSelectedTreeNode() as FolderLinkTreeNode;
            if (linkNode != null)
            {
                if (linkNode.CanBeRenamed == true)
                {
                    linkNode.BeginEdit();
                }
            }
        }

        private void OnCommand_FolderLinkDelete()
        {
            FolderLinkTreeNode linkNode = GetSelectedTreeNode() as FolderLinkTreeNode;
            RemoveFolderLinkTreeNode(linkNode);
        }

        /// <summary>
        /// Removes a deletable link node from the tracking list and then from the tree; a null or
        /// undeletable node is ignored.
        /// </summary>
        private void RemoveFolderLinkTreeNode(FolderLinkTreeNode treeNode)
        {
            if ((treeNode != null) && (treeNode.CanBeDeleted == true))
            {
                _folderLinkNodes.Remove(treeNode);
                treeNode.RemoveNode();
                // "Refresh list" must not reselect the removed node.
                _selectedTreeNode = _treeView.SelectedNode as FolderLinkTreeNodeBase;
            }
        }

        /// <summary>
        /// Opens the folder-link dialog with the current user links. Add starts from the recent
        /// path and the default name; Edit and Show start from the selected link node's values. On
        /// OK, Add creates a User link, which OnDestroy will save, and Edit renames the node and
        /// updates its path.
        /// </summary>
        private void OnCommand_FolderLinkDialog(FolderLinkDialogModes dialogMode)
        {
            FolderLinkDialog linkDialog = new FolderLinkDialog(dialogMode, GetUserFolderLinks());

            FolderLinkTreeNode selectedNode = null;
            string currentPath = null;
            string currentName = null;
            switch (dialogMode)
            {
                case FolderLinkDialogModes.Add:
                    {
                        // new folderlink: default path based on last path, default name
                        currentPath = _recentFilePath;
                        currentName = _defaultFolderLinkName;
                        break;
                    }
                case FolderLinkDialogModes.Show:
                case FolderLinkDialogModes.Edit:
                    {
                        // editable folderlink: saved path and links name
                        selectedNode = GetSelectedTreeNode() as FolderLinkTreeNode;
                        if (selectedNode != null)
                        {
                            currentPath = selectedNode.FolderLink.Path;
                            currentName = selectedNode.FolderLink.DisplayName;
                        }
                        else
                        {
                            // Edit or Show with no link node selected returns without showing the
                            // dialog, which is disposed first.
                            linkDialog.Dispose();
                            return;
                        }
                        break;
                    }
            }

            linkDialog.Path = currentPath;
            linkDialog.LinkName = currentName;

            // Modal, owned by this control; the result is read from the dialog afterwards.
            linkDialog.ShowDialog(this);

            if (linkDialog.DialogResult == DialogResult.OK)
            {
                switch (dialogMode)
                {
                    case FolderLinkDialogModes.Show:        // no changes allowed
                        break;
                    case FolderLinkDialogModes.Add:         // new link creation
                        {
                            FolderLink newFolderLink = new FolderLink(linkDialog.LinkName, linkDialog.Path);
                            newFolderLink.LinkType = FolderLinkTypes.User;
                            AddFolderLink(newFolderLink);
                            break;
                        }
                    case FolderLinkDialogModes.Edit:		// update link
                        {
                            // The recent path is taken from the dialog on every OK in Edit mode,
                            // changed or not.
                            _recentFilePath = linkDialog.Path;
                            selectedNode.RenameNode(linkDialog.LinkName);
                            if (selectedNode.UpdateLinkPath(linkDialog.Path))
                            {
                                // When the path changed, reselecting through null forces
                                // BeforeSelect and AfterSelect to rerun and reload the list for
                                // the new path.
                                _treeView.SelectedNode = null;
                                _treeView.SelectedNode = selectedNode;
                            }
                            break;
                        }
                }
            }
            // The dialog is disposed after every result, as in the early return above.
            linkDialog.Dispose();
        }

        /// <summary>
        /// Sets the primary selection through the host selection service; null clears it. The
        /// service is requested as ISelectionService but used only when it is a
        /// LocalSelectionService; otherwise this writes a debug line and returns false.
        /// </summary>
        private bool SetSelection(object newPrimarySelection)
        {
            LocalSelectionService selectionService = GetService(typeof(System.ComponentModel.Design.ISelectionService)) as LocalSelectionService;
            if (selectionService != null)
            {
                selectionService.SetPrimarySelection(newPrimarySelection);
                return true;
            }

            Debug.WriteLine("Couldn't retrieve SelectionService");

            return false;
        }
        #endregion
        #endregion

        #region IContentControlToolbar Members
        /// <summary>
        /// Sets toolbar button state: Pointer and Stamping are made visible, and the three link
        /// buttons follow the same rules as their menu counterparts. A sender that is not a
        /// MenuItemX returns false.
        /// </summary>
        public bool HandleToolbarUpdateUICommand(object sender, string commandID)
        {
            bool commandHandled = false;

            MenuItemX toolbarItem = sender as MenuItemX;
            if (toolbarItem == null)
            {
                return commandHandled;
            }

            switch (commandID)
            {
                case "LibCMD.Toolbar.Pointer.UpdateCommandUI":
                case "LibCMD.Toolbar.Stamping.UpdateCommandUI":
                    toolbarItem.Visible = true;
                    commandHandled = true;
                    break;

                case "LibCMD.Toolbar.FolderLinkNew.UpdateCommandUI":
                    toolbarItem.Enabled = OnUpdateUI_FolderLinkDialog(false);
                    commandHandled = true;
                    break;

                case "LibCMD.Toolbar.FolderLinkEdit.UpdateCommandUI":
                    toolbarItem.Enabled = OnUpdateUI_FolderLinkDialog(true);
                    commandHandled = true;
                    break;

                case "LibCMD.Toolbar.FolderLinkDelete.UpdateCommandUI":
                    toolbarItem.Enabled = OnUpdateUI_FolderLinkDelete();
                    commandHandled = true;
                    break;
            }
            return commandHandled;
        }

        /// <summary>
        /// Sets a toolbar button's tooltip from _toolbarToolTips. It returns true when there is no
        /// table or the text was set, and false for a sender that is not a MenuItemX or a key not
        /// in the table.
        /// </summary>
        public bool HandleTooltipUpdateUICommand(object sender, string commandID)
        {
            bool commandHandled = false;
            MenuItemX toolbarItem = sender as MenuItemX;

            if (toolbarItem == null)
            {
                return commandHandled;
            }

            commandHandled = true;

            if (_toolbarToolTips == null)
            {
                return commandHandled;
            }

            // The lookup key is the command ID with its last 14 characters cut off.
            string toolTipKeyCommandName = commandID.Substring(0, commandID.Length - 14);
            if (!_toolbarToolTips.ContainsKey(toolTipKeyCommandName))
            {
                return false;
            }

            toolbarItem.ToolTipText = _toolbarToolTips[toolTipKeyCommandName];

            return commandHandled;
        }

        /// <summary>
        /// Runs a toolbar button's command. Pointer runs OnCommand_Pointer but leaves the result
        /// false; the three link commands return true.
        /// </summary>
        public bool HandleToolbarCommand(object sender, string commandID)
        {
            bool commandHandled = false;

            MenuItemX toolbarItem = sender as MenuItemX;
            if (toolbarItem == null)
            {
                return commandHandled;
            }

            switch (commandID)
            {
                case "LibCMD.Toolbar.Pointer":
                    OnCommand_Pointer();
                    break;

                case "LibCMD.Toolbar.FolderLinkNew":
                    OnCommand_FolderLinkDialog(FolderLinkDialogModes.Add);
                    commandHandled = true;
                    break;

                case "LibCMD.Toolbar.FolderLinkEdit":
                    OnCommand_FolderLinkDialog(FolderLinkDialogModes.Edit);
                    commandHandled = true;
                    break;

                case "LibCMD.Toolbar.FolderLinkDelete":
                    OnCommand_FolderLinkDelete();
                    commandHandled = true;
                    break;
            }
            return commandHandled;
        }

        /// <summary>
        /// Builds one toolbar item per configured name plus a parallel image list, both in array
        /// order, so item i uses image i. For index 1 the command ID is
        /// "LibCMD.Toolbar.FolderLinkEdit", the Name "IFBFolderLinkEdit", the ID
        /// "ID_FolderLinkEdit" and ImageIndex 1.
        /// </summary>
        public void GetToolbarItems(out System.Collections.ArrayList menuItems, out ImageList imageList)
        {
            menuItems = new ArrayList();
            imageList = new ImageList();

            // get resources
            ResourceManager rm = new ResourceManager("Siemens.Welrator.Hmi.Utah.Library.ToolboxCtrl", System.Reflection.Assembly.GetExecutingAssembly());
            ResourceManager iconResourceManager = new ResourceManager("Siemens.Welrator.Hmi.Utah.Library.Toolbox", System.Reflection.Assembly.GetExecutingAssembly());
            if (rm != null)
            {
                if (iconResourceManager != null)
                {
                    // initialize toolbar item list
                    _toolbarToolTips.Clear();
                    for (int toolbarIndex = 0; toolbarIndex < _toolbarItemsNumber; toolbarIndex++)
                    {
                        string resValue = String.Empty;
                        string command = String.Empty;

                        MenuItemX newToolbarItem = new MenuItemX();
                        if (newToolbarItem != null)
                        {
                            command = "LibCMD.Toolbar." + _toolbarItemNames[toolbarIndex];
                            newToolbarItem.Name = _commandPrefix + _toolbarItemNames[toolbarIndex];
                            newToolbarItem.CommandID = command;
                            newToolbarItem.ID = "ID_" + _toolbarItemNames[toolbarIndex];
                            newToolbarItem.ImageIndex = toolbarIndex;
                            newToolbarItem.Style = _toolbarItemButtonStyles[toolbarIndex];

                            // A missing "strTBB" resource gives null, which is stored as the
                            // tooltip and used as the caption.
                            resValue = rm.GetObject("strTBB" + _toolbarItemNames[toolbarIndex]) as String;
                            _toolbarToolTips.Add(command, resValue);

                            newToolbarItem.ToolTipText = resValue;

                            newToolbarItem.Caption = resValue;
                            newToolbarItem.PaintStyle = BarItemPaintStyle.Standard;

                            menuItems.Add(newToolbarItem);
                        }
                    }

                    _toolbarItems = new ArrayList(menuItems);

                    // load images into imagelist for toolbar
                    Bitmap bitmap = null;
                    Icon icon = null;
                    // Images go in by the same index as the items, so ImageIndex stays valid only
                    // while each pass adds exactly one image.
                    for (int imageIndex = 0; imageIndex < _toolbarItemsNumber; imageIndex++)
                    {
                        icon = iconResourceManager.GetObject(_toolbarItemNames[imageIndex]) as Icon;
                        if (icon != null)
                        {
                            bitmap = icon.ToBitmap();
                            icon.Dispose();
                        }
                        else
                        {
                            // A missing icon gives a blank image, so no button shows another's icon.
                            bitmap = new Bitmap(imageList.ImageSize.Width, imageList.ImageSize.Height);
                        }

                        if (bitmap != null)
                        {
                            imageList.Images.Add(bitmap);
                        }
                    }
                }
            }
        }

        public void UpdateToolbarItems(ContentControlToolbarUpdate reason)
        {
        }
        #endregion

        #region OnMouseEvents
        /// <summary>
        /// A right-button release shows the list context menu at the cursor's screen position.
        /// </summary>
        private void OnListView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (System.Windows.Forms.MouseButtons.Right == e.Button)
            {
                if (_contextMenuListView != null)
                {
                    _contextMenuListView.Show(this, System.Windows.Forms.Cursor.Position);
                }
            }
        }

        /// <summary>
        /// Clicking an item that is already selected raises no SelectedIndexChanged, so this
        /// republishes it when the active item was cleared, for example after a drag or a copy.
        /// </summary>
        private void OnListView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ImageFileBrowserListViewItem item = _listView.GetItemAt(e.X, e.Y) as ImageFileBrowserListViewItem;
            if ((item != null) && (item.Selected))
            {
                if (_pane.ActiveItem == null)
                {
                    UpdateSelectionForToolbox(item);
                }
            }
        }

        /// <summary>
        /// A right-button release shows the tree context menu at the cursor's screen position.
        /// </summary>
        private void OnTreeView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (System.Windows.Forms.MouseButtons.Right == e.Button)
            {
                if (_contextMenuTreeView != null)
                {
                    _contextMenuTreeView.Show(this, System.Windows.Forms.Cursor.Position);
                }
            }
        }
        #endregion
    }
    #endregion
}
