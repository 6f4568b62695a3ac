namespace Siemens.Welrator.Hmi.Utah.Library
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Reflection;

    using System.Windows.Forms;
    using System.Drawing;
    using System.Drawing.Design;
    using Microsoft.Win32;

    using Siemens.Welrator.Hmi.Utah.Framework;
    using Siemens.Welrator.Hmi.Utah.Common;
    using Siemens.Welrator.Hmi.Utah.Common.Services;
    using Siemens.Welrator.Hmi.Utah.Common.Base;
    using Siemens.Welrator.Hmi.Utah.Common.Utils;
    using Siemens.Welrator.Hmi.Utah.Common.UI;
    using Siemens.Welrator.Hmi.Utah.Common.UI.Controls;
    using Siemens.Welrator.Hmi.Utah.Framework.Resources;
    using System.Collections.Specialized;

    /// <summary>
    /// Base class for all pane UI elements.
    /// </summary>
    [System.ComponentModel.DesignerCategory("None")]
    public class PaneCtrl : ScrollableControl, IHmiHelpObjectSupport, IContentControl, IContentControlStateChange, IContentControlBase, IContentControlToolbar
    {
        #region Constructors and Destructors

        public PaneCtrl(Pane p, IResourceManager utahResourceManager,
			IServiceContainer serviceContainer)
        {
            SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint , true);
            SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            SetStyle(System.Windows.Forms.ControlStyles.UserMouse, true);
			pane = p;
            this.utahResourceManager = utahResourceManager;

			Name = pane.name;
			this.Text = pane.name + "_ctrl";
			this.serviceContainer = serviceContainer;

            // These arrays are parallel and are indexed by the same position. toolbarItemsNumber
            // must not exceed any of their lengths, or the toolbar loops go out of range.
            toolbarItemNames = new string[]{"Config"};
            toolbarItemButtonStyles = new string[] {"PushButton"};
            toolbarItemIsCheckButton = new bool[]{false};
            toolbarItemsNumber = 1;
            toolbarItems = new ArrayList(toolbarItemsNumber);
            toolbarToolTips = new StringDictionary();           


            InitializePaneControls();

            // Register the help.
            IHmiHelp Help = this.serviceContainer.GetService(typeof(IHmiHelp)) as IHmiHelp;
            // When the service container has no help service, the shared resolver's help interface
            // is used instead. The same lookup is repeated in Dispose so that registration and
            // unregistration reach the same instance.
            if (Help == null)
            {
                HelpIDResolver resolver = HelpIDResolver.GetInstance();
                Help = resolver.IHelp;
            }
            if (Help != null)
            {
                Help.RegisterHelpInterface(this, _contentPanel.ListControl, HelpKeyModes.InternalFile, true);
            }

            // No drag accepted in this control.
            AllowDrop = false;
        }

        protected void SetDefaultContextMenuItem(string commandID)
        {
            // Search for the item with the passed command ID and make it default.
            foreach (IMenuItemResource item in contextMenu.ListOfItems)
            {
                if (item.CommandID == commandID)
                {
                    contextMenu.DefaultItem = item;
                    break;
                }
            }
        }

        /// <summary>
        /// Initialize the UI elements.
        /// </summary>
        protected virtual void InitializePaneControls()
        {
            SuspendLayout();

            // Create the list.
            _contentPanel = new ContentPanelCtrl(this);
            _contentPanel.Parent = this;
            _contentPanel.Dock = DockStyle.Fill;

            // Events from the list.
            ListControlEvents_Connect();

            // Load the context menu.
            contextMenu = UtahResourceManager.GetResource("ctxToolboxPane", typeof(LibrarySnapIn))
                as IContextMenuResource;

            if (contextMenu != null)
            {
                // Set default context menu item.
                // The user levels are not used, PreconfigurationEdit has to be default always.
                SetDefaultContextMenuItem("LibCMD.PreconfigurationEdit");
                
                // Remove commands that the configurations doesn't support.
                IConfiguration config = GetContext().GetService(typeof(IConfiguration)) as IConfiguration;
                if (config != null)
                {
                    bool supportBigIcons = config.IsFeatureSupported(Feature.OnlyBigSymbols);
                    if (supportBigIcons)
                    {
                        // Remove context menu entries for big icons and text.
                        foreach (MenuItemX item in contextMenu.ListOfItems)
                        {
                            if (item.CommandID == "LibCMD.ToggleBigIcons")
                            {
                                // The loop breaks right after RemoveItem because the collection
                                // being enumerated has just changed.
                                contextMenu.RemoveItem(item as IMenuItemResource);
                                break;
                            }
                        }
                    }
                }

                contextMenu.PopupContextMenu += new EventHandler(OnContextMenuPopup);
                contextMenu.CloseUp += new EventHandler(OnContextMenuClose);
            }


			this.MouseUp += new MouseEventHandler(OnMouseUpEvent);

			ResumeLayout(false);
		}

        protected void UnInitialize()
        {
            // Event registration
            ListControlEvents_Disconnect();
        }

        /// <summary>
        /// Register for events raised by PaneItemListCtrl.
        /// </summary>
        private void ListControlEvents_Connect()
        {
            PaneItemListCtrl list = _contentPanel.ListControl;
            if (list == null) 
            {
                return;
            }
            // Click events
            list.ItemClick += new PaneItemListCtrl.PaneItemEventHandler (Item_Clicked);
            list.ItemDoubleClick += new PaneItemListCtrl.PaneItemEventHandler (Item_DoubleClick);
            list.ItemMouseDown += new PaneItemListCtrl.PaneItemMouseEventHandler (Item_MouseDown);
            list.ItemMouseUp += new PaneItemListCtrl.PaneItemMouseEventHandler (Item_MouseUp);

            // Drag and Drop
            list.ItemBeginDrag += new ItemDragEventHandler (Item_BeginDrag);
            list.ItemEndDrag += new PaneItemListCtrl.PaneItemEventHandler (Item_EndDrag);

            // Context menu
            list.ItemContextMenu += new PaneItemListCtrl.PaneItemEventHandler (Item_ContextMenu);

            // KeyUp event registration
            list.ItemKeyUp += new PaneItemListCtrl.PaneItemKeyEventHandler (Item_KeyUp);

            // MouseUp event
            list.MouseUp += new MouseEventHandler(OnMouseUpEvent);

            // DoubleClick on empty pane
            list.EmptyPageDoubleClick += new System.EventHandler(OnDoubleClickOnEmptyPane);
        }

        /// <summary>
        /// Unregister for events raised by PaneItemListCtrl.
        /// </summary>
        void ListControlEvents_Disconnect()
        {
            PaneItemListCtrl list = _contentPanel.ListControl;
            if (list == null) 
            {
                return;
            }
            // Click events
            list.ItemClick -= new PaneItemListCtrl.PaneItemEventHandler (Item_Clicked);
            list.ItemDoubleClick -= new PaneItemListCtrl.PaneItemEventHandler (Item_DoubleClick);
            list.ItemMouseDown -= new PaneItemListCtrl.PaneItemMouseEventHandler (Item_MouseDown);
            list.ItemMouseUp -= new PaneItemListCtrl.PaneItemMouseEventHandler (Item_MouseUp);

            // Drag and drop
            list.ItemBeginDrag -= new ItemDragEventHandler (Item_BeginDrag);
            list.ItemEndDrag -= new PaneItemListCtrl.PaneItemEventHandler (Item_EndDrag);

            // Context menu
            list.ItemContextMenu -= new PaneItemListCtrl.PaneItemEventHandler (Item_ContextMenu);

            // KeyUp event unregistration
            list.ItemKeyUp -= new PaneItemListCtrl.PaneItemKeyEventHandler (Item_KeyUp);

            // MouseUp event deregistration
             list.MouseUp -= new MouseEventHandler(OnMouseUpEvent);

            //DoubleClick on empty page
            list.EmptyPageDoubleClick -= new System.EventHandler(OnDoubleClickOnEmptyPane);
        }

        /// <summary>
        /// Dispose method to release managed and unmanaged resources.
        /// </summary>
        /// <param name="disposing">true/false</param>
        protected override void Dispose(bool disposing)
        {
            // The guard makes repeated Dispose calls harmless. _contentPanel is disposed even when
            // disposing is false.
            if (!disposed)
            {
                if (disposing)
                {
                    // Unhook from all events
                    UnInitialize();

                    if (contextMenu != null)
                    {
                        // Unregister from events
                        contextMenu.PopupContextMenu -= new EventHandler(OnContextMenuPopup);
                        contextMenu.CloseUp -= new EventHandler(OnContextMenuClose);
                        contextMenu.Release();
                    }
                    contextMenu = null;

                    // The handler is removed with a new delegate instance. Delegate equality is by
                    // target and method, so this detaches the handler added in
                    // InitializePaneControls.
                    this.MouseUp -= new MouseEventHandler(OnMouseUpEvent);

                    // Release the help.
					if (serviceContainer != null)
					{
						IHmiHelp Help = serviceContainer.GetService(typeof(IHmiHelp))
							as IHmiHelp;
						if (Help == null)
						{
							HelpIDResolver resolver =
								HelpIDResolver.GetInstance();
							Help = resolver.IHelp;
						}
						if (Help != null)
						{
							Help.UnregisterHelp(this);
						}
					}
                }

                if (_contentPanel != null)
                {
                    _contentPanel.Dispose();
                    _contentPanel = null;
                }

                disposed = true;
                // Request the system not to call the finalize
                // method for the object.
                GC.SuppressFinalize(this);
            }

            // Base class will clear all control events & dispose off all child controls.
            base.Dispose(disposing);
        }

        public static bool ValidPaneItem(object o)
        {
            PaneItemCtrl paneItemCtrl = o as PaneItemCtrl;
            if (paneItemCtrl == null || paneItemCtrl.Item == null)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Reset the current selection state and the corresponding pane header state.
        /// </summary>
        private void ResetSelection(bool moveMouse)
        {
			if (pane != null)
			{
				pane.ActiveItem = null;
				RefreshListControl();
                // Because the Mouse Up event is Lost at winheader.CS,
                if (moveMouse)
                {
                    // Moving the cursor one pixel right and back produces a mouse move without
                    // leaving the cursor displaced.
                    System.Windows.Forms.Cursor.Position =
                        new Point(System.Windows.Forms.Cursor.Position.X + 1, System.Windows.Forms.Cursor.Position.Y);
                    System.Windows.Forms.Cursor.Position =
                        new Point(System.Windows.Forms.Cursor.Position.X - 1, System.Windows.Forms.Cursor.Position.Y);
                }
            }
        }

        protected bool DispatchCommand(string commandID)
        {
            if (serviceContainer != null)
            {
                ICommandRouter command = serviceContainer.GetService(typeof(ICommandRouter)) as ICommandRouter;
                if (command != null)
                {
                    CommandArgs cmdArg = new CommandArgs(commandID, null);
                    // true means the command was dispatched, not that a handler accepted it.
                    command.DispatchCommand(this, cmdArg);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        protected bool DispatchPrintCommand(object sender, string commandID)
        {
            if (serviceContainer != null)
            {
                ICommandRouter command = serviceContainer.GetService(typeof(ICommandRouter)) as ICommandRouter;
                if (command != null)
                {
                    // Unlike DispatchCommand, this routes the command to the documentation snap-in
                    // and passes the original sender.
                    CommandArgs cmdArg = new CommandArgs(commandID, "Siemens.Welrator.Hmi.Utah.Reports.Documentation.DocumentationSnapIn",true, null);
                    command.DispatchCommand(sender, cmdArg);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        protected virtual void OnDoubleClickOnEmptyPane(object sender, System.EventArgs e)
        {
            // implemented in Derived class.
        }

        public void RefreshContent(bool resetSelection)
        {
            if(resetSelection)
                pane.ResetSelection(false);
            
            RefreshListControl();
        }

        protected void ClearAndRefreshControls(bool deleteControls)
        {
            if(deleteControls)
            {
                _contentPanel.Clear();
            }

            _contentPanel.CalculateLayout(-1);
        }

        protected void RefreshListControl(int index)
        {
            _contentPanel.CalculateLayout(index);
        }

        protected void RefreshListControl()
        {
            _contentPanel.CalculateLayout(-1);
        }

        protected virtual void RefreshItemControls()
        {
            _contentPanel.UpdateLayout();
        }

        protected void RedrawItemControls()
        {
            _contentPanel.Redraw();
        }

        public PaneItemCtrl CreateItemControl(PaneItem paneItem)
        {
            return CreatePaneItemControl(paneItem);
        }

        protected virtual PaneItemCtrl CreatePaneItemControl(PaneItem pi)
        {
            return new PaneItemCtrl(pi);
        }

        protected void EnsureVisibilityOfItem()
        {
            _contentPanel.EnsureVisibilityOfItem(pane.SelectedIndexOfVisible);
        }

        protected virtual void OnChildKeyHandling(KeyEventArgs e)
        {
            // base implementation escapes all selected items.
            if (e.KeyCode == Keys.Escape)
            {
                _contentPanel.DeSelectAll();
            }
            // if not escape it does involve the selected item so this fn should be
            // Modified by all users (Handle KeyUp of Item) if they want some thing different.
        }

        #endregion

        #region Event Handlers and Members

        /// <summary>
        /// Handle key press events for a child element. Needed to handle the escape key and up/down key
        /// selection of items.
        /// </summary>
        private void Item_KeyUp(PaneItemCtrl sender, KeyEventArgs e)
        {
            OnChildKeyHandling(e);
        }

        /// <summary>
        /// User clicked on a temlate item.
        /// </summary>
        private void Item_Clicked(PaneItemCtrl sender, EventArgs e)
        {
            sender.Focus();
        }

        /// <summary>
        /// User clicked on a ToolboxDataItem.
        /// Put the selected item into the matching view.
        /// </summary>
        private void Item_DoubleClick(PaneItemCtrl sender, EventArgs e)
        {
			// Disabled items ignore double clicks.
			if (sender == null || !sender.Enable)
				return;

            // Select item without unselecting the others.
            pane.ActiveItem = sender.Item;

            // Handle the double click.
            HandleItemDoubleClick();
        }

        protected virtual void HandleItemDoubleClick()
        {
            // Execute command PreconfigurationEdit
            if (UpdateUI_PreconfigurationEdit())
            {
                OnCommand_PreconfigurationEdit();
            }
        }

        private void Item_MouseUp(PaneItemCtrl paneItemCtrl, MouseEventArgs eventArgs)
        {
            if (paneItemCtrl != null)
            {
                if (paneItemCtrl.Checked == true)
                {
                    HandleCheckedItemMouseUp(paneItemCtrl, eventArgs);
                }
                else
                {
                    HandleUncheckedItemMouseUp(paneItemCtrl, eventArgs);
                }
                RedrawItemControls();
            }
        }

        private void Item_MouseDown(PaneItemCtrl paneItemCtrl, MouseEventArgs eventArgs)
        {
            if (paneItemCtrl != null)
            {
                if (paneItemCtrl.Checked == true)
                {
                    HandleCheckedItemMouseDown(paneItemCtrl, eventArgs);
                }
                else
                {
                    HandleUncheckedItemMouseDown(paneItemCtrl, eventArgs);
                }
                RedrawItemControls();
            }
        }

        protected virtual void HandleCheckedItemMouseDown(PaneItemCtrl paneItemCtrl, MouseEventArgs eventArgs)
        {
            // Do nothing
        }

        protected virtual void HandleUncheckedItemMouseDown(PaneItemCtrl paneItemCtrl, MouseEventArgs eventArgs)
        {
            if (paneItemCtrl != null)
            {
                // Select the sender and store it in current pane.
                pane.ActiveItem = paneItemCtrl.Item;
            }
            else
            {
                // Nothing to select, so unselect all
                pane.ActiveItem = null;
            }
        }

        protected virtual void HandleCheckedItemMouseUp(PaneItemCtrl paneItemCtrl, MouseEventArgs eventArgs)
        {
            // Do nothing.
        }

        protected virtual void HandleUncheckedItemMouseUp(PaneItemCtrl paneItemCtrl, MouseEventArgs eventArgs)
        {
            // Do nothing.
        }

        /// <summary>
        /// Handler called when the drag operation is ended.
        /// </summary>
        private void Item_EndDrag(PaneItemCtrl sender, EventArgs e)
        {
            // Clears the active item once the drag ends, so no item stays highlighted.
            pane.ActiveItem = null;
            RedrawItemControls();
        }

        /// <summary>
        /// Handler called when a drag operation is initiated.
        /// </summary>
        protected virtual void Item_BeginDrag(PaneItemCtrl sender, ItemDragEventArgs e)
        {
            if (sender.Enable == false)
                return;

            // Get the drag source item.
            ToolboxDataItem item = null;
            // An item that has no data item yet gets a new one. An existing data item is copied
            // through ToolboxService, so the drag never carries the instance held in the toolbox.
            if(sender.Item.ToolboxDataItem == null)
                item = sender.Item.CreateToolboxDataItem();
            else
                item = ToolboxService.CreateToolboxDataItem(sender.Item.ToolboxDataItem);

            // With no data item, no drag is started.
            if (item == null)
                return;

			IUtahFormatter service = GetFormatter();

			if (service != null)
			{
				// Create an empty data object to hold the dragged object info.
				IDataObject dataObject = service.GetEmptyDataObject();

				// Fill the data object with the dragged object data.
                DataObjectHelpers.Fill (
					dataObject, 
                    null,
					null,
					item, 
					sender.Item.DisplayName,
					null, 
					null,
					true,
                    false);
                
				// Perform the drag and drop operation.
				service.DoDragDrop (this, DragDropEffects.All);
			}
        }


        /// <summary>
        /// Handler called when the 'context menu' of an item is requested.
        /// </summary>
        private void Item_ContextMenu(PaneItemCtrl sender, EventArgs e)
        {
            ShowContextMenu();
        }

        protected virtual IUtahFormatter GetFormatter()
        {
			if (serviceContainer != null)
			{
				IFormatterService formatterService =
					serviceContainer.GetService(typeof(IFormatterService))
						as IFormatterService;

				IUtahFormatter formatter =
					formatterService.GetFormatter(
						HmiSimplifier.GetMainProjectContext());
		
				return formatter;
			}
			return null;
        }

        /// <summary>
        /// Called if the context menu is shown.
        /// </summary>
        protected virtual void OnContextMenuPopup (object sender, EventArgs e)
        {
            contextMenuVisible = true;
        }

        /// <summary>
        /// Called if the context menu is closed.
        /// </summary>
        protected void OnContextMenuClose (object sender, EventArgs e)
        {
            contextMenuVisible = false;
        }

        /// <summary>
        /// Show the context menu.
        /// </summary>
        protected virtual void ShowContextMenu()
        {
            // The flag is cleared before Show. The popup handler sets it again once the menu
            // actually appears.
            contextMenuVisible = false;
			if(contextMenu != null)
				contextMenu.Show(this, System.Windows.Forms.Cursor.Position);
        }

        /// <summary>
        /// Reset the selection of a pane and its items.
        /// </summary>
        private void OnMouseUpEvent(object sender, MouseEventArgs e)
        {
            // Any mouse release on the pane or the list clears the active item first. A
            // right-button release then opens the context menu.
            ResetSelection(false);

            // If the right button is released, then show the context menu.
            if (System.Windows.Forms.MouseButtons.Right == e.Button)
            {
                ShowContextMenu();
            }
        }
        #endregion

        #region Overridden control methods

        /// <summary>
        /// The background is left unpainted to avoid flicker. It relies on the docked content panel
        /// covering the client area, together with the double-buffer styles set in the constructor.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            // draw a black line under the white header a bit grey toward head
            Graphics graphics = e.Graphics;
            Rectangle rectangle = this.ClientRectangle;

            Pen penPaneBackColor = new Pen(ToolboxConstants.PaneBackColor);
            // The line is drawn on the last pixel row of the header. For example, with
            // PaneHeaderHeight 18 it lies at y = 17.
            graphics.DrawLine(penPaneBackColor, rectangle.Left, PaneHeaderHeight - 1, rectangle.Right, PaneHeaderHeight - 1);
            penPaneBackColor.Dispose();

            // pane border
            if (this.ClientSize.Height > PaneHeaderHeight)
            {
                Pen pen = new Pen(ToolboxConstants.PaneBorderLeftColor);
                graphics.DrawLine(pen, rectangle.Left, rectangle.Top, rectangle.Left, rectangle.Bottom);
                graphics.DrawLine(pen, rectangle.Right - 1, rectangle.Top, rectangle.Right - 1, rectangle.Bottom);
                pen.Dispose();
            }
        }
        
        /// <summary>
        /// Dropping onto the pane is always refused. Items are only dragged out of it.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            drgevent.Effect = DragDropEffects.None;
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            drgevent.Effect = DragDropEffects.None;
        }

        #endregion

        string IHmiHelpObjectSupport.GetHelpString(object sender, Point ptMouse)
        {
            // No tooltip is returned while the context menu is open, so it does not cover the
            // menu.
            if (contextMenuVisible)
                return string.Empty;
            return _contentPanel.GetTooltip(ptMouse);
        }
        string IHmiHelpObjectSupport.GetActualValue(object sender, string key)
        {
            return null;
        }
        System.Drawing.Rectangle IHmiHelpObjectSupport.GetHelpObjectRectangle(object sender)
        {
            return Rectangle.Empty;
        }
        string IHmiHelpObjectSupport.GetHelpKey(object sender, Point ptMouse)
        {
            return null;
        }
        HelpSupportType IHmiHelpObjectSupport.GetSupportType()
        {
            return HelpSupportType.OnControl;
        }
        string IHmiHelpObjectSupport.HelpFile(object sender)
        {
            return null;
        }

		internal bool SetSelection(object newPrimarySelection)
		{
			if (serviceContainer != null)
			{
				ISelectionService selectionSvc =
					serviceContainer.GetService(typeof(ISelectionService)) as ISelectionService;

				if (selectionSvc != null)
				{
					// Pass the selected objects to the selection service.
					object[] selection = { newPrimarySelection };
                    // The new selection replaces the previous one and holds only the given object.
                    selectionSvc.SetSelectedComponents(selection);

					return true;
				}
			}
			return false;
		}

        // **************************************************
        // IContentControl properties
        // **************************************************
        public string GetCaption()
        {
            if (pane != null)
            {
                return pane.DisplayName;
            }
            return string.Empty;
        }

        public string Key
        {
            get
            {
                return Name;
            }
        }

        public void OnInit()
        {
            // Do nothing.
        }

        public void OnDestroy()
        {
            // Do nothing.
        }

        public void OnCollapse()
        {
            // Do nothing.
        }

        public void OnDeCollapse()
        {
            // Do nothing.
        }

        /// <summary>
        /// Called if the pane gets activated, e.g. clicked by the user.
        /// </summary>
        public void OnActivate()
        {
            Active = true;
        }

        /// <summary>
        /// Called if the pane gets deactivated.
        /// </summary>
        public void OnDeActivate()
        {
            Active = false;
            // Deactivating the pane clears its active item.
            ResetSelection(false);
        }

        public void OnShow()
        {
            Visible = true;
        }

        public void OnHide()
        {
            Visible = false;
        }

        public int Index
        {
            get { return pane.Index; }
            // The index always comes from the Pane, and assignments are ignored.
            set { }
        }

        private bool bShowText = true;
        public bool ShowText
        {
            get { return bShowText; }
            set
            {
                _contentPanel.ShowItemText = value;
                bShowText = value;

                // Update UI.
                if (Pane != null && Pane.Active)
                    RefreshListControl();
            }
        }

        public void CultureChanged()
        {
            UpdateToolbarTooltips();

            // workaround to redraw the toolbox items
            if (Pane != null && Pane.Active)
            {
                this.Invalidate();
                this.Update();
            }
        }

        protected IContext GetContext()
        {
            IContext context = null;
            if (serviceContainer != null)
            {
                context = serviceContainer.GetService(typeof(IContext)) as IContext;
            }
            return context;
        }

        #region Import of persisted data
        internal virtual void ImportOldUISettings(UISettings oldSettings)
        {
            if (oldSettings == null)
                return;

            BigIcons = oldSettings.LargeIconsForToolbox;
        }

        protected void ImportUISettings(IPaneSettings paneSettings)
        {
            if (paneSettings == null)
                return;

            string strBigIcons = paneSettings.GetSetting("BigIcons");
            string strShowText = paneSettings.GetSetting("ShowText");
            try
            {
                // ShowText is applied before BigIcons, so a false BigIcons value then forces text
                // back on. Convert.ToBoolean returns false for a null string, so a missing setting
                // counts as false. A malformed value throws FormatException, and then the
                // assignments after it are skipped.
                ShowText = Convert.ToBoolean(strShowText);
                BigIcons = Convert.ToBoolean(strBigIcons);
            }
            catch (System.FormatException)
            {
                // Do nothing.
                // If someone wants to log in the log file he can do it here.
            }
        }
        #endregion

        #region Toolbar
        #region Toolbar Fields

        /// <summary>
        /// Prefix for command ID. 
        /// </summary>
        private string _commandPrefix = String.Empty;

        /// <summary>
        /// Prefix for the names of the toolbar items.
        /// </summary>
        public string CommandPrefix
        {
            get { return _commandPrefix; }
            set { _commandPrefix = value; }
        }

        /// <summary>
        /// Get a list of items to add to to the toolbar.
        /// </summary>
        public void GetToolbarItems(out ArrayList menuItems, out ImageList imageList)
        {
            menuItems = new ArrayList();
            imageList = new ImageList();

            System.Resources.ResourceManager resources = 
                new System.Resources.ResourceManager(
                "Siemens.Welrator.Hmi.Utah.Library.ToolboxCtrl", 
                System.Reflection.Assembly.GetExecutingAssembly());

            System.Resources.ResourceManager resourcesImage =
                new System.Resources.ResourceManager(
                "Siemens.Welrator.Hmi.Utah.Library.Toolbox",
                System.Reflection.Assembly.GetExecutingAssembly());

            if (resources != null && resourcesImage != null)
            {
                // StringDictionary.Add throws on a duplicate key, so the dictionary is cleared
                // before it is refilled. Its keys are case-insensitive.
                toolbarToolTips.Clear();
                for (int i=0; i < toolbarItemsNumber; i++)
                {
					string text = String.Empty;
                    string strCommand = String.Empty;
                    MenuItemX item = new MenuItemX();
                    if(item != null)
                    {
                        strCommand = "LibCMD.Toolbar." + toolbarItemNames[i];
                        item.Name = _commandPrefix + toolbarItemNames[i];
                        item.CommandID = strCommand;
                        item.ID = "ID_" + toolbarItemNames[i];
                        // ImageIndex i matches the image list position only while every earlier
                        // icon has loaded, because an image is added only when its icon resource
                        // is found.
                        item.ImageIndex = i;
                        item.Style = toolbarItemButtonStyles[i];
                        if (toolbarItemIsCheckButton[i])
                        {
                            item.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
                        }

                        text = resources.GetObject("strTBBText" + toolbarItemNames[i]) as String;
                        // text may be null when the resource string is missing. StringDictionary
                        // stores the null, and the tooltip is then empty.
                        toolbarToolTips.Add(strCommand, text);
                        
                        item.ToolTipText = text;
                        item.Caption = text;
                        item.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;

                        menuItems.Add(item);
                    }
                }
                toolbarItems = new ArrayList(menuItems);

                Bitmap image = null;
                Icon icon = null;
                for (int i=0; i < toolbarItemsNumber; i++)
                {
                    icon = resourcesImage.GetObject(toolbarItemNames[i]) as Icon;
                    if (icon != null)
                        image = icon.ToBitmap();
                    if (image != null)
                        imageList.Images.Add(image);
                }
            }
        }

        /// <summary>
        /// Update toolbar item.
        /// </summary>
        /// <param name="reason"></param>
        public void UpdateToolbarItems(ContentControlToolbarUpdate reason)
        {
            // Not used.
        }

        /// <summary>
        /// Restore the selection state to none.
        /// </summary>
        protected void OnCommand_Pointer()
        {
            ResetSelection(false);
        }

        public virtual bool HandleToolbarCommand(object sender, string commandID)
        {
            bool bHandled = false;

            MenuItemX item = sender as MenuItemX;
            if (item == null)
            {
                return bHandled;
            }

            switch(commandID)
            {
                case "LibCMD.Toolbar.Config":
                    OnCommand_ToolboxSettings();
                    bHandled = true;
                    break;

                case "LibCMD.Toolbar.Pointer":
                    OnCommand_Pointer();
                    // The Pointer command resets the selection but still reports itself as
                    // unhandled.
                    break;
            }

            return bHandled;
        }

        public virtual bool HandleToolbarUpdateUICommand(object sender, string commandID)
        {
            bool bHandled = false;

            MenuItemX item = sender as MenuItemX;
            if (item == null)
            {
                return bHandled;
            }

            switch(commandID)
            {
                case "LibCMD.Toolbar.Config.UpdateCommandUI":
                    item.Enabled = true;
                    // The Config button is always enabled and visible.
                    item.Visible = true;
                    bHandled = true;
                    break;

                case "LibCMD.Toolbar.Pointer.UpdateCommandUI":
                case "LibCMD.Toolbar.Stamping.UpdateCommandUI":
                    item.Visible = true;
                    bHandled = true;
                    break;
            }

            return bHandled;
        }

        /// <summary>
        /// Handler for UpdateUI event of toolbar item.
        /// </summary>
        public virtual bool HandleTooltipUpdateUICommand(object sender, string commandID)
        {
            bool bHandled = false;

            MenuItemX item = sender as MenuItemX;
            if (item == null)
            {
                return bHandled;
            }

            // Drops the last 14 characters of commandID to get the key into toolbarToolTips. A
            // commandID shorter than 14 characters throws ArgumentOutOfRangeException, and an
            // unknown key leaves the tooltip alone and the command unhandled.
            string toolbarCommand = commandID.Substring(0, commandID.Length-14);
            if (!toolbarToolTips.ContainsKey(toolbarCommand))
            {
                return bHandled;
            }
            item.ToolTipText = toolbarToolTips[toolbarCommand];
            bHandled = true;
            return bHandled;
        }
        #endregion

        private void UpdateToolbarTooltips()
        {
            System.Resources.ResourceManager resources = 
                new System.Resources.ResourceManager("Siemens.Welrator.Hmi.Utah.Library.ToolboxCtrl", 
                System.Reflection.Assembly.GetExecutingAssembly());
            // The tooltips are rebuilt from the resources for the current culture. Entries whose
            // text is missing are skipped rather than stored as null.
            toolbarToolTips.Clear();

            if (resources != null)
            {
                string strCommand;
                string text = string.Empty ;
                for (int i=0; i < toolbarItemsNumber; i++)
                {
                    text = resources.GetObject("strTBBText" + toolbarItemNames[i]) as String;
                    if (text != null)
                    {
                        strCommand = "LibCMD.Toolbar." + toolbarItemNames[i];
                        toolbarToolTips.Add(strCommand, text);
                    }
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Height of the pane header.
        /// </summary>
        public static int PaneHeaderHeight = 18;

        public static int PaneItemHeight = 20;

        public static int PaneBigItemHeight = 74;

        public static int PaneBigItemWidth = 62;

        /// <summary>
        /// Minumum size in pixels for a pane.
        /// </summary>
        public static int PaneMinimumSize = 20;

        /// <summary>
        /// Minumum size in pixels for a pane.
        /// </summary>
        public static int PaneContentMinimumSize = PaneItemHeight + PaneMinimumSize;

        /// <summary>
        /// Resource manager.
        /// </summary>
        protected IResourceManager UtahResourceManager
        {
            get { return utahResourceManager; }
        }


        public IPaneSettings PaneSettings
        {
            get
            {
                PaneSettings settings = new PaneSettings(Name);

                // These keys must match the ones ImportUISettings reads, or saved settings will
                // not round-trip.
                settings.AddSetting("BigIcons", bBigIcons.ToString());
                settings.AddSetting("ShowText", bShowText.ToString());

                return settings;
            }
            set
            {
                ImportUISettings(value);
            }
        }

        #endregion

        /// <summary>
        /// Get the pane referenced by this UI element.
        /// </summary>
        /// <returns>optional pane</returns>
		public IPane GetPane()
		{
			return pane;
		}

        /// <summary>
        /// Set the pane reference for this UI element to another pane.
        /// </summary>
        /// <param name="pane">new pane</param>
        public void SetPane(IPane pane)
        {
            this.pane = pane as Pane;
        }


        #region Imlementation of IContentControl

		public Pane Pane
		{
			get
			{
				return pane;
			}
		}

		public virtual bool Active
		{
			get
			{
				return bActive;
			}
			set
			{
				bActive = value;
			}
		}

		public bool BigIcons
		{
			get
			{
				return bBigIcons;
			}
			set
			{
				bBigIcons = value;

                _contentPanel.BigIcons = value;

                // Small icons always show their text. Turning big icons off forces ShowText back
                // to true, so the text toggle only matters in big-icon mode.
                if (!bBigIcons)
                {
                    _contentPanel.ShowItemText = true;
                    bShowText = true;
                }
			}
		}

		public virtual void SetBigIcons(bool newValue)
		{
            BigIcons = newValue;
		}

        public virtual void SetShowText(bool newValue)
        {
            ShowText = newValue;
        }

		public virtual int MaxPaneHeight
		{
			get
			{
				return ToolboxConstants.MaxPaneSize;
			}
		}

		public string Name
		{
			set
			{
				base.Name = value;
			}
			get
			{
				return base.Name;
			}
		} 

		public bool IsPaneVisible
		{
			get
			{
				return Visible;
			}
		}

        /// <summary>
        /// This hides Control.Visible and forwards to the Pane. Setting it does not change the
        /// control's own visibility, and with no Pane the getter reports true and the setter does
        /// nothing.
        /// </summary>
        public new bool Visible
        {
            get
            {
                if (Pane != null)
                {
                    return Pane.Visible;
                }
                return true;
            }
            set
            {
                if (Pane != null)
                {
                    Pane.Visible = value;
                }
            }
        }

        public string GetNoItemsString()
        {
            return InfoOnNoItems;
        }

        protected virtual string InfoOnNoItems
        {
            get
            {
                System.Resources.ResourceManager resources = 
                    new System.Resources.ResourceManager(this.GetType());

                string returnText = String.Empty;
                if (resources != null)
                {
                    // GetString returns null when the resource has no InfoNoItems entry.
                    returnText = resources.GetString("InfoNoItems");
                }
                else
                {
                    returnText = "There are no items to display.";
                }
                return returnText;
            }
        }

        #endregion

        #region Fields
        // **************************************************
        // Fields
        // **************************************************

        /// <summary>
        /// Reference to the pane object this class is the view of.
        /// </summary>
        protected Pane								pane;

        /// <summary>
        /// The ContentPanelCtrl containing the list control for PaneItem objects.
        /// </summary>
        protected ContentPanelCtrl			        _contentPanel;

        /// <summary>
        /// The pane's active indicator.
        /// </summary>
		private bool								bActive;
        /// <summary>
        /// The pane size (big or small icons).
        /// </summary>
		private bool								bBigIcons;

		private bool								disposed;

        /// <summary>
        /// The resource manager.
        /// </summary>
        private IResourceManager					utahResourceManager;

        /// <summary>
        /// The context menu showed for the pane.
        /// </summary>
        private IContextMenuResource				contextMenu;

        /// <summary>
        /// Flag indicating if the context menu is visible.
        /// </summary>
        protected 	bool							contextMenuVisible;

		protected IServiceContainer		            serviceContainer;

		private IToolboxService				        _toolboxService;

        protected string[]                          toolbarItemNames;
        protected string[]                          toolbarItemButtonStyles;
 		protected bool[]                            toolbarItemIsCheckButton;
		protected int                               toolbarItemsNumber;
        protected ArrayList                         toolbarItems;
        protected StringDictionary                  toolbarToolTips;

        /// <summary>
        /// Reset the index of the top item of the list.
        /// </summary>
        protected void ResetTopItemIndex()
        {
            _contentPanel.ResetTopItemIndex();
        }
        #endregion


        protected IToolboxService DotNetToolboxService
        {
            get
            {
                // The service is cached once it is found. A null lookup is tried again on the next
                // access.
                if (_toolboxService == null && serviceContainer != null)
				{
					_toolboxService =
						serviceContainer.GetService(typeof(IToolboxService)) as IToolboxService;
				}
				return _toolboxService;
            }
        }

        protected ToolboxService UtahToolboxService
        {
            get
            {
                return DotNetToolboxService as ToolboxService;
            }
        }

        /// <summary>
        /// Get the currently selected plain view.
        /// </summary>
        protected IView ActualView
        {
            get
            {
                IView view = null;

                if (serviceContainer != null)
                {
                    IGlobalSelectionService globalSelectionService = serviceContainer.GetService(typeof(IGlobalSelectionService)) as IGlobalSelectionService;
                    if (globalSelectionService != null)
                    {
                        view = globalSelectionService.ActiveView;
                    }
                }

                return view;
            }
        }


        /// <summary>
        /// Returns the currently selected ToolboxDataItem.
        /// Could also return a composite like ToolboxDataItem with children.
        /// </summary>
        protected ToolboxDataItem SelectedToolboxItem
        {
            get
            {
                IToolboxService toolboxService = DotNetToolboxService;

                ToolboxDataItem item = null;
				if (toolboxService != null)
				{
					item = toolboxService.GetSelectedToolboxItem()
						as ToolboxDataItem;
				}
                return item;
            }
        }

        /// <summary>
        /// IToolboxDataItemCreator of the currently activated view.
        /// </summary>
        protected IToolboxDataItemCreator ActualIToolboxDataItemCreator
        {
            get
            {
                // The view of the currently selected item
                IView view = ActualView;

                IToolboxDataItemCreator creator = null;

                if (view != null && view.ServiceProvider != null)
                {
                    creator = view.ServiceProvider.GetService(typeof(IToolboxDataItemCreator)) as IToolboxDataItemCreator;
                }
                return creator;
            }
        }

        #region Handling of Toolbar commands and updateUI events

        protected virtual void OnCommand_BigIcons()
        {
            BigIcons = !BigIcons;

            // The new state is passed on to the content control service so that it can apply the
            // setting beyond this pane.
            IContentControlService service = GetService(typeof(IContentControlService)) as IContentControlService;
            if (service != null)
            {
                service.EnableBigIcons(bBigIcons);
            }
        }

        protected virtual void OnCommand_ShowText()
        {
            ShowText = !ShowText;

            // The new ShowText state is passed on in the same way as the big-icon state.
            IContentControlService service = GetService(typeof(IContentControlService)) as IContentControlService;
            if (service != null)
            {
                service.EnableShowText(bShowText);
            }
        }

        /// <summary>
        /// Handle the command PreconfigurationEdit.
        /// </summary>
        private void OnCommand_PreconfigurationEdit()
        {
            // Select the selected item.
            ToolboxDataItem item = SelectedToolboxItem;

            // Get the ToolboxDataItemCreator of the actual view.
            IToolboxDataItemCreator creator = ActualIToolboxDataItemCreator;

            if (item != null && creator != null && creator.CanEditProperties(item))
            {
                // Call the dialog for the specific item.
                creator.EditProperties(item);
            }
        }

        /// <summary>
        /// Handle the command PreconfigurationReset.
        /// </summary>
        private void OnCommand_PreconfigurationReset()
        {
            // Select the item.
            ToolboxDataItem item = SelectedToolboxItem;

            // Only reset the selected predefined item.
            if (item != null && Pane.IsPreconfigurable)
            {
                item.ResetDataDescription();
            }
        }

        /// <summary>
        /// Handle the command ToolboxSettings.
        /// </summary>
        private void OnCommand_ToolboxSettings()
        {
            CfgForm dlg = new CfgForm(null, null);
            dlg.ShowDialog();
            // The dialog is modal, so it is disposed only after the user closes it.
            dlg.Dispose();
        }

        public virtual bool HandleCommand(object sender, CommandArgs commandArgs)
        {
            // if not visible do nothing
            if (!Visible)
            {
                return false;
            }

            bool bHandled = false;
            switch (commandArgs.CommandID)
            {
                // Edit
                case "Edit.Copy":
                // Claiming these edit commands as handled stops them from being routed on to other
                // targets while the toolbox is active.
                case "Edit.Cut":                        
                case "Edit.Paste":
                case "Edit.Delete":
                    // All edit commands are disable for the Toolbox
                    // This should prevent the forwarding
                    bHandled = true;
                    break;

                case "LibCMD.PreconfigurationEdit":
                    OnCommand_PreconfigurationEdit();
                    bHandled = true;
                    break;

                case "LibCMD.PreconfigurationReset":
                    // If selected ToolboxDataItem is predefined, it is deleted from the ResourceArea
                    // and redefined with new data description from the select resource.
                    OnCommand_PreconfigurationReset();
                    bHandled = true;
                    break;

                case "LibCMD.ToggleBigIcons":
                    OnCommand_BigIcons();
                    bHandled = true;
                    break;

                case "LibCMD.ToggleText":
                    OnCommand_ShowText();
                    bHandled = true;
                    break;
            }

            return bHandled;
        }

        protected void UpdateUI_ShowText(IMenuItemResource menuItem)
        {
            if (menuItem == null)
            {
                return;
            }

            menuItem.Checked = ShowText;
            // The text toggle is shown only while big icons are on, which matches the rule in
            // BigIcons that small icons always keep their text.
            menuItem.Visible = BigIcons;
        }

        protected void UpdateUI_BigIcons(IMenuItemResource menuItem)
        {
            if (menuItem == null)
            {
                return;
            }

            menuItem.Checked = BigIcons;
        }

         /// <summary>
         /// Both the double click and the context menu use this check, so an item whose properties
         /// cannot be edited opens nothing. It requires Pane to be set.
         /// </summary>
         private bool UpdateUI_PreconfigurationEdit()
        {
            bool visible = false;
            if (Pane.IsPreconfigurable)
            {
                IToolboxDataItemCreator creator = ActualIToolboxDataItemCreator;
                if(creator != null && Pane.ActiveItem != null)
                    visible = creator.CanEditProperties(Pane.ActiveItem.ToolboxDataItem);                
            }

            return visible;
        }

        private bool UpdateUI_PreconfigurationReset()
        {
            bool visible = false;
            if (Pane.IsPreconfigurable)
            {                
                ToolboxDataItem selectedItem = SelectedToolboxItem;
                // Only predefined items can be reset.
                if(selectedItem != null  && (selectedItem.IsPredefined))
                {                       
                    visible = true;
                }
            }

            return visible;
        }


        public virtual bool HandleUpdateUICommand(object sender, CommandArgs commandArgs)
        {
            // if not visible do nothing
            if(!Visible)
            {
                return false;
            }

            IMenuItemResource item = sender as IMenuItemResource;
            if (item == null)
            {
                return false;
            }

            bool bHandled = false;
            switch (commandArgs.CommandID)
            {
                // Edit
                case "Edit.Copy.UpdateCommandUI":
                case "Edit.Cut.UpdateCommandUI":
                case "Edit.Paste.UpdateCommandUI":
                case "Edit.Delete.UpdateCommandUI":
                    // Remove Edit menu items
                    item.Enabled = false;
                    bHandled = true;
                    break;

                case "LibCMD.PreconfigurationEdit.UpdateCommandUI":
                    // Configure for both Toolbox pane and preconfiguration pane
                    item.Enabled = UpdateUI_PreconfigurationEdit();
                    // No need to disable but the user feedback is better this way
                    item.Visible = true;
                    bHandled = true;
                    break;

                case "LibCMD.PreconfigurationReset.UpdateCommandUI":
                    // Configure for both Toolbox pane and preconfiguration pane
                    item.Enabled = UpdateUI_PreconfigurationReset();
                    // No need to disable but the user feedback is better this way
                    item.Visible = true;
                    bHandled = true;
                    break;

                case "LibCMD.PreconfigurationRemoveAll.UpdateCommandUI":
                case "LibCMD.ConfigToolbox.UpdateCommandUI":
                case "LibCMD.ToolboxDataItemDelete.UpdateCommandUI":
                    // These commands are always hidden for this pane.
                    item.Visible = false;
                    bHandled = true;
                    break;

                case "LibCMD.ToggleText.UpdateCommandUI":
                    UpdateUI_ShowText(item);
                    bHandled = true;
                    break;

                case "LibCMD.ToggleBigIcons.UpdateCommandUI":
                    UpdateUI_BigIcons(item);
                    bHandled = true;
                    break;
            }
            return bHandled;
        }

        #endregion

    }
}
