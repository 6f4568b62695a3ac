using System;
using System.IO;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;
using Siemens.Welrator.Hmi.Utah.Library;
using Siemens.Welrator.Hmi.Utah.Workbench;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Library.Tests
{
    /// <summary>
    /// The stand-in workbench with the snap-in attached as the start does it, over a temporary user folder.
    /// </summary>
    internal sealed class TestWorkbench : IDisposable
    {
        public readonly string UserDirectory;
        public WorkbenchForm Workbench;
        public LibrarySnapIn SnapIn;
        private readonly bool _ownsUserDirectory;

        public TestWorkbench()
            : this(Path.Combine(Path.GetTempPath(), "workbench-" + Guid.NewGuid().ToString("N")), true)
        {
        }

        public TestWorkbench(string userDirectory, bool ownsUserDirectory)
        {
            UserDirectory = userDirectory;
            _ownsUserDirectory = ownsUserDirectory;
            Start();
        }

        public static string BaseDirectory
        {
            get { return Path.GetDirectoryName(new Uri(typeof(LibrarySnapIn).Assembly.CodeBase).LocalPath); }
        }

        public ToolboxCtrl Toolbox
        {
            get { return SnapIn.ToolboxControl; }
        }

        /// <summary>A new start on the same user folder.</summary>
        public void Start()
        {
            Workbench = new WorkbenchForm(BaseDirectory, UserDirectory);
            SnapIn = (LibrarySnapIn)Workbench.AttachSnapIn(typeof(LibrarySnapIn));
            Workbench.Show();
            Application.DoEvents();
        }

        /// <summary>Closes the window as a user does; false when the exit was cancelled.</summary>
        public bool Close()
        {
            Workbench.Close();
            Application.DoEvents();
            bool closed = Workbench.IsDisposed;
            return closed;
        }

        /// <summary>Sends a command as a menu item of the toolbox frame does.</summary>
        public bool Command(string commandId)
        {
            MenuItemX item = new MenuItemX();
            item.CommandID = commandId;
            return ((ICommandTarget)Toolbox).OnCommand(item, new CommandArgs(commandId, null));
        }

        /// <summary>Expands a pane of the toolbox frame as a click on its caption does.</summary>
        public void Expand(string paneKey)
        {
            IPaneContainerManager manager = Toolbox;
            manager.Activate(manager.GetPaneContainerControl(paneKey));
            Application.DoEvents();
        }

        /// <summary>
        /// Closes the window, answering every dialog that the exit or a failed test left open
        /// ("Discard All" for the exit check, Cancel for others), so that no test hangs on a modal dialog.
        /// </summary>
        public void Dispose()
        {
            if (!Workbench.IsDisposed)
            {
                Timer closer = new Timer();
                closer.Interval = 200;
                closer.Tick += delegate
                {
                    foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                    {
                        if (form != Workbench && form.Modal)
                        {
                            CloseAndSaveDlg exitCheck = form as CloseAndSaveDlg;
                            if (exitCheck != null)
                            {
                                exitCheck.DoSave = false;
                            }
                            form.DialogResult = exitCheck != null ? DialogResult.OK : DialogResult.Cancel;
                        }
                    }
                };
                closer.Start();
                Workbench.Close();
                closer.Dispose();
            }
            if (_ownsUserDirectory && Directory.Exists(UserDirectory))
            {
                Directory.Delete(UserDirectory, true);
            }
        }
    }
}
