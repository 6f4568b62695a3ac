/*
 * A tools-options page that lists preconfigurable toolbox items grouped by pane and lets the user
 * edit or reset their preconfigured data descriptions. OnOptionsBegin localizes the captions,
 * resolves the snap-in and toolbox service through GetServices, then fills the tree in
 * ReloadToolboxData. Selection handlers enable the edit and reset buttons from each node's Tag and
 * back colour. The light-grey back colour, the " *" label suffix and the _preconfiguredItems
 * counter together record which items are preconfigured and must be kept in step. Cancel restores
 * descriptions when _isModified is set, and Dispose saves the toolbox configuration and refreshes
 * a pane.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Resources;
using System.Reflection;

using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.UI;
using Siemens.Welrator.Hmi.Utah.Common.UI.Controls;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Common.Utils;

using Button = Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button;
using TreeView = Siemens.Welrator.Hmi.Utah.Common.UI.Controls.TreeView;


namespace Siemens.Welrator.Hmi.Utah.Library {
    public class ToolboxOptions : TemplateLayout, IToolsOptions {
        /// <summary>
        /// Static, so every instance of the page shares it; edits and resets set it and
        /// OnOptionsCancel clears it.
        /// </summary>
        private static bool _isModified = false;
        /// <summary>
        /// Count of item nodes shown as preconfigured. ReloadToolboxData recounts it, edits raise
        /// it and resets lower it; reload and edit enable the reset-all button when it is above
        /// zero.
        /// </summary>
        private int _preconfiguredItems;

        #region Controls

        private Button buttonReset;
        private TreeView treeViewItems;
        private Button buttonAdd;
        private GroupPanel groupPanel;
        private HeadLineBar headLineBar;
        private Button buttonSave;
        private Button buttonReload;
        private Button buttonResetSelection;
        private Button buttonEdit;
        private System.ComponentModel.Container components;
        #endregion

        private ImageList smallImages = new ImageList();
        /// <summary>
        /// Marker colour of a preconfigured item. OnTreeViewItemClicked and buttonEdit_Click
        /// compare node colours against it, so changing it changes which nodes count as
        /// preconfigured.
        /// </summary>
        private Color _preconfiguredItemColor = Color.LightGray;

        private ToolboxService _toolboxService = null;
        private IContext context = null;

        private LibrarySnapIn _snapin = null;
		private IToolboxDataItemCreator _toolboxDataItemCreator;

		/// <summary>
		/// Resolved lazily and retried on each access while still null, because the current edit
		/// view or its service provider may be missing when GetServices runs; once found, the
		/// creator is cached.
		/// </summary>
		private IToolboxDataItemCreator ToolboxDataItemCreator {
			get {
				if (_toolboxDataItemCreator == null) {
					if (_snapin != null && _snapin.CurrentEditView != null && _snapin.CurrentEditView.ServiceProvider != null) {
						_toolboxDataItemCreator = _snapin.CurrentEditView.ServiceProvider.GetService(typeof(IToolboxDataItemCreator)) as IToolboxDataItemCreator;
					}
				}
				return _toolboxDataItemCreator;
			}
		}

        private string _questionReset = "Do you really want to reset the toolbox?\\All user specific data will be lost.";
        private string _questionTitle = "Toolbox settings";

        public ToolboxOptions() {
            InitializeComponent();

            // currently unused
            buttonReload.Visible = false;
            buttonSave.Visible = false;
            buttonAdd.Visible = false;

            // Magenta is the transparent colour, matching the fill of the fallback pane bitmap
            // built in ReloadToolboxData.
            smallImages.ColorDepth = ColorDepth.Depth24Bit;
            smallImages.ImageSize = new Size(16, 16);
            smallImages.TransparentColor = Color.Magenta;
            SuspendLayout();
            this.treeViewItems.ImageList = smallImages;
            ResumeLayout(false);
        }//Contructor

        private bool disposed = false;
        /// <summary>
        /// The disposed flag makes the cleanup run once. When disposing, it detaches the tree
        /// handlers, saves the toolbox configuration, and refreshes the pane returned by
        /// GetPane(null, true) before the service reference is dropped.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (!this.disposed) {
                if (disposing) {
                    if (components != null) {
                        components.Dispose();
                    }//if
                    smallImages.Dispose();

                    this.treeViewItems.AfterSelect -= new TreeViewEventHandler(OnTreeViewItemClicked);
                    this.treeViewItems.AfterLabelEdit -= new NodeLabelEditEventHandler(OnTreeViewItemAfterLabelEdit);
                    this.treeViewItems.BeforeLabelEdit -= new NodeLabelEditEventHandler(OnTreeViewItemBeforeLabelEdit);

                    // save the data
                    if (_toolboxService != null) {
                        // A failing save is logged and swallowed so that the pane refresh and base
                        // disposal still run.
                        try {
                            _toolboxService.Configuration_Save();
                        } catch (Exception e) {
                            ToolboxConstants.LogMessageWarning("Exceptionn in SaveConfiguration", this, e);
                        }

                        Pane libPane = _toolboxService.GetPane(null, true);
                        _toolboxService.RefreshPane(libPane);
                        _toolboxService = null;
                    }//if
                }//disposing();
                this.disposed = true;
            }//disposed

            base.Dispose(disposing);
        }//Dispose();

        /// <summary>
        /// Prefers the main project context and falls back to the snap-in context. Without either,
        /// or without a snap-in host, it returns before touching the snap-in and service fields.
        /// </summary>
        private void GetServices() {
            context = HmiSimplifier.GetMainProjectContext();
            if (context == null) {
                context = base.SnapInContext;
            }

            if (context == null)
                return;

            ISnapInHost snapInHost = context.GetService(typeof(ISnapInHost)) as ISnapInHost;
            if (snapInHost == null)
                return;

            _snapin = snapInHost[LibrarySnapIn.hmiType] as LibrarySnapIn;
            if (_snapin != null) {
                _toolboxService = _snapin.ToolboxService;
                if (_snapin.CurrentEditView != null && _snapin.CurrentEditView.ServiceProvider != null) {
                    _toolboxDataItemCreator = _snapin.CurrentEditView.ServiceProvider.GetService(typeof(IToolboxDataItemCreator)) as IToolboxDataItemCreator;
                }
            } else {
                // Without the library snap-in, the toolbox service is taken from the context; the
                // as cast yields null if that service is not a ToolboxService.
                _toolboxService = context.GetService(typeof(IToolboxService)) as ToolboxService;
            }
        }//GetServices();

        private void InitializeComponent() {

            this.treeViewItems = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.TreeView();
            this.buttonReset = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
            this.buttonAdd = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
            this.buttonSave = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
            this.buttonReload = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
            this.buttonResetSelection = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
            this.headLineBar = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.HeadLineBar();
            this.groupPanel = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.GroupPanel();
            this.buttonEdit = new Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Button();
            this.groupPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewItems
            // 
            this.treeViewItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewItems.FullRowSelect = true;
            this.treeViewItems.ImageIndex = -1;
            this.treeViewItems.LabelEdit = true;
            this.treeViewItems.Location = new System.Drawing.Point(10, 20);
            this.treeViewItems.Name = "treeViewItems";
            this.treeViewItems.SelectedImageIndex = -1;
            this.treeViewItems.Size = new System.Drawing.Size(308, 226);
            this.treeViewItems.TabIndex = 1;
            this.treeViewItems.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.OnTreeViewItemBeforeLabelEdit);
            this.treeViewItems.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnTreeViewItemClicked);
            this.treeViewItems.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.OnTreeViewItemAfterLabelEdit);
            // 
            // buttonReset
            // 
            this.buttonReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonReset.Enabled = false;
            this.buttonReset.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonReset.Location = new System.Drawing.Point(336, 224);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(136, 25);
            this.buttonReset.TabIndex = 0;
            this.buttonReset.Text = "Reset all items";
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAdd.Enabled = false;
            this.buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonAdd.Location = new System.Drawing.Point(336, 25);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(136, 25);
            this.buttonAdd.TabIndex = 0;
            this.buttonAdd.Text = "Controls...";
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSave.Location = new System.Drawing.Point(392, 80);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(56, 23);
            this.buttonSave.TabIndex = 3;
            this.buttonSave.Text = "Save";
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonReload
            // 
            this.buttonReload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonReload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonReload.Location = new System.Drawing.Point(392, 112);
            this.buttonReload.Name = "buttonReload";
            this.buttonReload.Size = new System.Drawing.Size(56, 23);
            this.buttonReload.TabIndex = 3;
            this.buttonReload.Text = "Reload";
            this.buttonReload.Click += new System.EventHandler(this.buttonReload_Click);
            // 
            // buttonResetSelection
            // 
            this.buttonResetSelection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonResetSelection.Enabled = false;
            this.buttonResetSelection.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonResetSelection.Location = new System.Drawing.Point(336, 192);
            this.buttonResetSelection.Name = "buttonResetSelection";
            this.buttonResetSelection.Size = new System.Drawing.Size(136, 25);
            this.buttonResetSelection.TabIndex = 0;
            this.buttonResetSelection.Text = "Reset item";
            this.buttonResetSelection.Click += new System.EventHandler(this.buttonResetSelection_Click);
            // 
            // headLineBar
            // 
            this.headLineBar.ForeColor = System.Drawing.Color.Orange;
            this.headLineBar.HeadlineAlignment = HeadLineBar.Alignment.Far;
            this.headLineBar.HeadLineText = "Default Configuration Settings";
            this.headLineBar.Name = "headLineBar";
            this.headLineBar.ShadeColor = System.Drawing.Color.FromArgb(((System.Byte)(99)), ((System.Byte)(101)), ((System.Byte)(99)));
            this.headLineBar.Size = new System.Drawing.Size(500, 26);
            this.headLineBar.TabIndex = 0;
            // 
            // groupPanel
            // 
            this.groupPanel.AutoHeight = false;
            this.groupPanel.BorderStyleFlat = System.Windows.Forms.BorderStyle.None;
            this.groupPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                    this.treeViewItems,
                    this.buttonReset,
                    this.buttonAdd,
                    this.buttonSave,
                    this.buttonReload,
                    this.buttonResetSelection,
                    this.buttonEdit});
            this.groupPanel.DrawStyle = GroupPanel.Style.AllSides;
            this.groupPanel.Location = new System.Drawing.Point(10, 30);
            this.groupPanel.Name = "groupPanel";
            this.groupPanel.Size = new System.Drawing.Size(480, 258);
            this.groupPanel.TabIndex = 5;
            this.groupPanel.Title = "Toolbox Items";
            this.groupPanel.TitleAlignment = GroupPanel.Alignment.Near;
            this.groupPanel.TitleVisible = true;
            // 
            // buttonEdit
            // 
            this.buttonEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEdit.Enabled = false;
            this.buttonEdit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonEdit.Location = new System.Drawing.Point(336, 160);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(136, 25);
            this.buttonEdit.TabIndex = 0;
            this.buttonEdit.Text = "Edit item";
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // ToolboxOptions
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                    this.headLineBar,
                    this.groupPanel});
            this.Name = "ToolboxOptions";
            this.Size = new System.Drawing.Size(500, 320);
            this.groupPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Resets every item node under each pane node. The counter is then set to zero, because
        /// resetTreeNode decrements it for every node with item data, whether preconfigured or not.
        /// </summary>
        private void buttonReset_Click(object sender, EventArgs e) {
            foreach (TreeNode treeNode in treeViewItems.Nodes) {
                if(treeNode.Nodes.Count >0) {
                    foreach (TreeNode node in treeNode.Nodes) {
                        resetTreeNode(node);
                    }
                }
            }
            _preconfiguredItems = 0;
            buttonResetSelection.Enabled = false;
        }

        private void buttonAdd_Click(object sender, EventArgs e) {
            // not implemented
        }

        private void buttonSave_Click(object sender, EventArgs e) {
            if (_toolboxService!=null)
                _toolboxService.Configuration_Save();
        }

        private void buttonReload_Click(object sender, EventArgs e) {
            // Same reload sequence as OnResetToolbox, but without removing the configuration
            // files, so the saved configuration is read again.
            _toolboxService.ResetToolbox();
            _toolboxService.Configuration_Load();
            _snapin.RefreshToolboxState(null,true);
            ((IToolboxService)_toolboxService).Refresh();
            ReloadToolboxData();
        }

        private void ReloadToolboxData() {
            // Index 0 of the image list holds the pane bitmap, so item images start at 1. Each
            // listed item appends its image and takes the current index: two items in the first
            // pane get images 1 and 2, and one item in the next pane gets 3.
            int imageIndex = 1;
            treeViewItems.Nodes.Clear();
            smallImages.Images.Clear();

            ResourceManager resourceManager = new ResourceManager("Siemens.Welrator.Hmi.Utah.Library.Toolbox", System.Reflection.Assembly.GetExecutingAssembly());

            Bitmap smallImage = resourceManager.GetObject("bmpPane") as System.Drawing.Bitmap;
            // Fallback when the resource is missing: a magenta square, transparent through the
            // image list, with a centred "P" drawn on it.
            if (smallImage == null) {
                smallImage = new Bitmap(16, 16);
                Graphics g = Graphics.FromImage(smallImage);
                g.FillRectangle(Brushes.Magenta, 0, 0, 16, 16);

                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;

                g.DrawString("P", Font, Brushes.DarkBlue, new RectangleF(0, 0, 16, 16), sf);
                sf.Dispose();
                g.Dispose();
            }//if
            smallImages.Images.Add(smallImage);

            _preconfiguredItems = 0;
            if (_toolboxService != null) {
                foreach (Pane pane in _toolboxService.Panes) {
                    // Library panes and panes that cannot be preconfigured are left out of the
                    // tree.
                    if (pane is LibraryPane) {
                        continue;
                    }

                    if (!pane.IsPreconfigurable)
                        continue;

                    TreeNode paneNode = new TreeNode(pane.DisplayName, -1, -1);
                    bool isConfigured = false;

                    foreach (PaneItem item in pane.Items) {
                        // do not add predefined template items
                        if (item.State != 0) {
                            continue;
                        }

                        // Only items the data item creator can edit are listed; with no creator,
                        // no item is listed.
                        if (!isPreconfigurable(item.ToolboxDataItem)) {
                            continue;
                        }

                        smallImages.Images.Add(item.SmallImage);
                        // Cleared for each item so that one preconfigured item does not mark the
                        // ones after it. Preconfigured items get the " *" suffix and the marker
                        // colour, which resetTreeNode later removes.
                        isConfigured = false;
                        string displayName = item.DisplayName;
                        ToolboxTreeNodeData nodeData = new ToolboxTreeNodeData(item.ToolboxDataItem);
                        if (nodeData.IsPreconfigured) {
                            isConfigured = true;
                            displayName = item.DisplayName + " *";
                        }

                        TreeNode itemNode = new TreeNode(displayName, imageIndex, imageIndex);
                        itemNode.Tag = nodeData;
                        if (isConfigured) {
                            ++_preconfiguredItems;
                            itemNode.BackColor = _preconfiguredItemColor;
                        }
                        paneNode.Nodes.Add(itemNode);
                        ++imageIndex;
                    }//foreach

                    // Panes with no listable items are not added, so every pane node in the tree
                    // has children.
                    if (paneNode.Nodes.Count  > 0) {
                        treeViewItems.Nodes.Add(paneNode);
                    }//if
                }//foreach
            }//if

            // Nothing is selected after a rebuild, so the per-item buttons start disabled.
            this.buttonReset.Enabled = (_preconfiguredItems > 0);
            this.buttonResetSelection.Enabled = false;
            this.buttonEdit.Enabled = false;
        }

        /// <summary>
        /// Only a node whose Tag is the boolean true may be renamed. Nodes built by
        /// ReloadToolboxData carry item data or no tag, so their label edits are cancelled.
        /// </summary>
        private void OnTreeViewItemBeforeLabelEdit(object sender, NodeLabelEditEventArgs args) {
            bool isNodeEditable = false;
            if (args.Node != null && args.Node.Tag is bool) {
                isNodeEditable = (bool)args.Node.Tag;
            }
            args.CancelEdit = !isNodeEditable;
        }

        private void OnTreeViewItemAfterLabelEdit(object sender, NodeLabelEditEventArgs args) {
            // not used
        }

        private void OnTreeViewItemClicked(object sender, TreeViewEventArgs args) {
            // Only leaf nodes, which are the item nodes, enable buttons. Reset-item is enabled
            // when the node shows the marker colour.
            if (args.Node != null && args.Node.GetNodeCount(false) == 0) {
                buttonEdit.Enabled = enableEditButton(args.Node);

                if (args.Node.BackColor == _preconfiguredItemColor) {
                    buttonResetSelection.Enabled = true;
                } else {
                    buttonResetSelection.Enabled = false;

                }
            } else {
                this.buttonResetSelection.Enabled = false;
                buttonEdit.Enabled = false;
            }
        }

        private bool isPreconfigurable(ToolboxDataItem toolboxDataItem) {
            bool isPreconfigurable = false;
            if (toolboxDataItem != null && ToolboxDataItemCreator != null) {
                isPreconfigurable = ToolboxDataItemCreator.CanEditProperties(toolboxDataItem);
            }
            return isPreconfigurable;
        }

        /// <summary>
        /// True only for nodes carrying ToolboxTreeNodeData whose data item the creator can edit;
        /// pane nodes have no such tag and return false.
        /// </summary>
        private bool enableEditButton(TreeNode treeNode) {
            if (treeNode == null) {
                return false;
            }

            ToolboxTreeNodeData nodeData = treeNode.Tag as ToolboxTreeNodeData;
            if (nodeData != null && nodeData.ToolboxDataItem != null) {
                return isPreconfigurable(nodeData.ToolboxDataItem);
            }

            return false;
        }

        /// <summary>
        /// Restores the item's default data description and undoes the preconfigured look. It
        /// copies the back colour of the first pane node and strips the two-character " *" suffix,
        /// so "Button *" becomes "Button".
        /// </summary>
        private void resetTreeNode(TreeNode treeNode) {
            if (treeNode == null) {
                return;
            }

            ToolboxTreeNodeData treeData = treeNode.Tag as ToolboxTreeNodeData;
            if (treeData != null) {
                treeData.ToolboxDataItem.ResetDataDescription();
                _isModified = true;
                treeNode.BackColor = treeViewItems.Nodes[0].BackColor;
                if (treeNode.Text.EndsWith(" *")) {
                    treeNode.Text = treeNode.Text.Substring(0, treeNode.Text.Length - 2);
                }
                --_preconfiguredItems;
            }

            if (_preconfiguredItems == 0) {
                this.buttonReset.Enabled = false;
            }
        }

        /// <summary>
        /// Used on cancel: each item node's data puts back the description captured when that
        /// ToolboxTreeNodeData was created.
        /// </summary>
        private void resetDescription() {
            foreach (TreeNode treeParentNode in treeViewItems.Nodes) {
                if (treeParentNode.Nodes.Count > 0) {
                    foreach (TreeNode treeNode in treeParentNode.Nodes) {
                        ToolboxTreeNodeData treeData = treeNode.Tag as ToolboxTreeNodeData;
                        if (treeData != null) {
                            treeData.ResetDescription();
                        }
                    }
                }
            }
        }

        private void buttonResetSelection_Click(object sender, EventArgs e) {
            TreeNode selectedNode = treeViewItems.SelectedNode;
            if (selectedNode != null) {
                resetTreeNode(selectedNode);
                (sender as Button).Enabled = false;
            }
        }

        /// <summary>
        /// After a Yes, drops the user's toolbox files, reloads the configuration, and rebuilds the
        /// list. Nothing happens without the snap-in or if the error service cannot be found.
        /// </summary>
        public void OnResetToolbox() {
            IUIErrorService errorService = _snapin == null ? null : _snapin.Context.GetService(typeof(IUIErrorService)) as IUIErrorService;
            if (errorService != null) {
                if (errorService.DisplayErrorMessage(
                        this,
                        MessageBoxButtons.YesNo,
                        UIErrorServiceLevel.Question,
                        _questionTitle,
                        _questionReset)
                    == DialogResult.No) {
                    return;
                }//if

                // Same order as buttonReload_Click, with the user's configuration files removed
                // before the configuration is loaded.
                _toolboxService.ResetToolbox();
                _toolboxService.Configuration_RemoveFiles();
                _toolboxService.Configuration_Load();
                _snapin.RefreshToolboxState(null, true);
                ((IToolboxService)_toolboxService).Refresh();

                // The tree is rebuilt last so that it and _preconfiguredItems reflect the reloaded
                // panes.
                ReloadToolboxData();
            }//if
        }

        /// <summary>
        /// Captions are localized every time; services and the tree are loaded only when the page
        /// has no site, or its site is not in design mode.
        /// </summary>
        public void OnOptionsBegin() {
            Localize();
            if (Site == null) {
                GetServices();
                ReloadToolboxData();
            } else if (!Site.DesignMode) {
                GetServices();
                ReloadToolboxData();
            }
        }//OnOptionsBegin();

        public void OnOptionsOK() {
        }//OnOptionsOK();

        public void OnOptionsCancel() {
            // Descriptions are restored only if an edit or reset set the shared flag; the flag is
            // cleared either way.
            if (_isModified) {
                resetDescription();
            }
            _isModified = false;
        }

        /// <summary>
        /// If a lookup throws MissingManifestResourceException, strings already assigned keep their
        /// localized value and the rest keep their designer captions.
        /// </summary>
        private void Localize() {
            ResourceManager _resourceManager = new ResourceManager(typeof(Localization));
            if (_resourceManager != null) {
                try {
                    this.headLineBar.HeadLineText = _resourceManager.GetString("ToolboxOptions_Header");
                    this.groupPanel.Title = _resourceManager.GetString("ToolboxOptions_Title");
                    this.buttonEdit.Text = _resourceManager.GetString("ToolboxOptions_Edit");
                    this.buttonReset.Text = _resourceManager.GetString("ToolboxOptions_ResetAll");
                    this.buttonResetSelection.Text = _resourceManager.GetString("ToolboxOptions_Reset");
                    _questionReset = _resourceManager.GetString("ToolboxOptions_QuestionReset");
                    _questionTitle = _resourceManager.GetString("ToolboxOptions_QuestionTitle");
                } catch (MissingManifestResourceException) {
                    // ignore
                }//try-catch
            }//if
        }//Localize();

        private void buttonEdit_Click(object sender, EventArgs e) {
            TreeNode selectedNode = treeViewItems.SelectedNode;
            if (selectedNode != null && _snapin != null) {
                ToolboxTreeNodeData treeData = selectedNode.Tag as ToolboxTreeNodeData;
                if (treeData != null) {

                    // Whether the item counts as preconfigured is read again after the edit. An
                    // already coloured item is counted only once.
                    _snapin.OnPreconfigurationEdit(treeData.ToolboxDataItem);

                    if(treeData.IsPreconfigured) {
                        if (selectedNode.BackColor != _preconfiguredItemColor) {
                            ++_preconfiguredItems;
                        }
                        selectedNode.BackColor = _preconfiguredItemColor;
                        _isModified = true;
                        this.buttonResetSelection.Enabled = true;
                    }

                    // Reset-all is enabled after any edit that leaves at least one preconfigured
                    // item, whether from this edit or an earlier one.
                    if(_preconfiguredItems > 0) {
                        this.buttonReset.Enabled = true;
                    }
                }
            }
        }//buttonEdit_Click();


    }//ToolboxOptions
}//Siemens.Welrator.Hmi.Utah.Library
