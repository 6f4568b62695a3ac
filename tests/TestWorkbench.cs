/*
 * Builds a real WorkbenchForm over a user folder, attaches the Library snap-in and gives tests
 * helpers to drive it. The helpers send commands and update requests to the toolbox control,
 * expand panes, find controls, call protected event handlers, answer modal dialogs and reach the
 * library service. Start can run again after Close to begin a new session on the same folder.
 * Dispose closes any window still open and deletes the folder when the fixture made it. The
 * assembly attribute turns off parallel runs, since all tests share the WinForms message loop and
 * Application.OpenForms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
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
        /// <summary>
        /// The same folder is used by every Start, so files saved on close are read by the next
        /// start.
        /// </summary>
        public readonly string UserDirectory;
        public WorkbenchForm Workbench;
        public LibrarySnapIn SnapIn;
        /// <summary>
        /// True only when the parameterless constructor made up the folder name, and only then does
        /// Dispose delete the folder.
        /// </summary>
        private readonly bool _ownsUserDirectory;

        public TestWorkbench()
            : this(Path.Combine(Path.GetTempPath(), "workbench-" + Guid.NewGuid().ToString("N")), true)
        {
        }

        /// <summary>
        /// Starts at once, so a new fixture already holds a shown workbench with the snap-in
        /// attached.
        /// </summary>
        public TestWorkbench(string userDirectory, bool ownsUserDirectory)
        {
            UserDirectory = userDirectory;
            _ownsUserDirectory = ownsUserDirectory;
            Start();
        }

        public static string BaseDirectory
        {
            // CodeBase is a URI string, and its LocalPath turns it into a file path, so the folder
            // of the snap-in assembly becomes the workbench's base directory.
            get { return Path.GetDirectoryName(new Uri(typeof(LibrarySnapIn).Assembly.CodeBase).LocalPath); }
        }

        public ToolboxCtrl Toolbox
        {
            get { return SnapIn.ToolboxControl; }
        }

        /// <summary>A new start on the same user folder.</summary>
        public void Start()
        {
            // Each start overwrites the references to the previous form and snap-in, which is why
            // the tests close the previous form before starting again.
            Workbench = new WorkbenchForm(BaseDirectory, UserDirectory);
            SnapIn = (LibrarySnapIn)Workbench.AttachSnapIn(typeof(LibrarySnapIn));
            Workbench.Show();
            // DoEvents lets the messages queued by Show run before the test looks at frames or
            // panes.
            Application.DoEvents();
        }

        /// <summary>Closes the window as a user does; false when the exit was cancelled.</summary>
        public bool Close()
        {
            Workbench.Close();
            Application.DoEvents();
            // A cancelled close leaves the form undisposed, and that is how the result is told
            // apart.
            bool closed = Workbench.IsDisposed;
            return closed;
        }

        /// <summary>Sends a command as a menu item of the toolbox frame does.</summary>
        public bool Command(string commandId)
        {
            MenuItemX item = new MenuItemX();
            item.CommandID = commandId;
            // Goes straight to the toolbox control's ICommandTarget and passes its return value
            // back; the tests assert that value is true.
            return ((ICommandTarget)Toolbox).OnCommand(item, new CommandArgs(commandId, null));
        }

        /// <summary>Expands a pane of the toolbox frame as a click on its caption does.</summary>
        public void Expand(string paneKey)
        {
            IPaneContainerManager manager = Toolbox;
            manager.Activate(manager.GetPaneContainerControl(paneKey));
            Application.DoEvents();
        }

        /// <summary>Closes the window, answering every dialog that the exit or a failed test left open (see <see cref="Dialogs"/>).</summary>
        public void Dispose()
        {
            if (!Workbench.IsDisposed)
            {
                // With no steps given, every modal form that the close shows is answered by the
                // fallback in Dialogs.
                Dialogs(Workbench.Close);
            }
            // The folder is deleted even when the close above was cancelled.
            if (_ownsUserDirectory && Directory.Exists(UserDirectory))
            {
                Directory.Delete(UserDirectory, true);
            }
        }

        /// <summary>
        /// Runs an action that shows modal forms and hands each showing of a form to the next step. A form that no step is
        /// left for gets "Discard All" when it is the exit check and Cancel otherwise, so that no test hangs on a modal dialog.
        /// </summary>
        public static void Dialogs(Action action, params Action<Form>[] steps)
        {
            Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
            // Forms already open before the action are recorded, so the timer never answers them.
            HashSet<Form> known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            Exception failure = null;
            // A WinForms timer ticks on the UI thread through the message loop that a modal dialog
            // runs, so the handler reaches the dialog while the action is still blocked inside
            // ShowDialog.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // Takes the last visible modal form that is not yet known, which is the newest
                // dialog, and does nothing on ticks where there is none.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && !known.Contains(f));
                if (form == null)
                {
                    return;
                }
                // With the steps used up, an exit check is told not to save and is accepted, which
                // is the Discard All answer, and any other form is cancelled; setting DialogResult
                // on a modal form closes it.
                if (queue.Count == 0)
                {
                    CloseAndSaveDlg exitCheck = form as CloseAndSaveDlg;
                    if (exitCheck != null)
                    {
                        exitCheck.DoSave = false;
                    }
                    form.DialogResult = exitCheck != null ? DialogResult.OK : DialogResult.Cancel;
                    return;
                }
                // Marking the form known keeps later ticks from giving the same showing to a
                // second step, and the handler below forgets the form once it is hidden, so a
                // later showing counts again.
                known.Add(form);
                EventHandler hidden = null;
                hidden = (s, a) =>
                {
                    if (!form.Visible)
                    {
                        known.Remove(form);
                        form.VisibleChanged -= hidden;
                    }
                };
                form.VisibleChanged += hidden;
                try
                {
                    // Steps are used in order, one step per showing.
                    queue.Dequeue()(form);
                }
                catch (Exception ex)
                {
                    // A failing step is stored and its dialog cancelled so the action can return;
                    // the exception is rethrown once the timer has stopped.
                    failure = ex;
                    form.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Stopping in finally keeps the timer from ticking into later code when the action
                // throws.
                timer.Stop();
                timer.Dispose();
            }
            if (failure != null)
            {
                throw failure;
            }
            // Every step given must have been used, so a dialog that never appeared fails the
            // test.
            Assert.Empty(queue);
            Application.DoEvents();
        }

        /// <summary>
        /// Walks depth-first, yielding each control before its children, over the whole tree under
        /// the parent.
        /// </summary>
        public static IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child))
                {
                    yield return grandChild;
                }
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants by Name and returns the first match; an absent name throws
            // on the index.
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>Calls a control's protected handler of an event, as WinForms does when the event comes.</summary>
        public static void Raise(Control control, string handler, EventArgs e)
        {
            // The handler is found by the exact runtime type of e, so e must be of the type the
            // handler declares, for example Raise(control, "OnClick", EventArgs.Empty).
            control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
                .Invoke(control, new object[] { e });
        }

        /// <summary>The visible toolbar button of the expanded pane whose name ends with the given id.</summary>
        public static ToolStripButton ToolbarButton(TestWorkbench test, string id)
        {
            // Looks through the controls under the toolbox's parent, keeps visible toolstrips only
            // and returns the first button whose Name ends with id; the assert fails the test when
            // none does.
            ToolStripItem found = Descendants(test.Toolbox.Parent).OfType<ToolStrip>().Where(strip => strip.Visible)
                .SelectMany(strip => strip.Items.Cast<ToolStripItem>()).FirstOrDefault(item => item is ToolStripButton && item.Name != null && item.Name.EndsWith(id));
            Assert.NotNull(found);
            return (ToolStripButton)found;
        }

        /// <summary>The state a menu item takes from its update request (Available = visible).</summary>
        public static ToolStripMenuItem UpdateUI(TestWorkbench test, string commandId)
        {
            MenuItemX item = new MenuItemX();
            item.CommandID = commandId;
            // The ToolStripMenuItem is taken before the update request, so the caller can read the
            // state the handler sets on it.
            ToolStripMenuItem shown = item.MenuItem;
            // Enabled starts false, so true afterwards can only come from the update handler.
            item.Enabled = false;
            ((ICommandTarget)test.Toolbox).OnCommand(item, new CommandArgs(commandId + ".UpdateCommandUI", null));
            return shown;
        }

        public static void EndLabelEdit(TreeView tree, TreeNode node, string text)
        {
            // Fails at once, naming the node, when the node is not in label-edit mode.
            Assert.True(node.IsEditing, "editing " + node.Text);
            // The edit box is a visible TextBox child of the tree; its text is replaced, and
            // EndEdit(false) then commits it as the label.
            foreach (Control control in tree.Controls)
            {
                if (control is TextBox && control.Visible)
                {
                    control.Text = text;
                }
            }
            node.EndEdit(false);
            Application.DoEvents();
        }

        public static void WriteLinks(string path, string type, string links)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // A null type leaves the Type attribute off; for example, type "Local" with empty
            // links writes <FolderLinks Type="Local"></FolderLinks>.
            File.WriteAllText(path, "<?xml version=\"1.0\"?><ImageFileBrowser Version=\"1.00\"><FolderLinks" +
                (type == null ? "" : " Type=\"" + type + "\"") + ">" + links + "</FolderLinks></ImageFileBrowser>");
        }

        public static LibraryService Service(TestWorkbench test)
        {
            return (LibraryService)test.Workbench.Context.GetService(typeof(ILibraryService));
        }

        public static LibraryPane LibraryPaneOf(TestWorkbench test)
        {
            return Service(test).GetOrCreatePane();
        }

        /// <summary>The Library pane in whichever frame holds it.</summary>
        public static LibraryPaneCtrl PaneCtrl(TestWorkbench test)
        {
            // Searches from the whole workbench, so it finds the pane whether the toolbox frame or
            // the library frame holds it, and returns null when neither does.
            return Descendants(test.Workbench).OfType<LibraryPaneCtrl>().FirstOrDefault();
        }

        public static LibraryTreeView Tree(LibraryPaneCtrl ctrl)
        {
            // First searches the control tree by name, then reads the private field of that name
            // when the tree is not among the child controls.
            return (LibraryTreeView)ctrl.Controls.Find("treeSubCategories", true).FirstOrDefault()
                ?? (LibraryTreeView)typeof(LibraryPaneCtrl).GetField("treeSubCategories", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ctrl);
        }

        public static Siemens.Welrator.Hmi.Utah.Library.Library CreateLibrary(TestWorkbench test, string name)
        {
            LibraryService service = Service(test);
            Directory.CreateDirectory(service.MyLibrariesPath);
            // Creates name + ".wlf" in MyLibrariesPath and looks it up again by display name, so
            // the call fails the test unless the new library's DisplayName equals name.
            service.CreateNewFileLibrary(service.GetOrCreatePane(), Path.Combine(service.MyLibrariesPath, name + ".wlf"));
            return Find(test, name);
        }

        public static Siemens.Welrator.Hmi.Utah.Library.Library Find(TestWorkbench test, string name, bool required = true)
        {
            foreach (Siemens.Welrator.Hmi.Utah.Library.Library library in LibraryPaneOf(test).Libraries)
            {
                if (library.DisplayName == name)
                {
                    return library;
                }
            }
            // Reached only when no open library has that display name; with required true the
            // assert fails and lists the paths of the open libraries, otherwise null is returned.
            Assert.False(required, "library " + name + " is not open; open: " + string.Join(",", LibraryPaneOf(test).Libraries.Cast<Siemens.Welrator.Hmi.Utah.Library.Library>().Select(l => l.PathName)));
            return null;
        }
    }
}
