/*
 * Exercises the library pane of a TestWorkbench end to end. Categories and items are created,
 * renamed, copied, cut, pasted, dragged and deleted through workbench commands and simulated
 * WinForms events, and the results are read back from the library model, the tree and the editor.
 * A drag is reproduced by building the data object the way the pane does, then raising the drag
 * handlers by name at the centre of a target node. Modifier keys are set in Mono's X11 keyboard
 * state, and text or images from another program come from an xclip process. Most tests open the
 * project library first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;
using Siemens.Welrator.Hmi.Utah.Library;
using Siemens.Welrator.Hmi.Utah.Workbench;
using Xunit;
using LibraryModel = Siemens.Welrator.Hmi.Utah.Library.Library;
using static Library.Tests.TestWorkbench;

namespace Library.Tests
{
    public class LibraryEditingTests
    {
        [Fact]
        public void CategoriesAreCreatedRenamedCopiedMovedAndDeleted()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                LibraryPaneCtrl paneCtrl = OpenProjectLibrary(test);
                LibraryTreeView tree = Tree(paneCtrl);
                LibraryModel library = (LibraryModel)paneCtrl.SelectedLibrary;
                // The tree is focused, and the focus checked, before any command, because the
                // commands below are expected to act on the tree.
                tree.Focus();
                Application.DoEvents();
                Assert.True(tree.ContainsFocus);

                // A new category starts named "New category" and opens in label-edit mode.
                Assert.True(test.Command("LibCMD.NewCategory"));
                Application.DoEvents();
                Assert.Single(library.SubCategories);
                SubCategory first = (SubCategory)First(library.SubCategories);
                Assert.Equal("New category", first.Name);
                TreeNode node = tree.Find(first);
                Assert.True(node.IsEditing);
                EndLabelEdit(tree, node, "Parts");
                Assert.Equal("Parts", first.Name);
                // Ending the edit keeps the renamed node selected.
                Assert.Same(node, tree.SelectedNode);

                // Selecting the project node first makes the next category a top-level one beside
                // Parts.
                tree.SelectedNode = ProjectNode(tree);
                test.Command("LibCMD.NewCategory");
                // Found by its default name, renamed to Spare, then renamed again through the
                // rename command.
                SubCategory second = FindCategory(library, "New category");
                EndLabelEdit(tree, tree.Find(second), "Spare");
                tree.SelectedNode = tree.Find(second);
                Assert.True(test.Command("LibCMD.CategoryRename"));
                EndLabelEdit(tree, tree.SelectedNode, "Tools");
                Assert.Equal("Tools", second.Name);

                // copy "Parts" into "Tools", then cut "Tools" and paste it at the top
                tree.SelectedNode = tree.Find(first);
                Assert.True(test.Command("Edit.Copy"));
                tree.SelectedNode = tree.Find(second);
                // Pasting copies Parts under Tools while the original Parts stays at the top, so
                // there are still two top categories.
                Assert.True(test.Command("Edit.Paste"));
                Application.DoEvents();
                Assert.Equal(new[] { "Parts" }, Names(second.SubCategories));
                Assert.Equal(2, library.SubCategories.Count);

                // After the paste, the pasted copy is the selected node.
                Assert.Equal("Parts", tree.SelectedNode.Text);
                tree.SelectedNode = tree.Find(second);
                // Cut removes Tools together with its copy of Parts; pasting onto Parts then nests
                // Tools, with its own Parts, beneath it.
                Assert.True(test.Command("Edit.Cut"));
                Application.DoEvents();
                Assert.Equal(new[] { "Parts" }, Names(library.SubCategories));
                tree.SelectedNode = tree.Find(first);
                Assert.True(test.Command("Edit.Paste"));
                Application.DoEvents();
                SubCategory tools = FindCategory(first, "Tools");
                Assert.Equal(new[] { "Parts" }, Names(tools.SubCategories));
                Assert.NotNull(tree.Find(tools));

                tree.SelectedNode = tree.Find(tools);
                // Delete removes the selected category and its tree node.
                Assert.True(test.Command("Edit.Delete"));
                Application.DoEvents();
                Assert.Empty(first.SubCategories);
                Assert.Null(tree.Find(tools));

                // dragging "Parts" onto a new top category moves it; onto another library copies it
                tree.SelectedNode = ProjectNode(tree);
                test.Command("LibCMD.NewCategory");
                EndLabelEdit(tree, tree.Find(FindCategory(library, "New category")), "Target");
                SubCategory target = FindCategory(library, "Target");
                // A drag inside its own library with key state 0 gives Move, so Parts leaves the
                // top level.
                Assert.Equal(DragDropEffects.Move, Drag(paneCtrl, tree.Find(first), tree.Find(target), 0));
                Assert.Equal(new[] { "Target" }, Names(library.SubCategories));
                SubCategory moved = FindCategory(target, "Parts");
                Assert.NotNull(tree.Find(moved));

                LibraryModel other = CreateLibrary(test, "Other");
                TreeNode otherNode = tree.Find(other);
                // A drag to another library copies, so Parts remains under Target as well.
                Assert.Equal(DragDropEffects.Copy, Drag(paneCtrl, tree.Find(moved), otherNode, 0));
                Assert.Equal(new[] { "Parts" }, Names(other.SubCategories));
                Assert.Equal(new[] { "Parts" }, Names(target.SubCategories));
            }
        }

        [Fact]
        public void NewItemsComeFromTheEditorImageFilesTheClipboardAndTheToolbox()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                test.Expand("Library");
                LibraryPaneCtrl paneCtrl = PaneCtrl(test);
                // Only expanding the pane leaves no library selected.
                Assert.Null(paneCtrl.SelectedLibrary);

                // text pasted with no library open goes into the project library
                UtahClipboard.SetDataObject(new DataObject(DataFormats.Text, "Hello"));
                Assert.True(test.Command("Edit.Paste"));
                // The paste selected the project library; pasted text becomes an item named Text_
                // followed by the text.
                LibraryModel library = (LibraryModel)paneCtrl.SelectedLibrary;
                Assert.Equal(LibraryTypes.Internal, library.LibraryType);
                Assert.Equal(new[] { "Text_Hello" }, ItemNames(library));

                // A pasted bitmap becomes an item named Picture.
                UtahClipboard.SetDataObject(new DataObject(new Bitmap(64, 32)));
                Assert.True(test.Command("Edit.Paste"));
                Assert.Contains("Picture", ItemNames(library));

                // an object of the editor, copied there, then dragged
                HmiObject screenObject = InsertEditorObject(test, "Motor");
                // Pastes the editor copy that InsertEditorObject made.
                Assert.True(test.Command("Edit.Paste"));
                Assert.Contains("Motor", ItemNames(library));
                Assert.Same(paneCtrl.SelectedLibrary, library);
                Assert.Equal("Library", ((System.Drawing.Design.IToolboxService)test.SnapIn.ToolboxService).SelectedCategory);
                // After this rename the dragged copy arrives as Pump, so it is told apart from the
                // pasted Motor.
                screenObject.Name = "Pump";
                // A null target drops at the bottom middle of the pane control.
                Assert.Equal(DragDropEffects.Copy, DropOn(paneCtrl, null, EditorData(test), 0));
                Assert.Contains("Pump", ItemNames(library));

                string folder = Path.Combine(test.UserDirectory, "images");
                Directory.CreateDirectory(folder);
                string image = Path.Combine(folder, "Valve.png");
                new Bitmap(100, 80).Save(image, System.Drawing.Imaging.ImageFormat.Png);
                // A dropped image file is linked rather than copied.
                Assert.Equal(DragDropEffects.Link, DropOn(paneCtrl, null, new DataObject(DataFormats.FileDrop, new[] { image }), 0));
                LibraryPaneItem picture = FindItem(library, "Valve");
                // The item's large image is 48×48, although the file is 100×80.
                Assert.Equal(new Size(48, 48), picture.LargeImage.Size);

                ToolboxDataItem toolboxItem = new ToolboxDataItem("Button");
                toolboxItem.DisplayName = "Start button";
                toolboxItem.DataDescription = new UtahDataObject();
                IDataObject dragged = new UtahDataObject();
                // Fills the data object with the toolbox item and its display name.
                DataObjectHelpers.Fill(dragged, null, null, toolboxItem, toolboxItem.DisplayName, null, null, true, false);
                Assert.Equal(DragDropEffects.Copy, DropOn(paneCtrl, null, dragged, 0));
                Assert.Contains("Start button", ItemNames(library));
            }
        }

        [Fact]
        public void TextCopiedInAnotherProgramAfterACopyInTheEditorPastesAsText()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                LibraryPaneCtrl paneCtrl = OpenProjectLibrary(test);
                LibraryModel library = (LibraryModel)paneCtrl.SelectedLibrary;
                // A copy in the editor first puts workbench data on the clipboard.
                InsertEditorObject(test, "Module_1");
                string text = Path.Combine(test.UserDirectory, "text.txt");
                File.WriteAllText(text, "Hello pump");
                // Another program then takes the clipboard with plain text, and that text must win
                // over the earlier editor copy.
                CopyInOtherProgram(test, text, null);
                Assert.True(test.Command("Edit.Paste"));
                Assert.Equal(new[] { "Text_Hello pump" }, ItemNames(library));
            }
        }

        [Fact]
        public void AnImageCopiedInAnotherProgramIsNotOfferedForPaste()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                LibraryPaneCtrl paneCtrl = OpenProjectLibrary(test);
                LibraryModel library = (LibraryModel)paneCtrl.SelectedLibrary;
                InsertEditorObject(test, "Module_1");
                string image = Path.Combine(test.UserDirectory, "Valve.png");
                new Bitmap(40, 30).Save(image, System.Drawing.Imaging.ImageFormat.Png);
                // The same sequence as the text test, with a PNG offered under the image/png
                // target.
                CopyInOtherProgram(test, image, "image/png");
                // Paste is disabled, and running it anyway adds nothing.
                Assert.False(UpdateUI(test, "Edit.Paste").Enabled);
                test.Command("Edit.Paste");
                Assert.Empty(ItemNames(library));
            }
        }

        [Fact]
        public void ItemsAreRenamedDeletedCopiedMovedAndDraggedIntoTheEditor()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                LibraryPaneCtrl paneCtrl = OpenProjectLibrary(test);
                LibraryModel library = (LibraryModel)paneCtrl.SelectedLibrary;
                LibraryPane pane = LibraryPaneOf(test);
                InsertEditorObject(test, "Motor");
                Assert.True(test.Command("Edit.Paste"));
                LibraryPaneItem item = FindItem(library, "Motor");

                paneCtrl.Focus();
                // The item is made active before the rename command, which then edits it in place.
                pane.ActiveItem = item;
                Assert.True(test.Command("LibCMD.ItemRename"));
                RenameInPlace(paneCtrl, "Drive");
                Assert.Equal("Drive", item.DisplayName);

                // a single item copied pastes into a category; cut and paste moves it
                SubCategory category = (SubCategory)library.CreateCategory("Parts", null);
                paneCtrl.Focus();
                pane.ActiveItem = item;
                Assert.True(test.Command("Edit.Copy"));
                Tree(paneCtrl).SelectedNode = Tree(paneCtrl).Find(category);
                paneCtrl.Focus();
                Assert.True(test.Command("Edit.Paste"));
                // The root listing also holds Drive, so the original item stayed in the root while
                // the copy went into Parts.
                Assert.Equal(new[] { "Drive" }, ItemNames(library, category));
                Assert.Equal(new[] { "Drive" }, ItemNames(library));

                Tree(paneCtrl).SelectedNode = ProjectNode(Tree(paneCtrl));
                paneCtrl.Focus();
                pane.ActiveItem = FindItem(library, "Drive");
                // Cut from the root empties the root; the copy in Parts stays.
                Assert.True(test.Command("Edit.Cut"));
                Assert.Empty(ItemNames(library));
                LibraryModel other = CreateLibrary(test, "Other");
                Tree(paneCtrl).SelectedNode = Tree(paneCtrl).Find(other);
                paneCtrl.Focus();
                Assert.True(test.Command("Edit.Paste"));
                Assert.Equal(new[] { "Drive" }, ItemNames(other));

                // dragged onto another category of its library the item moves; from another library Shift moves it
                SubCategory spare = (SubCategory)library.CreateCategory("Spare", null);
                // Inside the library with key state 0 the item moves, so Parts is emptied.
                Assert.Equal(DragDropEffects.Move, DragItem(paneCtrl, Tree(paneCtrl).Find(category), "Drive", Tree(paneCtrl).Find(spare), 0));
                Assert.Equal(new[] { "Drive" }, ItemNames(library, spare));
                Assert.Empty(ItemNames(library, category));
                // Key state 5 is the left button plus Shift, which moves an item from another
                // library: a second Drive lands in Spare and Other is emptied.
                Assert.Equal(DragDropEffects.Move, DragItem(paneCtrl, Tree(paneCtrl).Find(other), "Drive", Tree(paneCtrl).Find(spare), 5));
                Assert.Equal(new[] { "Drive", "Drive" }, ItemNames(library, spare));
                Assert.Empty(ItemNames(other));

                // dragged into the editor, the item creates its objects there
                Tree(paneCtrl).SelectedNode = Tree(paneCtrl).Find(spare);
                pane.ActiveItem = FindItem(library, spare, "Drive");
                IDataObject data = new UtahDataObject();
                paneCtrl.FillDataObject(data, (LibraryPaneItem)pane.ActiveItem, true, false);
                int before = test.Workbench.Editor.Objects.Count;
                // Dropped on the editor with no target node, which means at the bottom middle of
                // the editor.
                DropOn(test.Workbench.Editor, null, data, 0);
                Assert.Equal(before + 1, test.Workbench.Editor.Objects.Count);
                // The new object keeps the name it had when it was copied into the library, Motor,
                // and not the item's display name Drive.
                Assert.Equal("Motor", test.Workbench.Editor.Objects[before]);

                paneCtrl.Focus();
                pane.ActiveItem = FindItem(library, spare, "Drive");
                Assert.True(test.Command("Edit.Delete"));
                // Delete removes only the active one of the two Drive items.
                Assert.Equal(new[] { "Drive" }, ItemNames(library, spare));
            }
        }

        [Fact]
        public void ItemPropertiesStoreTheCommentOnlyOnOk()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                LibraryPaneCtrl paneCtrl = OpenProjectLibrary(test);
                LibraryModel library = (LibraryModel)paneCtrl.SelectedLibrary;
                UtahClipboard.SetDataObject(new DataObject(DataFormats.Text, "Hello"));
                test.Command("Edit.Paste");
                LibraryPaneItem item = FindItem(library, "Text_Hello");
                paneCtrl.Focus();
                LibraryPaneOf(test).ActiveItem = item;

                // shown captures the comment box before it is changed, so the assertion checks
                // that the dialog opened with an empty comment.
                string shown = null;
                Dialogs(() => Assert.True(test.Command("LibCMD.PropertiesLibItem")), form =>
                {
                    shown = Find<Control>(form, "comment").Text;
                    Find<Control>(form, "comment").Text = "checked";
                    Find<Button>(form, "ok").PerformClick();
                });
                Assert.Equal(string.Empty, shown);
                Assert.Equal("checked", item.Comment);

                LibraryPaneOf(test).ActiveItem = item;
                Dialogs(() => Assert.True(test.Command("LibCMD.PropertiesLibItem")), form =>
                {
                    Find<Control>(form, "comment").Text = "dropped";
                    // The dialog is closed without OK, so the typed comment is discarded.
                    form.Close();
                });
                Assert.Equal("checked", item.Comment);
            }
        }

        [Fact]
        public void ObjectEditSelectsTheItemOrCategoryAndShowsItsFrame()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                LibraryPaneCtrl paneCtrl = OpenProjectLibrary(test);
                LibraryModel library = (LibraryModel)paneCtrl.SelectedLibrary;
                SubCategory category = (SubCategory)library.CreateCategory("Parts", null);
                Tree(paneCtrl).SelectedNode = Tree(paneCtrl).Find(category);
                UtahClipboard.SetDataObject(new DataObject(DataFormats.Text, "Hello"));
                test.Command("Edit.Paste");
                // The command names the library-level item behind the pane item.
                ILibraryItem libraryItem = FindItem(library, category, "Text_Hello").GetLibraryItem();
                // Moves the Library pane into a frame of its own and hides that frame, so the edit
                // command has to show it again.
                test.SnapIn.PaneContainerMove("Library", "ToolboxFrame", "LibraryFrame");
                test.SnapIn.SwitchFrameVisible("LibraryFrame", LibrarySnapIn.SwitchFrame.Invisible);
                // The pane control is fetched again after the move.
                paneCtrl = PaneCtrl(test);
                Tree(paneCtrl).SelectedNode = ProjectNode(Tree(paneCtrl));
                ICommandRouter router = (ICommandRouter)test.Workbench.Context.GetService(typeof(ICommandRouter));

                // The arguments name the item and the HmiLibraryItem type; dispatch returns true
                // when the command is handled.
                Assert.True(router.DispatchCommand(test, new ObjectEditCommandArgs(libraryItem, typeof(HmiLibraryItem).FullName)));
                Assert.True(test.SnapIn.IsFrameVisible("LibraryFrame"));
                Assert.Equal("Parts", Tree(paneCtrl).SelectedNode.Text);
                Assert.Equal("Text_Hello", ((LibraryPaneItem)LibraryPaneOf(test).ActiveItem).DisplayName);

                Tree(paneCtrl).SelectedNode = ProjectNode(Tree(paneCtrl));
                // For a category only the category is selected, and no item is active.
                Assert.True(router.DispatchCommand(test, new ObjectEditCommandArgs(category.LibraryCategory, typeof(HmiLibraryItem).FullName)));
                Assert.Equal("Parts", Tree(paneCtrl).SelectedNode.Text);
                Assert.Null(LibraryPaneOf(test).ActiveItem);

                // The type "Screen" is not handled here, so dispatch returns false.
                Assert.False(router.DispatchCommand(test, new ObjectEditCommandArgs(category.LibraryCategory, "Screen")));
            }
        }

        [Fact]
        public void ScreenModuleOpensInTheEditorAndPrintShowsTheLibraryReport()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                LibraryPaneCtrl paneCtrl = OpenProjectLibrary(test);
                LibraryModel library = (LibraryModel)paneCtrl.SelectedLibrary;
                ICommandRouter router = (ICommandRouter)test.Workbench.Context.GetService(typeof(ICommandRouter));
                // Screen.NewModule adds a module as the last editor object, which is then selected
                // and copied.
                Assert.True(router.DispatchCommand(test, new CommandArgs("Screen.NewModule", null)));
                SelectEditorObject(test, test.Workbench.Editor.Objects.Count - 1);
                Assert.True(router.DispatchCommand(new MenuItemX(), new CommandArgs("Edit.Copy", null)));
                paneCtrl.Focus();
                Assert.True(test.Command("Edit.Paste"));
                LibraryPaneItem module = FindItem(library, "Module_1");
                // A pasted module is marked as a module.
                Assert.True(module.IsModule);

                LibraryPaneOf(test).ActiveItem = module;
                // EditType opens the module in the editor, whose text becomes the module name.
                Assert.True(test.Command("LibCMD.EditType"));
                Assert.Equal("Module_1", test.Workbench.Editor.Text);

                Assert.True(test.Command("LibCMD.Print"));
                // The print report is found among the open forms by its name.
                Form report = FindForm("DocumentationReport");
                Assert.NotNull(report);
                Assert.Contains("Module_1", report.Controls[0].Text);
                report.Close();
            }
        }

        [Fact]
        public void ReportHoldsLocaleTextsLibrariesCategoriesItemsAndImages()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                LibraryPaneCtrl paneCtrl = OpenProjectLibrary(test);
                LibraryModel library = (LibraryModel)paneCtrl.SelectedLibrary;
                SubCategory category = (SubCategory)library.CreateCategory("Parts", null);
                Tree(paneCtrl).SelectedNode = Tree(paneCtrl).Find(category);
                UtahClipboard.SetDataObject(new DataObject(new Bitmap(64, 32)));
                test.Command("Edit.Paste");
                CreateLibrary(test, "Other");
                string folder = Path.Combine(test.UserDirectory, "report");
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, "library.xml");

                Assert.True(test.SnapIn.ProvideXml(file, new ArrayList()));
                System.Xml.XmlDocument report = new System.Xml.XmlDocument();
                report.Load(file);
                Assert.NotNull(report.SelectSingleNode("/HmiLibrary/Locale"));
                // Two libraries are expected: the project library and Other.
                System.Xml.XmlNodeList libraries = report.SelectNodes("//Library[@DisplayName]");
                Assert.Equal(2, libraries.Count);
                System.Xml.XmlElement item = (System.Xml.XmlElement)report.SelectSingleNode("//Category[@Name='Parts']/Item");
                Assert.Equal("Picture", item.GetAttribute("DisplayName"));
                // The item's Image attribute is a path relative to the report's folder.
                Assert.True(File.Exists(Path.Combine(folder, item.GetAttribute("Image"))));
            }
        }

        [Fact]
        public void DebugViewsShowPropertyTablesAndTheObjectExplorer()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                LibraryPaneCtrl paneCtrl = OpenProjectLibrary(test);
                LibraryModel library = (LibraryModel)paneCtrl.SelectedLibrary;
                SubCategory category = (SubCategory)library.CreateCategory("Parts", null);
                category.CreateCategory("Sub");
                LibraryTreeView tree = Tree(paneCtrl);
                // The debug views depend on this app setting; the test fails here if the
                // configuration lacks it.
                Assert.Equal("true", System.Configuration.ConfigurationManager.AppSettings["AllowLibraryPropertyTable"]);
                {
                    object shown = null;
                    tree.SelectedNode = ProjectNode(tree);
                    // A double-click with Ctrl+Shift opens a property grid for the selected node.
                    Dialogs(() => DoubleClickWith(tree, Keys.Control | Keys.Shift), form => { shown = ((PropertyGrid)form.Controls[0]).SelectedObject; form.Close(); });
                    // One direct category and two in all, counting Sub under Parts.
                    Assert.Equal(1, shown.GetType().GetProperty("NumberOfCategories").GetValue(shown));
                    Assert.Equal(2, shown.GetType().GetProperty("NumberOfAllCategories").GetValue(shown));

                    tree.SelectedNode = tree.Find(category);
                    Dialogs(() => DoubleClickWith(tree, Keys.Control | Keys.Shift), form => { shown = ((PropertyGrid)form.Controls[0]).SelectedObject; form.Close(); });
                    Assert.Equal("SubCategoryProperties", shown.GetType().Name);

                    tree.SelectedNode = ProjectNode(tree);
                    string explorer = null;
                    // A double-click with Ctrl+Shift+Alt opens the object explorer, whose first
                    // node shows the name and type.
                    Dialogs(() => DoubleClickWith(tree, Keys.Control | Keys.Shift | Keys.Alt), form => { explorer = ((TreeView)form.Controls[0]).Nodes[0].Text; form.Close(); });
                    Assert.Equal("Parts (HmiFolder)", explorer);
                }
            }
        }

        [Fact]
        public void DropEffectsFollowTheLibraryRules()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                LibraryPaneCtrl paneCtrl = OpenProjectLibrary(test);
                LibraryModel library = (LibraryModel)paneCtrl.SelectedLibrary;
                SubCategory parent = (SubCategory)library.CreateCategory("A", null);
                SubCategory child = (SubCategory)parent.CreateCategory("B");
                LibraryModel other = CreateLibrary(test, "Other");
                LibraryTreeView tree = Tree(paneCtrl);
                LibraryTreeNodeBase parentNode = (LibraryTreeNodeBase)tree.Find(parent);
                LibraryTreeNodeBase childNode = (LibraryTreeNodeBase)tree.Find(child);
                LibraryTreeNodeBase otherNode = (LibraryTreeNodeBase)tree.Find(other);
                System.ComponentModel.Design.IServiceContainer services = paneCtrl.ServiceContainer;
                // Wraps a clipboard info in a data object under the utah_library_data format and
                // asks GetEffects what a drop onto node would do.
                Func<LibraryClipboardInfo, TreeNode, ILibrary, int, DragDropEffects> effects = (info, node, target, keys) =>
                {
                    UtahDataObject data = new UtahDataObject();
                    data.SetData("utah_library_data", info);
                    return DataObjectHelpers.GetEffects(services, data, keys, node, target);
                };

                // Category B of the project library, with true as the third argument; with false,
                // as two lines below, the same drop onto the parent copies.
                LibraryClipboardInfo dragB = new LibraryClipboardInfo(childNode.FullPathHashCode, library, true);
                Assert.Equal(DragDropEffects.None, effects(dragB, childNode, null, 0));          // onto itself
                Assert.Equal(DragDropEffects.None, effects(dragB, parentNode, null, 0));         // onto its parent
                // Key state 9 is the left button plus Ctrl.
                Assert.Equal(DragDropEffects.Copy, effects(dragB, parentNode, null, 9));         // ... with Ctrl
                Assert.Equal(DragDropEffects.Copy, effects(new LibraryClipboardInfo(childNode.FullPathHashCode, library, false), parentNode, null, 0));
                Assert.Equal(DragDropEffects.Move, effects(dragB, ProjectNode(tree), null, 0));      // elsewhere in its library
                Assert.Equal(DragDropEffects.Copy, effects(dragB, ProjectNode(tree), null, 9));
                Assert.Equal(DragDropEffects.Copy, effects(dragB, otherNode, null, 0));          // across libraries
                Assert.Equal(DragDropEffects.Move, effects(dragB, otherNode, null, 5));          // ... with Shift
                Assert.Equal(DragDropEffects.None, effects(dragB, null, null, 0));               // no target node

                // An item from category A of the project library.
                LibraryClipboardInfo item = new LibraryClipboardInfo(new ToolboxDataItem("LibraryItem"), "x", library, parent, true, false);
                item.LibraryItemDataObject = new UtahDataObject();
                Assert.Equal(DragDropEffects.Move, effects(item, ProjectNode(tree), library, 0));
                Assert.Equal(DragDropEffects.Copy, effects(item, parentNode, library, 0));       // onto its own category
                Assert.Equal(DragDropEffects.Copy, effects(item, ProjectNode(tree), library, 9));
                Assert.Equal(DragDropEffects.Copy, effects(item, otherNode, other, 0));
                Assert.Equal(DragDropEffects.Move, effects(item, otherNode, other, 5));

                // a.PNG checks that extensions are matched in any case.
                string image = Path.Combine(test.UserDirectory, "a.PNG");
                string wlf = Path.Combine(test.UserDirectory, "b.wlf");
                Func<string[], ILibrary, DragDropEffects> files = (names, target) =>
                    DataObjectHelpers.GetEffects(services, new DataObject(DataFormats.FileDrop, names), 0, null, target);
                // Image and .wlf files are linked; a .txt file is refused.
                Assert.Equal(DragDropEffects.Link, files(new[] { image }, library));
                Assert.Equal(DragDropEffects.Link, files(new[] { wlf }, library));
                Assert.Equal(DragDropEffects.None, files(new[] { "c.txt" }, library));

                // Saved first, so the library has a file that can be marked read-only.
                other.Save();
                File.SetAttributes(other.PathName, FileAttributes.ReadOnly);
                try
                {
                    Assert.True(other.Readonly);
                    Assert.Equal(DragDropEffects.None, effects(item, otherNode, other, 0));
                    Assert.Equal(DragDropEffects.None, files(new[] { image }, other));
                    // A read-only library takes no items or images, yet a .wlf file is still
                    // linked.
                    Assert.Equal(DragDropEffects.Link, files(new[] { wlf }, other));
                }
                finally
                {
                    // Restored in finally, so the file can be deleted afterwards.
                    File.SetAttributes(other.PathName, FileAttributes.Normal);
                }
            }
        }

        /// <summary>
        /// Lists the display names of the items in a category, or in the library root when category
        /// is null; the range 0 to int.MaxValue fetches them all.
        /// </summary>
        private static string[] ItemNames(LibraryModel library, SubCategory category = null)
        {
            List<string> names = new List<string>();
            foreach (LibraryPaneItem item in library.GetPaneItems(category, 0, int.MaxValue))
            {
                names.Add(item.DisplayName);
            }
            return names.ToArray();
        }

        private static LibraryPaneItem FindItem(LibraryModel library, string name)
        {
            return FindItem(library, null, name);
        }

        /// <summary>
        /// Returns the first item with this display name, or null.
        /// </summary>
        private static LibraryPaneItem FindItem(LibraryModel library, SubCategory category, string name)
        {
            foreach (LibraryPaneItem item in library.GetPaneItems(category, 0, int.MaxValue))
            {
                if (item.DisplayName == name)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies a file's content in another program (xclip in the foreground, with a target type or none), waits until it
        /// owns the system clipboard and ends it when the workbench is closed, so that no other test meets its content.
        /// </summary>
        private static void CopyInOtherProgram(TestWorkbench test, string path, string type)
        {
            // the copy of the workbench reaches the X server first, so that it does not take the clipboard back later
            Application.DoEvents();
            // The path goes inside single quotes in a shell command; exec replaces the shell, so
            // killing the process ends xclip itself.
            System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("/bin/sh",
                "-c \"exec xclip -quiet -selection clipboard" + (type == null ? "" : " -t " + type) + " -i '" + path + "' >/dev/null 2>&1\"");
            start.UseShellExecute = false;
            System.Diagnostics.Process xclip = System.Diagnostics.Process.Start(start);
            test.Workbench.Disposed += delegate { if (!xclip.HasExited) xclip.Kill(); };
            // xclip answers every format, so Mono finds text on the clipboard whatever xclip holds
            for (int i = 0; i < 100 && !Clipboard.ContainsText(); i++)
            {
                // At most 100 polls of 50 ms, about 5 s, after which the method returns anyway.
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>Inserts an object into the editor, selects it with a click and copies it with Edit.Copy.</summary>
        private static HmiObject InsertEditorObject(TestWorkbench test, string name)
        {
            ScreenEditor editor = test.Workbench.Editor;
            // The first item of the Simple Objects toolbox pane becomes the item that the editor
            // inserts.
            Pane simpleObjects = test.SnapIn.ToolboxService.GetPane("Simple Objects", false);
            simpleObjects.ActiveItem = (PaneItem)simpleObjects.Items[0];
            // Each new object goes 50 pixels below the previous ones, so clicks hit the right box;
            // with two objects present the third is placed at (10, 110).
            Assert.True(editor.InsertSelectedItem(new Point(10, 10 + 50 * editor.Objects.Count)));
            test.Expand("Library");
            IList objects = test.Workbench.Context.GetObject("Screen").Children;
            // The newest object is the last child of the Screen object.
            HmiObject inserted = (HmiObject)objects[objects.Count - 1];
            inserted.Name = name;
            SelectEditorObject(test, editor.Objects.Count - 1);
            ICommandRouter router = (ICommandRouter)test.Workbench.Context.GetService(typeof(ICommandRouter));
            Assert.True(router.DispatchCommand(new MenuItemX(), new CommandArgs("Edit.Copy", null)));
            // Focus goes back to the library pane, so a following Edit.Paste lands there.
            PaneCtrl(test).Focus();
            return inserted;
        }

        private static void SelectEditorObject(TestWorkbench test, int index)
        {
            ScreenEditor editor = test.Workbench.Editor;
            editor.Focus();
            // A negative index clicks at the origin.
            Point at = index < 0 ? Point.Empty : BoxOf(editor, index);
            Raise(editor, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
            Raise(editor, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
        }

        private static Point BoxOf(ScreenEditor editor, int index)
        {
            // Reads the editor's private objects list by reflection; each entry exposes its box as
            // a Key property.
            FieldInfo field = typeof(ScreenEditor).GetField("objects", BindingFlags.Instance | BindingFlags.NonPublic);
            IList boxes = (IList)field.GetValue(editor);
            Rectangle box = (Rectangle)boxes[index].GetType().GetProperty("Key").GetValue(boxes[index]);
            // A point 5 pixels inside the box's top-left corner, so the click falls on the box.
            return new Point(box.Left + 5, box.Top + 5);
        }

        private static IDataObject EditorData(TestWorkbench test)
        {
            SelectEditorObject(test, test.Workbench.Editor.Objects.Count - 1);
            ICommandRouter router = (ICommandRouter)test.Workbench.Context.GetService(typeof(ICommandRouter));
            router.DispatchCommand(new MenuItemX(), new CommandArgs("Edit.Copy", null));
            // The copy is read back from the workbench clipboard and used as the drag data.
            return UtahClipboard.GetDataObject();
        }

        private static void RenameInPlace(Control paneCtrl, string text)
        {
            Application.DoEvents();
            // The rename box is the visible TextBox whose parent is not a TreeView, which leaves
            // out the tree's own label editor.
            TextBox box = Descendants(paneCtrl).OfType<TextBox>().FirstOrDefault(c => c.Visible && !(c.Parent is TreeView));
            Assert.NotNull(box);
            box.Text = text;
            // Moving focus to the tree ends the in-place edit and commits the text.
            Tree((LibraryPaneCtrl)paneCtrl).Focus();
            Application.DoEvents();
        }

        /// <summary>
        /// Returns null when no open form has that name.
        /// </summary>
        private static Form FindForm(string name)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Name == name)
                {
                    return form;
                }
            }
            return null;
        }

        /// <summary>Double-clicks the tree with modifier keys held (set in Mono's X11 keyboard state).</summary>
        private static void DoubleClickWith(TreeView tree, Keys modifiers)
        {
            Type driver = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            object keyboard = driver.GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            byte[] state = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
            // Virtual-key codes of Shift, Control and Alt, paired by index with the flags below.
            int[] keys = { 0x10, 0x11, 0x12 };
            Keys[] flags = { Keys.Shift, Keys.Control, Keys.Alt };
            for (int i = 0; i < keys.Length; i++)
            {
                // 0x80 is the pressed bit of a key state entry.
                state[keys[i]] = (byte)((modifiers & flags[i]) != 0 ? 0x80 : 0);
            }
            try
            {
                // Confirms that Control.ModifierKeys reads the set state before the double-click
                // is raised.
                Assert.Equal(modifiers, Control.ModifierKeys);
                Raise(tree, "OnDoubleClick", EventArgs.Empty);
            }
            finally
            {
                // Cleared even when the assertion fails, so later tests see no held keys.
                foreach (int key in keys)
                {
                    state[key] = 0;
                }
            }
        }

        private static LibraryPaneCtrl OpenProjectLibrary(TestWorkbench test)
        {
            test.Expand("Library");
            // Selects the project library, which later commands and the SelectedLibrary check
            // depend on.
            Assert.True(test.Command("LibCMD.ShowProjectLibrary"));
            Application.DoEvents();
            LibraryPaneCtrl paneCtrl = PaneCtrl(test);
            Assert.NotNull(paneCtrl.SelectedLibrary);
            // the splitter dragged down, so that every node of the tests is in view
            Tree(paneCtrl).Height = 200;
            return paneCtrl;
        }

        /// <summary>
        /// Drags a tree node onto another as the tree and WinForms do: the press on the source node,
        /// the tree's drag data, the pointer over the target node, then drag-over (it repeats while the pointer rests) and drop there.
        /// </summary>
        private static DragDropEffects Drag(LibraryPaneCtrl paneCtrl, TreeNode source, TreeNode target, int keyState)
        {
            TreeView tree = Tree(paneCtrl);
            tree.Focus();
            source.EnsureVisible();
            Application.DoEvents();
            Point start = Center(source);
            // The press on the source node comes before the drag data is built, as in a real drag.
            Raise(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, start.X, start.Y, 0));
            // Builds the data the way the pane does for a category drag; the cast requires a
            // subcategory node as source.
            IDataObject data = paneCtrl.GetClipboardDataCopy(null, ((SubcategoryTreeNode)source).SubCategory, ((LibraryTreeNodeBase)source).FullPathHashCode, true);
            return DropOn(tree, target, data, keyState);
        }

        /// <summary>Drags a list item of the given tree node as the pane does (its data of the selection) onto a node.</summary>
        private static DragDropEffects DragItem(LibraryPaneCtrl paneCtrl, TreeNode from, string name, TreeNode onto, int keyState)
        {
            Tree(paneCtrl).SelectedNode = from;
            paneCtrl.Focus();
            LibraryPane pane = (LibraryPane)paneCtrl.Pane;
            // The last item with the name becomes active; if none matches, the active item stays
            // as it was.
            foreach (LibraryPaneItem item in pane.Items)
            {
                if (item.DisplayName == name)
                {
                    pane.ActiveItem = item;
                }
            }
            IDataObject data = new UtahDataObject();
            paneCtrl.FillDataObject(data, (LibraryPaneItem)pane.ActiveItem, true, false);
            return DropOn(Tree(paneCtrl), onto, data, keyState);
        }

        private static DragDropEffects DropOn(Control control, TreeNode target, IDataObject data, int keyState)
        {
            if (target != null)
            {
                target.EnsureVisible();
                Application.DoEvents();
            }
            // Without a target the drop point is the middle, 5 pixels above the bottom; on a
            // 200×200 control that is (100, 195) before conversion to screen coordinates.
            Point point = control.PointToScreen(target != null ? Center(target) : new Point(control.Width / 2, control.Height - 5));
            Cursor.Position = point;
            DragEventArgs args = new DragEventArgs(data, keyState, point.X, point.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
            Raise(control, "OnDragEnter", args);
            Raise(control, "OnDragOver", args);
            Raise(control, "OnDragOver", args);
            // Drop is raised only when drag-over accepted the data; the returned effect is the one
            // the handlers set.
            if (args.Effect != DragDropEffects.None)
            {
                Raise(control, "OnDragDrop", args);
            }
            Application.DoEvents();
            return args.Effect;
        }

        private static Point Center(TreeNode node)
        {
            // For bounds at (20, 40) of size 100×16 the centre is (70, 48).
            return new Point(node.Bounds.Left + node.Bounds.Width / 2, node.Bounds.Top + node.Bounds.Height / 2);
        }

        /// <summary>
        /// The project library's node is the one whose library is Internal; returns null if there
        /// is none.
        /// </summary>
        private static TreeNode ProjectNode(TreeView tree)
        {
            foreach (LibraryTreeNode node in tree.Nodes)
            {
                if (node.Library.LibraryType == LibraryTypes.Internal)
                {
                    return node;
                }
            }
            return null;
        }

        private static SubCategory FindCategory(object parent, string name)
        {
            // parent is either a SubCategory or otherwise has to be a library model.
            ICollection categories = parent is SubCategory ? ((SubCategory)parent).SubCategories : ((LibraryModel)parent).SubCategories;
            foreach (SubCategory category in categories)
            {
                if (category.Name == name)
                {
                    return category;
                }
            }
            return null;
        }

        private static string[] Names(ICollection categories)
        {
            List<string> names = new List<string>();
            foreach (SubCategory category in categories)
            {
                names.Add(category.Name);
            }
            return names.ToArray();
        }

        /// <summary>
        /// Returns the first element in enumeration order, or null for an empty collection.
        /// </summary>
        private static object First(ICollection collection)
        {
            foreach (object o in collection)
            {
                return o;
            }
            return null;
        }
    }
}
