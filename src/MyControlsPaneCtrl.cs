using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel.Design;

using Siemens.Welrator.Hmi.Utah.Common;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region List Pane Control

    /// <summary>
    /// Pane that lists the controls added to the toolbox by the user.
    /// </summary>
    public class MyControlsPaneCtrl : PaneCtrl
    {
        #region Construction and termination

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pane">Item pane.</param>
        /// <param name="utahResourceManager">Resource manager.</param>
        /// <param name="serviceContainer">Service container.</param>
        public MyControlsPaneCtrl(Pane pane, 
            Framework.Resources.IResourceManager utahResourceManager, IServiceContainer serviceContainer) 
            : base(pane, utahResourceManager, serviceContainer)
        {
            // toolbar buttons
            this.toolbarItemNames = new string[] { "OCX" };
            // This array is parallel to toolbarItemNames and must keep the same length and order.
            this.toolbarItemButtonStyles = new string[] { "PushButton" };
            // list of toolbar items
            this.toolbarItemsNumber = 1;
            // The capacity matches the number of toolbar items declared above.
            this.toolbarItems = new ArrayList(this.toolbarItemsNumber);
        }

        #endregion

        #region MouseEvents
        /// <summary>
        /// Responds to the control internal mouse double click event, when the control has just bee init,
        /// etc.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected sealed override void OnDoubleClickOnEmptyPane(object sender, EventArgs e)
        {
            // All three modifiers must be held together for the dump variant; any other
            // combination opens the normal dialog.
            if (ModifierKeys == (Keys.Shift | Keys.Control | Keys.Alt))
                OnCommand_ConfigureToolbox(true);
            else                // normal
                OnCommand_ConfigureToolbox(false);
        }
        #endregion

        /// <summary>
        /// Gets the information text resource, whenever the pane has no items
        /// </summary>
        protected sealed override string InfoOnNoItems
        {
            get {
                // Resources are looked up by the concrete runtime type, so a subclass reads from
                // its own resource file.
                System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager(this.GetType());
                string noItemsResource = string.Empty;
                if (resourceManager != null)
                    noItemsResource = resourceManager.GetString("InfoNoItems");
                // A missing or empty resource falls back to the built-in English text.
                if (noItemsResource == null || noItemsResource == string.Empty)
                    noItemsResource = "No controls added yet.\n\nUse the context menu or the toolbar to add/remove controls."; 
                return noItemsResource;
            }
        }

        /// <summary>
        /// Updates the state of the pane's toolbar buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="commandID"></param>
        /// <returns></returns> 
        public sealed override bool HandleToolbarUpdateUICommand(object sender, string commandID)
        {
            // Only menu items are handled; any other sender reports the command as not handled.
            bool isItemHandled = false;
            MenuItemX menuItemX = sender as MenuItemX;
            if (menuItemX == null) return isItemHandled;

            switch (commandID)
            {
                case "LibCMD.Toolbar.OCX.UpdateCommandUI":
                    menuItemX.Enabled = true;
                    menuItemX.Visible = true;
                    isItemHandled = true;
                    break;
                // Pointer and Stamping are shown but their enabled state is left unchanged, unlike
                // OCX.
                case "LibCMD.Toolbar.Pointer.UpdateCommandUI":
                case "LibCMD.Toolbar.Stamping.UpdateCommandUI":
                    menuItemX.Visible = true;
                    isItemHandled = true;
                    break;
                default:
                    break;
            }
            return isItemHandled;
        }

        /// <summary>
        /// Executes the commands of the pane's toolbar buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="commandID"></param>
        /// <returns></returns> 
        public sealed override bool HandleToolbarCommand(object sender, string commandID)
        {
            bool isItemHandled = false;
            MenuItemX menuItemX = sender as MenuItemX;
            if (menuItemX == null) return isItemHandled;
            switch (commandID)
            {
                case "LibCMD.Toolbar.OCX":
                    OnCommand_ConfigureToolbox(false);
                    isItemHandled = true;
                    break;
                // Pointer runs its action but still returns false, so callers may route the
                // command further.
                case "LibCMD.Toolbar.Pointer":
                    OnCommand_Pointer();
                    break;
                default:
                    break;
            }
            return isItemHandled;
        }

        /// <summary>
        /// Handle the commandArgs passed in from LibToolbarCommand
        /// </summary>
        /// <param name="sender">Object that initiated the command.</param>
        /// <param name="commandArgs">CommandArgs with a CommandID.</param>
        /// <returns>Returns true if the args were handled by this method, otherwise false.</returns>
		public sealed override bool HandleCommand(object sender, Framework.CommandArgs commandArgs)
		{
		    // A hidden pane declines every command so the visible pane can take it.
		    if (!Visible) return false; // event already handled
			bool isHandled = false;

			switch (commandArgs.CommandID)
			{
                // Clipboard commands are swallowed here without action, so they do nothing while
                // this pane handles them.
                case "Edit.Copy":
                case "Edit.Cut":
                case "Edit.Paste":
			    case "Edit.Delete":
				    isHandled = true;
				    break;
                case "LibCMD.ConfigToolbox":
                    OnCommand_ConfigureToolbox(false);
                    isHandled = true;
                    break;
                case "LibCMD.ToolboxDataItemDelete":
                    OnCommand_ToolboxDataItemDelete();
                    isHandled = true;
                    break;
                case "LibCMD.PreconfigurationRemoveAll":
                    OnCommand_PreconfigurationRemoveAll();
                    isHandled = true;
                    break;
                case "LibCMD.ToggleBigIcons":
                    OnCommand_BigIcons();
                    isHandled = true;
                    break;
                case "LibCMD.ToggleText":
                    OnCommand_ShowText();
                    isHandled = true;
                    break;
                default:
                    break;
			}
			return isHandled;
		}
		
        /// <summary>
        /// Handle the commandArgs passed in from LibToolbarCommand
        /// </summary>
        /// <param name="sender">Object that initiated the command.</param>
        /// <param name="commandArgs">CommandArgs with a CommandID.</param>
        /// <returns>Returns true if the args were handled by this method, otherwise false.</returns>
        public sealed override bool HandleUpdateUICommand(object sender, CommandArgs commandArgs)
        {
            if (!Visible) return false; // event already handled
            IMenuItemResource menuItem = sender as IMenuItemResource;
            if (menuItem == null) return false;
            bool isHandled = false;

            switch (commandArgs.CommandID)
            {
                // Clipboard actions stay disabled for this pane, which matches the commands being
                // swallowed.
                case "Edit.Copy.UpdateCommandUI":
                case "Edit.Cut.UpdateCommandUI":
                case "Edit.Paste.UpdateCommandUI":
                case "Edit.Delete.UpdateCommandUI":
                    menuItem.Enabled = false;
                    isHandled = true;
                    break;
                case "LibCMD.ConfigToolbox.UpdateCommandUI":
                    menuItem.Enabled = true;
                    menuItem.Visible = true;
                    isHandled = true;
                    break;
                case "LibCMD.PreconfigurationRemoveAll.UpdateCommandUI":
                    menuItem.Visible = true;
                    // Removing all is possible only when the pane has items.
                    if (this.Pane.ItemCount > 0)
                        menuItem.Enabled = true;
                    else
                        menuItem.Enabled = false;
                    isHandled = true;
                    break;
                case "LibCMD.ToolboxDataItemDelete.UpdateCommandUI":
                    menuItem.Visible = true;
                    if (this.Pane.ActiveItem != null)
                        menuItem.Enabled = true;
                    else menuItem.Enabled = false;
                    isHandled = true;
                    break;
                // Editing and resetting a preconfiguration do not apply to user controls, so these
                // entries are hidden.
                case "LibCMD.PreconfigurationEdit.UpdateCommandUI":
                case "LibCMD.PreconfigurationReset.UpdateCommandUI":
                    menuItem.Visible = false;
                    isHandled = true;
                    break;
                case "LibCMD.ToggleText.UpdateCommandUI":
                    UpdateUI_ShowText(menuItem);
                    isHandled = true;
                    break;
                case "LibCMD.ToggleBigIcons.UpdateCommandUI":
                    UpdateUI_BigIcons(menuItem);
                    isHandled = true;
                    break;
                default:
                    break;
            }
            return isHandled;
        }

        #region Reflection delete all



        /// <summary>
        /// Deletes all elements.
        /// </summary>
        private void OnCommand_PreconfigurationRemoveAll()
        {
            // remove all devices
            ArrayList itemList = this.pane.Items;
            // Items are only marked for deletion here; the toolbox service then performs the
            // removal and saves.
            foreach (PaneItem item in itemList)
            {
                if (item.ToolboxDataItem != null)
                    item.ToolboxDataItem.ToBeDeleted = true;
            }

            // save the file
            if (UtahToolboxService != null)
                UtahToolboxService.DeleteItems(true);
        }
        #endregion // Reflection delete all

        /// <summary>
        /// Deletes a single config from the toolbox data.
        /// </summary>
        private void OnCommand_ToolboxDataItemDelete()
        {
            // delete a reference to the toolbox data item from the pane
            PaneItem paneItem = this.pane.ActiveItem;
            // The selection is cleared before deleting, so the pane never keeps a reference to a
            // deleted item.
            this.pane.ActiveItem = null;
            if (paneItem != null)
                paneItem.Delete();

            ToolboxService toolboxService = this.UtahToolboxService;
            if (toolboxService != null)
                toolboxService.RefreshActivePane();
        }

        /// <summary>
        /// Shows the toolbox configuration dialog.
        /// </summary>
        private void OnCommand_ConfigureToolbox(bool dumpControls)
        {
            // Any failure while building or showing the dialog is shown to the user, and the
            // selection is still reset afterwards.
            try
            {
                IToolboxDataItemCreator itemCreator = this.ActualIToolboxDataItemCreator;
                if (itemCreator != null)
                {
                    ToolboxConfigDialog configDialog = new ToolboxConfigDialog(itemCreator, dumpControls);
                    configDialog.ShowInTaskbar = false;
                    configDialog.ShowDialog();
                    // The dialog is disposed only when ShowDialog returns normally; an exception
                    // skips the Dispose.
                    configDialog.Dispose();
                }
            }
            catch(Exception e)
            {
                IUIErrorService errorService = serviceContainer != null ? serviceContainer.GetService(typeof(IUIErrorService)) as IUIErrorService : null;
                if (errorService != null)
                    errorService.DisplayErrorMessage(this, MessageBoxButtons.OK, UIErrorServiceLevel.Error, this.pane.DisplayName, e.Message);
            }

            // The selection is cleared after the dialog closes because the set of items may have
            // changed.
            this.pane.ActiveItem = null;
        }
    }
    #endregion // List Pane Control
}
