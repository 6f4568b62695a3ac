// Plain stand-in of the host workbench: the main window, its context and services, and the snap-in life cycle.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>
    /// The workbench window: menu bar (File, Edit, View), docked frames and the screen editor in the middle.
    /// It builds the context with the host services and attaches and detaches snap-ins.
    /// </summary>
    public class WorkbenchForm : Form, IWorkbenchFrame
    {
        private readonly HmiContext context;
        private readonly HostEventManager events = new HostEventManager();
        private readonly SnapInHost snapInHost = new SnapInHost();
        private readonly GlobalSelectionService selection = new GlobalSelectionService();
        private readonly HostCommandRouter router;
        private readonly ScreenEditor editor;
        private readonly MenuStrip menu = new MenuStrip();
        private readonly Panel content = new Panel();
        private readonly List<SnapInBase> attached = new List<SnapInBase>();
        private readonly Dictionary<Keys, HostMenuItem> shortcuts = new Dictionary<Keys, HostMenuItem>();
        private readonly Dictionary<Control, Splitter> splitters = new Dictionary<Control, Splitter>();
        private IView selectedView;

        public WorkbenchForm(string baseDirectory, string userDirectory)
        {
            Text = "HMI Workbench";
            Width = 1100;
            Height = 750;

            context = new HmiContext(null);
            HmiContext.MainProjectContext = context;
            router = new HostCommandRouter(this);
            editor = new ScreenEditor(context);
            editor.Dock = DockStyle.Fill;
            editor.Enter += delegate { SelectView(editor); };
            selection.ActiveView = editor;

            context.AddService(typeof(IConfiguration), new HostConfiguration(baseDirectory, userDirectory));
            context.AddService(typeof(IEventManager), events);
            context.AddService(typeof(ICommandRouter), router);
            context.AddService(typeof(ISnapInHost), snapInHost);
            context.AddService(typeof(IUIErrorService), new UIErrorService());
            context.AddService(typeof(IWorkbenchFrame), this);
            context.AddService(typeof(IGlobalSelectionService), selection);
            context.AddService(typeof(IGlobalFocusService), selection);
            context.AddService(typeof(IHmiHelp), new HmiHelp());
            context.AddService(typeof(IUndoContextCreateService), new UndoContextCreateService());
            context.AddService(typeof(IFormatterService), new FormatterService());
            context.AddService(typeof(IResourceManager), new HostResourceManager(context));
            context.OpenProject();

            ToolStripMenuItem file = MainMenu("File");
            file.DropDownItems.Add("Open project", null, delegate { OpenProject(); });
            file.DropDownItems.Add("Close project", null, delegate { CloseProject(); });
            file.DropDownItems.Add("Exit", null, delegate { Close(); });
            AddMenuItem("Edit", "Copy", "Edit.Copy", Keys.Control | Keys.C, "Ctrl+C");
            AddMenuItem("Edit", "Cut", "Edit.Cut", Keys.Control | Keys.X, "Ctrl+X");
            AddMenuItem("Edit", "Paste", "Edit.Paste", Keys.Control | Keys.V, "Ctrl+V");
            AddMenuItem("Edit", "Delete", "Edit.Delete", Keys.Delete, "Del");
            MainMenu("View");

            content.Dock = DockStyle.Fill;
            content.Controls.Add(editor);
            Controls.Add(content);
            Controls.Add(menu);
            MainMenuStrip = menu;

            AttachSnapIn((SnapInBase)((IView)editor).SnapIn);
            AttachSnapIn(new Siemens.Welrator.Hmi.Utah.Reports.Documentation.DocumentationSnapIn());
        }

        #region Public host API

        public HmiContext Context
        {
            get { return context; }
        }

        public ScreenEditor Editor
        {
            get { return editor; }
        }

        public HostEventManager EventManager
        {
            get { return events; }
        }

        public SnapInHost SnapInHost
        {
            get { return snapInHost; }
        }

        Form IWorkbenchFrame.MainFrame
        {
            get { return this; }
        }

        /// <summary>Creates a snap-in of the given type and attaches it to the context.</summary>
        public SnapInBase AttachSnapIn(Type snapInType)
        {
            SnapInBase snapIn = (SnapInBase)Activator.CreateInstance(snapInType);
            AttachSnapIn(snapIn);
            return snapIn;
        }

        public void AttachSnapIn(SnapInBase snapIn)
        {
            snapInHost.Register(snapIn);
            attached.Add(snapIn);
            snapIn.Attach(context);
        }

        /// <summary>
        /// Fires ApplicationExit; if no handler cancels, every snap-in gets DoPreDetach(false) and DoDetach.
        /// Returns false when the exit was cancelled.
        /// </summary>
        public bool DetachSnapIns()
        {
            CancelEventArgs exit = new CancelEventArgs();
            events.Fire("ApplicationExit", this, exit);
            if (exit.Cancel)
            {
                return false;
            }
            for (int i = attached.Count - 1; i >= 0; i--)
            {
                attached[i].PreDetach(false);
                attached[i].Detach();
                snapInHost.Remove(attached[i]);
            }
            attached.Clear();
            return true;
        }

        /// <summary>Opens a new project in the context and fires ProjectOpened.</summary>
        public void OpenProject()
        {
            context.OpenProject();
            events.Fire("ProjectOpened", this, new HmiObjectEventArgs(context.Project));
        }

        /// <summary>Fires ProjectClosed, then closes the project of the context.</summary>
        public void CloseProject()
        {
            events.Fire("ProjectClosed", this, new HmiObjectEventArgs(context.Project));
            context.CloseProject();
        }

        /// <summary>Docks a frame control at the given side, beside the editor, with a splitter.</summary>
        public void AddFrame(Control frame, DockStyle dock)
        {
            Splitter splitter = new Splitter();
            splitter.Dock = dock;
            splitter.Visible = frame.Visible;
            frame.Dock = dock;
            frame.VisibleChanged += OnFrameVisibleChanged;
            splitters[frame] = splitter;
            content.Controls.Add(splitter);
            content.Controls.Add(frame);
        }

        /// <summary>Removes a frame control and destroys it with its view.</summary>
        public void RemoveFrame(Control frame)
        {
            Splitter splitter;
            if (splitters.TryGetValue(frame, out splitter))
            {
                splitters.Remove(frame);
                frame.VisibleChanged -= OnFrameVisibleChanged;
                content.Controls.Remove(splitter);
                content.Controls.Remove(frame);
                splitter.Dispose();
                frame.Dispose();
            }
        }

        /// <summary>Adds an entry to a main menu; the host routes its command and its update request.</summary>
        public IMenuItemResource AddMenuItem(string menuName, string caption, string commandID)
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem(caption);
            HostMenuItem item = new HostMenuItem(menuItem, commandID);
            menuItem.Tag = item;
            menuItem.Click += delegate { router.DispatchCommand(item, new CommandArgs(commandID, null)); };
            MainMenu(menuName).DropDownItems.Add(menuItem);
            return item;
        }

        #endregion

        private void AddMenuItem(string menuName, string caption, string commandID, Keys keys, string keyText)
        {
            HostMenuItem item = (HostMenuItem)AddMenuItem(menuName, caption, commandID);
            item.MenuItem.ShortcutKeyDisplayString = keyText;
            shortcuts[keys] = item;
        }

        private ToolStripMenuItem MainMenu(string name)
        {
            foreach (ToolStripMenuItem existing in menu.Items)
            {
                if (existing.Text == name)
                {
                    return existing;
                }
            }
            ToolStripMenuItem top = new ToolStripMenuItem(name);
            top.DropDownOpening += OnMenuOpening;
            menu.Items.Add(top);
            return top;
        }

        /// <summary>Sends "&lt;ID&gt;.UpdateCommandUI" for the item; an item nobody updates stays disabled.</summary>
        private void UpdateItem(HostMenuItem item)
        {
            item.Enabled = false;
            router.DispatchCommand(item, new CommandArgs(item.CommandID + ".UpdateCommandUI", null));
        }

        private void OnMenuOpening(object sender, EventArgs e)
        {
            foreach (ToolStripItem entry in ((ToolStripMenuItem)sender).DropDownItems)
            {
                HostMenuItem item = entry.Tag as HostMenuItem;
                if (item != null)
                {
                    UpdateItem(item);
                }
            }
        }

        private void OnFrameVisibleChanged(object sender, EventArgs e)
        {
            Control frame = (Control)sender;
            splitters[frame].Visible = frame.Visible;
        }

        private void SelectView(IView view)
        {
            if (view != selectedView)
            {
                selectedView = view;
                selection.ActiveView = view;
                events.Fire("ViewSelectedEvent", this, new ViewSelectedEventArgs(view));
            }
        }

        /// <summary>Edit keys go to the menu commands unless a text box has the focus.</summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            HostMenuItem item;
            if (shortcuts.TryGetValue(keyData, out item) && !(ActiveControlDeep() is TextBoxBase))
            {
                UpdateItem(item);
                if (item.Enabled)
                {
                    router.DispatchCommand(item, new CommandArgs(item.CommandID, null));
                }
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private Control ActiveControlDeep()
        {
            Control control = ActiveControl;
            while (control is ContainerControl && ((ContainerControl)control).ActiveControl != null)
            {
                control = ((ContainerControl)control).ActiveControl;
            }
            return control;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel && !DetachSnapIns())
            {
                e.Cancel = true;
            }
        }
    }
}
