/*
 * Hosts a vertical stack of collapsible pane containers, one for each toolbox pane the toolbox
 * service provides. At most one container is "decollapsed", meaning expanded, and its own toolbar
 * is shown above the stack. Setting Context subscribes to the toolbox service and builds the
 * containers through GetPanesFromService; later service events add, remove or refresh containers,
 * or switch the expanded one. Commands arriving through ICommandTarget are filtered by prefix and
 * routed either to the expanded container's content control or, when they carry a generated
 * "LibPCnnn." toolbar prefix, through PCM_RouteToolbarCommand. The bar manager exists only after
 * the window handle is created, so only containers added after that get toolbars, and
 * RecalcPanesSizes computes the header, pane and footer regions that OnPaint fills.
 */
#define NEWCNTRL_CREATION
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Library;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls;
using DevExpress.XtraBars;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Utah library Toolbox control
    /// </summary>
	[DesignerCategory("None")]
	public sealed class ToolboxCtrl : ContainerControl, ICommandTarget, IPaneContainerManager
	{
		#region definition

		/// <summary>
		/// Supplies the resource manager and receives relocation and toolbox-state refresh calls;
		/// it stays null when the parameterless constructor is used.
		/// </summary>
		private LibrarySnapIn snapin;
		/// <summary>
		/// Obtained from the context in the Context setter, which also subscribes
		/// OnUtahToolboxServiceEvent to its Events.
		/// </summary>
		private ToolboxService	ToolboxService;
		private LibraryService LibraryService;
		private IContext				_context;
		/// <summary>
		/// Forced to true whenever the configuration service reports that only big symbols are
		/// supported, both in the Context setter and in EnableBigIcons.
		/// </summary>
		private bool						_bigIcons;
		/// <summary>
		/// The single expanded container, or null when there is none; its Key selects the visible
		/// toolbar, the image list and the target of routed commands.
		/// </summary>
		private IPaneContainerCtrl _decollapsePaneContainer;
		/// <summary>
		/// A first element of "*" makes GetPanesFromService take every pane; otherwise the entries
		/// are pane names to show, matched case-insensitively by PaneAllowed.
		/// </summary>
		private string[]						displayPanes = new string[] { "*" };
		private bool						_showText = true;
		/// <summary>
		/// Both rectangles are computed by RecalcPanesSizes and only read by OnPaint; the header is
		/// the 23-pixel toolbar band above the panes.
		/// </summary>
		private Rectangle rectHeader = new Rectangle(0, 0, 0, 0);
		private Rectangle rectFooter	= new Rectangle(0, 0, 0, 0);
		private IResourceManager utahResourceManager;

		/// <summary>
		/// Kept sorted with PaneContainerCtrlComparer after every add, so list order is sort order,
		/// not insertion order; the layout places the last element at the top.
		/// </summary>
		private ArrayList _PCM_paneContainers = new ArrayList(6);
		/// <summary>
		/// Maps a pane key to its ToolBarX; filled by PCM_ToolbarCreateDefault and emptied by
		/// PCM_ToolbarRemove.
		/// </summary>
		private HybridDictionary _toolbars						= new HybridDictionary(6);
		private ArrayList _toolbarDefaultItems				= new ArrayList(12);

		/// <summary>
		/// Created lazily in OnHandleCreatedCreateManager; while it is null, no toolbars are
		/// created or removed.
		/// </summary>
		private WinCCBarManager barManager = null;
		private bool disposed = false;
		/// <summary>
		/// Maps a pane key to the ImageList that RecalcPanesSizes hands to the bar manager when
		/// that pane is expanded.
		/// </summary>
		private HybridDictionary _imageList = new HybridDictionary(6);
		/// <summary>
		/// Maps a generated command prefix such as "LibPC001." back to its pane key, so a toolbar
		/// command can be matched to the expanded pane.
		/// </summary>
		private StringDictionary _toolbarCommandPrefixes = new StringDictionary();
		private const string _commandPrefix = "LibPC";
		/// <summary>
		/// Length of "LibPC" plus three digits plus ".", that is 5 + 3 + 1 = 9, used to split a
		/// toolbar command ID into prefix and local command.
		/// </summary>
		private const int _commandPrefixTotalLength = 9;
		private string internalName = string.Empty;

		/// <summary>
		/// Stored in every toolbar item's Tag; PCM_RouteToolbarCommand ignores items whose tag
		/// differs from this frame's flag.
		/// </summary>
		private bool _isLibraryFrame = false;
		System.ComponentModel.Design.IServiceContainer serviceContainer;
        /// <summary>
        /// The Pointer and Stamping items always occupy the first two toolbar slots; custom items
        /// and their image indices are placed after them.
        /// </summary>
        private const int defaultItemCount = 2;

		/// <summary>
		/// The snap-in
		/// </summary>
		public LibrarySnapIn	SnapIn
		{
			get
			{
				return snapin;
			}
		}

		/// <summary>
		/// Read when Context is assigned and by PaneAllowed on later inserts, so a change affects
		/// only containers created afterwards.
		/// </summary>
		internal string[]		DisplayPanes
		{
			get { return displayPanes;}
			set { displayPanes = value; }
		}

		public IContext		Context
		{
			get { return _context;}
			set 
			{ 
				// The old services are released before the new context is inspected, so a null
				// context leaves the control without services.
				_context = value; 

				if(ToolboxService != null) 
				{
					// Unsubscribing before dropping the reference prevents a second handler from
					// being attached when Context is reassigned.
					ToolboxService.Events -= new ToolboxServiceEventHandler(OnUtahToolboxServiceEvent);
					ToolboxService = null;
				}

				if(LibraryService != null)
				{
					LibraryService = null;
				}

				if (_context != null)
				{
					ToolboxService = _context.GetService(typeof(IToolboxService)) as ToolboxService;
					ToolboxService.Events += new ToolboxServiceEventHandler(OnUtahToolboxServiceEvent);

					LibraryService = _context.GetService(typeof(ILibraryService)) as LibraryService;
				
					IConfiguration configService = _context.GetService(typeof(IConfiguration)) as IConfiguration;
					// This only raises _bigIcons; it never resets a previous true value to false.
					if(configService != null && configService.IsFeatureSupported(Feature.OnlyBigSymbols))
					{
						_bigIcons = true;
					}
					// Adds a container for each allowed pane; containers that already exist are
					// not removed here.
					GetPanesFromService();
				}
			}
		}


		/// <summary>
		/// Gets the key of the active pane.
		/// </summary>
		public string		ActivePane
		{
			get
			{
				if (_decollapsePaneContainer != null)
				{
					return _decollapsePaneContainer.Key;
				}
				else
				{
					return string.Empty;
				}
			}
			// The key is looked up case-insensitively; an unknown key clears the service's
			// selected category and leaves no active container, without relayout or repaint.
			set
			{
				IPaneContainerCtrl newActivePane = PCM_FindPaneContainer(value, false);
				if (newActivePane == null)
				{
					if(ToolboxService != null)
					{
						ToolboxService.SelectedCategory = string.Empty;
					}
				}
				else
				{
					if (ToolboxService != null)
					{
						ToolboxService.SelectedCategory = newActivePane.Key;
					}
				}
				_decollapsePaneContainer = newActivePane;
			}
		}
	
	

		public string InternalName
		{
			get
			{
				return internalName;
			}
		}

		#endregion





		/// <summary>
		/// ctor
		/// </summary>
		public ToolboxCtrl(LibrarySnapIn snapin, IServiceContainer sc)
		{
			serviceContainer = sc;
			InitToolboxCtrl(snapin);
		}

		/// <summary>
		/// ctor
		/// </summary>
		public ToolboxCtrl(LibrarySnapIn snapin, IServiceContainer sc, string internalName)
		{
			this.internalName = internalName;
			// Exact, case-sensitive comparison; any other name makes this control act as the
			// toolbox frame.
			if (internalName == "LibraryFrame")
			{
				_isLibraryFrame = true;
			}
			serviceContainer = sc;

			InitToolboxCtrl(snapin);
		}


		/// <summary>
		/// ctor
		/// </summary>
		public ToolboxCtrl()
		{
			InitToolboxCtrl(null);
		}


		void InitToolboxCtrl(LibrarySnapIn snapin)
		{
			this.BackColor = SystemColors.Control;

			this.snapin = snapin;

			this.utahResourceManager = (this.snapin != null) ? this.snapin.UtahResourceManager : null;



			#region init relIsHormalSize and invalidate
			this.Name = "ToolboxCtrl";
			// Double buffering with all painting in WM_PAINT, together with the empty
			// OnPaintBackground, lets OnPaint draw the whole surface itself.
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			AllowDrop = false;
			#endregion

			#region Culture-Change-Event cool down
			if(utahResourceManager != null)
			{
				IEventManager eventMgr = utahResourceManager.Context.GetService(typeof(IEventManager)) as IEventManager;
				if (eventMgr != null)
				{
					// Subscribes through the event manager with the Cool promote flag; Dispose
					// removes the same handler from the same event.
					eventMgr.GetEvent("CultureChanged", true, EventPromoteFlags.Cool).Targets += new HmiObjectEventHandler(OnCultureChanged);
				}
			}
			#endregion
			// Toolbars need the bar manager, and it is created only once a window handle exists.
			this.HandleCreated += new EventHandler(OnHandleCreatedCreateManager);
		}

		protected override void Dispose( bool disposing )
		{
			// The disposed flag makes repeated calls skip the cleanup, while base.Dispose is still
			// called every time.
			if (!disposed)
			{
				if (disposing) 
				{
					// Containers are removed while barManager still exists, because
					// PCM_ToolbarRemove returns early without a bar manager and would leave
					// toolbars and image lists behind.
					PCM_RemoveAllPaneContainers();

					if (utahResourceManager != null)
					{
        		IEventManager eventMgr = utahResourceManager.Context.GetService(typeof(IEventManager)) as IEventManager;
        		if (eventMgr != null)
        		{
        			eventMgr.GetEvent("CultureChanged", true, EventPromoteFlags.Cool).Targets -= new HmiObjectEventHandler(OnCultureChanged);
        		}
					}

					if (barManager != null)
					{
						barManager.Dispose();
						barManager = null;
					}

					// Assigning null runs the Context setter, which unsubscribes from the toolbox
					// service events.
					this.Context = null;
				}
				disposed = true;
				GC.SuppressFinalize(this);
			}
			base.Dispose( disposing );
		}


		#region ICommandTarget Members
		bool ICommandTarget.OnCommand(object sender, CommandArgs commandArgs)
		{
			// A hidden control declines every command so that other command targets can handle it.
			if (!Visible)
				return false;

		  return PCM_RouteCommand(sender, commandArgs);
		}
		#endregion


		/// <summary>
		/// Flips the service's stamping flag and mirrors the new state into the button's check
		/// mark, so button and service stay in step.
		/// </summary>
		private void PCM_OnCommandStamping(MenuItemX menuItem)
		{
        if (ToolboxService.Stamping == true)
        {
           ToolboxService.Stamping = false;
           menuItem.Checked = false;
        }
        else
        {
           ToolboxService.Stamping = true;
           menuItem.Checked = true;
        }
		}
        

		/// <summary>
		/// When the service already has this pane selected, it fires a selection change with a null
		/// item; otherwise it first switches the service to this pane's category.
		/// </summary>
		private void PCM_OnCommandPointer()
		{
			if ((_decollapsePaneContainer != null) &&
				(ToolboxService != null))
			{
				if (ToolboxService.SelectedCategory == _decollapsePaneContainer.Key)
				{
					ToolboxService.FireSelectedItemChanged(null);
				}
				else
				{
					ToolboxService.SelectedCategory = _decollapsePaneContainer.Key;
				}
			}
        
		}

		/// <summary>
		/// Receives the local command with the pane prefix already stripped; for the two default
		/// buttons the UI update only makes them visible.
		/// </summary>
		bool PCM_ToolbarCommandDefaultHandling(MenuItemX menuItem, string commandID)
		{
		  bool retIsHandled = false;

		  switch (commandID)
		  {
			case "LibCMD.Toolbar.Pointer.UpdateCommandUI":
			case "LibCMD.Toolbar.Stamping.UpdateCommandUI":
        menuItem.Visible = true;
				retIsHandled = true;
				break;

        case "LibCMD.Toolbar.Pointer":
          PCM_OnCommandPointer();
          retIsHandled = true;
          break;

        case "LibCMD.Toolbar.Stamping":
          PCM_OnCommandStamping(menuItem);
          retIsHandled = true;
          break;
			}
		  return retIsHandled;
		}

		

	/// <summary>
	/// Returns true for commands that belong to a pane other than the expanded one, which claims
	/// them without acting so that no other handler runs them.
	/// </summary>
	private bool PCM_RouteToolbarCommand(MenuItemX menuItem, string commandID, bool isUpdateUICommand)
    {
	    bool routIsHandled = false;

		  bool tagValue = false;
		  if((menuItem != null) && (menuItem.Tag != null))
		  {
			  // Tag holds the frame flag assigned when the item was created, so the cast expects a
			  // bool.
			  tagValue = (bool)menuItem.Tag;
		  }
		  // An item created by the other frame type is declined here, so each frame acts only on
		  // its own buttons.
		  if ((_isLibraryFrame && (tagValue == false)) ||
			(!_isLibraryFrame && (tagValue == true)))
		  {
			  return false;
		  }
          // For example, "LibPC001.LibCMD.Toolbar.Pointer" splits into prefix "LibPC001." and
          // local command "LibCMD.Toolbar.Pointer".
          string localCommand = commandID.Substring(_commandPrefixTotalLength);
          string commandPrefix = commandID.Substring(0, _commandPrefixTotalLength);

        if (_decollapsePaneContainer != null)
        {
          string activeKey = _decollapsePaneContainer.Key;
          string paneForPrefix =  _toolbarCommandPrefixes[commandPrefix];
          // The prefix is mapped back to its pane key; only the expanded pane's toolbar commands
          // reach the content control.
          if (activeKey == paneForPrefix)
          {
             IContentControlToolbar toolbarControl = _decollapsePaneContainer.GetContentCtrl() as IContentControlToolbar;
             if (toolbarControl != null)
             {
                if (isUpdateUICommand)
                {
                   routIsHandled = toolbarControl.HandleToolbarUpdateUICommand(menuItem,localCommand);
                }
                else
                {
                   routIsHandled = toolbarControl.HandleToolbarCommand(menuItem, localCommand);

                   // For tooltip updates, the tooltip handler's result replaces the result of the
                   // command handler.
                   if (commandID.LastIndexOf("UpdateToolTip") > 0)
                   {
                      routIsHandled = toolbarControl.HandleTooltipUpdateUICommand(menuItem, localCommand);
                   }

                }
             }
             else
             {
                IContentControlDefaultToolbar toolbarDefaultControl = _decollapsePaneContainer.GetContentCtrl() as IContentControlDefaultToolbar;
                if (toolbarDefaultControl != null)
                {
                   if (isUpdateUICommand)
                   {
                      routIsHandled = toolbarDefaultControl.HandleDefaultToolbarUpdateUICommand(menuItem,localCommand);
                   }
                   else
                   {
                      routIsHandled = toolbarDefaultControl.HandleDefaultToolbarCommand(menuItem, localCommand);
                   }
                }
             }
          // The Pointer and Stamping defaults are tried only when the content control did not
          // handle the command.
          if (!routIsHandled)
          {
             routIsHandled = PCM_ToolbarCommandDefaultHandling(menuItem,localCommand);
          }
          return routIsHandled;
          }
          else
          {
             return true;
          }
         }
         else
         {
            return true;
         }

		}

		bool PCM_RouteCommand(object sender, CommandArgs commandArgs)
		{
			// Without an expanded container there is nowhere to route a command, so everything is
			// declined.
			if (_decollapsePaneContainer == null)
					return false;

			string commandID = commandArgs.CommandID;

			// Only Library commands or own frame commands (LibPCxxx.) or the general edit commands
            bool cmdIsLibCmd = commandID.StartsWith("LibCMD") || commandID.StartsWith(_commandPrefix) || commandID.StartsWith("Edit");
			if (cmdIsLibCmd == false) 
					return false;

			// A match at index 0 counts as "not found" here, so the marker must follow some other
			// text.
			bool isUpdateUICommand = commandID.LastIndexOf("UpdateCommandUI") > 0;
			bool isTooltipCommand = (commandArgs.CommandExt == ".UpdateToolTip");
			bool retIsHandled = false;

        // Prefixed toolbar commands take their own path; Library and Edit commands go to the
        // content control.
        if (commandID.StartsWith(_commandPrefix))
        {
           retIsHandled = PCM_RouteToolbarCommand(sender as MenuItemX, commandID,isUpdateUICommand);
        }
        else
        {
		      IContentControl contentCtrl = _decollapsePaneContainer.GetContentCtrl();
		      if (contentCtrl == null)
			      return retIsHandled;

           // A tooltip command that is not a UI update is handled by neither branch, so it is
           // reported as not handled.
           if (isUpdateUICommand)
           {
			      retIsHandled = contentCtrl.HandleUpdateUICommand(sender, commandArgs);
           }
           else if (!isTooltipCommand)
           {
			      retIsHandled = contentCtrl.HandleCommand(sender, commandArgs);
           }
        }
		return retIsHandled;
		}

		#region IPaneContainerManager Members

		/// <summary>
		/// Activation only changes the active pane key when the pane name differs, then repaints
		/// children synchronously through Invalidate(true) and Update.
		/// </summary>
		void IPaneContainerManager.Activate(IPaneContainerCtrl paneContainerCtrl)
		{
			if (paneContainerCtrl == null)
			{
				return;
			}
			IContentControl contentCtrl = paneContainerCtrl.GetContentCtrl();
			if ( contentCtrl != null)
			{
				Pane stdPane = contentCtrl.GetPane() as Pane;
				if (stdPane != null && stdPane.Name != ActivePane)
				{
					ActivePane = stdPane.Name; //Update the toolbar pane, or the images will be wrong painted.
				}
				Invalidate(true);
				Update();
			}
		}

		/// <summary>
		/// With createOne true, a new prefix is always generated: counting starts at the current
		/// number of toolbars and goes up to the first unused value. For example, with two toolbars
		/// and "LibPC002." free, that prefix is returned. The "000" format keeps the 9-character
		/// length only for counts up to 999.
		/// </summary>
		private string PCM_ToolbarGetPrefix(string commandPrefix, bool createOne)
		{
            if (createOne || _toolbarCommandPrefixes.ContainsKey(commandPrefix))
            {
               int countDig = _toolbars.Count;
               do
               {
                  StringBuilder sb = new StringBuilder(_commandPrefixTotalLength);
                  sb.Append(_commandPrefix);
                  sb.Append(countDig.ToString("000", CultureInfo.InvariantCulture));
                  sb.Append(".");
                  commandPrefix = sb.ToString();
                  countDig++;
               } while (_toolbarCommandPrefixes.ContainsKey(commandPrefix) == true);
            }
			return commandPrefix;
		}


      string IPaneContainerManager.FrameID
      {
         get
         {
			if (_isLibraryFrame)
			{
				return "LibraryFrame";
			}
			else
			{
				return "ToolboxFrame";
			}
         }
      }


		/// <summary>
		/// The configuration override is applied after the caller's value, so a big-symbols-only
		/// setup stays big.
		/// </summary>
		void IPaneContainerManager.EnableBigIcons(bool newValue)
		{
			_bigIcons = newValue;

			if (_context != null)
			{
				IConfiguration configService = _context.GetService(typeof(IConfiguration)) as IConfiguration;
				if(configService != null && configService.IsFeatureSupported(Feature.OnlyBigSymbols))
				{
					_bigIcons = true;
				}
			}
			// Small icons always show text, so turning big icons off also switches text on for
			// this control and for every container.
			if (_bigIcons == false)
				_showText = true;

			IPaneContainerCtrl paneContainerCtrl = null;
			for (int i = 0; i < _PCM_paneContainers.Count; ++i)
			{
				paneContainerCtrl = _PCM_paneContainers[i] as IPaneContainerCtrl;
				if (paneContainerCtrl != null)
				{
					paneContainerCtrl.EnableBigIcons(_bigIcons);
					if (_bigIcons == false)
					{
						paneContainerCtrl.EnableShowText(true);
					}
				}
			}
			// Icon size changes header heights, so the stack is laid out again.
			RecalcPanesSizes();
		}

		void IPaneContainerManager.EnableShowText(bool newValue)
		{
			_showText = newValue;

			// Hiding text with small icons is not allowed; this path turns text back on through
			// EnableBigIcons(false).
			if (!_showText && !_bigIcons)
			{
				((IPaneContainerManager)this).EnableBigIcons(false);
				return;
			}

			// Reached only with big icons or with text on, so every container receives the same
			// setting.
			IPaneContainerCtrl paneContainerCtrl = null;
			for (int i = 0; i < _PCM_paneContainers.Count; ++i)
			{
				paneContainerCtrl = _PCM_paneContainers[i] as IPaneContainerCtrl;
				if (paneContainerCtrl != null)
				{
					paneContainerCtrl.EnableShowText(_showText);
				}
			}
		}


		int IPaneContainerManager.NumberOfPaneContainer
		{
			get
			{
				return _PCM_paneContainers.Count;
			}
		}

        #region Add and Remove Pane- or Contentcontrol

        /// <summary>
        /// The content control may be null when the service has no pane for the key; a container is
        /// created and added all the same.
        /// </summary>
        IContentControl IPaneContainerManager.AddContentControl(string key)
        {
		        IContentControl newContentCtrl = PCM_ContentControlFactory(key);

        PaneContainerCtrl paneContainerCtrl = new PaneContainerCtrl(newContentCtrl, serviceContainer);
        // Setting Parent adds the container to this control's Controls collection, which
        // PCM_RemovePaneContainer later removes it from.
        paneContainerCtrl.Parent = this;

        // generate commandprefix aus key
              string cmdPrefixString = PCM_ToolbarGetPrefix(key, true);

              // An empty key registers no prefix, so no toolbar command can be routed to that
              // container.
              if (key.Length > 0)
              {
                  _toolbarCommandPrefixes.Add(cmdPrefixString, key);
                  ((IContentControlBase)paneContainerCtrl).CommandPrefix = cmdPrefixString;
              }

              _PCM_paneContainers.Add(paneContainerCtrl);
              // Re-sorting after each add keeps the list order that the layout and
              // PCM_GetFirstPaneContainer depend on.
              _PCM_paneContainers.Sort(new PaneContainerCtrlComparer(true));

              PCM_ToolbarCreate(paneContainerCtrl);

		        // The first container added becomes the expanded one until something else is
		        // activated.
		        if (_decollapsePaneContainer == null)
		        {
			        _decollapsePaneContainer = paneContainerCtrl;
			        _decollapsePaneContainer.DeCollapsed = true;
		        }

            RecalcPanesSizes();
            Invalidate();
            return newContentCtrl;
        }

		/// <summary>
		/// The pane object is not used directly: the factory fetches the pane from the service
		/// again by its key.
		/// </summary>
		IContentControl IPaneContainerManager.AddContentControl(IPane pane)
		{
			return ((IPaneContainerManager)this).AddContentControl(pane.Key);
		}


		/// <summary>
		/// Returns false when no container has the key; when the removed container was expanded,
		/// the first visible remaining container takes its place.
		/// </summary>
		bool IPaneContainerManager.RemoveContentControl(string key)
		{
			bool retIsOk = false;
			IPaneContainerCtrl paneContainerCtrl = PCM_FindPaneContainer(key, false);
			if (paneContainerCtrl != null)
			{
				bool paneContainerIsActive = (_decollapsePaneContainer == paneContainerCtrl);
				if (paneContainerIsActive)
				{
					// The pointer is cleared before removal so the disposed container is never
					// left as the expanded one.
					_decollapsePaneContainer = null;
				}
				PCM_RemovePaneContainer(paneContainerCtrl);
				if (paneContainerIsActive)
				{
					PCM_AssignNewDeCollapsePaneContainer();
				}
				retIsOk = true;
			}
			return retIsOk;
		}


		private void PCM_RemovePaneContainer(string key)
		{
			PCM_RemovePaneContainer(PCM_FindPaneContainer(key, false));
		}


		/// <summary>
		/// The toolbar is removed first, while the container's Key and CommandPrefix are still
		/// readable; then the container leaves the list and the Controls collection and is
		/// disposed. This path does not pick a new expanded container.
		/// </summary>
		private void PCM_RemovePaneContainer(IPaneContainerCtrl paneContainerControl)
		{
			if (paneContainerControl != null)
			{
				PCM_ToolbarRemove(paneContainerControl);
				_PCM_paneContainers.Remove(paneContainerControl);
				Controls.Remove(paneContainerControl as Control);
				paneContainerControl.Dispose();
			}
		}
				#endregion

		IContentControl IPaneContainerManager.GetContentControl(string key)
		{
			IPaneContainerCtrl paneContainerCtrl = PCM_FindPaneContainer(key, false);
			if (paneContainerCtrl != null)
			{
				return paneContainerCtrl.GetContentCtrl();
			}
			return null;
		}

		IPaneContainerCtrl IPaneContainerManager.GetPaneContainerControl(string key)
		{
			return PCM_FindPaneContainer(key, false);
		}

		/// <summary>
		/// BeginInvoke posts the move to the message loop, so it runs after the current call
		/// returns; a window handle is therefore needed.
		/// </summary>
		void IPaneContainerManager.RelocatePaneContainer(string key, string frame)
		{
			RelocateDelegate relocate = new RelocateDelegate(PCM_RelocatePaneContainer);
			BeginInvoke(relocate, new object[]{key, frame});
		}


		/// <summary>
		/// Moves the named container from this frame, identified by internalName, to the target
		/// frame through the snap-in.
		/// </summary>
		private void PCM_RelocatePaneContainer(string paneContainerToRelocate, string targetFrame)
		{
			snapin.PaneContainerMove(paneContainerToRelocate, internalName, targetFrame);
		}
		#endregion

		private delegate void RelocateDelegate(string paneContainterName, string targetFrame);



		/// <summary>
		/// Get all panes from the library service
		/// and add a new panecontainer for each pane.
		/// </summary>
		private void GetPanesFromService()
		{
			// Without a toolbox service there are no panes to show; a null filter also shows
			// nothing.
			if (this.ToolboxService == null)
				return;

			if (displayPanes ==  null)
				return;


			// Only the first element is checked for "*"; names that follow it are ignored in that
			// case.
			if(displayPanes[0] == "*") 
			{
				foreach(Pane pane in ToolboxService.Panes)
				{
					((IPaneContainerManager)this).AddContentControl(pane);
				}
			}
			else 
			{
				foreach(string name in displayPanes)
				{
					Pane pane = ToolboxService.GetPane(name, true);
					if (pane != null)
					{
						((IPaneContainerManager)this).AddContentControl(pane);
					}
				}
			}		
		}	

		/// <summary>
		/// Compares names case-insensitively; a "*" anywhere in the list allows every pane.
		/// </summary>
		private bool PaneAllowed(string name)
		{
			foreach(string configPaneName in displayPanes) 
			{
				if(configPaneName == "*")  
				{
					return true;
				}
				if (String.Compare(configPaneName, name, true) == 0)
				{
					return true;
				}
			}		
			return false;
		}


		/// <summary>
		/// The flags are stored as "True"/"False" from bool.ToString, which Convert.ToBoolean in
		/// PCM_SetFrameSettings reads back.
		/// </summary>
		internal FrameSetting PCM_GetFrameSettings(bool visible)
		{
			NameValueCollection settings = new NameValueCollection(2);
			settings.Add("BigIcons", _bigIcons.ToString());
			settings.Add("ShowText", _showText.ToString());

			FrameSetting frameSetting = new FrameSetting(internalName, visible, settings);

			return frameSetting;
		}

		/// <summary>
		/// A missing key counts as true. A malformed value stops parsing: if BigIcons is malformed,
		/// both flags stay true; if only ShowText is, the parsed BigIcons value is kept.
		/// </summary>
		internal void PCM_SetFrameSettings(FrameSetting frameSettings)
		{
			if (frameSettings == null)
			{
				return;
			}
			
			NameValueCollection valueCollection = frameSettings.Settings;
			if (valueCollection == null)
			{
				return;
			}
			
			string bigIcons = valueCollection["BigIcons"];
			string showText = valueCollection["ShowText"];
			bool	isBigIcons = true;
			bool	isShowText = true;

			try
			{
				if (bigIcons == null)
				{
					isBigIcons = true;
				}
				else
				{
					isBigIcons = Convert.ToBoolean(bigIcons);
				}
				if (showText == null)
				{
					isShowText = true;
				}
				else
				{
					isShowText = Convert.ToBoolean(showText);
				}
			}
			catch(FormatException)//Ignore FormatExceptions
			{
			}

			((IPaneContainerManager)this).EnableBigIcons(isBigIcons);
			((IPaneContainerManager)this).EnableShowText(isShowText);
		}


		/// <summary>
		/// Each container's PaneSettings are stored under its content control key; containers
		/// without settings are skipped.
		/// </summary>
		internal void PCM_GetSettings(UISettingsEx uiSettingsEx)
		{
			int count = _PCM_paneContainers.Count;
			if (count > 0)
			{
				IPaneContainerCtrl paneContainerCtrl = null;
				IPaneSettings contentControlSettings = null;
				for (int i = 0; i < count; ++i)
				{
					paneContainerCtrl = _PCM_paneContainers[i] as IPaneContainerCtrl;
					if(paneContainerCtrl != null)
					{
						contentControlSettings = paneContainerCtrl.ContentControl.PaneSettings;
						if (contentControlSettings != null)
						{
							uiSettingsEx.SetContentControlSettings(paneContainerCtrl.ContentControl.Key, contentControlSettings);
						}
					}
				}
			}
		}

		// restore panels
		internal void PCM_SetSettings(UISettingsEx uiSettingsEx)
		{
			int count = _PCM_paneContainers.Count;
			if (count > 0)
			{
				IPaneContainerCtrl paneContainerCtrl = null;
				IPaneSettings contentControlSettings = null;

				for (int i = 0; i < count; ++i)
				{
					paneContainerCtrl = _PCM_paneContainers[i] as IPaneContainerCtrl;
					if (paneContainerCtrl != null)
					{
						contentControlSettings = uiSettingsEx.GetContentControlSettings(paneContainerCtrl.ContentControl.Key);
						if (contentControlSettings != null)
						{
							paneContainerCtrl.ContentControl.PaneSettings = contentControlSettings;
						}
					}
				}
			}
		}

        /// <summary>
        /// Looks the key up in the toolbox service and delegates to the pane overload, which
        /// returns null when no pane is found.
        /// </summary>
        private IContentControl PCM_ContentControlFactory(string key)
        {
          Pane inPane = ToolboxService.GetPane(key, false);
          return PCM_ContentControlFactory(inPane);
        }

		private IContentControl PCM_ContentControlFactory(Pane inPane)
		{
			if (inPane == null)
			{
				return null;
			}
			PaneCtrl paneCtrl;
			// A library pane gets the library service injected before its control is created.
			if (inPane is LibraryPane)
			{
        LibraryPane tmp = inPane as LibraryPane;
        tmp.LibraryService = this.LibraryService;
        paneCtrl = new LibraryPaneCtrl(inPane as LibraryPane, utahResourceManager, serviceContainer);
			}
			else if (inPane.name.Equals(ToolboxConstants.MyControlsPaneName))
			{
				paneCtrl = new MyControlsPaneCtrl(inPane, utahResourceManager, serviceContainer);
			}
			else if (inPane.name.Equals(ToolboxConstants.ImageFileBrowserPaneName))
			{
				// The image file browser is returned directly as the content control and is not
				// built as a PaneCtrl.
				return new ImageFileBrowser(inPane);
			}
			else 
			{
				paneCtrl = new PaneCtrl(inPane, utahResourceManager, serviceContainer);
			}
			return paneCtrl;
		}

		/// <summary>
		/// With returnDecollapsed true and an empty or null key, the expanded container is
		/// returned; otherwise the first container whose key matches case-insensitively under the
		/// invariant culture, or null.
		/// </summary>
		private IPaneContainerCtrl PCM_FindPaneContainer(string key, bool returnDecollapsed)
		{
			if (returnDecollapsed)
			{
				if (key == null || key.Length == 0)
				{
					return _decollapsePaneContainer;
				}
			}

			int count = _PCM_paneContainers.Count;

			IPaneContainerCtrl paneContainerCtrl = null;
			for (int i = 0; i < count; ++i)
			{
				paneContainerCtrl = _PCM_paneContainers[i] as IPaneContainerCtrl;
				if (paneContainerCtrl != null)
				{
					if (String.Compare(paneContainerCtrl.Key, key, true, CultureInfo.InvariantCulture) == 0)
					{
						return paneContainerCtrl;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Chooses the first visible container in sort order, or null when none is visible, marks
		/// it decollapsed and lays the stack out again.
		/// </summary>
		private void PCM_AssignNewDeCollapsePaneContainer()
		{
			_decollapsePaneContainer = PCM_GetFirstPaneContainer(true);
			if (_decollapsePaneContainer != null && _decollapsePaneContainer != null)
			{
				_decollapsePaneContainer.DeCollapsed = true;
			}
			RecalcPanesSizes();
		}


		/// <summary>
		/// Returns the first container in list order, or with paneMustBeVisible the first visible
		/// one; null when none qualifies.
		/// </summary>
		private IPaneContainerCtrl PCM_GetFirstPaneContainer(bool paneMustBeVisible)
		{
			int count = _PCM_paneContainers.Count;

			IPaneContainerCtrl paneContainerCtrl = null;
			for (int i = 0; i < count; ++i)
			{
				paneContainerCtrl = _PCM_paneContainers[i] as IPaneContainerCtrl;
				if (paneContainerCtrl != null)
				{
					if (paneMustBeVisible)
					{
						if (paneContainerCtrl.IsPaneVisible)
						{
							return paneContainerCtrl;
						}
					}
					else
					{
						return paneContainerCtrl;
					}
				}
			} 
			return null;
		}


		private void PCM_RemoveAllPaneContainers()
		{
			// The loop runs over a copy because each removal changes the original list.
			ArrayList	cloned = _PCM_paneContainers.Clone() as ArrayList;

			for (int i = 0; i < cloned.Count; ++i)
			{
				PCM_RemovePaneContainer( cloned[i] as IPaneContainerCtrl);
			}
			cloned.Clear();
		}


			/// <summary>
			/// The visible panes must not exceed half of the toolboxCtrl minus the toolbar height (and a little bit more).
			/// </summary>
		private int Calc_PanesHeight(int visiblePanesCount)
		{
			// The stack needs one header per visible pane, minus 1, plus the expanded pane's
			// maximum height, clamped to the client height minus 2 and minus the header. For
			// example, in a 200-pixel client with the 23-pixel header, the result is at most 175.
			int nPanesClientHeight = PaneCtrl.PaneHeaderHeight * visiblePanesCount - 1;
			if (_decollapsePaneContainer != null)
			{
				nPanesClientHeight += _decollapsePaneContainer.MaxPaneHeight;
			}

			int nUsablePaneClientHeight = ClientSize.Height - 2 - rectHeader.Height;
				
			if (nUsablePaneClientHeight < 0)
			{
				nUsablePaneClientHeight = 0;
			}
				
			if (nPanesClientHeight > nUsablePaneClientHeight)
			{
				nPanesClientHeight = nUsablePaneClientHeight;
			}

			return nPanesClientHeight;
		}

		private int Calc_ActivePaneHeight(int nPanesClientHeight, int visiblePanesCount)
		{
				// Whatever remains after the headers goes to the expanded pane; when it is below
				// the minimum content size plus 2, it is raised to that value while a pane is
				// expanded, and otherwise clamped at 0.
				int nActivePaneClientHeight = nPanesClientHeight - PaneCtrl.PaneHeaderHeight * visiblePanesCount - 1;
				if (nActivePaneClientHeight < 2 +PaneCtrl.PaneContentMinimumSize && _decollapsePaneContainer != null)
				{
					nActivePaneClientHeight = 2 + PaneCtrl.PaneContentMinimumSize;
				}
				else if (nActivePaneClientHeight < 0)
				{
					nActivePaneClientHeight = 0;
				}
				return nActivePaneClientHeight;
		}


		private void Adapt_Footer(int nPanesClientHeight)
		{
			rectFooter.X = 1;
			rectFooter.Y = rectHeader.Height + nPanesClientHeight;
			rectFooter.Width = ClientSize.Width - 2;
			// The footer fills the space below the stack: client height minus 1, minus header,
			// minus stack. For example, a 200-pixel client with a 23-pixel header and a 150-pixel
			// stack gives a footer 26 high at y 173.
			rectFooter.Height = ClientSize.Height -3 - rectHeader.Height - nPanesClientHeight + 2;
		}


		/// <summary>
		/// Counts containers whose pane is visible; hidden panes take no header space.
		/// </summary>
		private int VisiblePanesCount
		{
			get
			{
				int visiblePanesCount = 0;
                IPaneContainerCtrl paneContainerCtrl = null;
				for (int i = 0; i < _PCM_paneContainers.Count; ++i)
				{
					paneContainerCtrl = _PCM_paneContainers[i] as IPaneContainerCtrl;
					if (paneContainerCtrl != null && paneContainerCtrl.IsPaneVisible)
					{
						++visiblePanesCount;
					}
				} 
				return visiblePanesCount;
			}
		}


		private void RecalcPanesSizes()
		{
			if (_PCM_paneContainers == null)
			{
				return;
			}

			// All bars except the expanded pane's toolbar are hidden, and the bar manager is
			// switched to that pane's image list so the button indices resolve correctly.
			ToolBarX checkActiveToolbar = ActiveToolbar;
			if (checkActiveToolbar != null)
			{
				int countBars = barManager.Bars.Count;
				for (int j = 0; j < countBars; ++j)
				{
					if (checkActiveToolbar != barManager.Bars[j])
					{
						barManager.Bars[j].Visible = false;
					}
				}
				checkActiveToolbar.Visible = true;

				barManager.Images = ActiveImageList;

				if (checkActiveToolbar.BarControl != null)
				{
					checkActiveToolbar.BarControl.Width = this.ClientSize.Width-2;
				}
			}

			int nPaneCount = _PCM_paneContainers.Count;
			int visiblePanesCount = VisiblePanesCount;
			int nActivePaneClientHeight = 0;

		// are there panes?
			if (visiblePanesCount > 0)
			{
				rectHeader.X = 1;
				rectHeader.Y = 1;
				rectHeader.Width = this.ClientSize.Width - 2;
				// The header is 23 pixels high only while at least one pane is visible; otherwise
				// both header and footer collapse to 0.
				rectHeader.Height = 23;

				rectFooter.Height = 0;

				int nPanesClientHeight = Calc_PanesHeight(visiblePanesCount);
				
				Adapt_Footer(nPanesClientHeight);
				
				// fit the active pane to work with the other panes
				nActivePaneClientHeight = Calc_ActivePaneHeight(nPanesClientHeight, visiblePanesCount);
			}
			else
			{
				rectHeader.Height = 0;
				rectFooter.Height = 0;
			}
		


			//
			// Resize all panes
			//
			SuspendLayout();
			int paneCount = nPaneCount;

			int hpos = rectHeader.Bottom;
			PaneContainerCtrl paneContainerCtrl = null;
			IPaneContainerCtrl ipc = null;
			int hSize = 0;

			// Walks the list from the end, so with sorted containers [A, B, C], C goes at the top,
			// then B, then A. Only visible containers advance hpos, so hidden ones take no space.
			for(--paneCount;paneCount >= 0; --paneCount) 
			{
				paneContainerCtrl = _PCM_paneContainers[paneCount] as PaneContainerCtrl;
				ipc = paneContainerCtrl;
				hSize = ClientSize.Width -2;
            
				if(_decollapsePaneContainer == ipc)
				{
						int nPanesClientHeight = Calc_PanesHeight(visiblePanesCount);
						
						Adapt_Footer(nPanesClientHeight);

            // fit the active pane to work with the other panes
            nActivePaneClientHeight = Calc_ActivePaneHeight(nPanesClientHeight, visiblePanesCount);

					// The expanded container gets its header plus the computed content height;
					// every other container gets just its header.
					paneContainerCtrl.Size = new Size(hSize, nActivePaneClientHeight + PaneCtrl.PaneHeaderHeight);
					ipc.Active = true;
				}
				else
				{
					paneContainerCtrl.Size = new Size(hSize, PaneCtrl.PaneHeaderHeight);
					 ipc.Active = false;
				}

				paneContainerCtrl.Top = hpos;

				if (ipc.IsPaneVisible)
				{
					hpos += paneContainerCtrl.Height;
					ipc.Visible = true;
					paneContainerCtrl.Show();
				}
				else
				{
					ipc.Visible = false;
					paneContainerCtrl.Hide();
				}
			}
			ResumeLayout(false);
		}
        
		/// <summary>
		/// Left empty on purpose: OnPaint fills the whole client area itself, and erasing the
		/// background first would only add flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}



		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
            
			Graphics g = e.Graphics;
			int count = _PCM_paneContainers.Count;
			bool noPaneVisible;

			using (Pen temPen = new Pen(ToolboxConstants.ToolboxForeColor))
			{
				using (SolidBrush fillBrush = new SolidBrush(ToolboxConstants.ToolboxBackColor))
				{
					// With no containers at all, the control shows only a filled area and a
					// border.
					if (count == 0)
					{
						g.FillRectangle(fillBrush, 0, 0, 
							this.ClientSize.Width - 1, 
							this.ClientSize.Height - 1);
						g.DrawRectangle(temPen, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
						return;	
					}
				}
				noPaneVisible = (VisiblePanesCount == 0);

				g.DrawRectangle(temPen, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
			}
			
			// The header band is drawn in a lighter variant of the header color; without a header,
			// the fill depends on whether any pane is visible.
			if (rectHeader.Height != 0)
			{
				using (SolidBrush bkBrush = new SolidBrush(ControlPaint.Light(ToolboxConstants.ToolboxHeader)))
				{
					g.FillRectangle(bkBrush, rectHeader.Left, rectHeader.Top, rectHeader.Width, rectHeader.Height);
				}
			}
			else if (noPaneVisible == false)
			{
				using (SolidBrush bkBrush = new SolidBrush(ToolboxConstants.ToolboxBackColor))
				{
					g.FillRectangle(bkBrush, 0, 0, this.ClientSize.Width - 1,  this.ClientSize.Height - 1);
				}
			}
			else
			{
				using (SolidBrush bkBrush = new SolidBrush(ToolboxConstants.PaneAreaFillColor))
				{
					g.FillRectangle(bkBrush, 0, 0, this.ClientSize.Width - 1,  this.ClientSize.Height - 1);
				}
			}
			if (rectFooter.Height != 0)
			{
				if (noPaneVisible == false)
				{
					using (SolidBrush bkBrush = new SolidBrush(ToolboxConstants.ToolboxFooter))
					{
						g.FillRectangle(bkBrush, rectFooter.Left, rectFooter.Top, rectFooter.Width, rectFooter.Height);
					}
				}
				else
				{
					using (SolidBrush bkBrush = new SolidBrush(ToolboxConstants.PaneAreaFillColor))
					{
						g.FillRectangle(bkBrush, rectFooter.Left, rectFooter.Top, rectFooter.Width, rectFooter.Height);
					}
				}
			}

			// When every pane is hidden, a centered message is drawn across the client area.
			if (noPaneVisible)
			{
				Font font = ToolboxConstants.PaneFont;
				StringFormat stringFormat = new StringFormat();
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;
				Rectangle  strRect = new System.Drawing.Rectangle(new Point(0, 0), ClientSize);
				using (SolidBrush brush = new SolidBrush(ToolboxConstants.PaneFontColor))
				{
					g.DrawString("Sorry. No tools available here.", font, brush, strRect, stringFormat);
				}
				stringFormat.Dispose();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Resizing changes the available height, so the stack and footer are computed again
			// before the repaint.
			RecalcPanesSizes();
			Invalidate();
		}

		
		private void OnUtahToolboxServiceEvent(object sender, ToolboxServiceEventArgs args)
		{
			// Each event refers to its pane by name, and that name is looked up case-insensitively
			// among the containers.
			switch (args.action)
			{
				case ToolboxServiceEvents.ActiveItemChanged:
					if (args.pane != null)
					{
						PCM_HandleActiveItemChanged( PCM_FindPaneContainer(args.pane.name, false) );
					}
					else
					{
						PCM_HandleActiveItemChanged( null );
					}
					break;


				case ToolboxServiceEvents.ActivePaneChanged:
					if (args.pane != null)
					{
						PCM_HandleActivePaneChanged( PCM_FindPaneContainer(args.pane.name, false) );
					}
					else
					{
						PCM_HandleActivePaneChanged( null );
					}
					// After the expanded pane changes, its content control updates the visibility
					// of its toolbar buttons.
					UpdateAllToolbarButtons();
					break;

				case ToolboxServiceEvents.ItemResolveData:
				{
					if (args.pane == null)
						break;

					IPaneContainerCtrl paneContainerCtrl = PCM_FindPaneContainer(args.pane.name, false);
					if (paneContainerCtrl == null)
						break;

          // The snap-in refreshes its toolbox state for this pane; then the layout is redone and
          // the container content refreshed.
          if (snapin != null)
          {
            snapin.RefreshToolboxState(paneContainerCtrl.GetPane(),false);
          }

         if(ToolboxService.ChangingCultureInProgress == true)
         {
            paneContainerCtrl.RefreshContent(false);
         }

          RecalcPanesSizes();
          paneContainerCtrl.RefreshContent(false);
				}
					break;

				case ToolboxServiceEvents.PaneItemsChanged:
                if (args.pane != null)
                {
                    IPaneContainerCtrl paneContainerCtrl = PCM_FindPaneContainer(args.pane.name, false);
                    if (paneContainerCtrl == null)
                    {
                        break;
                    }
                    else if (!this.ToolboxService.ChangingCultureInProgress && paneContainerCtrl.Active == false)
                    {
                        //We refresh only the decollapsed pane
                        break;
                    }


                    if (snapin != null)
                    {
                        snapin.RefreshToolboxState(paneContainerCtrl.GetPane(), false);
                    }

                    if (ToolboxService.ChangingCultureInProgress)
                    {
                        paneContainerCtrl.RefreshContent(false);
                    }
                }
                else
                {
                    // A change without a pane refreshes the whole toolbox state through the
                    // snap-in.
                    if (snapin != null)
                    {
                        snapin.RefreshToolboxState(null, true);
                    }
                }
                if (_decollapsePaneContainer != null)
                {
                    // If the change hid the expanded pane, the first visible pane is expanded
                    // instead; otherwise the layout and content are refreshed.
                    if (_decollapsePaneContainer.IsPaneVisible == false)
                    {
                        PCM_AssignNewDeCollapsePaneContainer();
                    }
                    else
                    {
                        RecalcPanesSizes();
                        _decollapsePaneContainer.RefreshContent(false);
                    }
                }
                else
                {
                    RecalcPanesSizes();
                }
					break;


				case ToolboxServiceEvents.ItemRemove:
					// The container is removed without choosing a new expanded container.
					if (args.pane != null)
					{
						PCM_RemovePaneContainer(args.pane.name);
					}
					break;


				case ToolboxServiceEvents.ItemInsert:
                    // Inserts are filtered by the same pane list that GetPanesFromService uses.
                    if (PaneAllowed(args.pane.name) == false)
                        break;
                    ((IPaneContainerManager)this).AddContentControl(args.pane);
					break;



				case ToolboxServiceEvents.ItemsCleared:
					// Just do NOT call RecalcPanesSizes(); can cause side effect
				   if (_decollapsePaneContainer != null)
				   {
					  if (_decollapsePaneContainer.IsPaneVisible == false)
					  {
                    			PCM_AssignNewDeCollapsePaneContainer();
					  }
				   }
				   else
				   {
					  PCM_AssignNewDeCollapsePaneContainer();
				   }
					break;
			}
		}

		/// <summary>
		/// A null container deactivates the expanded one; the same container is reactivated; any
		/// other container becomes the expanded one and the snap-in state is refreshed for it.
		/// </summary>
		private void PCM_HandleActivePaneChanged(IPaneContainerCtrl paneContainer)
		{
			if (paneContainer == null)
			{
				if (_decollapsePaneContainer != null && _decollapsePaneContainer.Active == true)
				{
					_decollapsePaneContainer.Active = false;
				}
				RecalcPanesSizes();
				return;
			}

			 if (paneContainer == _decollapsePaneContainer) 
			 {
				 if (_decollapsePaneContainer != null)
				 {
					 PCM_ActivateDecollapsedPaneContainer();
				 }
				return;
			} 
			 
			if (paneContainer != null)
			{
				_decollapsePaneContainer = paneContainer;
			}
			PCM_ActivateDecollapsedPaneContainer();

            if (snapin != null && (_decollapsePaneContainer != null))
            {
                snapin.RefreshToolboxState(_decollapsePaneContainer.GetPane(), false);
            }

            RecalcPanesSizes();
		}


		/// <summary>
		/// A hidden expanded pane is replaced by the first visible one. The service's selected
		/// category is written only when it differs, and every other container is then deactivated
		/// and collapsed.
		/// </summary>
		private void PCM_ActivateDecollapsedPaneContainer()
		{
			if (_decollapsePaneContainer == null)
			{
				return;
			}

			if (_decollapsePaneContainer.IsPaneVisible == false)
			{
				PCM_AssignNewDeCollapsePaneContainer();
			}

			if (_decollapsePaneContainer != null)
			{
				_decollapsePaneContainer.Active = true;

				if (ToolboxService != null)
				{
					string actCategory = ToolboxService.SelectedCategory;

					if (actCategory != _decollapsePaneContainer.Key)
					{
						ToolboxService.SelectedCategory = _decollapsePaneContainer.Key;
					}
				}
			}

            int count = _PCM_paneContainers.Count;

            // collapse all
            IPaneContainerCtrl paneContainerCtrl = null;
            for (int i = 0; i < count; ++i)
            {
                paneContainerCtrl = _PCM_paneContainers[i] as IPaneContainerCtrl;
                // deactivate all besides the current decollapse panecontainer
                if (paneContainerCtrl != _decollapsePaneContainer)
                {
                    paneContainerCtrl.Active = false;
                    paneContainerCtrl.DeCollapsed = false;
                }
            }
		}

		/// <summary>
		/// A null container only refreshes the expanded pane; a different container is made the
		/// expanded one; the same container is reactivated and refreshed.
		/// </summary>
		private void PCM_HandleActiveItemChanged(IPaneContainerCtrl paneContainer)
		{
			if (paneContainer == null)
			{
				if (_decollapsePaneContainer != null && _PCM_paneContainers.Count > 0)
				{
					_decollapsePaneContainer.RefreshContent(true);
				}
				return;
			}
			if (paneContainer != _decollapsePaneContainer)
			{
				_decollapsePaneContainer = paneContainer;
                PCM_ActivateDecollapsedPaneContainer();
			}
			else
			{
                PCM_ActivateDecollapsedPaneContainer();
				_decollapsePaneContainer.RefreshContent(false);
			}
		}

		/// <summary>
		/// Event that is fired when the culture has changed
		/// </summary>
		private void OnCultureChanged(object sender, HmiObjectEventArgs e)
		{		
			// retrieve resource manager
			ResourceManager rm = new ResourceManager(GetType());
			if (rm == null)
			{
				return;
			}

			IPaneContainerCtrl paneContainerCtrl = null;
			MenuItemX menuItem = null;
			ArrayList toolbarItems = null;

			for (int i = 0; i < _PCM_paneContainers.Count; ++i)
			{
				paneContainerCtrl = _PCM_paneContainers[i] as IPaneContainerCtrl;
				if (paneContainerCtrl != null)
				{
					toolbarItems = (paneContainerCtrl as IPaneContainerCtrlEx).GetToolbarItems();
					if (toolbarItems != null && toolbarItems.Count >= defaultItemCount)
					{
						for (int j = 0; j < defaultItemCount; ++j)
						{
							menuItem = toolbarItems[j] as MenuItemX;
							if (menuItem != null)
							{
								try
								{
									menuItem.ToolTipText = rm.GetString("strTBBText" + toolBarItemNames[j]);
								}
								catch (MissingManifestResourceException)
								{
								}
							}
						}
					}
					// Each container then updates its own culture-dependent content, and the
					// parent's trash bin follows.
					paneContainerCtrl.CultureChanged();
				}
			} 

			Trashbin trashbin = (this.Parent as ToolboxContainer).Trashbin;
			if (trashbin != null)
			{
				trashbin.CultureChanged();
			}
		}

		internal void ActivateFrame()
		{
			// Only a parent of type ToolboxContainer can activate the frame; any other parent is
			// ignored.
			ToolboxContainer parentContainer = this.Parent as ToolboxContainer;
			if (parentContainer != null)
			{
				parentContainer.ActivateFrame();
			}
		}

		#region Toolbarhandling

		/// <summary>
		/// Null when nothing is expanded or no toolbar was created for the expanded pane's key.
		/// </summary>
		private ToolBarX ActiveToolbar
		{
			get
			{
				if (_decollapsePaneContainer != null)
				{
					return _toolbars[_decollapsePaneContainer.Key] as ToolBarX;
				}
				return null;
			}
		}

		private ImageList ActiveImageList
		{
			get
			{
				if (_decollapsePaneContainer != null)
				{
					return _imageList[_decollapsePaneContainer.Key] as ImageList;
				}
				return null;
			}
		}




		/// <summary>
		/// These three arrays are read in parallel by index: Pointer is a push button, Stamping a
		/// toggle shown as a check button.
		/// </summary>
		readonly string[] toolBarItemNames = new string[] { "Pointer", "Stamping" };
		readonly string[] toolbarItemButtonStyles = new string[] { "PushButton", "Toggle" };
		readonly bool[] toolbarItemIsCheckButton = new bool[]{ false, true };


		private void PCM_ToolbarCreateDefault(IPaneContainerCtrl paneContainerCtrl, bool createDefaultIcons)
		{
			if (this.barManager == null)
			{
				return;
			}
			string key = paneContainerCtrl.Key;
			string commandPrefix = paneContainerCtrl.CommandPrefix;
			// Without a bar manager, key, prefix or context, no toolbar is created, and
			// PCM_ToolbarCreate later finds no entry for this key.
			if (key.Length <= 0 || commandPrefix.Length <= 0)
			{
				return;
			}

			IContext context = _context;
			if(context == null)
				return;

			// create toolbar
			ToolBarX ToolbarCtrl = new ToolBarX(this.barManager);
			ToolbarCtrl.BarName = key;
			// The new toolbar stays hidden until RecalcPanesSizes shows it for the expanded pane.
			ToolbarCtrl.Visible  = false;

			ImageList imageList = new ImageList();

			if (createDefaultIcons)
			{
				// load toolbar graphics


				ResourceManager rm = new System.Resources.ResourceManager(GetType());
				// Icons come from a separate resource set, keyed by item name; tooltips come from
				// this type's resources.
				ResourceManager rmImages = new System.Resources.ResourceManager("Siemens.Welrator.Hmi.Utah.Library.Toolbox", System.Reflection.Assembly.GetExecutingAssembly());

				if (rm != null && rmImages != null)				
				{
					MenuItemX[] menuItems = new MenuItemX[defaultItemCount];
					Bitmap bmp = null;
					Icon  icon = null;
					int imgNum = 0;

					for (int i = 0; i < defaultItemCount; i++)
					{
						icon = rmImages.GetObject(toolBarItemNames[i]) as Icon;
						if(icon != null)
						{
							bmp = icon.ToBitmap();
						}

							MenuItemX menuItem = new MenuItemX();
							if(menuItem != null)
							{
								menuItem.Name = toolBarItemNames[i];

								// to get the attached methode be called
								menuItem.CommandID = commandPrefix + "LibCMD.Toolbar." + toolBarItemNames[i];
                                menuItem.ID = commandPrefix + "ID_" + toolBarItemNames[i];
                                

								menuItem.Style = toolbarItemButtonStyles[i];

								if (toolbarItemIsCheckButton[i])
									menuItem.ButtonStyle= BarButtonStyle.Check;

								menuItem.ToolTipText = rm.GetObject("strTBBText" + toolBarItemNames[i]) as string;
								menuItem.PaintStyle = BarItemPaintStyle.Standard;

								// to get the attached methode called
								menuItem.ConnectMenuItem(context);
								menuItem.Manager = this.barManager;

								// settings for sharing the strip control only in the current frame...
								menuItem.Tag = _isLibraryFrame;

								if (bmp != null)
								{
									bmp.MakeTransparent();
									imageList.Images.Add(bmp);
									// imgNum counts only the images actually added, so each
									// ImageIndex matches a position in this list.
									menuItem.ImageIndex = imgNum++;
								}

								menuItems[i] = menuItem;
							}
					}

					for (int i = 0; i < defaultItemCount; i++)
					{
						ToolbarCtrl.AddItem(menuItems[i]);
					}
					(paneContainerCtrl as IPaneContainerCtrlEx).AddToolbarItems(new ArrayList(menuItems));
				}
			}



			// attaches all commands to the toolbar that should be routed
			ToolbarCtrl.ConnectToolBar(context);

			ToolbarCtrl.SetOption(BarOptionFlags.Customizing, true);
			ToolbarCtrl.SetOption(BarOptionFlags.AllowRename, false);
			ToolbarCtrl.CanDockStyle = BarCanDockStyle.Top;
			// Both dictionaries are keyed by pane key, and HybridDictionary.Add throws on a
			// duplicate key, so a key can hold only one toolbar at a time.
			_imageList.Add(key, imageList);
			_toolbars.Add(key, ToolbarCtrl);
		}

		private void PCM_ToolbarRemove(IPaneContainerCtrl paneContainerCtrl)
		{
			if (this.barManager == null || paneContainerCtrl == null)
			{
				return;
			}
			string key = paneContainerCtrl.Key;
			string commandPrefix = paneContainerCtrl.CommandPrefix;

			// Freeing the prefix lets PCM_ToolbarGetPrefix hand it out again.
			_toolbarCommandPrefixes.Remove(commandPrefix);
			int toolbarIndex = 0;

			ToolBarX ToolbarCtrl = _toolbars[key] as ToolBarX;
			if (ToolbarCtrl != null)
			{
				toolbarIndex = this.barManager.Bars.IndexOf(ToolbarCtrl);
				if (toolbarIndex >= 0)
				{
					// The bar is taken out of the manager, then its image list and the toolbar
					// itself are disposed and the container's item list is cleared.
					this.barManager.Bars.RemoveAt(toolbarIndex);
				}
				ImageList imageList = _imageList[key] as ImageList;
				if (imageList != null)
				{
					imageList.Dispose();
				}
				_imageList.Remove(key);
				_toolbars.Remove(key);
				ToolbarCtrl.Dispose();

				(paneContainerCtrl as IPaneContainerCtrlEx).ClearToolbarItems();
			}
		}

		private void PCM_ToolbarCreate(IPaneContainerCtrl paneContainerCtrl)
		{
			if (this.barManager == null || paneContainerCtrl == null)
			{
				return;
			}
			string key = paneContainerCtrl.Key;
			string commandPrefix = paneContainerCtrl.CommandPrefix;
			IContentControlToolbar innerContentControlToolbarCtrl = paneContainerCtrl.GetContentCtrl() as IContentControlToolbar;
			bool toolbarAvailable = innerContentControlToolbarCtrl != null;
		
			// The default toolbar is created first, so the dictionaries already hold this key's
			// toolbar and image list when custom items are added.
			PCM_ToolbarCreateDefault(paneContainerCtrl, true);

			ArrayList listToolbarItems = null;
			ImageList imgLstToolbarItems = null;

		if (false == toolbarAvailable)
		{
			return;
		}
			innerContentControlToolbarCtrl.GetToolbarItems(out listToolbarItems, out imgLstToolbarItems);


			int menuItemCount = defaultItemCount;
			if (listToolbarItems != null)
				menuItemCount += listToolbarItems.Count;

			// get the context
			IContext context = _context;
			if(context == null)
				return;

			// get the toolbar
			ToolBarX ToolbarCtrl = _toolbars[key] as ToolBarX;

			// get image list for normal icons
			ImageList imageList = _imageList[key] as ImageList;


			// create the items for each command the application want's to insert in the toolbar   

			MenuItemX menuItem = null;


			// some settings that are necessary to get icon & tooltip working
			for (int i = defaultItemCount; i < menuItemCount; ++i)
			{
				// create the item for the button
				menuItem = listToolbarItems[i-defaultItemCount] as MenuItemX;
				if (menuItem != null)
				{
					menuItem.Manager = this.barManager;

					// settings for sharing the strip control only in the current frame...
					menuItem.Tag = _isLibraryFrame;
					// ...end special settings for shared frame and toolbox.

					// adapt toolbarpane prefix 'tb' to panecontainer prefix.
					menuItem.ImageIndex = defaultItemCount + menuItem.ImageIndex;
					menuItem.CommandID = commandPrefix + menuItem.CommandID;
                    menuItem.ID = commandPrefix + menuItem.ID;
					// to get the attached methode be called
					menuItem.ConnectMenuItem(context);

					// add the item to the linklist of the toolbar
					ToolbarCtrl.AddItem(menuItem);
				}
			}

			(paneContainerCtrl as IPaneContainerCtrlEx).AddToolbarItems(listToolbarItems);

			// append graphics for each additional toolbar item
			if (imgLstToolbarItems != null)
			{
				// Custom images are appended in their original order after the default images,
				// matching the shifted indices.
				for (int i = 0; i < imgLstToolbarItems.Images.Count; i ++)
				{
                    imageList.Images.Add(imgLstToolbarItems.Images[i]);
				}
			}
		}
		#endregion



		private void OnHandleCreatedCreateManager(object sender, System.EventArgs args)
		{
			// Runs when the window handle is created: the manager is built, then customization and
			// the toolbar popup are turned off.
			CreateXManager();
			this.barManager.AllowCustomization = false;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.HideCustomization();
		}

		/// <summary>
		/// Asks the expanded pane's content control, if it has a toolbar, to update the visibility
		/// of its toolbar items.
		/// </summary>
		private void UpdateAllToolbarButtons()
		{
			if (_decollapsePaneContainer != null)
			{
				IContentControlToolbar contentControlWithToolbar = _decollapsePaneContainer.GetContentCtrl() as IContentControlToolbar;
				if (contentControlWithToolbar != null)
				{
					contentControlWithToolbar.UpdateToolbarItems(ContentControlToolbarUpdate.Visibility);
				}
			}
		}

		private void CreateXManager()
		{
			// Builds the manager only once; docking stays off while the dock control is added
			// between BeginInit and EndInit and is switched on afterwards.
			if (barManager == null)
			{
				barManager = new WinCCBarManager();
				SuspendLayout();
				this.barManager.DockingEnabled = false;
				this.barManager.Form = this;
				this.barManager.BeginInit();

				DevExpress.XtraBars.BarDockControl barDockControl1 = new DevExpress.XtraBars.BarDockControl();
				barDockControl1.Name = "barDockControl1";
				barDockControl1.Text = this.internalName;

				this.barManager.SetPopupContextMenu(barDockControl1, null);
				this.barManager.DockControls.Add(barDockControl1);
				this.barManager.MaxItemId = 0;
				// The dock control is added to this control itself, so toolbars appear inside the
				// toolbox.
				this.barManager.Form.Controls.Add(barDockControl1);

				this.barManager.DockingEnabled = true;
				this.barManager.EndInit();
				ResumeLayout(false);
			}
		}
        
	}
    
}
