/*
 * Shows a folder tree with two fixed roots, one for system graphics and one for the user's image
 * folders, whose children are folder link nodes. The constructor loads localized root texts and an
 * icon list whose positions follow ImageIndices; Init rebuilds the two roots and CultureChanged
 * reloads and reapplies their texts. Label edits are limited to folder link nodes that allow
 * renaming, and F5 or expanding asks the selected or expanded link node to reread its folders. The
 * help interface reports only the tooltip of the link node under the mouse.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls;
using Siemens.Welrator.Hmi.Utah.Common.UI.FolderBrowser;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    public class ImageFileBrowserTreeView : Siemens.Welrator.Hmi.Utah.Common.UI.Controls.TreeView, IHmiHelpObjectSupport
    {
        /// <summary>
        /// Each value is the position of an icon in the ImageList built by GetIcons, in the same
        /// order as its resource names.
        /// </summary>
        public enum ImageIndices { SYSTEM = 0, USER, LINKOPEN, LINKCLOSED, FOLDEROPEN, FOLDERCLOSED, LINKINVALID }

        //texts for the nodes
        private string _nodeTextSystemGraphics = "WinCC flexible graphics";
        /// <summary>
        /// Both root texts start as built-in defaults and are replaced by GetResources in the
        /// constructor and in CultureChanged.
        /// </summary>
        private string _nodeTextUserGraphics = "My image folders";
        private bool _disposed = false;

        /// <summary>
        /// Clears the tree and adds the two roots in fixed order, system at index 0 and user at
        /// index 1, each using the same icon for selected and unselected state.
        /// </summary>
        public void Init()
        {
            this.Nodes.Clear();

            TreeNode node = new TreeNode(_nodeTextSystemGraphics);
            node.ImageIndex = (int)ImageIndices.SYSTEM;
            node.SelectedImageIndex = (int)ImageIndices.SYSTEM;
            this.Nodes.Add(node);

            node = new TreeNode(_nodeTextUserGraphics);
            node.ImageIndex = (int)ImageIndices.USER;
            node.SelectedImageIndex = (int)ImageIndices.USER;
            this.Nodes.Add(node);

        }

        public void CultureChanged()
        {
            GetResources();
            // Only checks Count > 0 and then writes index 1 too, so it relies on Init having added
            // both roots.
            if (this.Nodes.Count > 0)
            {
                this.Nodes[0].Text = _nodeTextSystemGraphics;
                this.Nodes[1].Text = _nodeTextUserGraphics;
            }
        }


        public ImageFileBrowserTreeView()
        {
            this.Dock = DockStyle.Top;
            ShowRootLines = true;
            HideSelection = false;
            Indent = 15;
            this.AllowDrop = true;
            this.Height = 100;
            this.Left = 0;
            this.Top = 0;

            GetResources();
            GetIcons();
        }

        protected override void Dispose(bool disposing)
        {
            // Runs once, guarded by _disposed; the child nodes of each root are disposed, while
            // the roots themselves are only cleared.
            if (!_disposed)
            {
                foreach (TreeNode node in this.Nodes)
                {
                    DisposeChildNodes(node.Nodes);
                }
                Nodes.Clear();

                _disposed = true;
            }
            base.Dispose(disposing);
        }

        private void DisposeChildNodes(TreeNodeCollection treeNodeCollection)
        {
            // The foreach casts every child to FolderLinkTreeNodeBase, so each child of a root
            // must be of that type or the cast throws.
            foreach(FolderLinkTreeNodeBase node in treeNodeCollection)
            {
                node.Dispose();
            }
            treeNodeCollection.Clear();
        }

        /// <summary>
        /// Called when the editing of a node ends.
        /// </summary>
        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            FolderLinkTreeNode node = e.Node as FolderLinkTreeNode;
            string newName = string.Empty;
            // An empty or cancelled label falls back to the node's current text and cancels the
            // edit, so a node is never renamed to an empty name.
            if (e.Label != null && e.Label.Length != 0)
            {
                newName = e.Label;
            }
            else if (node != null)
            {
                newName = node.Text;
                e.CancelEdit = true;
            }
            // Do the renaming
            if (node != null)
                node.RenameNode(newName);

            base.OnAfterLabelEdit(e);
        }

        /// <summary>
        /// Called when the label of a tree node is changed in the user interface.
        /// </summary>
        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            // Checks SelectedNode rather than e.Node; roots and any other nodes that are not
            // folder links cannot be renamed.
            FolderLinkTreeNode currentNode = SelectedNode as FolderLinkTreeNode;
            if (currentNode != null)
            {
                if (!currentNode.CanBeRenamed)
                {
                    //cancel editing
                    e.CancelEdit = true;
                }
            }
            else
            {
            //cancel editing
            //no renaming for other than FolderLinkTreeNode
                e.CancelEdit = true;
            }
            base.OnBeforeLabelEdit(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Right)
            {
                // Get node at mouse position
                TreeNode node = GetNodeAt(this.PointToClient(Control.MousePosition));

                if (node != null)
                {
                    // Selecting the node on right-click means SelectedNode, which F5 and
                    // OnBeforeLabelEdit read, refers to the node that was clicked.
                    SelectedNode = node;
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                FolderLinkTreeNodeBase node = SelectedNode as FolderLinkTreeNodeBase;
                if (node != null)
                {
                    node.UpdateNode();
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Called when a node in the tree view is expanded.
        /// </summary>
        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            FolderLinkTreeNodeBase node = e.Node as FolderLinkTreeNodeBase;
            // Reads subfolders only while fewer than two levels have been read, so a node whose
            // children and grandchildren are known expands without calling UpdateNode; a value of
            // 1 triggers UpdateNode, 2 does not.
            if (node != null && node.SubDirectoryLevelsRead < 2)
            {
                // Store cursor type
                Cursor old_cursor = Cursor.Current;
                // Shows a wait cursor while UpdateNode runs and then puts back the previous one.
                Cursor.Current = Cursors.WaitCursor;
                node.UpdateNode();

                // Restore cursor
                Cursor.Current = old_cursor;
            }

            base.OnBeforeExpand(e);
        }

        private void GetIcons()
        {
            ImageList = new ImageList();
            // Icons are added in this order, so position equals the ImageIndices value only when
            // every resource loads; a missing or non-icon resource shifts all later icons down by
            // one.
            string[] sResources = {
                          "FolderLinkSystem",       // ImageIndices.SYSTEM
                          "FolderLinkUser",         // ImageIndices.USER
                          "FolderLinkFolderOpen",   // ImageIndices.LINKOPEN
                          "FolderLinkFolderClosed", // ImageIndices.LINKCLOSED
                          "FolderOpen",             // ImageIndices.FOLDEROPEN
                          "FolderClosed",           // ImageIndices.FOLDERCLOSED
                          "FolderLinkFolderInvalid", // ImageIndices.LINKINVALID
                          };

            // get the resource file.
            ResourceManager rm = new ResourceManager("Siemens.Welrator.Hmi.Utah.Library.Toolbox",
                                                        System.Reflection.Assembly.GetExecutingAssembly());
            if (rm != null)
            {
                Bitmap icon = null;
                Icon resource = null;
                // load the icons
                foreach (String sRes in sResources)
                {
                    // load the resource
                    try
                    {
                        // A MissingManifestResourceException for one name skips just that icon and
                        // the loop continues.
                        resource = rm.GetObject(sRes) as Icon;
                        if (resource != null)
                        {
                            icon = resource.ToBitmap();

                            // add to the image list
                            if (icon != null)
                            {
                                ImageList.Images.Add(icon);
                            }
                        }
                    }
                    catch (MissingManifestResourceException)
                    {
                        // do nothing
                    }
                }
            }
        }

        private void GetResources()
        {
            // ResourceManager.GetString returns null for an absent name, which would leave that
            // text null; only a missing resource set is caught.
            ResourceManager rm = new ResourceManager(typeof(Localization));
            if (rm != null)
            {
                try
                {
                    this._nodeTextSystemGraphics = rm.GetString("ImageFileBrowser_SystemGraphics");
                    this._nodeTextUserGraphics = rm.GetString("ImageFileBrowser_UserGraphics");
                    // LINKINVALID is a static field of FolderLinkTreeNode, so the text set here
                    // applies to every link node, not just this tree's.
                    FolderLinkTreeNode.LINKINVALID = rm.GetString("ImageFileBrowser_LinkInvalid");
                }
                catch (MissingManifestResourceException)
                {
                    // do nothing.
                }
            }
        }

        #region IHmiHelpObjectSupport

        public string GetHelpKey(object sender, Point ptMouse)
        {
            return null;
        }

        public string GetHelpString(object sender, Point ptMouse)
        {
            // Returns the empty string for an empty tree, a point over no node, or a node that is
            // not a folder link.
            if (this.Nodes == null || (this.Nodes != null && this.Nodes.Count == 0)) return string.Empty;

            // ptMouse is taken as screen coordinates and converted to client coordinates before
            // the hit test.
            TreeNode node = this.GetNodeAt(this.PointToClient(ptMouse));
            if (node != null)
            {
                FolderLinkTreeNode linkNode = node as FolderLinkTreeNode;
                if (linkNode != null)
                {
                    return linkNode.ToolTip;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// This and the remaining members report no help support: no key, rectangle, value or help
        /// file.
        /// </summary>
        public HelpSupportType GetSupportType()
        {
            return HelpSupportType.None;
        }

        public System.Drawing.Rectangle GetHelpObjectRectangle(object sender)
        {
            return System.Drawing.Rectangle.Empty;
        }

        public string GetActualValue(object sender, string key)
        {
            return null;
        }

        public string HelpFile(object sender)
        {
            return null;
        }

        #endregion

    }
}
