/*
 * Hosts the toolbox and library panes as a snap-in. It registers for the library object types,
 * builds a toolbox frame and an optional library frame from saved UI settings, and recomputes
 * which toolbox items are enabled when the edited view changes. CreateToolboxAndLibraryResource
 * runs once during resource creation and loads settings before it opens any frame. DoPreDetach
 * saves those settings and closes the frames, then DoDetach unhooks events and drops cached
 * services. The frames table and the LibraryInToolboxframe flag decide whether the Library pane
 * sits in the toolbox frame or in its own frame.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using Siemens.Welrator.Hmi.Utah;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;
using Siemens.Welrator.Hmi.Utah.Project;
using System.ComponentModel;
using System.Resources;
using System.Threading;
using System.Globalization;
using Siemens.Welrator.Hmi.Utah.Common.Utils;
using Siemens.Welrator.Hmi.Utah.Device;
using Siemens.Welrator.Hmi.Utah.Reports;

namespace Siemens.Welrator.Hmi.Utah.Library
{
	[UtahLocal]
	[UtahSnapIn]
	public partial class LibrarySnapIn : SnapInBase, IDisposable, IToolboxUserDynamic, IProvideXml
	{
		/// <summary>
		/// Key under which this snap-in registers with the host, and the context type passed when
		/// toolbox frame resources are created and released.
		/// </summary>
		public static Type hmiType = typeof(LibrarySnapIn);

		/// <summary>
		/// Cached on first use by the ToolboxService property; cleared in Dispose and DoDetach.
		/// </summary>
		private ToolboxService toolboxService;
		/// <summary>
		/// Cached on first use by the LibraryService property; cleared in Dispose and DoDetach.
		/// </summary>
		private LibraryService libraryService;
		/// <summary>
		/// View whose toolbox user decides item states; when null, every non-library toolbox item
		/// is disabled by RefreshToolboxItems.
		/// </summary>
		private IView currentEditView;

		/// <summary>
		/// Maps a frame name ("ToolboxFrame" or "LibraryFrame") to its ToolboxContainer; OpenFrame
		/// fills it and CloseFrame removes entries.
		/// </summary>
		private Hashtable frames = new Hashtable();

		// Lib toolbox frame flag
		private bool LibraryInToolboxframe = true;

		public LibrarySnapIn()
		{
		}

		/// <summary>
		/// Only drops the cached service references; frames and event subscriptions are released
		/// through DoPreDetach and DoDetach.
		/// </summary>
		void IDisposable.Dispose()
		{
			libraryService = null;
			toolboxService = null;
		}

		public IView CurrentEditView
		{
			get
			{
				return currentEditView;
			}
		}

		public IResourceManager UtahResourceManager
		{
			get
			{
				return base.ResourceManager;
			}
		}

		/// <summary>
		/// Resolved lazily from the context on each access until a value is cached.
		/// </summary>
		public ToolboxService ToolboxService
		{
			get
			{
				if (toolboxService == null)
				{
					// The service is requested through the standard toolbox interface and then
					// narrowed to the concrete ToolboxService, so any other implementation yields
					// null here and is looked up again on the next access.
					System.Drawing.Design.IToolboxService service = this.Context.GetService(typeof(System.Drawing.Design.IToolboxService)) as System.Drawing.Design.IToolboxService;
					toolboxService = service as ToolboxService;
				}
				return toolboxService;
			}
		}

		public LibraryService LibraryService
		{
			get
			{
				if (libraryService == null)
				{
					// Same lazy pattern: a registered ILibraryService that is not a LibraryService
					// leaves the property null.
					ILibraryService service = this.Context.GetService(typeof(ILibraryService)) as ILibraryService;
					libraryService = service as LibraryService;
				}
				return libraryService;
			}
		}

		/// <summary>
		/// Null until OpenFrame has created "ToolboxFrame", and again after CloseFrame has removed
		/// it.
		/// </summary>
		public ToolboxCtrl ToolboxControl
		{
			get
			{
				ToolboxContainer container = GetFrame("ToolboxFrame");
				if (container != null)
				{
					return container.ToolboxCtrl;
				}
				return null;
			}
		}

		protected override bool DoAttach()
		{
			bool ret = base.DoAttach();

			// The project change subscription made here is removed in the finally block of
			// DoDetach, so it is removed even when the other unsubscriptions throw.
			IHmiObjectEvents objectEvents = this.Context.Project as IHmiObjectEvents;
			if (objectEvents != null)
			{
				objectEvents.ObjectChangedEvent += new ObjectChangedEventHandler(ProjectChangedEventHandler);
			}
			return ret;
		}

		/// <summary>
		/// Registers this instance for its own type and for the three library types, so the host
		/// routes those types to this snap-in.
		/// </summary>
		protected override void DoSetTypeResponsibility()
		{
			SnapInHost.Add(hmiType, this);
			SnapInHost.Add(TypeResolver.LibraryBlob, this);
			SnapInHost.Add(TypeResolver.LibraryItem, this);
			SnapInHost.Add(TypeResolver.LibraryLink, this);
		}

		/// <summary>
		/// Guards against a second call opening the frames and loading the configuration twice.
		/// </summary>
		bool resourcesCreated = false;
		protected override void DoCreateResources()
		{
			if (!resourcesCreated)
			{
				ResourceManager.CreateResource(this.Context, this);
				CreateToolboxAndLibraryResource();
				resourcesCreated = true;
			}
		}

		/// <summary>
		/// ViewSelectedEvent is subscribed here, but it is removed in DoPreDetach rather than in
		/// DoDetach.
		/// </summary>
		protected override void DoRegisterEvents()
		{
			// The flag prevents duplicate subscriptions; it is also checked by OnViewSelectedEvent
			// and by DoDetach.
			if (!successfullyRegistered)
			{
				IEvent ev = this.EventManager.GetEvent("ViewSelectedEvent", true, EventPromoteFlags.LocalOnly);
				if (ev != null)
				{
					ev.Targets += new ViewSelectedEventHandler(OnViewSelectedEvent);
				}

				CancelEventHandler e = new CancelEventHandler(CancelEventHandler);
				// DoDetach removes this handler with a new delegate instance; .NET delegate
				// removal matches on target and method, so that removal finds this subscription.
				this.EventManager.GetEvent("ApplicationExit", true, EventPromoteFlags.GlobalOnly).Targets += e;

				DeviceTypeChangeEventHandler df = new DeviceTypeChangeEventHandler(DeviceTypeChangesEventHandler);
				((IEvent) this.EventManager["DeviceTypeChanged"]).Targets += df;

				((IEvent) this.EventManager["ProjectClosed"]).Targets += new HmiObjectEventHandler(OnProjectClosedEventHandler);

				successfullyRegistered = true;
			}
		}

		bool successfullyRegistered = false;
		/// <summary>
		/// Undoes DoRegisterEvents and DoAttach, then clears all cached state. Failures while
		/// unhooking or saving are only logged as warnings.
		/// </summary>
		protected override void DoDetach()
		{
			if (successfullyRegistered)
			{
				try
				{
					// e remove Event Handler
					try 
					{
						CancelEventHandler e = new CancelEventHandler(CancelEventHandler);
						this.EventManager.GetEvent("ApplicationExit", true, EventPromoteFlags.GlobalOnly).Targets -= e;

						DeviceTypeChangeEventHandler df = new DeviceTypeChangeEventHandler(DeviceTypeChangesEventHandler);
						((IEvent) this.EventManager["DeviceTypeChanged"]).Targets -= df;

						((IEvent) this.EventManager["ProjectClosed"]).Targets -= new HmiObjectEventHandler(OnProjectClosedEventHandler);

						// The toolbox configuration is saved before the finally block resets the
						// toolbox.
						ToolboxService.Configuration_Save();
					}
					catch (Exception e)
					{
						LibraryConstants.LogMessageWarning("LibrarySnapIn.DoDetatch", this, e);
					}
				}
				finally
				{
					// Runs even when the unsubscription or the save above throws.
					ToolboxService.ResetToolbox();

					IHmiObjectEvents objectEvents = this.Context.Project as IHmiObjectEvents;
					if (objectEvents != null)
					{
						objectEvents.ObjectChangedEvent -= new ObjectChangedEventHandler(ProjectChangedEventHandler);
					}

					successfullyRegistered = false;
				}
			}

			// From here on the instance holds no view, toolbox user, settings, frames or services.
			_currentToolboxUser = null;
			currentEditView = null;
			_snapInSettings = null;

			frames.Clear();
			frames = null;

			toolboxService = null;
			libraryService = null;
		}

		#region IVisibleStatus

		/// <summary>
		/// Reports every type as not visible, whatever the requested case.
		/// </summary>
		public override bool IsVisible(Type hmiType, VisibleCases requestedCase)
		{
			return false;
		}
		#endregion

		#region IUtahCommandExecute

		/// <summary>
		/// Handles three command IDs and returns false for any other, which leaves that command
		/// unhandled here. The two view-library commands always report success; object edit reports
		/// whatever OnObjectEdit returns.
		/// </summary>
		protected override bool DoCommand(object sender, CommandArgs commandArgs)
		{
			bool commandDone = false;
			switch(commandArgs.CommandID)
			{
				case "LibCMD.ViewLibrary.UpdateCommandUI":
					// If the sender is not a menu item resource, the cast gives null and
					// OnViewLibraryUpdateUI returns without changing anything.
					OnViewLibraryUpdateUI(sender as IMenuItemResource);
					commandDone = true;
					break;
				case "LibCMD.ViewLibrary":
					OnViewLibrary();
					commandDone = true;
					break;
				case "Project.ObjectEdit":
					commandDone = OnObjectEdit(commandArgs as ObjectEditCommandArgs);
					break;
				default:
					commandDone = false;
					break;
			}

			return commandDone;
		}
		#endregion

		#region local Event Handler

		private void OnViewSelectedEvent(object sender, ViewSelectedEventArgs e)
		{
			if (!successfullyRegistered)
			{
				return;
			}

			// Events that arrive before DoRegisterEvents has completed are ignored by the check
			// above.
			EditView = e.SelectedView;
		}

		private void CancelEventHandler(object sender, CancelEventArgs e)
		{
			if ((null != e) && !e.Cancel)
			{
				// Only consulted when no earlier handler has cancelled the exit. The exit is
				// cancelled when the user dismisses the save dialog for modified libraries.
				e.Cancel = CheckOpenLibraries();
			}
		}

		private void DeviceTypeChangesEventHandler(object sender, DeviceTypeChangeEventArgs e)
		{
			// A device type change clears the edited view.
			EditView = null;
		}

		private void OnFrameVisibleChanged(object sender, UserVisibleChangedEventArgs e)
		{
			IFrame frame = sender as IFrame;
			
			UiSimplifier uiSimplifier = new UiSimplifier(this.Context);
			if (uiSimplifier != null)
			{
				// Any change in a frame's visibility makes the active view of the application the
				// edited view.
				EditView = uiSimplifier.ActiveView;
			}
		}

		/// <summary>
		/// On project close, the user is offered to save modified libraries, then the current
		/// view's default toolbox pane is stored.
		/// </summary>
		void OnProjectClosedEventHandler(object sender, HmiObjectEventArgs args)
		{
			CheckOpenLibraries();
			SaveSnapInSettings();
		}

		void ProjectChangedEventHandler(Object sender, ObjectChangedEventArgs args)
		{
			IHmiProject project = sender as IHmiProject;

			if (project != null)
			{
				// Only a change of the project's "Regulated" property triggers a toolbox refresh;
				// other property changes are ignored.
				if (args.PropertyName.Equals("Regulated"))
				{
					ToolboxService.Refresh(null);
				}
			}
		}

		#endregion	//local events

		/// <summary>
		/// Records the toolbox category selected now as the default pane for the current view's
		/// snap-in, keyed by the snap-in type's simple name; RefreshToolboxState reads it back.
		/// </summary>
		private void SaveSnapInSettings()
		{
			if (currentEditView != null && currentEditView.SnapIn != null)
			{
				string snapInName = currentEditView.SnapIn.GetType().Name;
				string category = ((System.Drawing.Design.IToolboxService)ToolboxService).SelectedCategory;
				_snapInSettings.SetDefaultPane(snapInName, category);
			}
		}

		#region IProvideReportXml Members

		/// <summary>
		/// The list of object handles is not passed on; the directory of the target file becomes
		/// the image path, so "reports/lib.xml" gives "reports".
		/// </summary>
		public bool ProvideXml(string Filename, IList objectHandles)
		{
			return provideReportXml(Filename, Path.GetDirectoryName(Filename));
		}

		/// <summary>
		/// Both report properties return empty strings.
		/// </summary>
		public string DatasetPattern
		{
			get
			{ 
				return string.Empty ;
			}
		}

		public string PropertySequence
		{
			get
			{ 
				return string.Empty ;
			}
		}

		#endregion

		#region Local utilities

		/// <summary>
		/// Builds an HmiLibrary document with a General element holding the image path, a Locale
		/// element with one localized caption per key, and one description element per loaded
		/// library. It returns false only when building a library description or saving the file
		/// throws.
		/// </summary>
		bool provideReportXml(string fileName, string imagePath)
		{
			// Documentation of library xml
			XmlDocument document = new XmlDocument();
				
			if (document != null)
			{
				// Create main Document
				XmlComment comment = document.CreateComment ("Library XML Dump, version 1.10.3");

				// Library xml root node
				XmlElement root = document.CreateElement ("HmiLibrary");
 
				// General Section
				XmlElement general = document.CreateElement ("General");
       
				// Localization section
				XmlElement localization = document.CreateElement ("Locale");

				// The version comment is placed inside the root element, not ahead of it.
				document.AppendChild (root);
				root.AppendChild (comment);
				root.AppendChild (general);
				root.AppendChild (localization);

				// Culture display name recorded next: the current UI culture of the calling
				// thread.
				general.SetAttribute("ImagePath", imagePath);
				
				// Adding culture information
				localization.SetAttribute ("Language", Thread.CurrentThread.CurrentUICulture.DisplayName);

				//  Add Dictionary section
				ResourceManager rm = new ResourceManager(this.GetType());

				// Parallel to the default array below: entry i of one pairs with entry i of the
				// other, and both have 17 entries. Keys are looked up as "Reports.<key>".
				string[] nodekeyarray = {"Library", 
					"DisplayName", 
					"Creator", 
					"CreationDate", 
					"ModifiedBy", 
					"ModificationDate", 
					"Comment", 
					"Category", 
					"Type", 
					"Name", 
					"Path",
					"Title",
					"Module",
					"TypeGUID",
					"ModuleCategory",
					"InterfaceDescription",
					"SizeRules"};

				// Fallback captions used when a resource string is missing. For example, key
				// "CreationDate" at index 3 falls back to "Creation date", and "DisplayName" at
				// index 1 falls back to "Name".
				string[] nodevaluedefaultarray = {
					"Library",
					"Name", 
					"Creator", 
					"Creation date", 
					"Modified by", 
					"Modification date", 
					"Comment", 
					"Category", 
					"Type", 
					"Name", 
					"Path",
					"WinCC Flexible Libraries",
					"Faceplate",
					"Type identifier",
					"Faceplate category",
					"Connection",
					"SizeRules"};

				XmlElement localizationnode = null;
				// Incremented after the try/catch, so the default index stays aligned with the key
				// even when the lookup throws.
				int nodevaluedefaultindex = 0;
				foreach(string nodevalue in nodekeyarray)
				{
					string val = string.Empty;
					try
					{
						// A null result (resource key absent) and a missing resource manifest (the
						// catch) both lead to the default caption.
						val = rm.GetString("Reports." + nodevalue);
						if (val == null)
						{
							val = nodevaluedefaultarray[nodevaluedefaultindex];
						}
					}
					catch (MissingManifestResourceException egal)
					{
						LibraryConstants.LogMessageWarning("provideReportXml resource problem", this, egal);
						val = nodevaluedefaultarray[nodevaluedefaultindex];
					}
					nodevaluedefaultindex ++;

					// Each caption becomes an element named after its key, with the text in the DN
					// attribute; for example a CreationDate element whose DN is "Creation date".
					localizationnode = document.CreateElement (nodevalue);
					localizationnode.SetAttribute("DN", val);
					localization.AppendChild(localizationnode);
				}


				// Path Section
				ICollection colLib =  Library.LoadAllLibraries(Context);
				XmlElement xmllibrarynode = null;
				try
				{
					foreach(Library library in colLib)
					{
						// A library whose description comes back null is left out of the report.
						xmllibrarynode = library.GetXMLDescription(document, imagePath);
						if (xmllibrarynode != null)
						{
							root.AppendChild(xmllibrarynode);
						}
					}
				
					// Save the data
					FileSystemHelper.XmlSave(document, fileName, "Provide reports XML");
				}
				catch(Exception e)
				{
					LibraryConstants.LogMessageWarning("provideReportXml " , this, e);
					return false;
				}
				finally
				{
					// Every loaded library is disposed whether saving succeeded or failed.
					foreach(Library library in colLib)
					{
						library.Dispose();
					}
				}
			}
			return true;
		}

		#endregion

		#region IToolboxUserDynamic Members

		/// <summary>
		/// As a toolbox user, this snap-in enables every item it is given, without checking the
		/// view.
		/// </summary>
		void IToolboxUserDynamic.SetToolboxItemsState(ICollection toolboxDataItems, IView currentView)
		{
			foreach (IToolboxItem item in toolboxDataItems)
			{
				item.State = ToolboxItemState.Enabled;
			}
		}

		#endregion

		/// <summary>
		/// Requested visibility change for a frame: show it, hide it, or invert its current state.
		/// </summary>
		public enum SwitchFrame { Visible, Invisible, Toggle };

		#region Contributed Pane

		// Contributor
		private FrameSetting GetSettings(string frame)
		{
			// Settings exist only for a frame that is open and has a toolbox control; otherwise
			// null is returned and the frame is left out of the saved settings.
			ToolboxContainer container = frames[frame] as ToolboxContainer;
			if (container != null)
			{
				ToolboxCtrl ctrl = container.ToolboxCtrl;
				if (ctrl != null)
				{
					bool saveContent = true;
					if (frame == "LibraryFrame") 
					{
						// The toolbox frame always saves its content. The library frame saves
						// content only while the library lives in its own frame and that frame is
						// visible.
						saveContent =  !LibraryInToolboxframe && container.Visible;
					}

					return ctrl.PCM_GetFrameSettings(saveContent);
				}
			}
			return null;
		}

		// Contributor
		private void SetSettings(string frame, FrameSetting frameSetting)
		{
			// Does nothing for a frame that is not open or has no toolbox control.
			ToolboxContainer container = frames[frame] as ToolboxContainer;
			if (container != null)
			{
				ToolboxCtrl ctrl = container.ToolboxCtrl;
				if (ctrl != null)
				{
					ctrl.PCM_SetFrameSettings(frameSetting);
				}
			}
		}

		// Contributor
		public bool CanCloseFrame(string frame)
		{
			// Closes the named frame and always consents to the close.
			CloseFrame(frame);
			return true;
		}

		// Contributor
		private void CloseFrame(string frame)
		{
			// Unknown frame names are ignored. For an open frame, the visibility handler is
			// unhooked, the resource is released both from the resource manager and directly, and
			// the entry is removed from frames.
			ToolboxContainer container = frames[frame] as ToolboxContainer;
			if (container != null)
			{
				IResource resource = container.Resource;
				if (resource != null)
				{
					IDockableFrame dockableFrame = container.Resource as IDockableFrame;
					if (dockableFrame != null)
					{
						dockableFrame.UserVisibleChanged -= new UserVisibleChangedEventHandler(OnFrameVisibleChanged);
					}

					// The container itself is disposed only under one specific integration setting
					// of the configuration.
					IConfiguration config = this.Context.GetService(typeof(IConfiguration)) as IConfiguration;
					if (config != null && config.Integration == Integrations.Simotion)
					{
						container.Dispose();
					}

					this.ResourceManager.ReleaseResource(resource.ID, hmiType);
					resource.Release();
				}

				frames.Remove(frame);
			}
		}

		// Contributor
		private ToolboxContainer OpenFrame(string resFrame, string xml)
		{
			// Reuses an already open container, so opening the same frame twice returns the first
			// one.
			ToolboxContainer container = frames[resFrame] as ToolboxContainer;
			if (container == null)
			{
				// "Library.xml" contains "Library" and gives the Library type as resource context;
				// "Toolbox.xml" gives this snap-in's type.
				Type hmiContext = (-1 != xml.IndexOf("Library")) ? typeof(Library) : hmiType;

				IResource resource = this.ResourceManager.CreateResource(resFrame, ResourceType.Frame, xml, hmiContext);

				// The container's handle is forced right after construction and before the frame
				// is registered, so its child controls exist before the resource starts up.
				container = new ToolboxContainer(this, resource, resFrame);

				// Force immediate Handle thus construction of children before resource startup
				IntPtr handle = container.Handle;

				IDockableFrame dockableFrame = resource as IDockableFrame;
				if (dockableFrame != null)
				{
					dockableFrame.UserVisibleChanged += new UserVisibleChangedEventHandler(OnFrameVisibleChanged);
				}

				// Stored under the container's own Frame name; GetFrame and every other lookup
				// index the table by that name.
				frames[container.Frame] = container;
			}

			return container;
		}

		private ToolboxContainer GetFrame(string resFrame)
		{
			return frames[resFrame] as ToolboxContainer;
		}

		/// <summary>
		/// False when the frame is not open or its resource is not an IFrame.
		/// </summary>
		public bool IsFrameVisible(string resFrame)
		{
			ToolboxContainer toolboxContainer = GetFrame(resFrame);
			if (toolboxContainer == null)
			{
				return false;
			}

			IFrame frame = toolboxContainer.Resource as IFrame;
			if (frame == null)
			{
				return false;
			}

			return frame.Visible;
		}

		/// <summary>
		/// Silently does nothing when the container is null or its resource is not an IFrame.
		/// </summary>
		private void SwitchFrameVisibility(ToolboxContainer toolboxContainer, SwitchFrame how)
		{
			if (toolboxContainer == null)
			{
				return;
			}
			
			IFrame frame = toolboxContainer.Resource as IFrame;
			if (frame == null)
			{
				return;
			}
			
			switch (how)
			{
				case SwitchFrame.Visible:
				{
					frame.Visible = true;
					break;
				}

				case SwitchFrame.Invisible:
				{
					frame.Visible = false;
					break;
				}

				case SwitchFrame.Toggle:
				{
					frame.Visible = !frame.Visible;
					break;
				}

				default:
				{
					break;
				}
			}
		}

		public void SwitchFrameVisible(string resFrame, SwitchFrame how)
		{
			ToolboxContainer toolboxContainer = GetFrame(resFrame);

			SwitchFrameVisibility(toolboxContainer, how);
		}

		/// <summary>
		/// The View Library menu item is shown, enabled and checked according to the frame's
		/// visibility only when the library frame exists and holds at least one pane container. In
		/// every other case it is hidden, disabled and unchecked.
		/// </summary>
		private void OnViewLibraryUpdateUI(IMenuItemResource item)
		{
			if (item == null)
			{
				return;
			}

			ToolboxContainer toolboxContainer = GetFrame("LibraryFrame");

			if (toolboxContainer != null)
			{
				IPaneContainerManager paneManager = toolboxContainer.ToolboxCtrl;
				if (paneManager != null && paneManager.NumberOfPaneContainer > 0)
				{
					item.Visible = true;
					item.Enabled = true;
					// Here the resource is cast directly to IFrame; the visibility check in
					// IsFrameVisible does not apply.
					item.Checked = ((IFrame)toolboxContainer.Resource).Visible;
					return;
				}
			}

			item.Visible = false;
			item.Enabled = false;
			item.Checked = false;
		}

		/// <summary>
		/// Each execution flips the library frame between shown and hidden.
		/// </summary>
		private void OnViewLibrary()
		{
			SwitchFrameVisible("LibraryFrame", SwitchFrame.Toggle);
		}

		/// <summary>
		/// Claims only edit requests whose type name ends with "HmiLibraryItem"; other requests
		/// return false. Once claimed it returns true even if no library pane is found. It looks
		/// for the Library pane in the toolbox frame first, then in the library frame.
		/// </summary>
		private bool OnObjectEdit(ObjectEditCommandArgs args)
		{
			if (args == null || args.Type2Load == null)
			{
				return false;
			}

			bool showLibraryView = args.Type2Load.EndsWith("HmiLibraryItem");
			if (!showLibraryView)
			{
				return false;
			}
			
			ToolboxContainer toolboxContainer = GetFrame("ToolboxFrame");
			if (toolboxContainer == null)
			{
				return true;
			}

			IPaneContainerManager paneLibraryContainer = toolboxContainer.ToolboxCtrl;
			if (paneLibraryContainer == null)
			{
				return true;
			}

			// When the Library pane is not shown in the toolbox frame, the lookup is repeated in
			// the library frame.
			LibraryPaneCtrl libPanectrl = paneLibraryContainer.GetContentControl("Library") as LibraryPaneCtrl;
			if (libPanectrl == null)
			{
				toolboxContainer = GetFrame("LibraryFrame");
				if (toolboxContainer == null)
				{
					return true;
				}

				paneLibraryContainer = toolboxContainer.ToolboxCtrl;
				if (paneLibraryContainer == null)
				{
					return true;
				}

				libPanectrl = paneLibraryContainer.GetContentControl("Library") as LibraryPaneCtrl;
				if (libPanectrl == null)
				{
					return true;
				}
			}

			// Make following visible
			if (!IsFrameVisible(toolboxContainer.Frame))
			{
				// The frame found above is shown before the selection, so the selected item is
				// visible.
				SwitchFrameVisible(toolboxContainer.Frame, SwitchFrame.Visible);
			}

			// A library item is selected directly and a folder is selected as a category; any
			// other object only makes the frame visible.
			ILibraryItem item = args.ObjectToEdit as ILibraryItem;

			if (item != null)
			{
				libPanectrl.SelectLibraryItem(item);
			}
			else
			{
				IHmiFolder hmiFolder = args.ObjectToEdit as IHmiFolder;
				if (hmiFolder != null)
				{
					libPanectrl.SelectLibraryCategory(hmiFolder);
				}
			}

			return true;
		}

		/// <summary>
		/// Edits the currently selected toolbox item; when that item is not a ToolboxDataItem, the
		/// overload receives null and does nothing.
		/// </summary>
		public void OnPreconfigurationEdit()
		{
			ToolboxDataItem item = ((System.Drawing.Design.IToolboxService)ToolboxService).GetSelectedToolboxItem() as ToolboxDataItem;
			OnPreconfigurationEdit(item);
		}

		public void OnPreconfigurationEdit(ToolboxDataItem sel)
		{ 
			// Edits only when the current view provides a creator and that creator accepts the
			// item.
			IToolboxDataItemCreator creator = GetIToolboxDataItemCreator();
			if (creator != null && sel != null && creator.CanEditProperties(sel))
			{
				creator.EditProperties(sel);
			}
		}

		/// <summary>
		/// Collects one setting per open frame; frames without a toolbox control give no setting
		/// and are left out.
		/// </summary>
		private FrameSettings ToolboxUI_GetFrameSettings()
		{
			FrameSettings settings = new FrameSettings();

			FrameSetting setting = null;
			foreach (string frame in frames.Keys)
			{
				setting = GetSettings(frame);
				if (setting != null)
				{
					settings.SetSetting(frame, setting);
				}
			}

			return settings;
		}

		/// <summary>
		/// Combines the snap-in settings with the frame settings, lets each open frame's control
		/// add its pane settings, and writes the result to toolboxUIsettings.xml in the working
		/// directory. DoPreDetach calls it before the frames are closed.
		/// </summary>
		private void ToolboxUISettings_Save()
		{
			FrameSettings frameSettings = ToolboxUI_GetFrameSettings();

			UISettingsEx uiSettings = new UISettingsEx(_snapInSettings, frameSettings);

			ToolboxContainer container = null; 
			foreach (string frame in frames.Keys)
			{
				container = GetFrame(frame);
				if (container != null)
				{
					// The control of each open frame writes its settings into the shared settings
					// object.
					container.ToolboxCtrl.PCM_GetSettings(uiSettings);
				}
			}

			const string toolboxuiSettings = "toolboxUIsettings.xml";
			string fileName = ToolboxService.Configuration_GetPath(ConfigurationPathType.WorkingDir, true) + toolboxuiSettings;
			uiSettings.Save(fileName, null);
		}

		/// <summary>
		/// Load order: the current settings file if present; otherwise the legacy
		/// toolboxstates.xml, converted and also kept in _legacyUISettings; otherwise empty
		/// defaults. It also rebuilds the snap-in settings and recomputes LibraryInToolboxframe.
		/// </summary>
		private UISettingsEx ToolboxUISettings_Load()
		{
			UISettingsEx uiSettings = null;

			const string toolboxuiSettings = "toolboxUIsettings.xml";
			string fileName = ToolboxService.Configuration_GetPath(ConfigurationPathType.WorkingDir) + toolboxuiSettings;

			if (FileSystemHelper.FileExists(fileName))
			{
				uiSettings = new UISettingsEx();
				uiSettings.Load(fileName);
			}
			else	// Legacy
			{
				const string toolbox_states = "toolboxstates.xml";
				string fileNameLegacy = ToolboxService.Configuration_GetPath(ConfigurationPathType.WorkingDir) + toolbox_states;

				if (FileSystemHelper.FileExists(fileNameLegacy))
				{
					// Toolbox file
					UISettings toolboxSettings = new UISettings();
					toolboxSettings.ReadFromDisk(fileNameLegacy);
					// The legacy settings are kept so CreateToolboxAndLibraryResource can pass
					// them to each pane for icon sizes.
					uiSettings = new UISettingsEx(toolboxSettings);
					_legacyUISettings = toolboxSettings;
				}
				else
				{
					uiSettings = new UISettingsEx();
				}
			}

			_snapInSettings = new SnapInSettings(uiSettings.SnapInSettings);

			if (_snapInSettings == null)
			{
				_snapInSettings = new SnapInSettings();
			}

			// Defaults to the library living inside the toolbox frame unless a saved library frame
			// setting says otherwise.
			LibraryInToolboxframe = true;

			// Frames settings
			FrameSettings framesSettings = uiSettings.FramesSettings;
			if (framesSettings != null)
			{
				FrameSetting frameSetting = framesSettings.GetSetting("LibraryFrame");
				if (frameSetting != null)
				{
					// A saved library frame marked visible means the library had its own frame.
					// For example Visible=true gives false here, and the library frame is later
					// shown with the Library pane.
					LibraryInToolboxframe = !frameSetting.Visible;
				}
			}

			return uiSettings;
		}

		/// <summary>
		/// Set from application settings; when true, RefreshToolboxItems offers unresolved items to
		/// the snap-in named on each item.
		/// </summary>
		bool _useSnapInFallbackStrategy = false;
		/// <summary>
		/// Stays null unless the legacy file was converted; the pane import loop below receives it
		/// either way.
		/// </summary>
		UISettings _legacyUISettings = null;
		/// <summary>
		/// Called once, from DoCreateResources. Order matters: library pane, toolbox configuration,
		/// project events, UI settings, toolbox frame, library frame, visibility, edit view, and
		/// finally the item state refresh.
		/// </summary>
		private void CreateToolboxAndLibraryResource()
		{
			// Check which fallback strategy for ToolboxItems should be used.
			string appSetting = System.Configuration.ConfigurationManager.AppSettings.Get("Toolbox_UseSnapInFallback");
			if (appSetting != null && appSetting.Length > 0)
			{
				// Compared case-insensitively, so "TRUE" or "True" enables the fallback; any other
				// value leaves it off.
				if (appSetting.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "true")
				{
					_useSnapInFallbackStrategy = true;
				}
			}

			// The LibraryService is base for Everything here. It creates or loads the library pane to the Toolbox,
			// but without UI functionality => it's headless. If you want filter the libraries,
			// you can filter the lib services toolbox items before OnToolboxChanged()
			LibraryService svc = LibraryService;
			svc.GetOrCreatePane();	// Hidden overloaded!

			// Empty Toolbox
			ToolboxService.Configuration_Load();

			// !!!!! Do this after toolboxService.Configuration_Load()
			ToolboxService.ConnectToProjectEvents();

			// Frame setting interplay between Toolbox and Library Pane Control.
			UISettingsEx uiSettings = ToolboxUISettings_Load();

			// The toolbox frame is always opened, whether or not the library feature is supported.
			ToolboxContainer toolBoxframe = OpenFrame("ToolboxFrame", "Toolbox.xml");

			ArrayList toolboxPaneNames = new ArrayList();

			IConfiguration config = (IConfiguration)Context.GetService(typeof(IConfiguration));
			// A missing configuration service counts as the library feature being unsupported.
			bool activeLibrary = config != null && config.IsFeatureSupported(Feature.Library);

			string paneName = null;
			foreach (IPane pane in ToolboxService.Panes)
			{
				paneName = pane.Name;
				// Each pane name is added once. For example panes Basic, Library, Basic, with the
				// library in its own frame, give the list {"Basic", "*"}.
				if (-1 == toolboxPaneNames.IndexOf(pane.Name))
				{
					// The Library pane joins the toolbox frame only when the feature is supported
					// and the library is meant to live in that frame.
					if (paneName == "Library")
					{
						if (activeLibrary && LibraryInToolboxframe)
						{
							toolboxPaneNames.Add(paneName);
						}
					}
					else
					{
						toolboxPaneNames.Add(paneName);
					}
				}
			}
			// "*" is always the last entry of the display list.
			toolboxPaneNames.Add("*");

			if (toolBoxframe.ToolboxCtrl != null)
			{
				toolBoxframe.ToolboxCtrl.DisplayPanes = toolboxPaneNames.ToArray(typeof(string)) as string[];
				toolBoxframe.ToolboxCtrl.Context = this.Context;
				// The loaded UI settings are applied to the control before the frame's own setting
				// is restored.
				toolBoxframe.ToolboxCtrl.PCM_SetSettings(uiSettings);

				FrameSetting toolBoxFrameSetting = uiSettings.FramesSettings.GetSetting("ToolboxFrame");
				if (toolBoxFrameSetting != null)
				{
					SetSettings("ToolboxFrame", toolBoxFrameSetting);
				}
			}

			ToolboxContainer libraryContainer = null;
			// Without the library feature no library frame is opened, and the steps below that
			// need it are skipped.
			if (activeLibrary)
			{
				libraryContainer = OpenFrame("LibraryFrame", "Library.xml");
			}

			if (libraryContainer != null && libraryContainer.ToolboxCtrl != null)
			{
				// Exactly one pane name is displayed in the library frame: "Library" when the
				// library has its own frame, "empty" otherwise.
				if (!LibraryInToolboxframe)
				{
					// Library is in GlobalFrame
					libraryContainer.ToolboxCtrl.DisplayPanes = new string[1] {"Library"};
				}
				else
				{
					// Library is in ToolboxFrame 
					libraryContainer.ToolboxCtrl.DisplayPanes = new string[1] {"empty"};
				}

				libraryContainer.ToolboxCtrl.Context = this.Context;
				libraryContainer.ToolboxCtrl.PCM_SetSettings(uiSettings);

				FrameSetting libraryFrameSetting = uiSettings.FramesSettings.GetSetting("LibraryFrame");
				if (libraryFrameSetting != null)
				{
					SetSettings("LibraryFrame", libraryFrameSetting);
				}
			}

			// A converted legacy file gives each pane its own icon size, after the frames' settings.
			foreach (ToolboxContainer container in frames.Values)
			{
				foreach (IPane pane in ToolboxService.Panes)
				{
					// Each pane's control is looked up by pane name in every open frame; panes a
					// frame does not show give null and are skipped.
					PaneCtrl paneCtrl = ((IPaneContainerManager)container.ToolboxCtrl).GetContentControl(pane.Name) as PaneCtrl;
					if (paneCtrl != null)
					{
						paneCtrl.ImportOldUISettings(_legacyUISettings);
					}
				}
			}

			// The library frame is shown only when the library lives in it; if that frame was
			// never opened, the call does nothing.
			bool makeVisible = !LibraryInToolboxframe;
			SwitchFrame makeVisibleOrNot = (makeVisible) ? SwitchFrame.Visible : SwitchFrame.Invisible;
			SwitchFrameVisible("LibraryFrame", makeVisibleOrNot);

			UiSimplifier uiSimplifier = new UiSimplifier(this.Context);
			if (uiSimplifier != null)
			{
				// The edited view starts as the application's active frame.
				EditView = uiSimplifier.ActiveFrame;
			}

			// Computes the initial item states and hides panes that do not apply to the starting
			// view.
			RefreshToolboxState(null, true);
		}

		/// <summary>
		/// Moves a pane between two open frames. Nothing happens unless both frames and both
		/// controls exist. An empty source frame is hidden, and the moved pane becomes the selected
		/// toolbox category.
		/// </summary>
		public void PaneContainerMove(string paneContainerKey, string sourceFrameName, string targetFrameName)
		{
			//
			// Check for consistent State!
			ToolboxContainer targetToolboxContainer = GetFrame(targetFrameName);
			ToolboxContainer sourceToolboxContainer = GetFrame(sourceFrameName);

			if ((null == targetToolboxContainer) || (null == sourceToolboxContainer))
			{
				// We want that both frames exist.
				return;
			}

			IPaneContainerManager sourcePaneManager = sourceToolboxContainer.ToolboxCtrl;
			IPaneContainerManager targetPaneManager = targetToolboxContainer.ToolboxCtrl;

			if ((null == sourcePaneManager) || (null == targetPaneManager))
			{
				// We want that both manager exist
				return;
			}

			// Settings of snapin
			if (paneContainerKey == "Library")
			{
				// Moving the Library pane out of the library frame places it in the toolbox frame
				// (flag true); moving it the other way sets the flag to false.
				LibraryInToolboxframe = sourceToolboxContainer.Frame == "LibraryFrame";
			}

			// Do the moving, but in right order, so no user can see sudden artifacts.
			sourcePaneManager.RemoveContentControl(paneContainerKey);
			SwitchFrameVisibility(targetToolboxContainer, SwitchFrame.Visible);	// New frame always visible
			targetPaneManager.AddContentControl(paneContainerKey);
			
			// Make old frame invisible if last pane in it
			if (0 == sourcePaneManager.NumberOfPaneContainer)
			{
				// The source frame is hidden only when no pane containers remain in it.
				SwitchFrameVisibility(sourceToolboxContainer, SwitchFrame.Invisible);
			}

			// Make Target frame active
			targetToolboxContainer.ActivateFrame();

			// Refresh toolbox state & make active
			RefreshToolboxState(null, true);
			((System.Drawing.Design.IToolboxService)ToolboxService).SelectedCategory = paneContainerKey;
		}
		
		/// <summary>
		/// Works in three rounds. Items with no view are disabled; otherwise items are first marked
		/// Unknown and the current toolbox user sets their states. Items still Unknown then go
		/// either to the snap-in named on the item (fallback on) or straight to Disabled. Any item
		/// still Unknown after that is disabled.
		/// </summary>
		private void RefreshToolboxItems(IPane specifiedPane)
		{
			Hashtable itemChecklist = new Hashtable(50);
			ArrayList toolboxItems = new ArrayList(50);
			// The view is captured once, so every pane in this pass uses the same decision.
			bool hasView = (currentEditView != null);

			if (this.ToolboxService != null)
			{
				foreach (Pane pane in this.ToolboxService.Panes)
				{
					// Library panes are never touched here; their items keep their states.
					if (pane is LibraryPane)
					{
						continue;
					}

					// With a specified pane, only that pane is refreshed.
					if (specifiedPane != null && specifiedPane != pane)
					{
						continue;
					}

					if (!hasView)
					{
						foreach (IToolboxItem item in pane.Items)
						{
							item.State = ToolboxItemState.Disabled;
						}
					}
					else
					{
						// Unknown marks the items that no toolbox user has decided yet.
						foreach (IToolboxItem item in pane.Items)
						{
							item.State = ToolboxItemState.Unknown;
						}
						toolboxItems.AddRange(pane.Items);
					}
				} // foreach: pane
			}   // if: toolboxService.

			if (hasView)
			{
				// Skipped when nothing was collected or no toolbox user is found. If the user
				// throws, the error is logged and the items stay Unknown for the rounds below.
				if (toolboxItems.Count > 0 && (CurrentToolboxUser != null))
				{
					try
					{
                        // Instance provides the States, but they check only there own obj and invalid other

						CurrentToolboxUser.SetToolboxItemsState(toolboxItems, currentEditView);
					}
					catch(Exception e)
					{
						string instanceTypeName = CurrentToolboxUser.GetType().Name;
                        LibraryConstants.LogMessageError("Exception while calling IToolboxUserDynamic.SetToolboxItemsState to " + instanceTypeName, this, e);
					}
				}  //if: toolboxItems.Count

				// Begin: Check for disabled items and assign them to the snapin who might enable it
				foreach (IToolboxItem item in toolboxItems)
				{
					if (item.State == ToolboxItemState.Unknown)
					{
						// For example, with the fallback on, an unresolved item whose SnapIn is
						// "X" is queued under "X". An item with an empty SnapIn name is disabled
						// at once.
						if ( (_useSnapInFallbackStrategy) && 
							(item.SnapIn != null) && (item.SnapIn.Length > 0) )
						{
							// For each SnapIn one DisabledItems Collection
							ArrayList disabledItems = itemChecklist[item.SnapIn] as ArrayList;
							if (disabledItems == null)
							{
								disabledItems = new ArrayList();
								itemChecklist.Add(item.SnapIn, disabledItems);
							}
							disabledItems.Add(item);
						}
						else
						{
							item.State = ToolboxItemState.Disabled;
						}
					} // end: if
				} // end: for
				// End: Check for disabled items and assign them to the snapin who might enable it
			}

			//
			// Now get support from SnapIn contributer
			if (itemChecklist.Count > 0)
			{
				if (this.Context != null)
				{
					// Each queued snap-in name is resolved through the host's indexer.
					ISnapInHost snapInHost = this.Context.GetService(typeof(ISnapInHost)) as ISnapInHost;

					IDictionaryEnumerator snapInEnumerator = itemChecklist.GetEnumerator();
					while (snapInEnumerator.MoveNext())
					{
						string          snapInName     = snapInEnumerator.Key as string;
						ArrayList       contributorList = snapInEnumerator.Value as ArrayList;

						IToolboxUserDynamic snapInSink = snapInHost[snapInName] as IToolboxUserDynamic;
						// Skipped when the named snap-in is the current toolbox user, because it
						// already had its turn above.
						if (snapInSink != null && (CurrentToolboxUser != snapInSink) )
						{
							try 
							{
								snapInSink.SetToolboxItemsState(contributorList, currentEditView);
							}
							catch(Exception e)
							{
								string instanceTypeName = snapInSink.GetType().Name;
								LibraryConstants.LogMessageError("Exception while calling IToolboxUserDynamic.SetToolboxItemsState to " + instanceTypeName, this, e);
								
							}
						}
						// Align State of ToolboxItem (so do not have constrains for them)
						foreach (IToolboxItem item in contributorList)
						{
							// Whatever the named snap-in did not decide, including after an
							// exception, ends up disabled.
							if (item.State == ToolboxItemState.Unknown)
							{
								item.State = ToolboxItemState.Disabled;
							}
						}
					} // end: while snapin enumerator
				} // end: if this.Context != null
				else
				{
					// Without a context, no snap-in can be asked, so every queued item still
					// Unknown is disabled.
					foreach (ArrayList items in itemChecklist.Values)
					foreach (IToolboxItem item in items)
					{
						if (item.State == ToolboxItemState.Unknown)
						{
							item.State = ToolboxItemState.Disabled;
						}
					}
				}
			} // end: count > 0
		}

		/// <summary>
		/// Resolved lazily and cached until reset to null, as DoDetach does.
		/// </summary>
		private IToolboxUserDynamic _currentToolboxUser = null;
		/// <summary>
		/// Looks first for a service on the current view's provider, then falls back to the view's
		/// snap-in. Returns null when there is no view or neither one implements the interface.
		/// </summary>
		internal IToolboxUserDynamic CurrentToolboxUser
		{
			get
			{
				// Can henceforth be null!
				if (_currentToolboxUser == null && currentEditView != null)
				{
					// Level 1 = View
					if (currentEditView.ServiceProvider != null)
					{
						_currentToolboxUser = currentEditView.ServiceProvider.GetService(typeof(IToolboxUserDynamic)) as IToolboxUserDynamic;
					}

					// Level 2 = SnapIn
					if (_currentToolboxUser == null && currentEditView.SnapIn != null)
					{
						_currentToolboxUser = currentEditView.SnapIn as IToolboxUserDynamic;
					}
				}

				return _currentToolboxUser;
			}
		}

		private SnapInSettings _snapInSettings = null;
		/// <summary>
		/// Refreshes item states and, when asked, hides panes that do not apply to the current
		/// view. A view whose snap-in type is named AppProjectSnapIn returns immediately. A
		/// specified pane is stored as that snap-in's new default and limits the refresh to that
		/// pane.
		/// </summary>
		public void RefreshToolboxState(IPane specifiedPane, bool hideInvisiblePanes)
		{
			string defaultPaneName = string.Empty;
			if (currentEditView != null)
			{
				string currentViewName = currentEditView.ToString();	// never delete this line, only for debugging

				if (currentEditView.SnapIn != null)
				{
					Type snapInType = currentEditView.SnapIn.GetType();
					if (snapInType != null)
					{
						// We need here to acces the AppProject SnapIn before the pane is active
						// => implementation of GetPaneScope() throw an exception in this phase
						// => we leave RefreshItemState() here
						if (snapInType.Name == "AppProjectSnapIn")
						{
							return;
						}

						if (_snapInSettings != null)
						{
							// The default is read before the specified pane overwrites it, so this
							// call hides panes using the earlier default.
							defaultPaneName = _snapInSettings.GetDefaultPane(snapInType.Name);

							// Stored defaults are not updated while a culture change is in
							// progress.
							if (specifiedPane != null && !ToolboxService.ChangingCultureInProgress)	//  Note: latest user clicked pane category (e.g. a)
							{
								_snapInSettings.SetDefaultPane(snapInType.Name, specifiedPane.Name);
							}
						}
					}
				}
			}

			ResetActiveItem();

			// Must be done beside View != null too
			RefreshToolboxItems(specifiedPane);

			// A refresh limited to one pane never hides panes.
			if (specifiedPane != null)
			{
				return;
			}

			if (hideInvisiblePanes)
			{
				ToolboxService.HidePanes(currentEditView, defaultPaneName);
			}
		}

		// Fix the view toolbox bug
		private void ResetActiveItem()
		{
			// Uses the field rather than the property, so nothing happens if the toolbox service
			// was never resolved.
			if (toolboxService != null)
			{
				Pane pane = toolboxService.GetPane(null, true);

				if (pane != null)
				{
					if (pane.ActiveItem != null)
					{
						pane.ActiveItem = null;
					}
				}
			}
		}

		/// <summary>
		/// Lists every library of the project library pane that is writable, modified and not of
		/// project type, each one checked in advance. Returns true only when the user dismisses the
		/// dialog; returns false when no library needs saving.
		/// </summary>
		private bool CheckOpenLibraries() 
		{
			bool bCancel = false;

			LibraryPane projLibPane = LibraryService.GetProjectLibraryPane();

			if (projLibPane != null && projLibPane.Libraries.Count > 0)
			{
				CloseAndSaveDlg saveDlg = new CloseAndSaveDlg();
				foreach (Library library in projLibPane.Libraries)
				{
					if (!library.Readonly && library.Modified && library.LibraryType != LibraryTypes.Project)
					{
						saveDlg.ListBox.Items.Add(new LibraryCheckEntry(library), true);
					}
				}
				
				// The dialog appears only when at least one library qualifies.
				if (saveDlg.ListBox.Items.Count > 0)
				{
					saveDlg.ShowDialog(); 

					// OK with saving selected stores the checked libraries; OK without it stores
					// nothing but still lets the close continue.
					if (System.Windows.Forms.DialogResult.OK == saveDlg.DialogResult)
					{
						if (saveDlg.DoSave)
						{
							foreach (LibraryCheckEntry entry in saveDlg.ListBox.CheckedItems)
							{
								entry.Library.Save();
							}
						}
					}
					else
					{
						bCancel = true;
					}
				}
				// The dialog is disposed whether or not it was shown.
				saveDlg.Dispose();
			}

			return bCancel;
		}

		/// <summary>
		/// The configuration dialog opens only when the current view offers an item creator. Any
		/// exception is shown through the error service if one exists, and the active item is reset
		/// afterwards in every case.
		/// </summary>
		public void OnConfigureToolbox()
		{
			try
			{
				IToolboxDataItemCreator creator = GetIToolboxDataItemCreator();
				if (creator != null)
				{
					ToolboxConfigDialog configDlg = new ToolboxConfigDialog(creator);

					configDlg.ShowInTaskbar = false;
					configDlg.ShowDialog();
					configDlg.Dispose();
				}
			}
			catch(Exception e)
			{
				IUIErrorService errorService = this.Context != null ? this.Context.GetService(typeof(IUIErrorService)) as IUIErrorService : null;
				if (errorService != null)
					errorService.DisplayErrorMessage(null, System.Windows.Forms.MessageBoxButtons.OK, UIErrorServiceLevel.Error, "Toolbox", e.Message);
			}
			ResetActiveItem();
		}

		/// <summary>
		/// Null when there is no current view or its service provider does not offer a creator.
		/// </summary>
		private IToolboxDataItemCreator GetIToolboxDataItemCreator()
		{
			if (currentEditView == null)
			{
				return null;
			}

			IToolboxDataItemCreator creator = 
				currentEditView.ServiceProvider.GetService(typeof(IToolboxDataItemCreator)) as IToolboxDataItemCreator;
			if (creator == null)
			{
				return null;
			}

			return creator;
		}

		#endregion

		#region Pre-Detach

		/// <summary>
		/// When canCloseQuery is false, it unhooks view selection, saves the UI settings and closes
		/// both frames; otherwise it does nothing. It always reports OK.
		/// </summary>
		protected override PreDetachResult DoPreDetach(bool canCloseQuery)
		{
			// Skip pre-detach part if we are not allawed to close
			if (!canCloseQuery)
			{
				// Remove event Handler
				IEvent ev = this.EventManager.GetEvent("ViewSelectedEvent", true, EventPromoteFlags.LocalOnly);
				if (ev != null)
				{
					ev.Targets -= new ViewSelectedEventHandler(OnViewSelectedEvent);
				}

				// Must run before the frames are closed, because the settings are read from the
				// open frames and their controls.
				ToolboxUISettings_Save();

				// A frame that was never opened, such as the library frame without the library
				// feature, is ignored by CloseFrame.
				CloseFrame("ToolboxFrame");
				CloseFrame("LibraryFrame");
			}
			return PreDetachResult.OK;
		}
        #endregion
    }
}
