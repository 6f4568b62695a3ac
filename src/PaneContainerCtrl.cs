/*
 * Hosts a single content control under a caption button, inside a frame whose parent, when it
 * implements IPaneContainerManager, handles activation, relocation and the show-text and big-icons
 * switches. When the content is a Control, the container becomes its site and service provider.
 * Service lookups for IContentControlService are answered by the container itself, and all other
 * types go to the supplied service container. Activation, expansion and visibility are kept as
 * flags in one state value, and each change calls the matching callback on the content control
 * before the flag is flipped. PaneContainerCtrlComparer orders containers with the key "Library"
 * first, then by descending Index.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// PaneContainer is a tricky control.  Logically it lives with in a a PaneCtrl, however
    ///  it's contained content control owns their own designer, which can't be nested.
    /// </summary>
    public sealed class PaneContainerCtrl : System.Windows.Forms.ContainerControl, ISite, IContainer, IContentControlService, IPaneContainerCtrl, IPaneContainerCtrlEx
    {
        #region Members

        /// <summary>
        /// Copied from the content control during initialization and used as caption text, as the
        /// Key property and as the identifier passed to the manager on relocation, so it stays
        /// readable after the content control is released.
        /// </summary>
        string _key = string.Empty;
        IContentControl _contentControl;
        TBCaptionButton _captionButton;
        /// <summary>
        /// Filled through IPaneContainerCtrlEx; cleared and set to null during disposal.
        /// </summary>
        ArrayList _toolbarItems = new ArrayList(10);

        Size _minimumSize = Size.Empty;
        IServiceContainer _serviceContainer;
        bool _disposed = false;
        /// <summary>
        /// Holds the active, expanded and visible flags; it starts at its default value and changes
        /// only through the three explicit IPaneContainerCtrl properties.
        /// </summary>
        ContentControlState _state;
        /// <summary>
        /// Counts drag-over events since the last drag enter, so that an inactive pane can activate
        /// itself after a sustained hover.
        /// </summary>
        int _dragDropCount = 0;
        #endregion Members

        #region Signal handling
        /// <summary>
        /// Set just before this container asks its manager to change show-text or big icons, so the
        /// matching IPaneContainerCtrl handler can tell the change came from its own content
        /// control.
        /// </summary>
        bool callingControl = false;
        #endregion

        #region Construction and termination

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="inContentControl">The content control to contain</param>
        /// <param name="inServiceContainer">A Container for needed services.</param>
        public PaneContainerCtrl(IContentControl inContentControl, IServiceContainer inServiceContainer)
        {
            this._contentControl = inContentControl;
            this._serviceContainer = inServiceContainer;
            this.InitializeControl();
        }

        private void InitializeControl()
        {
            // Drops are accepted only when the content control implements IContentControlDragDrop,
            // because the drag handlers below forward only to that interface.
            bool isDragDrop = this._contentControl is IContentControlDragDrop;
            if (isDragDrop)
            {
                this.AllowDrop = true;
            }
            else
            {
                this.AllowDrop = false;
            }

            this._minimumSize = new Size(100, 100);
            // The caption button shows the key as Text and the content control's caption as
            // DisplayName; CultureChanged later refreshes only DisplayName.
            string displayName = this._contentControl.GetCaption();
            this._captionButton = new TBCaptionButton();
            this._captionButton.DisplayName = displayName;

            this._key = this._contentControl.Key;   

            this._captionButton.Text = this._key;
            this._captionButton.Name = "Caption";
            this._captionButton.Height = PaneCtrl.PaneHeaderHeight - 1;
            this._captionButton.TabIndex = 0;
            this._captionButton.Dock = DockStyle.Top;
            // Clicking the caption asks the parent manager to activate this container.
            this._captionButton.Click += new EventHandler(OnCaptionButton_Click);

            Control control = this._contentControl as Control;
            if (control != null)
            {
                // Making this container the site routes the content control's GetService calls
                // through IServiceProvider.GetService below.
                control.Site = this;
                control.Top = PaneCtrl.PaneHeaderHeight;
                control.BackColor = ToolboxConstants.ToolboxBackColor;
                control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
                // Uses the same height formula as OnResize: client height minus 1 minus the
                // control's Top.
                control.Height = (this.ClientSize.Height) - 1 - control.Top;
                control.Dock = DockStyle.Top;
                control.Parent = this;
                control.Visible = true;
                // Reading Handle forces the window handle to exist before OnInit runs; the value
                // itself is not used.
                IntPtr handle = control.Handle;
            }

            // OnInit runs after the content control is parented and has a handle, and before the
            // caption button is added to this container.
            this._contentControl.OnInit();

            this._captionButton.Parent = this;
        }
        /// <summary>
        /// Keeps the content 2 pixels narrower than the client area and ending 1 pixel above its
        /// bottom; for example, a 200x300 client area with the control's Top at 20 gives a size of
        /// 198x279.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {

            Control control = this._contentControl as Control;
            if (control != null)
            {
                control.Size = new Size(this.ClientSize.Width - 2,
                    (this.ClientSize.Height) - 1 - control.Top);
            }
            base.OnResize(e);
        }


        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            // A new drag starts the hover count from zero.
            this._dragDropCount = 0;
            base.OnDragEnter(drgevent);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            IContentControlDragDrop dragDropControl = this._contentControl as IContentControlDragDrop;
            if (dragDropControl != null)
                dragDropControl.HandleDragDrop(drgevent);
            base.OnDragDrop(drgevent);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            IContentControlDragDrop dragDropControl = this._contentControl as IContentControlDragDrop;
            if (dragDropControl != null)
                dragDropControl.HandleDragOver(drgevent);
            // While inactive, each drag-over increments the count; the 26th event, and every later
            // one while the pane is still inactive, calls Activate, which asks the parent manager
            // to activate this container.
            if (!ContentControlStateHelper.IsActive(this._state))
            {
                if (++this._dragDropCount > 25)
                {
                    ((IContentControlService)this).Activate();
                }
            }

        }

        /// <summary>
        /// Called whenever the frame is actualy being desposed.
        /// </summary>
        /// <param name="disposing">True if disposing, false if finalizing</param>
        protected override void Dispose(bool disposing)
        {
            // The guard makes the teardown run once, while base.Dispose still runs on every call.
            if (!this._disposed)
            {
                if (this._toolbarItems != null)
                {
                    this._toolbarItems.Clear();
                    this._toolbarItems = null;
                }

                if (this._captionButton != null)
                {
                    // The handler is removed before the button is disposed so the button no longer
                    // references this container.
                    this._captionButton.Click -= new EventHandler(OnCaptionButton_Click);
                    this._captionButton.Dispose();
                    this._captionButton = null;
                }
                if (this._contentControl != null)
                {
                    // OnDestroy is always called on a present content control; Dispose is called
                    // only if it implements IDisposable.
                    this._contentControl.OnDestroy();
                    IDisposable temp = this._contentControl as IDisposable;
                    if (temp != null)
                        temp.Dispose();
                    this._contentControl = null;
                }

                // After this, GetService returns null for every type except
                // IContentControlService.
                this._serviceContainer = null;

                this._disposed = true;
                GC.SuppressFinalize(this);
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Null when there is no parent or the parent is not a manager; every caller checks for
        /// that.
        /// </summary>
        private IPaneContainerManager ContainerManager
        {
            get
            {
                return this.Parent as IPaneContainerManager;
            }
        }
        #endregion

        #region Private Implementation
        private void OnCaptionButton_Click(object sender, EventArgs e)
        {
            IPaneContainerManager manager = this.ContainerManager;
            if (manager != null)
            {
                manager.Activate(this);
            }
        }

        #endregion



        #region IPaneContainerCtrlEx

        void IPaneContainerCtrlEx.AddToolbarItems(System.Collections.ArrayList inList)
        {
            // A null list is ignored; other items are appended, and duplicates are kept.
            if (inList == null) return;

            this._toolbarItems.AddRange(inList);
        }
        System.Collections.ArrayList IPaneContainerCtrlEx.GetToolbarItems()
        {
            // ArrayList.Clone makes a shallow copy, so callers can change the list without
            // affecting the container, while the item objects themselves are shared.
            return this._toolbarItems.Clone() as ArrayList;
        }
        void IPaneContainerCtrlEx.ClearToolbarItems()
        {
            this._toolbarItems.Clear();
        }
        #endregion

        #region IContentControlBase

        void IContentControlBase.CultureChanged()
        {
            if (this._contentControl != null)
            {
                string displayName = this._contentControl.GetCaption();
                this._captionButton.DisplayName = displayName;
                // Invalidate followed by Update repaints the caption immediately, before the
                // content control handles the culture change.
                this._captionButton.Invalidate();
                this._captionButton.Update();
                this._contentControl.CultureChanged();
            }
        }

        bool IContentControlBase.IsPaneVisible
        {
            get
            {
                // Without a content control, the pane counts as not visible, MaxPaneHeight is 0
                // and GetPane returns null.
                if (this._contentControl != null)
                    return this._contentControl.IsPaneVisible;
                return false;
            }
        }

        #endregion //IContentControlBase

        #region IPaneContainerCtrl Members

        IContentControl IPaneContainerCtrl.GetContentCtrl()
        {
            return this._contentControl;
        }
        IContentControl IPaneContainerCtrl.ContentControl
        {
            get
            {
                return this._contentControl;
            }
        }
        int IContentControlBase.MaxPaneHeight
        {
            get
            {
                if (this._contentControl != null)
                {
                    return this._contentControl.MaxPaneHeight;
                }
                return 0;
            }
        }
        void IContentControlBase.RefreshContent(bool resetSelection)
        {
            if (this._contentControl != null)
            {
                this._contentControl.RefreshContent(resetSelection);
            }
        }

        IPane IContentControlBase.GetPane()
        {
            if (this._contentControl != null)
            {
                return this._contentControl.GetPane();
            }
            return null;
        }

        bool IPaneContainerCtrl.Active
        {
            get { return ContentControlStateHelper.IsActive(_state); }

            set
            {
                if (value)
                {
                    // Activating an inactive container first expands it through DeCollapsed and
                    // then calls OnActivate; deactivating calls OnDeActivate but does not collapse
                    // the container.
                    if (ContentControlStateHelper.IsActive(_state))
                        return;
                    ((IPaneContainerCtrl)this).DeCollapsed = true;
                    this._contentControl.OnActivate();
                }
                else
                {
                    if (!ContentControlStateHelper.IsActive(_state))
                        return;
                    this._contentControl.OnDeActivate();
                }
                // The early returns let this XOR run only when the helper reports the opposite of
                // value, so it acts as set or clear; for example, an inactive container set to
                // true gets ccsIsActive turned on, and a second true returns before any callback.
                _state ^= ContentControlState.ccsIsActive;
            }
        }

        bool IPaneContainerCtrl.DeCollapsed
        {
            get { return ContentControlStateHelper.IsDecollapsed(_state); }

            set
            {
                if (value)
                {
                    if (ContentControlStateHelper.IsDecollapsed(_state))
                        return;
                    this._contentControl.OnDeCollapse();
                }
                else
                {
                    if (!ContentControlStateHelper.IsDecollapsed(_state))
                        return;
                    this._contentControl.OnCollapse();
                }
                // Same pattern for ccsIsExpanded: OnDeCollapse or OnCollapse runs only on a real
                // change.
                _state ^= ContentControlState.ccsIsExpanded;
            }
        }
        bool IPaneContainerCtrl.Visible
        {
            get { return ContentControlStateHelper.IsVisible(_state); }

            set
            {
                if (value)
                {
                    if (ContentControlStateHelper.IsVisible(_state))
                        return;
                    this._contentControl.OnShow();
                }
                else
                {
                    if (!ContentControlStateHelper.IsVisible(_state))
                        return;
                    this._contentControl.OnHide();
                }
                // Same pattern for ccsIsVisible; this explicit Visible is separate from the
                // inherited Control.Visible.
                _state ^= ContentControlState.ccsIsVisible;
            }
        }

        string IContentControlBase.CommandPrefix
        {
            get
            {
                return this._contentControl.CommandPrefix;
            }

            set
            {
                this._contentControl.CommandPrefix = value;
            }
        }
        /// <summary>
        /// Returns the stored key rather than asking the content control, so it works after
        /// disposal.
        /// </summary>
        string IContentControlBase.Key
        {
            get
            {
                return this._key;
            }
        }
		#region Signal Handlers
        /// <summary>
        /// Normally forwards the value to the content control. When callingControl is set, the
        /// content control is skipped because it started the change, and the flag is cleared,
        /// except that a false value returns early and leaves the flag set.
        /// </summary>
        void IPaneContainerCtrl.EnableBigIcons(bool newValue)
        {
            if (!callingControl)
                this._contentControl.SetBigIcons(newValue);
            else
            {
				if (newValue==false)
				{
					return;
				}
            }
            callingControl = false;
        }


        /// <summary>
        /// Normally forwards the value to the content control. When callingControl is set, the
        /// content control is skipped, and the flag is cleared for both true and false values.
        /// </summary>
        void IPaneContainerCtrl.EnableShowText(bool newValue)
        {
            if (!callingControl) 
                this._contentControl.SetShowText(newValue);
            else
            {
				if (newValue==false)
				{
					callingControl = false;
					return;
				}
            }
            callingControl = false;
        }
		#endregion

        /// <summary>
        /// Passes straight through to the content control; PaneContainerCtrlComparer sorts
        /// containers by this value.
        /// </summary>
        int IContentControlBase.Index
        {
            get
            {
                return this._contentControl.Index;
            }

            set
            {
                this._contentControl.Index = value;
            }
        }


        #endregion IPaneContainerCtrl Members

        #region Container Event handlers

        #region Overridden methods

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Override the control's paint method to supply a gray background and a line
        /// around the content control
        /// </summary>
        /// <param name="e">Paint event arguments provided by the framework.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);  // --> Invalidate paint for child controls
            Graphics g = e.Graphics;
            // The whole client area is filled gray here, instead of in OnPaintBackground.
            g.FillRectangle(Brushes.Gray, new Rectangle(new Point(0, 0), this.ClientSize));
            // The border starts at the caption's bottom edge; width and height are reduced by 1 so
            // the right and bottom lines fall inside the client area, e.g. a 200x300 client with a
            // 19-pixel caption gives Rectangle(0, 19, 199, 280).
            g.DrawRectangle(Pens.Black, new Rectangle(0, this._captionButton.Bottom,
                this.ClientSize.Width - 1, this.ClientSize.Height - this._captionButton.Height - 1));

        }

        /// <summary>
        /// The default background erase is suppressed because OnPaint fills the client area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // don't do any background painting - we take care of the background itself
        }

        #endregion Overridden methods.
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Calls through the IDisposable interface go straight to Dispose(true), whose guard makes
        /// repeated calls tear down once.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Dispose(true);
        }
        #endregion

        #region ISite Members


        IComponent ISite.Component
        {
            // The site's component is the hosted content control, or null if it is not an
            // IComponent.
            get { return this._contentControl as IComponent; }
        }

        IContainer ISite.Container
        {
            // No container is reported, and design mode is always false, so the content control
            // behaves as at runtime.
            get { return null; }
        }

        bool ISite.DesignMode
        {
            get { return false; }
        }

        string ISite.Name
        {
            get
            {
                // The site has no name, and assigned names are discarded.
                return string.Empty;
            }
            set
            {

            }
        }

        #endregion

        #region IServiceProvider Members

        object IServiceProvider.GetService(Type serviceType)
        {
            // IContentControlService is answered by this container; other requests go to the
            // service container, and null is returned once that has been released.
            if (serviceType == typeof(IContentControlService))
                return this;
            else if (this._serviceContainer != null)
                return this._serviceContainer.GetService(serviceType);
            return null;
        }

        #endregion


        #region IContainer Members


        public ComponentCollection Components
        {
            get
            {
                // Always a single-element collection; the element is null when the content control
                // is not a Component.
                return new ComponentCollection(new IComponent[] { this._contentControl as Component });
            }
        }

        /// <summary>
        /// Adding and removing components are ignored; the collection always reflects the hosted
        /// content control.
        /// </summary>
        public void Remove(IComponent component)
        {

        }
        public void Add(IComponent component, string name)
        {

        }

        void IContainer.Add(IComponent component)
        {

        }
        #endregion

        #region IContentControlService Members

        void IContentControlService.Relocate(string newFrame)
        {
            // The manager is asked to move the container identified by this key into the named
            // frame; without a manager, nothing happens.
            IPaneContainerManager manager = this.Parent as IPaneContainerManager;
            if (manager != null)
                manager.RelocatePaneContainer(this._key, newFrame);
        }
        string IContentControlService.FrameID
        {
            get
            {
                IPaneContainerManager manager = this.Parent as IPaneContainerManager;
                if (manager != null)
                    return manager.FrameID;
                // Empty when there is no parent manager.
                return string.Empty;
            }
        }
        void IContentControlService.Activate()
        {
            IPaneContainerManager manager = this.Parent as IPaneContainerManager;
            if (manager != null)
            {
                manager.Activate(this);
            }

        }

        void IContentControlService.EnableShowText(bool newValue)
        {
            IPaneContainerManager manager = this.Parent as IPaneContainerManager;
            if (manager != null)
            {
                // The flag is set before the manager call, so if the manager passes the change
                // back through IPaneContainerCtrl.EnableShowText, the originating content control
                // is not called again; without a manager, the flag stays unchanged.
                callingControl = true;
                manager.EnableShowText(newValue);
            }
            return;
        }
        void IContentControlService.EnableBigIcons(bool newValue)
        {
            IPaneContainerManager manager = this.Parent as IPaneContainerManager;
            if (manager != null)
            {
                // Same arrangement as EnableShowText, for the big-icons setting.
                callingControl = true;
                manager.EnableBigIcons(newValue);
            }
            return;
        }
        #endregion IContentControlService
    }
    /// <summary>
    /// Orders pane containers for sorting; the parameterless constructor turns on the special
    /// handling of the "Library" key.
    /// </summary>
    internal class PaneContainerCtrlComparer : IComparer
    {

        private bool _useIrregular;

        public PaneContainerCtrlComparer()
        {
            this._useIrregular = true;
        }
        public PaneContainerCtrlComparer(bool inUseIrregular)
        {
            this._useIrregular = inUseIrregular;
        }


        #region IComparer Members

        public int Compare(object x, object y)
        {
            IPaneContainerCtrl left = x as IPaneContainerCtrl;
            IPaneContainerCtrl right = y as IPaneContainerCtrl;
            // Null or non-container objects sort after real containers, and two of them compare as
            // equal.
            if (left == null)
            {
                if (right == null)
                    return 0;
                else
                    return 1;
            }
            if (right == null)
            {
                return -1;
            }

            int diff = 0;
            if (this._useIrregular)
            {
                string leftName = left.Key;
                string rightName = right.Key;

                // Equal keys compare as equal before any other rule, so two "Library" containers
                // are equal; otherwise a "Library" container always sorts first.
                if (leftName == rightName)
                    return 0;

                if (leftName == "Library")
                    return -1;
                else if (rightName == "Library")
                {
                    return 1;
                }
                int leftValue = left.Index;
                int rightValue = right.Index;
                // Right minus left sorts higher Index values first; for example, left 2 and right
                // 5 gives 3, so the right container comes first.
                diff = rightValue - leftValue;
            }
            else
            {
                // Without the special key handling, containers are ordered only by descending
                // Index.
                int leftValue = left.Index;
                int rightValue = right.Index;
                diff = rightValue - leftValue;
            }

            return diff;
        }

        #endregion
    }
}
