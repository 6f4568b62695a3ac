/*
 * Drives the Library pane of a test workbench through its command strings, toolbar buttons, tree
 * view and dialogs, and checks libraries, categories and items both on screen and on disk. Each
 * test opens a fresh workbench with the pane expanded and builds libraries through the library
 * service. It then issues commands or toolbar clicks and asserts on library state, file contents
 * or the messages the host showed. Dialog-driven steps pass one handler per expected form to
 * Dialogs; the handler fills in the file control and then accepts or cancels. AnswerRecorder takes
 * over the message service in both the workbench and the snap-in contexts, so yes/no/cancel
 * questions get scripted answers and every message text can be compared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Siemens.Welrator.Hmi.Utah;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls.FileControls;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;
using Siemens.Welrator.Hmi.Utah.Library;
using Xunit;
using static Library.Tests.TestWorkbench;

namespace Library.Tests
{
    /// <summary>
    /// Jobs walk whole user tasks from start to finish, Rules check enable states and refused
    /// input, and Helpers hold the shared setup, lookups and the message recorder.
    /// </summary>
    public class LibraryPaneTests
    {
        #region Jobs

        [Fact]
        public void ShowListsLibrariesCategoriesAndItemsAndSwitchesTheView()
        {
            using (TestWorkbench test = Open())
            {
                LibraryPaneCtrl ctrl = PaneCtrl(test);
                // This is read before any library exists, so it is the text shown when nothing is
                // selected. It must differ from the two texts captured later.
                string noLibrary = ctrl.GetNoItemsString();

                Siemens.Welrator.Hmi.Utah.Library.Library library = CreateLibrary(test, "Shown");
                SubCategory category = (SubCategory)library.CreateCategory("Buttons", null);
                SubCategory nested = (SubCategory)category.CreateCategory("Round");
                AddItem(test, library, category, "Start button");
                // The read-only library is created normally, closed, and only then marked
                // read-only before it is opened again, so the pane meets the attribute when it
                // loads the file.
                string readOnlyFile = Path.Combine(Service(test).MyLibrariesPath, "Fixed.wlf");
                Siemens.Welrator.Hmi.Utah.Library.Library fixedLibrary = CreateLibrary(test, "Fixed");
                fixedLibrary.Close();
                File.SetAttributes(readOnlyFile, FileAttributes.ReadOnly);
                Service(test).OpenLibraryFromFile(readOnlyFile);

                LibraryTreeView tree = Tree(ctrl);
                LibraryTreeNode libraryNode = (LibraryTreeNode)tree.Find(library);
                LibraryTreeNode fixedNode = (LibraryTreeNode)tree.Find(LibraryPaneOf(test).Libraries.Cast<Siemens.Welrator.Hmi.Utah.Library.Library>().First(l => l.DisplayName == "Fixed"));
                // A read-only library is drawn with an italic node font. A writable one is not
                // italic, and a null NodeFont counts as not italic.
                Assert.True(fixedNode.NodeFont != null && fixedNode.NodeFont.Italic);
                Assert.False(libraryNode.NodeFont != null && libraryNode.NodeFont.Italic);
                // Categories hang under their library node, and nested categories hang under their
                // category node.
                TreeNode categoryNode = tree.Find(category);
                Assert.Same(libraryNode, categoryNode.Parent);
                Assert.Same(categoryNode, tree.Find(nested).Parent);

                tree.SelectedNode = libraryNode;
                // Selecting the library itself lists no items, because the only item was added to
                // the Buttons category.
                Assert.Equal(0, LibraryPaneOf(test).ItemCount);
                string emptyLibrary = ctrl.GetNoItemsString();
                tree.SelectedNode = tree.Find(nested);
                string emptyCategory = ctrl.GetNoItemsString();
                // The three placeholder texts (no library, empty library, empty category) must all
                // differ: Distinct over three strings yields 3 only if no two are equal.
                Assert.Equal(3, new[] { noLibrary, emptyLibrary, emptyCategory }.Distinct().Count());

                tree.SelectedNode = categoryNode;
                // Single fails unless the selected category lists exactly its one item.
                LibraryPaneItem item = (LibraryPaneItem)LibraryPaneOf(test).Items.Cast<object>().Single();
                Assert.Equal("Start button", item.DisplayName);

                // Each toggle command inverts its flag from whatever it was, so the test compares
                // against the captured values instead of fixed ones.
                bool bigIcons = ctrl.BigIcons;
                bool showText = ctrl.ShowText;
                Assert.True(test.Command("LibCMD.LibToggleBigIcons"));
                Assert.True(test.Command("LibCMD.LibToggleText"));
                Assert.Equal(!bigIcons, ctrl.BigIcons);
                Assert.Equal(!showText, ctrl.ShowText);
                // The read-only attribute is cleared so the file can be rewritten or removed
                // later.
                File.SetAttributes(readOnlyFile, FileAttributes.Normal);
            }
        }

        [Fact]
        public void NewLibraryProposesAUniqueNameAndCreatesTheFile()
        {
            using (TestWorkbench test = Open())
            {
                Directory.CreateDirectory(Service(test).MyLibrariesPath);
                // A file named NewLibrary.wlf is placed in the folder first, so the dialog has to
                // propose a different name.
                File.WriteAllText(Path.Combine(Service(test).MyLibrariesPath, "NewLibrary.wlf"), "<Library/>");
                string proposed = null;
                Dialogs(() => Assert.True(test.Command("LibCMD.NewLibrary")),
                    form => { proposed = FileControl(form).FileName; Accept(form); });

                Assert.NotEqual("NewLibrary.wlf", proposed);
                string file = Path.Combine(Service(test).MyLibrariesPath, proposed);
                Assert.True(File.Exists(file));
                // The library's display name is the proposed file name without its extension.
                Siemens.Welrator.Hmi.Utah.Library.Library library = Find(test, Path.GetFileNameWithoutExtension(proposed));
                Assert.Equal(LibraryStates.Open, library.State);
                Assert.Equal(LibraryTypes.File, library.LibraryType);

                // The next dialog starts in the folder of the new file.
                string next = null;
                Dialogs(() => Assert.True(test.Command("LibCMD.NewLibrary")),
                    form => { FileControl(form).FileName = "Next"; next = FileControl(form).SelectedFile; form.DialogResult = DialogResult.Cancel; });
                Assert.Equal(Path.Combine(Service(test).MyLibrariesPath, "Next"), next);
            }
        }

        [Fact]
        public void OpenCommandAndFileDropOpenTheSavedLibrary()
        {
            using (TestWorkbench test = Open())
            {
                // SavedLibraryWithContent saves and closes the library, so the open command has to
                // load it back from disk.
                string file = SavedLibraryWithContent(test, "Opened");
                Dialogs(() => Assert.True(test.Command("LibCMD.OpenLibrary")),
                    form => { FileControl(form).FileName = file; Accept(form); });
                AssertContent(Find(test, "Opened"));

                // The library is closed again so the drop has something to open.
                Find(test, "Opened").Close();
                // The drop carries the file list under the FileDrop format, with Copy as both the
                // allowed and the chosen effect.
                DataObject data = new DataObject(DataFormats.FileDrop, new string[] { file });
                PaneCtrl(test).HandleDragDrop(new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                AssertContent(Find(test, "Opened"));
            }
        }

        [Fact]
        public void SaveCloseAndReopenKeepCategoriesAndItems()
        {
            using (TestWorkbench test = Open())
            {
                Siemens.Welrator.Hmi.Utah.Library.Library library = CreateLibrary(test, "Kept");
                SubCategory category = (SubCategory)library.CreateCategory("Buttons", null);
                category.CreateCategory("Round");
                AddItem(test, library, category, "Start button");
                // SaveLibrary acts on the selected library, so the library is selected first.
                Select(test, library);
                Assert.True(library.Modified);
                Assert.True(test.Command("LibCMD.SaveLibrary"));
                Assert.False(library.Modified);
                // The second item goes to the library root (null category), which makes the
                // library modified again for SaveAll.
                AddItem(test, library, null, "Second");
                Assert.True(test.Command("LibCMD.SaveAllLibrary"));
                Assert.False(library.Modified);

                Assert.True(test.Command("LibCMD.CloseLibrary"));
                // Find is called with false, so a library that is not open yields null, which the
                // assertion checks.
                Assert.Null(Find(test, "Kept", false));
                Service(test).OpenLibraryFromFile(library.PathName);
                Siemens.Welrator.Hmi.Utah.Library.Library reopened = Find(test, "Kept");
                AssertContent(reopened);
                // The reopened library holds one item inside Buttons and one at the root. With
                // true the count includes both, giving 2.
                Assert.Equal(2, reopened.GetItemCount(true));
            }
        }

        [Fact]
        public void CloseOfAModifiedLibraryAsksYesNoCancel()
        {
            using (TestWorkbench test = Open())
            {
                // The recorder is installed before any library exists, so every message the
                // following commands raise reaches it.
                AnswerRecorder answers = AnswerRecorder.Install(test);
                Siemens.Welrator.Hmi.Utah.Library.Library library = CreateLibrary(test, "Asked");
                AddItem(test, library, null, "One");
                Select(test, library);

                // Cancel keeps the library open, and exactly one yes/no/cancel question was asked.
                answers.Answer = DialogResult.Cancel;
                Assert.True(test.Command("LibCMD.CloseLibrary"));
                Assert.Single(answers.Questions);
                Assert.NotNull(Find(test, "Asked", false));

                // No closes the library without saving, so the reopened file still has no items.
                answers.Answer = DialogResult.No;
                Assert.True(test.Command("LibCMD.CloseLibrary"));
                Assert.Null(Find(test, "Asked", false));
                Service(test).OpenLibraryFromFile(library.PathName);
                Assert.Equal(0, Find(test, "Asked").GetItemCount(true));

                // The reopened library is looked up again before more items are added to it.
                library = Find(test, "Asked");
                AddItem(test, library, null, "Two");
                Select(test, library);
                // Yes saves before closing, so the reopened file holds the one new item.
                answers.Answer = DialogResult.Yes;
                Assert.True(test.Command("LibCMD.CloseLibrary"));
                Service(test).OpenLibraryFromFile(library.PathName);
                Assert.Equal(1, Find(test, "Asked").GetItemCount(true));
                // There are three questions in all, one for each close of a modified library.
                Assert.Equal(3, answers.Questions.Count);
            }
        }

        [Fact]
        public void SaveAsVersionWritesAnOlderFormatThatConvertReopensAndSaves()
        {
            using (TestWorkbench test = Open())
            {
                Siemens.Welrator.Hmi.Utah.Library.Library library = CreateLibrary(test, "Versioned");
                SubCategory category = (SubCategory)library.CreateCategory("Buttons", null);
                category.CreateCategory("Round");
                AddItem(test, library, category, "Start button");
                library.Save();
                Select(test, library);

                string proposed = null;
                Dialogs(() => Assert.True(test.Command("LibCMD.SaveAsVersionLibrary")),
                    form => { proposed = FileControl(form).FileName; Accept(form); });
                // The proposed name is the library name with a _2007 suffix.
                Assert.Equal("Versioned_2007.wlf", proposed);
                string exported = Path.Combine(Service(test).MyLibrariesPath, proposed);
                // The exported file's root element carries the older format version 1.1.0.
                Assert.Equal("1.1.0", ReadVersion(exported));

                Service(test).OpenLibraryFromFile(exported);
                Siemens.Welrator.Hmi.Utah.Library.Library old = Find(test, "Versioned_2007");
                // Opening the older file gives a library in the Convertable state rather than
                // Open.
                Assert.Equal(LibraryStates.Convertable, old.State);
                Select(test, old);
                // The convert command is offered only while the selected library is convertable.
                // After conversion it is no longer available.
                ToolStripMenuItem convert = UpdateUI(test, "LibCMD.ConvertLibrary");
                Assert.True(convert.Enabled && convert.Available);

                Assert.True(test.Command("LibCMD.ConvertLibrary"));
                Assert.Equal(LibraryStates.Open, old.State);
                // Conversion rewrites the exported file in place, now with version 1.2.0.
                Assert.Equal("1.2.0", ReadVersion(exported));
                AssertContent(old);
                Assert.False(UpdateUI(test, "LibCMD.ConvertLibrary").Available);
            }
        }

        [Fact]
        public void ProjectLibraryCommandAndButtonCreateAndCloseIt()
        {
            using (TestWorkbench test = Open())
            {
                // The ProjectLib toolbar button is checked exactly while a project library exists.
                Assert.False(ToolbarUpdate(test, "ProjectLib").Checked);
                Assert.True(test.Command("LibCMD.ShowProjectLibrary"));
                Siemens.Welrator.Hmi.Utah.Library.Library project = Service(test).GetProjectLibrary();
                Assert.NotNull(project);
                Assert.Equal(LibraryTypes.Internal, project.LibraryType);
                Assert.True(ToolbarUpdate(test, "ProjectLib").Checked);
                Assert.True(UpdateUI(test, "LibCMD.ShowProjectLibrary").Checked);
                // A category is added so that, after the button closes and recreates the project
                // library, its count shows the content was kept.
                project.CreateCategory("Kept", null);

                // The button toggles: the first click closes the project library, and the second
                // brings it back with its one Kept category.
                Assert.True(ToolbarCommand(test, "ProjectLib"));
                Assert.Null(Service(test).GetProjectLibrary());
                Assert.False(ToolbarUpdate(test, "ProjectLib").Checked);

                Assert.True(ToolbarCommand(test, "ProjectLib"));
                Assert.Equal(1, Service(test).GetProjectLibrary().GetSubCategoryCount(false));
            }
        }

        [Fact]
        public void ExitCheckSavesDiscardsOrCancels()
        {
            using (TestWorkbench test = Open())
            {
                Siemens.Welrator.Hmi.Utah.Library.Library first = CreateLibrary(test, "First");
                Siemens.Welrator.Hmi.Utah.Library.Library second = CreateLibrary(test, "Second");
                // The project library is also given a change, yet only the two file libraries are
                // expected in the exit dialog.
                Service(test).CreateNewProjectLibrary(LibraryPaneOf(test));
                Service(test).GetProjectLibrary().CreateCategory("Inside", null);
                AddItem(test, first, null, "One");
                AddItem(test, second, null, "Two");

                List<string> listed = new List<string>();
                bool closed = true;
                // Exiting with modified libraries shows the close-and-save dialog. Closing that
                // dialog through Close cancels the exit, so test.Close returns false.
                Dialogs(() => closed = test.Close(), form =>
                {
                    CloseAndSaveDlg dialog = (CloseAndSaveDlg)form;
                    foreach (object entry in dialog.ListBox.Items)
                    {
                        listed.Add(Path.GetFileNameWithoutExtension(entry.ToString()));
                    }
                    // Both listed entries start out checked.
                    Assert.Equal(2, dialog.ListBox.CheckedItems.Count);
                    dialog.Close();
                });
                Assert.False(closed);
                // Entries are compared as names without folder and extension, sorted, because the
                // list order is not fixed.
                Assert.Equal(new[] { "First", "Second" }, listed.OrderBy(s => s).ToArray());

                Dialogs(() => closed = test.Close(), form =>
                {
                    CloseAndSaveDlg dialog = (CloseAndSaveDlg)form;
                    // Unchecking Second and answering Yes saves only First and lets the exit go
                    // through.
                    dialog.ListBox.SetItemChecked(IndexOf(dialog, "Second"), false);
                    Find<Button>(form, "buttonYes").PerformClick();
                });
                Assert.True(closed);
                // Reopen starts the workbench again, since the previous close succeeded.
                Assert.Equal(1, Reopen(test, first.PathName).GetItemCount(true));
                Service(test).OpenLibraryFromFile(second.PathName);
                // Second was left unchecked, so its item was not saved.
                Assert.Equal(0, Find(test, "Second").GetItemCount(true));

                AddItem(test, Find(test, "First"), null, "Discarded");
                // Discard exits without saving, so First keeps only its one saved item.
                Dialogs(() => closed = test.Close(), form => Find<Button>(form, "buttonDiscard").PerformClick());
                Assert.True(closed);
                Assert.Equal(1, Reopen(test, first.PathName).GetItemCount(true));
            }
        }

        [Fact]
        public void LabelEditRenamesTheFileAndItsLogAndReopensTheLibrary()
        {
            using (TestWorkbench test = Open())
            {
                Siemens.Welrator.Hmi.Utah.Library.Library library = CreateLibrary(test, "Before");
                library.CreateCategory("Buttons", null);
                library.Save();
                string folder = Service(test).MyLibrariesPath;

                TreeNode node = Tree(PaneCtrl(test)).Find(library);
                node.TreeView.SelectedNode = node;
                // The message loop has to run (DoEvents) before the label edit is active and can
                // be ended.
                node.BeginEdit();
                Application.DoEvents();
                // Ending the edit with an empty label is rejected, and the node keeps its name.
                EndLabelEdit(node.TreeView, node, "");
                Assert.Equal("Before", node.Text);
                node.BeginEdit();
                Application.DoEvents();
                EndLabelEdit(node.TreeView, node, "After");

                // After the rename, the old .wlf file and its _log.LDF file are gone, and the log
                // exists under the new name.
                Assert.False(File.Exists(Path.Combine(folder, "Before.wlf")));
                Assert.False(File.Exists(Path.Combine(folder, "Before_log.LDF")));
                Assert.True(File.Exists(Path.Combine(folder, "After_log.LDF")));
                // The library is open under the new name with its one category, and the tree has a
                // node for it.
                Siemens.Welrator.Hmi.Utah.Library.Library renamed = Find(test, "After");
                Assert.Equal(1, renamed.GetSubCategoryCount(false));
                Assert.Null(Find(test, "Before", false));
                Assert.NotNull(Tree(PaneCtrl(test)).Find(renamed));

                // a read-only library is not renamed: its label edit does not start
                File.SetAttributes(renamed.PathName, FileAttributes.ReadOnly);
                try
                {
                    node = Tree(PaneCtrl(test)).Find(renamed);
                    node.TreeView.SelectedNode = node;
                    node.BeginEdit();
                    Application.DoEvents();
                    Assert.False(node.IsEditing);
                }
                finally
                {
                    // The finally block restores the attribute even when the assertion fails, so
                    // the file stays writable.
                    File.SetAttributes(renamed.PathName, FileAttributes.Normal);
                }
            }
        }

        [Fact]
        public void LanguageSwitchSetsTheCultureOfEveryLibrary()
        {
            using (TestWorkbench test = Open())
            {
                Siemens.Welrator.Hmi.Utah.Library.Library first = CreateLibrary(test, "First");
                Service(test).CreateNewProjectLibrary(LibraryPaneOf(test));
                HmiContext project = (HmiContext)test.Workbench.Context;
                // This is a UI language settings object in the workbench context. Writing its
                // EditingLanguageName is what the libraries react to.
                HmiObject settings = project.CreateObject(TypeResolver.TextHmiUiLanguageSettings, HmiObjectHandle.Empty, "Languages");

                // The thread's UI culture is switched only while the setting changes and is
                // restored afterwards, so later code runs in the original culture.
                System.Globalization.CultureInfo old = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("de-DE");
                    settings["EditingLanguageName"] = "de-DE";
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = old;
                }
                // Every open library, including the project library, has to take the new culture.
                foreach (Siemens.Welrator.Hmi.Utah.Library.Library library in LibraryPaneOf(test).Libraries)
                {
                    Assert.Equal("de-DE", library.Culture);
                }
                // The tree node text stays the library name after the culture change.
                Assert.Equal("First", Tree(PaneCtrl(test)).Find(first).Text);
            }
        }

        [Fact]
        public void AfterAResortAClickHitsTheLibraryPaintedThere()
        {
            using (TestWorkbench test = Open())
            {
                // The libraries are created out of alphabetical order.
                foreach (string name in new[] { "Zeta", "Other", "Alpha" })
                {
                    CreateLibrary(test, name);
                }
                // DoEvents lets the tree process pending updates, after which the nodes are sorted
                // and Alpha comes first.
                Application.DoEvents();
                LibraryTreeView tree = Tree(PaneCtrl(test));
                Assert.Equal("Alpha", tree.Nodes[0].Text);
                foreach (TreeNode node in tree.Nodes)
                {
                    // A point one pixel inside each node's bounds must hit that same node, which
                    // holds only if the painted positions match the sorted order.
                    Assert.Same(node, tree.GetNodeAt(node.Bounds.X + 1, node.Bounds.Y + 1));
                }
            }
        }

        #endregion

        #region Rules

        [Fact]
        public void ToolbarAndMenuEnableRulesFollowTheSelectedLibrary()
        {
            using (TestWorkbench test = Open())
            {
                // Before any library exists only New and Open are enabled. Joining every button's
                // state into one string shows all of them in a single failure message.
                Assert.Equal("Save:False SaveAll:False SaveAsVersion:False New:True Open:True",
                    string.Join(" ", new[] { "Save", "SaveAll", "SaveAsVersion", "New", "Open" }.Select(b => b + ":" + ToolbarUpdate(test, b).Enabled)));

                Service(test).CreateNewProjectLibrary(LibraryPaneOf(test));
                Service(test).GetProjectLibrary().CreateCategory("Changed", null);
                Select(test, Service(test).GetProjectLibrary());
                // The project library cannot be saved through these buttons even when it is
                // modified, but it can be closed.
                Assert.False(ToolbarUpdate(test, "Save").Enabled);
                Assert.False(ToolbarUpdate(test, "SaveAll").Enabled);
                Assert.False(ToolbarUpdate(test, "SaveAsVersion").Enabled);
                Assert.True(ToolbarUpdate(test, "Close").Available);

                Siemens.Welrator.Hmi.Utah.Library.Library library = CreateLibrary(test, "Rules");
                Select(test, library);
                // A fresh, unmodified file library enables Save As Version but not Save.
                Assert.False(ToolbarUpdate(test, "Save").Enabled);
                Assert.True(ToolbarUpdate(test, "SaveAsVersion").Enabled);
                AddItem(test, library, null, "One");
                // Adding an item enables Save and Save All, and saving through the button disables
                // both again.
                Assert.True(ToolbarUpdate(test, "Save").Enabled);
                Assert.True(UpdateUI(test, "LibCMD.SaveLibrary").Enabled);
                Assert.True(ToolbarUpdate(test, "SaveAll").Enabled);
                Assert.True(ToolbarCommand(test, "Save"));
                Assert.False(ToolbarUpdate(test, "Save").Enabled);
                Assert.False(UpdateUI(test, "LibCMD.SaveAllLibrary").Enabled);

                AddItem(test, library, null, "Two");
                // A read-only file disables Save and Save All even while the library is modified.
                File.SetAttributes(library.PathName, FileAttributes.ReadOnly);
                Assert.False(ToolbarUpdate(test, "Save").Enabled);
                Assert.False(ToolbarUpdate(test, "SaveAll").Enabled);
                File.SetAttributes(library.PathName, FileAttributes.Normal);

                // With the project library selected, Save stays off. Save All is enabled by the
                // other modified library and saves it.
                Select(test, Service(test).GetProjectLibrary());
                Assert.False(ToolbarUpdate(test, "Save").Enabled);
                Assert.True(ToolbarUpdate(test, "SaveAll").Enabled);
                Assert.True(ToolbarCommand(test, "SaveAll"));
                Assert.False(library.Modified);
            }
        }

        [Fact]
        public void NewLibraryDialogRefusesExistingInvalidAndMissingPaths()
        {
            using (TestWorkbench test = Open())
            {
                AnswerRecorder answers = AnswerRecorder.Install(test);
                string folder = Service(test).MyLibrariesPath;
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "Taken.wlf"), "<Library/>");
                // There are three refused paths: an existing file given without its extension, a
                // name with a character not allowed in file names, and a file in a folder that
                // does not exist.
                string[] refused = { Path.Combine(folder, "Taken"), Path.Combine(folder, "Bad|Name"),
                    Path.Combine(folder, "Missing", "Lib") };
                List<Action<Form>> steps = new List<Action<Form>>();
                foreach (string name in refused)
                {
                    // Each refused path has to leave the dialog open for the next step, so four
                    // steps cover the three refusals and the final cancel.
                    steps.Add(form => { FileControl(form).FileName = name; Accept(form); });
                }
                steps.Add(form => form.DialogResult = DialogResult.Cancel);
                Dialogs(() => Assert.True(test.Command("LibCMD.NewLibrary")), steps.ToArray());

                ResourceManagerTexts texts = new ResourceManagerTexts();
                // Each refusal shows one message, and the messages are compared in order against
                // the resource strings.
                Assert.Equal(new[] { texts["Error_FileExists"], texts["Error_FileNameInvalid"], texts["Error_DirNotExists"] },
                    answers.Messages.ToArray());
                // Only the file written before the command remains, and no library was opened.
                Assert.Equal(new[] { "Taken.wlf" }, Directory.GetFiles(folder).Select(Path.GetFileName).ToArray());
                Assert.Empty(LibraryPaneOf(test).Libraries);
            }
        }

        #endregion

        #region Helpers

        /// <summary>A started workbench with the Library pane expanded (its commands need it shown).</summary>
        private static TestWorkbench Open()
        {
            TestWorkbench test = new TestWorkbench();
            test.Expand("Library");
            return test;
        }

        /// <summary>
        /// Starts the workbench again after a successful Close, expands the pane, opens the given
        /// file and returns that library by the file's base name.
        /// </summary>
        private static Siemens.Welrator.Hmi.Utah.Library.Library Reopen(TestWorkbench test, string file)
        {
            test.Start();
            test.Expand("Library");
            Service(test).OpenLibraryFromFile(file);
            return Find(test, Path.GetFileNameWithoutExtension(file));
        }

        private static void AddItem(TestWorkbench test, Siemens.Welrator.Hmi.Utah.Library.Library library, SubCategory category, string name)
        {
            // Every test item is a Rectangle toolbox item; only its display name varies.
            ToolboxDataItem data = new ToolboxDataItem("Rectangle");
            data.DisplayName = name;
            Service(test).AddLibraryItem(library, category, data);
        }

        private static void Select(TestWorkbench test, Siemens.Welrator.Hmi.Utah.Library.Library library)
        {
            LibraryTreeView tree = Tree(PaneCtrl(test));
            tree.SelectedNode = tree.Find(library);
            // Fails at once if selecting the node did not make the library the pane's selected
            // library.
            Assert.Same(library, LibraryPaneOf(test).SelectedLibrary);
        }

        /// <summary>
        /// Builds a library with the Buttons/Round categories and one Start button item in Buttons,
        /// saves and closes it, and returns its path. AssertContent checks exactly this shape.
        /// </summary>
        private static string SavedLibraryWithContent(TestWorkbench test, string name)
        {
            Siemens.Welrator.Hmi.Utah.Library.Library library = CreateLibrary(test, name);
            SubCategory category = (SubCategory)library.CreateCategory("Buttons", null);
            category.CreateCategory("Round");
            AddItem(test, library, category, "Start button");
            library.Save();
            string file = library.PathName;
            library.Close();
            return file;
        }

        private static void AssertContent(Siemens.Welrator.Hmi.Utah.Library.Library library)
        {
            SubCategory category = library.SubCategories.Cast<SubCategory>().Single();
            Assert.Equal("Buttons", category.Name);
            Assert.Equal("Round", category.SubCategories.Cast<SubCategory>().Single().Name);
            // Items are requested from index 0 with int.MaxValue as the count, so every item of
            // the category comes back.
            LibraryPaneItem item = (LibraryPaneItem)library.GetPaneItems(category, 0, int.MaxValue).Cast<object>().Single();
            Assert.Equal("Start button", item.DisplayName);
        }

        private static string ReadVersion(string file)
        {
            // Returns the version attribute of the file's root element.
            XmlDocument document = new XmlDocument();
            document.Load(file);
            return document.DocumentElement.GetAttribute("version");
        }

        /// <summary>The Library pane's toolbar button, after the update request its toolbar sends.</summary>
        private static ToolStripMenuItem ToolbarUpdate(TestWorkbench test, string button)
        {
            // The MenuItem is captured before the update request is sent.
            MenuItemX item = ToolbarItem(test, button);
            ToolStripMenuItem shown = item.MenuItem;
            // Enabled is reset to false first, so the state returned reflects only what the update
            // handler sets. The request is the button's command ID with the .UpdateCommandUI
            // suffix.
            item.Enabled = false;
            ((ICommandTarget)test.Toolbox).OnCommand(item, new CommandArgs(item.CommandID + ".UpdateCommandUI", null));
            return shown;
        }

        private static bool ToolbarCommand(TestWorkbench test, string button)
        {
            MenuItemX item = ToolbarItem(test, button);
            // Sends the button's own command ID to the toolbox and returns whether it was handled.
            return ((ICommandTarget)test.Toolbox).OnCommand(item, new CommandArgs(item.CommandID, null));
        }

        private static MenuItemX ToolbarItem(TestWorkbench test, string button)
        {
            // The pane is expanded first, because the toolbar items are read from its container.
            test.Expand("Library");
            IPaneContainerCtrlEx container = (IPaneContainerCtrlEx)((IPaneContainerManager)test.Toolbox).GetPaneContainerControl("Library");
            // The button is matched by an ID ending in ID_ plus its name, and Single fails on no
            // match or on several.
            return container.GetToolbarItems().Cast<MenuItemX>().Single(item => item.ID.EndsWith("ID_" + button));
        }

        private static OpenDialogControl FileControl(Form form)
        {
            // Returns the first OpenDialogControl among the form's descendants.
            return Descendants(form).OfType<OpenDialogControl>().First();
        }

        /// <summary>
        /// Clicks the form's accept button.
        /// </summary>
        private static void Accept(Form form)
        {
            ((IButtonControl)form.AcceptButton).PerformClick();
        }

        private static int IndexOf(CloseAndSaveDlg dialog, string name)
        {
            // Entries are compared by their text without folder and extension. The method returns
            // -1 when no entry matches.
            for (int i = 0; i < dialog.ListBox.Items.Count; i++)
            {
                if (Path.GetFileNameWithoutExtension(dialog.ListBox.Items[i].ToString()) == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>The host's message service replaced by one that records the messages and gives a set answer.</summary>
        private sealed class AnswerRecorder : IUIErrorService
        {
            /// <summary>
            /// Messages holds every message shown. Questions holds only those asked with
            /// Yes/No/Cancel buttons. Answer is returned for every message and starts as OK.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            public readonly List<string> Questions = new List<string>();
            public DialogResult Answer = DialogResult.OK;

            /// <summary>
            /// The same recorder goes into both the workbench and the snap-in contexts, so messages
            /// from either land in one list. Any registered service is removed before the recorder
            /// is added.
            /// </summary>
            public static AnswerRecorder Install(TestWorkbench test)
            {
                AnswerRecorder recorder = new AnswerRecorder();
                foreach (object context in new object[] { test.Workbench.Context, test.SnapIn.Context })
                {
                    IServiceContainer container = (IServiceContainer)context;
                    container.RemoveService(typeof(IUIErrorService));
                    container.AddService(typeof(IUIErrorService), recorder);
                }
                return recorder;
            }

            public DialogResult DisplayErrorMessage(IWin32Window owner, MessageBoxButtons buttons, UIErrorServiceLevel level, string caption, string message)
            {
                Messages.Add(message);
                if (buttons == MessageBoxButtons.YesNoCancel)
                {
                    Questions.Add(message);
                }
                return Answer;
            }
        }

        private sealed class ResourceManagerTexts
        {
            /// <summary>
            /// Texts are looked up in the resources of the Localization type, for the current UI
            /// culture.
            /// </summary>
            private readonly System.Resources.ResourceManager manager = new System.Resources.ResourceManager(typeof(Localization));

            public string this[string key]
            {
                get { return manager.GetString(key); }
            }
        }

        #endregion
    }
}
