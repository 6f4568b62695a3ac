/*
 * Builds the view shown for a frame resource: a toolbox control filling the area, plus a Trashbin
 * docked at the bottom when the frame name lacks "Library". The constructor creates a service
 * container whose parent is the snap-in context, registers the resource manager, this view as
 * command target and a local selection service, then hands itself to the frame through SetView.
 * Service lookups try the local selection service first, then the container, then the base
 * control. Commands are forwarded to the toolbox control, and Dispose removes the three registered
 * services before disposing the toolbox control.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    public class ToolboxContainer : System.Windows.Forms.Control, IView, ICommandTarget, System.IServiceProvider
    {
        // reference to the snapin
        private LibrarySnapIn         libSnapIn = null;
        /// <summary>
        /// Stays null when the resource passed to the constructor is not an IFrame.
        /// </summary>
        private ToolboxCtrl           tbctrl;

        // own resource object
        private IResource           tbres;
        /// <summary>
        /// Services missing here are looked up in the parent, the snap-in context.
        /// </summary>
        private IServiceContainer serviceProvider;

        // Frame created for each Resource
        private String              frame = String.Empty;
        private LocalSelectionService _localSelectionService = new LocalSelectionService();

        public IResource Resource
        {
            get
            {
                return tbres;
            }
        }

        public String Frame
        {
            get
            {
                return frame;
            }
        }

        public ToolboxCtrl ToolboxCtrl
        {
            get
            {
                return tbctrl;
            }
        }

        public Trashbin Trashbin
        {
            get
            {
                // Relies on the constructor's add order: index 1 holds the trashbin only when both
                // controls were added; a Library frame has one control and gets null.
                if (Controls.Count == 2)
                    return (Trashbin)this.Controls[1];
                else
                    return null;
            }
        }

		#region Construction, Destruction

		public ToolboxContainer(LibrarySnapIn snapin, IResource res, String frame)
		{
            libSnapIn = snapin;
            tbres = res;
            this.frame = frame;
            IFrame iFrame = tbres as IFrame;
            if (iFrame != null)
            {
                serviceProvider = new ServiceContainer(snapin.Context);
                tbctrl = new ToolboxCtrl(libSnapIn, serviceProvider, frame);
                // Reading Handle forces the toolbox control's window handle to be created now; the
                // value itself is not used.
                IntPtr dummyHandle = tbctrl.Handle;
                tbctrl.Dock = System.Windows.Forms.DockStyle.Fill;
                // Case-sensitive substring test: "Library" or "MyLibraryView" gives a toolbox
                // only, any other name also gets a trashbin.
                if (this.frame.IndexOf("Library") != -1)
			        this.Controls.AddRange(new System.Windows.Forms.Control[] {tbctrl});
                else
                {
                    Siemens.Welrator.Hmi.Utah.Library.Trashbin trashbin= new Siemens.Welrator.Hmi.Utah.Library.Trashbin(libSnapIn.Context);
                    trashbin.Dock = System.Windows.Forms.DockStyle.Bottom;
                    // The toolbox must stay first so the trashbin lands at index 1, where the
                    // Trashbin property reads it.
                    this.Controls.AddRange(new System.Windows.Forms.Control[] { tbctrl, trashbin });
                }
                serviceProvider.AddService(typeof(IResourceManager), libSnapIn.UtahResourceManager);
                // Control returns this container, so commands reaching the frame's command target
                // end up in OnCommand below.
                serviceProvider.AddService(typeof(ICommandTarget), Control);
                serviceProvider.AddService(typeof(System.ComponentModel.Design.ISelectionService), _localSelectionService);
                // Called last, after the child controls and services are in place.
                iFrame.SetView(this);
            }
		}
               
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
                // Null when the resource was not an IFrame, so no services were registered.
                if (serviceProvider != null)
                {
                    serviceProvider.RemoveService(typeof(IResourceManager));
                    serviceProvider.RemoveService(typeof(ICommandTarget));
                    serviceProvider.RemoveService(typeof(System.ComponentModel.Design.ISelectionService));
                    serviceProvider = null;
                }
                libSnapIn = null;
                if (tbctrl != null) tbctrl.Dispose();
				tbctrl = null;
				tbres = null;
                _localSelectionService = null;
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Implementation IView

		public Control Control
		{
			get
			{
				return this;
			}
		}
            
        ISnapIn IView.SnapIn
        {
            get
            {
                return libSnapIn;
            }
        }

        IServiceProvider IView.ServiceProvider
        {
            get
            {
                return serviceProvider;
            }
        }

        Boolean IView.CanClose()
        {
            // Whether the view may close is left to the snap-in, keyed by this frame's name.
            return libSnapIn.CanCloseFrame(frame);
        }

        Boolean IView.Close()
        {
            return true;
        }

        #endregion

        #region Implementation of IServiceProvider

        object System.IServiceProvider.GetService(Type serviceType)
        {
            // Answered before the container so the parent's selection service is never returned
            // for this type.
            if (serviceType == typeof(System.ComponentModel.Design.ISelectionService))
            {
                return _localSelectionService;
            }
            if (null != serviceProvider)
            {
                object o = serviceProvider.GetService(serviceType);
                if (null != o)
                {
                    return o;
                }
            }
            // Falls back to the control's own site-based lookup.
            return base.GetService(serviceType);
        }
        #endregion

        #region ICommandTarget Member

        bool ICommandTarget.OnCommand(Object sender, CommandArgs commandArgs)
        {
            // Going through the interface reaches ToolboxCtrl's ICommandTarget implementation even
            // if it is implemented explicitly.
            ICommandTarget commandTarget = tbctrl;
            return commandTarget.OnCommand(sender, commandArgs);
        }

        #endregion

        #region "active frame interface"

        // activate a frame
        internal void ActivateFrame()
        {
            // Only dockable frames are activated; for any other resource this does nothing.
            IDockableFrame iframe = tbres as IDockableFrame;
            if (iframe != null)
                iframe.ActivateFrame();
        }

        #endregion

    }
}
