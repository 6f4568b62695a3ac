/*
 * Drives the image file browser pane of a TestWorkbench started on a user directory inside a fresh
 * temporary folder. Tests write folder-link config files: an add-on file under the workbench's
 * Toolbox folder and UserFolderLinks.config under the user's Data folder. They then start the
 * workbench with the pane expanded and reach the tree and list controls by name. Assertions cover
 * node and item texts, image indices, tooltips and command states. The tree's first root holds
 * built-in and add-on links and the second holds user links. Changes made on disk are observed
 * through WaitFor, which pumps the message loop until the controls catch up or ten seconds pass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Library;
using Xunit;
using static Library.Tests.TestWorkbench;

namespace Library.Tests
{
    public class ImageBrowserTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "images-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Lies inside _folder, so Dispose removes it with everything else; it is not created in
        /// the constructor.
        /// </summary>
        private readonly string _userDirectory;

        public ImageBrowserTests()
        {
            Directory.CreateDirectory(_folder);
            _userDirectory = Path.Combine(_folder, "user");
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        #region helpers

        private string NewFolder(string name)
        {
            // Returns the full path, so links and assertions compare against the exact path the
            // browser is given.
            return Directory.CreateDirectory(Path.Combine(_folder, name)).FullName;
        }

        private static void WriteImage(string path)
        {
            // A small 20×10 PNG is enough for the browser to treat the file as an image and make a
            // thumbnail.
            using (Bitmap bitmap = new Bitmap(20, 10))
            {
                bitmap.Save(path, ImageFormat.Png);
            }
        }

        private static string LinkXml(string name, string path)
        {
            // Builds one FolderLink element with DisplayName and Path children, in the form the
            // config files hold them; name and path are inserted as they are.
            return "<FolderLink><DisplayName>" + name + "</DisplayName><Path>" + path + "</Path></FolderLink>";
        }

        /// <summary>A start with the image browser pane expanded.</summary>
        private TestWorkbench StartBrowsing()
        {
            // Starts on _userDirectory, so the UserFolderLinks.config written under its Data
            // folder is the one loaded.
            TestWorkbench test = new TestWorkbench(_userDirectory, false);
            test.Expand(ToolboxConstants.ImageFileBrowserPaneName);
            return test;
        }

        private static ImageFileBrowser Browser(TestWorkbench test)
        {
            // The browser is the pane's content control, looked up by the same pane name that was
            // used to expand it.
            return (ImageFileBrowser)((IPaneContainerManager)test.Toolbox).GetContentControl(ToolboxConstants.ImageFileBrowserPaneName);
        }

        private static ImageFileBrowserTreeView Tree(TestWorkbench test)
        {
            // Both child controls are looked up by their control names inside the browser.
            return Find<ImageFileBrowserTreeView>(Browser(test), "treeViewImageFileBrowser");
        }

        private static ImageFileBrowserListView List(TestWorkbench test)
        {
            return Find<ImageFileBrowserListView>(Browser(test), "listViewImageFileBrowser");
        }

        private static List<string> Texts(IEnumerable<object> items)
        {
            List<string> texts = new List<string>();
            foreach (object item in items)
            {
                // Each item must be either a tree node or a list item; anything else fails the
                // cast to ListViewItem.
                texts.Add(item is TreeNode ? ((TreeNode)item).Text : ((ListViewItem)item).Text);
            }
            return texts;
        }

        private static List<string> Texts(TreeNode node)
        {
            List<object> nodes = new List<object>();
            foreach (TreeNode child in node.Nodes)
            {
                nodes.Add(child);
            }
            // Keeps tree order, because the tree assertions compare sequences in display order.
            return Texts(nodes);
        }

        private static List<string> Texts(ListView list)
        {
            List<object> items = new List<object>();
            foreach (ListViewItem item in list.Items)
            {
                items.Add(item);
            }
            List<string> texts = Texts(items);
            // Sorted case-insensitively, so "a.png", "B.PNG" and "c.Jpg" compare in that order
            // whatever order the list holds them in.
            texts.Sort(StringComparer.OrdinalIgnoreCase);
            return texts;
        }

        /// <summary>
        /// Returns the first direct child of root with exactly this text, or null; a matching node
        /// of another type fails the cast.
        /// </summary>
        private static FolderLinkTreeNode Link(TreeNode root, string name)
        {
            foreach (TreeNode node in root.Nodes)
            {
                if (node.Text == name)
                {
                    return (FolderLinkTreeNode)node;
                }
            }
            return null;
        }

        /// <summary>Runs the message loop until the condition holds; false after 10 s.</summary>
        private static bool WaitFor(Func<bool> condition)
        {
            // Polls every 20 ms and pumps messages between checks, so work posted to the UI
            // thread, such as updates after changes on disk, can run; it gives up after 10 000 ms.
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 10000)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        private static bool PressOk(FolderLinkDialog dialog, string name, string path)
        {
            // Both fields are set before the click, so the dialog checks the name and path as a
            // pair.
            dialog.LinkName = name;
            dialog.Path = path;
            Find<Button>(dialog, "buttonCreate").PerformClick();
            // A refused input leaves the result other than OK and the dialog open, so the same
            // dialog can be pressed again with other values.
            return dialog.DialogResult == DialogResult.OK;
        }

        #endregion

        [Fact]
        public void BrowseShowsTheLinksOfAllThreeFilesAndTheImagesOfAFolder()
        {
            string images = NewFolder("Mine");
            Directory.CreateDirectory(Path.Combine(images, "Sub"));
            WriteImage(Path.Combine(images, "a.png"));
            // Mixed-case extensions check that images are matched regardless of case; notes.txt
            // and the Sub folder must not appear in the list.
            WriteImage(Path.Combine(images, "B.PNG"));
            WriteImage(Path.Combine(images, "c.Jpg"));
            File.WriteAllText(Path.Combine(images, "notes.txt"), "no image");
            string missing = Path.Combine(_folder, "missing");
            // The add-on link file lies in the workbench's Toolbox folder outside _folder, so the
            // finally block deletes it by hand.
            string addOn = Path.Combine(TestWorkbench.BaseDirectory, "Toolbox", "toolboxImageBrowserTest.config");
            WriteLinks(addOn, "addon", LinkXml("Add-on", NewFolder("AddOn")));
            WriteLinks(Path.Combine(_userDirectory, "Data", "UserFolderLinks.config"), null,
                LinkXml("Mine", images) + LinkXml("Gone", missing));
            try
            {
                using (TestWorkbench test = StartBrowsing())
                {
                    ImageFileBrowserTreeView tree = Tree(test);
                    ImageFileBrowserListView list = List(test);
                    // The first root lists the built-in Graphics link before the add-on link; the
                    // second root lists user links in file order.
                    Assert.Equal(new[] { "Graphics", "Add-on" }, Texts(tree.Nodes[0]));
                    Assert.Equal(new[] { "Mine", "Gone" }, Texts(tree.Nodes[1]));

                    FolderLinkTreeNode gone = Link(tree.Nodes[1], "Gone");
                    // A link whose folder is missing is still shown, with the invalid-link image
                    // and a tooltip naming the path.
                    Assert.Equal((int)ImageFileBrowserTreeView.ImageIndices.LINKINVALID, gone.ImageIndex);
                    Assert.Equal(missing + " is not accessible.", gone.ToolTip);

                    FolderLinkTreeNode mine = Link(tree.Nodes[1], "Mine");
                    // Expanding a link shows its subfolders only; images belong to the list.
                    mine.Expand();
                    Assert.Equal(new[] { "Sub" }, Texts(mine));
                    tree.SelectedNode = mine;
                    Assert.Equal(new[] { "a.png", "B.PNG", "c.Jpg" }, Texts(list));
                    // Thumbnails arrive after the items, so the test waits until every item has an
                    // image index above 0.
                    Assert.True(WaitFor(() => list.Items[0].ImageIndex > 0 && list.Items[1].ImageIndex > 0 && list.Items[2].ImageIndex > 0));

                    // The command switches between LargeIcon and Details, so two calls return the
                    // list to its starting view.
                    Assert.True(test.Command("LibCMD.IFBToggleDisplaymode"));
                    Assert.Equal(View.Details, list.View);
                    Assert.True(test.Command("LibCMD.IFBToggleDisplaymode"));
                    Assert.Equal(View.LargeIcon, list.View);
                }
            }
            finally
            {
                File.Delete(addOn);
            }
        }

        [Fact]
        public void AddedUserLinkIsSavedOnCloseAndThereAtTheNextStart()
        {
            string photos = NewFolder("Photos");
            using (TestWorkbench test = StartBrowsing())
            {
                // The callback receives the dialog that the command opens.
                Dialogs(() => Assert.True(test.Command("LibCMD.AddFolderLink")), form =>
                {
                    FolderLinkDialog dialog = (FolderLinkDialog)form;
                    Assert.Equal(FolderLinkDialogModes.Add, dialog.DialogMode);
                    Assert.True(PressOk(dialog, "Photos", photos));
                });
                // A new user link appears under the second root.
                FolderLinkTreeNode link = Link(Tree(test).Nodes[1], "Photos");
                Assert.True(link.IsValid);
                // A second link to the same folder is refused.
                Dialogs(() => Assert.True(test.Command("LibCMD.AddFolderLink")), form =>
                {
                    Assert.False(PressOk((FolderLinkDialog)form, "Again", photos));
                    form.DialogResult = DialogResult.Cancel;
                });
                // The cancelled dialog added nothing, so the user root still holds one link.
                Assert.Single(Tree(test).Nodes[1].Nodes);

                Tree(test).SelectedNode = link;
                // UpdateUI reports the command state for the selected node; a user link may be
                // edited.
                Assert.True(UpdateUI(test, "LibCMD.EditFolderLink").Enabled);
                Dialogs(() => Assert.True(test.Command("LibCMD.EditFolderLink")), form => Assert.True(PressOk((FolderLinkDialog)form, "Holiday", photos)));
                // The edit renames the same node object, so the earlier reference already sees the
                // new text.
                Assert.Equal("Holiday", link.Text);
                // An empty label keeps the name.
                Assert.True(test.Command("LibCMD.RenameFolderLink"));
                EndLabelEdit(Tree(test), link, "");
                Assert.Equal("Holiday", link.Text);
                // Closing writes the user links; the file is then read back directly to check what
                // was saved.
                Assert.True(test.Close());

                string saved = Path.Combine(_userDirectory, "Data", "UserFolderLinks.config");
                FolderLink savedLink = (FolderLink)Assert.Single(new ImageFileBrowserConfig(saved).FolderLinks);
                Assert.Equal("Holiday", savedLink.DisplayName);

                // Restarting the same TestWorkbench on the same user directory reloads the saved
                // file.
                test.Start();
                test.Expand(ToolboxConstants.ImageFileBrowserPaneName);
                Assert.Equal(new[] { "Holiday" }, Texts(Tree(test).Nodes[1]));
                Assert.True(Link(Tree(test).Nodes[1], "Holiday").IsValid);
            }
        }

        [Fact]
        public void DialogRefusesEmptyNameOrPathForbiddenCharacterAndMissingFolder()
        {
            string folder = NewFolder("Folder");
            // The dialog is shown without a workbench, so these checks cover only its own
            // validation.
            using (FolderLinkDialog dialog = new FolderLinkDialog(FolderLinkDialogModes.Add, null))
            {
                dialog.Show();
                Assert.False(PressOk(dialog, "", folder));
                Assert.False(PressOk(dialog, "Name", ""));
                // An asterisk is a character a path may not contain.
                Assert.False(PressOk(dialog, "Name", folder + "*"));
                Assert.False(PressOk(dialog, "Name", Path.Combine(_folder, "missing")));
                // After four refusals the dialog is still open; only the valid pair below closes
                // it with OK.
                Assert.True(dialog.Visible);
                Assert.True(PressOk(dialog, "Name", folder));
            }
        }

        [Fact]
        public void OnlyUserLinksCanBeChangedAndRemoved()
        {
            string mine = NewFolder("Mine");
            WriteImage(Path.Combine(mine, "a.png"));
            WriteLinks(Path.Combine(_userDirectory, "Data", "UserFolderLinks.config"), null, LinkXml("Mine", mine));
            using (TestWorkbench test = StartBrowsing())
            {
                ImageFileBrowserTreeView tree = Tree(test);
                // Graphics is a built-in link under the first root.
                tree.SelectedNode = Link(tree.Nodes[0], "Graphics");
                Assert.False(UpdateUI(test, "LibCMD.EditFolderLink").Enabled);
                Assert.False(UpdateUI(test, "LibCMD.RenameFolderLink").Enabled);
                Assert.False(UpdateUI(test, "LibCMD.RemoveFolderLink").Enabled);
                // Running the remove command anyway returns true but removes nothing.
                Assert.True(test.Command("LibCMD.RemoveFolderLink"));
                Assert.NotNull(Link(tree.Nodes[0], "Graphics"));

                tree.SelectedNode = Link(tree.Nodes[1], "Mine");
                Assert.True(UpdateUI(test, "LibCMD.RemoveFolderLink").Enabled);
                Assert.True(test.Command("LibCMD.RemoveFolderLink"));
                Assert.Empty(tree.Nodes[1].Nodes);
                // Refreshing the list does not select the removed link again.
                Assert.True(test.Command("LibCMD.RefreshListView"));
                Assert.Null(tree.SelectedNode);
            }
        }

        [Fact]
        public void SelectedImageIsTheActiveItemThatTheEditorInsertsAndCopyPutsItOnTheClipboard()
        {
            using (TestWorkbench test = StartBrowsing())
            {
                ImageFileBrowserTreeView tree = Tree(test);
                ImageFileBrowserListView list = List(test);
                // The built-in Graphics folder is expected to hold Circle.png; if it does not,
                // circle stays null and the test fails below.
                tree.SelectedNode = Link(tree.Nodes[0], "Graphics");
                ImageFileBrowserListViewItem circle = null;
                foreach (ImageFileBrowserListViewItem item in list.Items)
                {
                    if (item.Text == "Circle.png")
                    {
                        circle = item;
                    }
                }

                circle.Selected = true;
                // Lets the selection change reach the toolbox service before the active item is
                // read.
                Application.DoEvents();
                ToolboxDataItem active = (ToolboxDataItem)test.SnapIn.ToolboxService.GetSelectedToolboxItem();
                // The active toolbox item carries the image path as a one-element FileDrop array.
                Assert.Equal(new[] { circle.FileName }, (string[])active.DataDescription.GetData(DataFormats.FileDrop));
                Assert.True(test.Workbench.Editor.InsertSelectedItem(new Point(10, 10)));
                // Inserting creates an editor object named after the picture file.
                Assert.Equal(new[] { "Picture Circle.png" }, test.Workbench.Editor.Objects);

                Assert.True(test.Command("LibCMD.CopyLink"));
                Assert.Equal(new[] { circle.FileName }, (string[])UtahClipboard.GetDataObject().GetData(DataFormats.FileDrop));
                // Copying also leaves the item deselected.
                Assert.False(circle.Selected);
            }
        }

        [Fact]
        public void TreeFollowsFoldersCreatedRenamedAndDeletedUnderALink()
        {
            string mine = NewFolder("Mine");
            WriteLinks(Path.Combine(_userDirectory, "Data", "UserFolderLinks.config"), null, LinkXml("Mine", mine));
            using (TestWorkbench test = StartBrowsing())
            {
                FolderLinkTreeNode link = Link(Tree(test).Nodes[1], "Mine");
                // The folder is made after the tree is built, so its node must come from a change
                // on disk and not from the initial load.
                Directory.CreateDirectory(Path.Combine(mine, "New"));
                Assert.True(WaitFor(() => Texts(link).Contains("New")));
                // A rename must replace the node, not add a second one beside it.
                Directory.Move(Path.Combine(mine, "New"), Path.Combine(mine, "Renamed"));
                Assert.True(WaitFor(() => Texts(link).Contains("Renamed") && !Texts(link).Contains("New")));
                Directory.Delete(Path.Combine(mine, "Renamed"));
                Assert.True(WaitFor(() => link.Nodes.Count == 0));
            }
        }

        [Fact]
        public void ListFollowsImagesCreatedRenamedAndDeletedInAFolderThatHadNone()
        {
            string empty = NewFolder("Empty");
            string full = NewFolder("Full");
            WriteImage(Path.Combine(full, "a.png"));
            WriteLinks(Path.Combine(_userDirectory, "Data", "UserFolderLinks.config"), null, LinkXml("Full", full) + LinkXml("Empty", empty));
            using (TestWorkbench test = StartBrowsing())
            {
                ImageFileBrowserListView list = List(test);
                // Full is selected first, so the list and its image list already hold a thumbnail
                // before the switch to an empty folder.
                Tree(test).SelectedNode = Link(Tree(test).Nodes[1], "Full");
                Assert.True(WaitFor(() => list.Items.Count == 1 && list.Items[0].ImageIndex > 0));
                Tree(test).SelectedNode = Link(Tree(test).Nodes[1], "Empty");
                // DisplayedPath follows the selection even though the folder holds no images.
                Assert.Equal(empty, list.DisplayedPath);
                Assert.Empty(list.Items);

                WriteImage(Path.Combine(empty, "new.png"));
                // A non-image file is written as well, but only new.png is waited for.
                File.WriteAllText(Path.Combine(empty, "notes.txt"), "no image");
                Assert.True(WaitFor(() => Texts(list).Contains("new.png")));
                // The thumbnail of the new image is in the image list.
                Assert.InRange(list.Items[0].ImageIndex, 1, list.LargeImageList.Images.Count - 1);
                // The new name changes the extension's case, and the file must still count as an
                // image.
                File.Move(Path.Combine(empty, "new.png"), Path.Combine(empty, "renamed.PNG"));
                Assert.True(WaitFor(() => Texts(list).Contains("renamed.PNG") && !Texts(list).Contains("new.png")));
                File.Delete(Path.Combine(empty, "renamed.PNG"));
                Assert.True(WaitFor(() => list.Items.Count == 0));
            }
        }

        [Fact]
        public void LinkWhoseFolderVanishedTurnsInvalidWhenSelectedAndTheDetailsViewKeepsItsColumn()
        {
            string mine = NewFolder("Mine");
            WriteImage(Path.Combine(mine, "a.png"));
            WriteLinks(Path.Combine(_userDirectory, "Data", "UserFolderLinks.config"), null, LinkXml("Mine", mine));
            using (TestWorkbench test = StartBrowsing())
            {
                ImageFileBrowserTreeView tree = Tree(test);
                ImageFileBrowserListView list = List(test);
                // Details view is turned on first, so the single-column check at the end applies
                // to that view.
                Assert.True(test.Command("LibCMD.IFBToggleDisplaymode"));
                FolderLinkTreeNode link = Link(tree.Nodes[1], "Mine");
                // Selecting the user root first makes the later selection of the link a real
                // change of selection.
                tree.SelectedNode = tree.Nodes[1];
                Directory.Delete(mine, true);

                tree.SelectedNode = link;
                Assert.True(WaitFor(() => link.ImageIndex == (int)ImageFileBrowserTreeView.ImageIndices.LINKINVALID));
                Assert.False(link.IsValid);
                // The selection falls back to the user root instead of staying on the invalid
                // link.
                Assert.Same(tree.Nodes[1], tree.SelectedNode);
                Assert.Empty(list.Items);
                Assert.Single(list.Columns);
            }
        }
    }
}
