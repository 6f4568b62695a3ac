namespace Siemens.Welrator.Hmi.Utah.Library
{
	#region Using directives

	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Resources;
	using System.Windows.Forms;
	using System.Reflection;
	using System.Configuration;

	using Siemens.Welrator.Hmi.Utah.Common;
	using Siemens.Welrator.Hmi.Utah.Common.Base;
	using Siemens.Welrator.Hmi.Utah.Common.Utils;

	#endregion

	/// <summary>
	/// Represent the base class for <see cref="LibraryTreeNode"/> and <see cref="SubcategoryTreeNode"/>.
	/// The class implement common functionality of inherited classes.
	/// </summary>
	public class LibraryTreeNodeBase : TreeNode, IDisposable
	{
		private bool	_disposed = false;

		/// <summary>
		/// The library object reference.
		/// </summary>
		protected Library library;

		/// <summary>
		/// The subcategory object reference.
		/// </summary>
		protected SubCategory subCategory;

		/// <summary>
        /// Initializes a new instance of the LibraryTreeNodeBase class.
		/// </summary>
		/// <param name="text"> Text to assigned to the tree node.</param>
		public LibraryTreeNodeBase(string text) : base(text)
		{
		}

		/// <summary>
		/// The node name.
		/// </summary>
		public virtual string Name
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Get the library object
		/// </summary>
		public virtual Library Library
		{
			get { return null; }
		}

		/// <summary>
		/// Get the subcategory object
		/// </summary>
		public virtual SubCategory SubCategory
		{
			get { return null; }
		}

		/// <summary>
		/// The property Rename is true, if the object of the tree node is renameable
		/// </summary>
		protected bool renameable = false;

		/// <summary>
		/// The property Rename is true, if the object of the tree node is renameable
		/// </summary>
		public virtual bool Renameable
		{
			get { return renameable; }
			set { renameable = value; }
		}

		/// <summary>
		/// Detect convertible libraries
		/// </summary>
		public virtual bool IsConvertible
		{
			get { return false; }
		}

		#region IDisposable Member

		/// <summary>
		/// Release all acquired resources.
		/// </summary>
		public virtual void Dispose()
		{
			if (_disposed == false)
			{
				// Every child must be a LibraryTreeNodeBase, or the foreach cast throws.
				foreach (LibraryTreeNodeBase ltnb in Nodes)
					ltnb.Dispose();
				Nodes.Clear();
				library = null;
				subCategory = null;
				_disposed = true;
			}
		}

		#endregion

		/// <summary>
		/// Temporary workaround for display bug #890704.
		/// </summary>
		public virtual void RefreshDisplayName()
		{
		}

		/// <summary>
		/// Temporary workaround for display bug #890704.
		/// </summary>
		public virtual void RefreshDisplayNameWithChildren()
		{
		}

		/// <summary>
		/// Temporary workaround for display bug #890704.
		/// </summary>
		public virtual string FullPathHashCode
		{
			get
			{
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// Classed derived from 'TreeNode' and overrides the default
	/// behavior of the node.
	/// </summary>
	public class LibraryTreeNode : LibraryTreeNodeBase
	{
		/// <summary>
		/// Get the name of the library
		/// </summary>
		public override string Name
		{
			get
			{
				if (library != null)
					return library.LibraryLink.Name;
				else
					return string.Empty;
			}
		}

		/// <summary>
		/// Get the library object
		/// </summary>
		public override Library Library
		{
			get { return library; }
		}

		/// <summary>
		/// The property Rename is true, if the object of the tree node is renameable
		/// </summary>
		public override bool Renameable
		{
			get
			{
				// Only non-master libraries are made renameable in AddLibraryNode, and read-only
				// libraries are never renameable.
				if (renameable == false) return false;
				if (library.Readonly) return false;
				return true;
			}
			set { renameable = value; }
		}

		/// <summary>
		/// Detect convertible libraries
		/// </summary>
		public override bool IsConvertible
		{
			get { return this.Library.Convertible; }
		}

        /// <summary>
        /// Set the image index of the node.
        /// </summary>
		public new int ImageIndex
		{
			get { return base.ImageIndex; }
			set
			{
				// The image is reassigned only when it differs, which avoids repainting the node
				// on every selection change.
				if (value != base.ImageIndex)
				{
					base.ImageIndex = value;
				}
			}
		}

        /// <summary>
        /// Set the image index that will be used when the node is selected.
        /// </summary>
		public new int SelectedImageIndex
		{
			get { return base.SelectedImageIndex; }
			set
			{
				if (value != base.SelectedImageIndex)
				{
					base.SelectedImageIndex = value;
				}
			}
		}

		/// <summary>
        /// Initializes a new instance of the LibraryTreeNode class.
		/// </summary>
		/// <param name="lib">The library object to use within the node.</param>
		public LibraryTreeNode(Library lib) : base(lib.DisplayName)
		{
			library = lib;
			RefreshIcon(false);
		}

		/// <summary>
		/// Recalculate the DisplayName
		/// </summary>
		/// <param name="text">The new text.</param>
		public void SetDisplayName(string text)
		{
			this.Text = text;
		}

		/// <summary>
		/// Set the appropriate icon.
		/// </summary>
		/// <param name="open">True, if an library icon should be shown.</param>
		public void RefreshIcon(bool open)
		{
            if (library != null)
            { 
			    // The image indices follow the order of iconStrings in GetImages. If an icon
			    // resource fails to load, every later index shifts down.
			    switch (library.State)
			    {
					case LibraryStates.Open:
					    // A closed Open library shows index 0 unless it contains the selection.
					    // When selected, it always shows index 1.
					    ImageIndex = open ? (int)LibraryTreeView.ImageIndices.LIBOPEN : (int)LibraryTreeView.ImageIndices.LIBCLOSED;
					    SelectedImageIndex = (int)LibraryTreeView.ImageIndices.LIBOPEN;
					    break;
					case LibraryStates.Convertable:
						ImageIndex = (int)LibraryTreeView.ImageIndices.LIBCONVERTABLE;
						SelectedImageIndex = (int)LibraryTreeView.ImageIndices.LIBCONVERTABLE;
                        break;
					case LibraryStates.ConversionFailed:
						ImageIndex = 7;
						SelectedImageIndex = 7;
                        break;
					default:
					    ImageIndex = (int)LibraryTreeView.ImageIndices.LIBINVALID;
					    SelectedImageIndex = (int)LibraryTreeView.ImageIndices.LIBINVALID;
                		break;
				}
			}
			else
			{
				// A node without a library gets the unknown-library image, index 6.
				ImageIndex = (int)LibraryTreeView.ImageIndices.LIBUNKNOWN;
				SelectedImageIndex = (int)LibraryTreeView.ImageIndices.LIBUNKNOWN;
			}
		}

		/// <summary>
		/// Temporary workaround for display bug #890704.
		/// </summary>
		public override void RefreshDisplayName()
		{
			if (library != null)
				Text = library.DisplayName;
		}

		/// <summary>
		/// Temporary workaround for display bug #890704.
		/// </summary>
		public override void RefreshDisplayNameWithChildren()
		{
			RefreshDisplayName();
			foreach (LibraryTreeNodeBase ltnb in Nodes)
			{
				ltnb.RefreshDisplayNameWithChildren();
			}
		}

		/// <summary>
		/// Temporary workaround for display bug #890704.
		/// </summary>
		public override string FullPathHashCode
		{
			get
			{
				if (library != null)
					return library.GetHashCode().ToString() + "\\";
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// TreeView class for the library snapin.
	/// </summary>
	public class LibraryTreeView : Common.UI.Controls.TreeView, IHmiHelpObjectSupport
	{
        /// <summary>
        /// Represents the indices within the imagelist that contains all node icons.
        /// </summary>
		public enum ImageIndices : int
		{
			LIBCLOSED   = 0,
			LIBOPEN,
			FOLDERCLOSED,
			FOLDEROPEN,
			LIBINVALID,
			LIBCONVERTABLE,
			LIBUNKNOWN,
            LIBCONVERSIONFAILED = 6
		}
	
		private bool _disposed = false;

		private TreeNode _dragDrop_SelectedTreeNode = null;
		private Point _startDragDrop = new Point(0, 0);
		private Color _dragDrop_TreeNodeForeColor = Color.Empty;
		private SubcategoryTreeNode _dragDrop_StartTreeNode = null;
		
        private TreeNode _renamedNode = null;
		private bool _internalTreeViewChange = false;
        private bool _updating = false;
		private TreeNode _triggeredNode = null;
		private bool _sortingTriggered = false;

  		private delegate void ResortTreeViewDelegate(TreeNode treeNode);
		
        // This member variable used for DD effect selection.
  		private int dd_count = 0;
  		private int dd_scroll = 0;


		internal SubCategory SelectedSubcategory
		{
			get
			{
				if (SelectedNode is SubcategoryTreeNode) 
                {
                    SubcategoryTreeNode node = SelectedNode as SubcategoryTreeNode;
                    if (node != null)
					    return node.SubCategory;
                }

				return null;
			}
		}

		internal Library SelectedLibrary
		{
			get
			{
				LibraryTreeNode node = GetLibraryNodeFromNode(SelectedNode);
				if (node != null)
					return node.Library;
				else
					return null;
			}
		}

		/// <summary>
		/// The node where the current drag and drop operation started.
		/// </summary>
		public TreeNode DragDropNodeStart
		{
			get
			{
				if (_dragDrop_StartTreeNode == null)
					return SelectedNode;
				else
					return _dragDrop_StartTreeNode;
			}
		}

		/// <summary>
		/// True, while the tree view is changed internally.
		/// </summary>
		internal bool WasInternallyForced
		{
			get { return _internalTreeViewChange; }
		}

        /// <summary>
        /// Initializes a new instance of the LibraryTreeView class.
        /// </summary>
		public LibraryTreeView()
		{
			Dock = DockStyle.Top;
			ShowRootLines = true;
			HideSelection = false;
			Indent = 15;
			AllowDrop = true;
            GetImages();
		}

		private void GetImages()
		{
			ImageList = new ImageList();

			ResourceManager resManager = new ResourceManager("Siemens.Welrator.Hmi.Utah.Library.Toolbox", System.Reflection.Assembly.GetExecutingAssembly());
            if (resManager != null)
            {
                Icon icon;
                string[] iconStrings = { "LibClosed", "LibOpen", "LibFolderClosed", "LibFolderOpen", "LibInvalid", "LibConvertible", "LibUnknown", "LibConversionFailed"};
                foreach (string s in iconStrings)
                {
                    try
                    {
                        icon = resManager.GetObject(s) as System.Drawing.Icon;
                        // A missing or non-icon resource is skipped, and the images that follow
                        // move down one index.
                        if (icon != null) 
                        {
                            ImageList.Images.Add(icon.ToBitmap());
                            icon.Dispose();
                        }
                    }
                    catch (StackOverflowException) {throw;}
                    catch (OutOfMemoryException) {throw;}
                    catch (Exception) { }
                }
            }
		}

		/// <summary>
		/// Dispose the treeview and his managed objects.
		/// </summary>
		/// <seealso cref="Control"/>
		protected override void Dispose(bool disposing)
		{
			// The library nodes are disposed before base.Dispose, and the flag prevents a second
			// pass.
			if (_disposed == false)
			{
				foreach (LibraryTreeNode ltn in Nodes)
					ltn.Dispose();

				_dragDrop_SelectedTreeNode = null;
				_dragDrop_StartTreeNode = null;
				_disposed = true;
			}

			base.Dispose(disposing);
		}

		internal void InsertSubCategory(LibraryCategoryChangedEventArgs args, bool userForced)
		{
			if (args == null) return;

			ILibrary lib = args.library;
			ILibraryCategory newLibCategory = args.category;
			ILibraryCategory parentLibCategory = args.parentCategory;
			/* TopCategory. This Parameter is null if the category should inserted at the bottom of the tree. */
			ILibraryCategory topLibCategory = args.topCategory;

			#region Get parent and top treenode

			/* TreeNode for the parent of the new SubCategory */
			TreeNode parentNode = null;
			if (parentLibCategory != null)
				parentNode = this.Find(parentLibCategory);
			else
				parentNode = this.Find(lib);

			if(parentNode == null) return;

			/* TreeNode above of the new category */
			TreeNode previousNode = null;
			if (topLibCategory != null)
				previousNode = this.Find(topLibCategory);
			#endregion

			// Inserting after previousNode keeps the new category directly below the one it was
			// created under.
			SubcategoryTreeNode newTreeNode = new SubcategoryTreeNode(newLibCategory as SubCategory);
            	
			if (previousNode != null)
				parentNode.Nodes.Insert(previousNode.Index + 1, newTreeNode);
			else
				parentNode.Nodes.Add(newTreeNode);
			
			// For category changes the user did not start, the new node is selected and a resort
			// is queued.
			if (!userForced)
			{
				if (newTreeNode != null)
					this.SelectedNode = newTreeNode;
				RefreshTreeViewDisplayName();
				Resort(null);
			}
		}

        internal void RemoveSubCategory(ILibrary library, ILibraryCategory category)
		{
			SubcategoryTreeNode libNode = Find(category) as SubcategoryTreeNode;
			if (libNode != null)
			{
				libNode.Dispose();
				libNode.Remove();
			}			
		}

		/// <summary>
		/// Temporary workaround for display bug #890704.
		/// </summary>
		internal void RefreshTreeViewDisplayName()
		{
			TreeNodeCollection tnc = this.Nodes;
			if (tnc.Count > 0)
			{
				foreach (LibraryTreeNodeBase ltnb in tnc)
					ltnb.RefreshDisplayNameWithChildren();
			}
		}

		#region Find SubCategory

		public TreeNode Find(string name)
		{
			return Find(name, this.Nodes);
		}

        private TreeNode Find(string name, TreeNodeCollection tnc)
		{
			foreach (TreeNode node in tnc)
			{
				// Every node is cast to LibraryTreeNodeBase, and the first match by Name wins in
				// depth-first order.
				if (((LibraryTreeNodeBase)(node)).Name == name)
				{
					return node;
				}
				else
				{
					TreeNode foundNode = Find(name, node.Nodes);
					if (foundNode != null)
						return foundNode;
				}
			}

			return null;
		}

		public TreeNode Find(ILibraryCategory cat)
		{
			// The search covers only the library that owns the category, because category
			// references are compared, not names.
			TreeNode libNode = Find(cat.Library);
			if (libNode != null)
				return Find(cat, libNode.Nodes);
			return null;
		}

		private TreeNode Find(ILibraryCategory cat, TreeNodeCollection tnc)
		{
			foreach (TreeNode node in tnc)
			{
				if (node is SubcategoryTreeNode && ((SubcategoryTreeNode)(node)).SubCategory == (SubCategory)cat)
				{
					return node;
				}
				else
				{
					TreeNode foundNode = Find(cat, node.Nodes);
					if (foundNode != null)
						return foundNode;
				}
			}

			return null;
		}

		public TreeNode Find(ILibrary lib)
		{
			// Only root nodes are checked, since libraries exist only at the top level.
			for (int i = 0; i < this.Nodes.Count; i++)
			{
				LibraryTreeNode node = this.Nodes[i] as LibraryTreeNode;
				if (node != null && node.Library == lib)
					return node;
			}

			return null;
		}
		#endregion

		#region Handle drag and drop

		/// <summary>
		/// Handle left and right mouse button events and set the SelectedNode propery.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (e.Button == MouseButtons.Right)
			{
				TreeNode	treeNode;
				Point		p;

				// Get the node from the clicked position
				p = base.PointToClient(Control.MousePosition);
				treeNode = this.GetNodeAt(p);
				if (treeNode != null)
				{
					this.SelectedNode = treeNode;
				}
			}

			if (e.Button == MouseButtons.Left)
			{
				_startDragDrop = new Point(e.X, e.Y);
				// The result is null when the press is not on a subcategory node, and that null
				// blocks a drag in OnMouseMove.
				_dragDrop_StartTreeNode = GetNodeAt(_startDragDrop) as SubcategoryTreeNode;
			}
		}

		/// <summary>
		/// Handles mouse move and if left mouse button is down starts a drag and drop operation.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// A drag starts only from a subcategory node that has a parent and only after the
			// mouse has moved from the press point. Libraries themselves are never dragged.
			if (e.Button == MouseButtons.Left && 
				(_dragDrop_StartTreeNode != null && _dragDrop_StartTreeNode.Parent != null &&
				new Point(e.X, e.Y) != _startDragDrop))
			{
                IDataObject dataObject = ((LibraryPaneCtrl)(this.Parent)).GetClipboardDataCopy(null, _dragDrop_StartTreeNode.SubCategory, _dragDrop_StartTreeNode.FullPathHashCode, true);
				if (dataObject != null)
				{
					// Dispose the sync only for the UI thread
					ThreadSynchronizer.DisableCurrentThread();
                    try
                    {
                        DoDragDrop(dataObject, DragDropEffects.Copy | DragDropEffects.Move);
                    }
                    finally
                    {
                        ThreadSynchronizer.EnableCurrentThread();
                    }
				}
			}
		}

		/// <summary>
		/// Handles handle rename child node, when TreeView is loosing its focus.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLostFocus(EventArgs e)
		{
			// The TreeView check skips nodes that have already been removed from the tree.
			if (_renamedNode != null && _renamedNode.TreeView != null)
			{
				_renamedNode.EndEdit(true);
				_renamedNode = null;
			}

			base.OnLostFocus (e);
		}

		private void EnumSubcategories(TreeNode parentTreeNode, Font newFont)
		{
			ICollection subCategories;
			if (parentTreeNode is LibraryTreeNode)
			{
				subCategories = ((LibraryTreeNode)parentTreeNode).Library.SubCategories;
			}
			else if (parentTreeNode is SubcategoryTreeNode)
			{
				subCategories = ((SubcategoryTreeNode)parentTreeNode).SubCategory.SubCategories;
			}
			else
				return;
			foreach (SubCategory subCategory in subCategories)
			{
				SubcategoryTreeNode subcategoryNode = new SubcategoryTreeNode(subCategory);
				parentTreeNode.Nodes.Add(subcategoryNode);
				// set the font depending on the type of library
				if (newFont != null) subcategoryNode.NodeFont = newFont;
				EnumSubcategories(subcategoryNode, newFont);
			}
		}
   
		/// <summary>
		/// Remove a library from this treeView.
		/// </summary>
		/// <param name="library"></param>
        /// <returns>False, if the library is not contained.</returns>
		internal bool RemoveLibraryNode(Library library)
        {
            if (library == null)
                return false;

			LibraryTreeNode libraryNode = Find(library) as LibraryTreeNode;
			if (libraryNode != null)
			{
				libraryNode.Dispose();
                libraryNode.Remove();	
			}
            else
                return false;

            return true;
		}

		/// <summary>
		/// Update a library node with his library.
		/// </summary>
		/// <param name="library"></param>
        /// <param name="treeNodeLibrary"></param>
		internal void UpdateLibraryNode(ILibrary library, LibraryTreeNode treeNodeLibrary)
        {
			Font currentFont  = treeNodeLibrary.NodeFont;
			Font newFont  = null;
			// Read-only libraries and all their subcategories are shown in italics, derived from
			// the node font or from the control font.
			if (library.Readonly)
			{
				if (currentFont == null) 
				{
					currentFont = this.Font;
				}
				if (currentFont != null)
				{
					newFont = new Font(currentFont, FontStyle.Italic);
					treeNodeLibrary.NodeFont = newFont;
				}
			}
			else
			{
				newFont = this.Font;
				treeNodeLibrary.NodeFont = newFont;
			}
            EnumSubcategories(treeNodeLibrary, newFont);

			Resort(treeNodeLibrary);
			// If nothing is selected yet, the first root is selected.
			if (SelectedNode == null && Nodes.Count != 0)
				SelectedNode = Nodes[0];    
		}

		/// <summary>
		/// Add a library to this treeView.
		/// </summary>
		/// <param name="library"></param>
        /// <returns>False, if the library is allready contained.</returns>
		internal bool AddLibraryNode(Library library)
		{
            if (ContainsLibrary(library))
                return false;

            LibraryTreeNode libraryNode = new LibraryTreeNode(library);
			// The master library goes to index 0 and stays there after resorting. All other
			// libraries are renameable.
			if (library.LibraryType == LibraryTypes.Master)
				Nodes.Insert(0, libraryNode);
			else
            {
                libraryNode.Renameable = true;
				this.Nodes.Add(libraryNode);
            }
            UpdateLibraryNode(library, libraryNode);
            return true;
		}

        /// <summary>
        /// Test if the library allready contained within this treeview.
        /// </summary>
        /// <param name="library"></param>
		/// <returns></returns>
		public bool ContainsLibrary(Library library)
		{
			if (Nodes != null  && library != null)
			{
				ArrayList loadedLibraries = new ArrayList(Nodes.Count); 
				foreach (LibraryTreeNode node in Nodes)
					loadedLibraries.Add(node.Library);

                // The check compares libraries through ToolboxService rather than by reference.
                return ToolboxService.LibraryContained(loadedLibraries, library);
            }

			return false; 
		}


		public void Resort(TreeNode treeNode)
		{
			if (_sortingTriggered == true)
			{
				_triggeredNode = treeNode;
				return;
			}

			// Reading Handle forces the window handle to exist, because BeginInvoke throws when
			// the control has no handle yet.
			IntPtr p = Handle;
			// Only one resort is queued at a time. Calls made while one is pending only record
			// their node in _triggeredNode, and the last such node wins.
			_sortingTriggered = true;
			ResortTreeViewDelegate d = new ResortTreeViewDelegate(ResortTreeView);
			BeginInvoke(d, new object[] {treeNode});
		}
		
		private void ResortTreeView(TreeNode treeNode) 
		{
			// The flag is cleared first, so a Resort call made during this pass queues a new pass
			// instead of being lost.
			_sortingTriggered = false;
			if (Nodes.Count <= 0) return;
			TreeNode selected = null;

			_updating = true;

			try
			{
				// Suspending layout lets us disable WM_PAINT messages
				SuspendLayout();

				// Suspend Windows control updates
				BeginUpdate();

				// Do update displayname when method is called (may be triggered by async method call)
				RefreshTreeViewDisplayName();
				TreeNode dummyNode = null;
				// With a single root node, toggling Sorted is bypassed by adding a temporary
				// second node that is removed again after sorting.
				if (Nodes.Count == 1)
				{
					
					dummyNode = new TreeNode("__dummy");
					Nodes.Add(dummyNode);
				}
			
				selected  = this.SelectedNode;

				// Setting Sorted can change the selection. OnAfterSelect returns early while this
				// flag is set, so icons and display names are not refreshed halfway through the
				// sort.
				_internalTreeViewChange = true;

				// Setting Sorted to the value it already has does not sort again, so it is toggled
				// off and on to force a new sort.
				// Mono's TreeView keeps painting the old node positions when Sorted is set during an
				// update, so the sort runs outside the update.
				EndUpdate();
				if (Sorted)
				{
					Sorted = false;
					Sorted = true;
				}
				else
					Sorted = true;
				BeginUpdate();
				if (dummyNode != null) dummyNode.Remove();
				_internalTreeViewChange = false;

                // Bug 143428: Master library is no longer readonly, so has to
                // be treated as another library in terms of sorting. 
                LibraryTreeNode masterNode = null;
                // Sorting is alphabetical, which can move the master library down. It is moved
                // back to index 0 here, and Sorted is switched off so the order stays as set.
                foreach (TreeNode childNode in this.Nodes)
                {
                    LibraryTreeNode ltn = childNode as LibraryTreeNode;
                    if (ltn != null && ltn.Library.LibraryType == LibraryTypes.Master)
                    {
                        masterNode = ltn;
                        break;
                    }
                }
                if (masterNode != null)
                {
                    Sorted = false;
                    if (masterNode.Index != 0)
                    {
                        _internalTreeViewChange = true;
                        this.Nodes.Remove(masterNode);
                        this.Nodes.Insert(0, masterNode);
                        _internalTreeViewChange = false;
                    }
                }
			}
			finally
            {
                EndUpdate();
                // Resume layout after all is changed
                ResumeLayout();			
                _updating = false;
            }
			// The node from the call that queued this pass is ignored in favour of the last node
			// recorded while the pass was pending. That value is null when no further Resort call
			// came in, and the earlier selection is then restored.
			treeNode = _triggeredNode;
			_triggeredNode = null;
			// A node without a parent is a library root or a node that has already been removed,
			// so it is not selected here.
			if (treeNode != null && treeNode.Parent != null)
			{
				treeNode.EnsureVisible();
				treeNode.Expand();
				this.SelectedNode = treeNode;
			}
			else
			{
                SelectedNode = selected;
			}

		}

		protected override void WndProc(ref Message messg)
		{
			// While a resort is in progress, erase and paint messages are turned into WM_NULL so
			// the tree does not flicker through intermediate states.
			if (_updating)
			{
				if (messg.Msg == WM_ERASEBKGND)
					messg.Msg = WM_NULL;
				else if (messg.Msg == WM_PAINT)
					messg.Msg = WM_NULL;
			}
			base.WndProc (ref messg);
		}
		#endregion
		#region Command Handling

		/// <summary>
		/// Handle F2 for re-name category in Library Pane.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (e != null && e.KeyCode == Keys.F2 && SelectedNode != null)
			{
				((LibraryPaneCtrl)(this.Parent)).OnCommand_RenameCategory(null);
			}

			base.OnKeyUp(e);
		}
		#endregion
		#region DragDrop

		const int WM_NULL = 0x0000;
		const int WM_ERASEBKGND = 0x0014;
		const int WM_PAINT = 0x000F;

		private void OnDragEnterUI()
		{
		}

		private void OnDragOverUI()
		{
			Point pos = PointToClient(Cursor.Position);
			TreeNode hitNode = null, newNode = null;
      
			TreeNode cursorNode = GetNodeAt(pos) ;
			if (cursorNode != null)
			{
				Rectangle r = cursorNode.Bounds;
				// The hit area is widened 18 pixels to the left of the label so the node icon also
				// counts as a drop target. For bounds at Left 40 and Width 60, the area is x 22 to
				// 122.
				Rectangle r2 = new Rectangle(r.Left - 18, cursorNode.Bounds.Top, cursorNode.Bounds.Width + 18, cursorNode.Bounds.Height);
				if (r2.Contains(pos))
				{
					hitNode = cursorNode;
				}
			}

			if (hitNode != _dragDrop_SelectedTreeNode)
			{
				// revert color on last highlighted node
				if (_dragDrop_SelectedTreeNode != null)
				{
					_dragDrop_SelectedTreeNode.BackColor = SystemColors.Window;
					if (_dragDrop_TreeNodeForeColor != Color.Empty)
						_dragDrop_SelectedTreeNode.ForeColor = _dragDrop_TreeNodeForeColor;
					else
						_dragDrop_SelectedTreeNode.ForeColor = SystemColors.ControlText;
				}

				_dragDrop_SelectedTreeNode = hitNode;
				// The original fore color is saved before highlighting so OnDragLeaveUI can
				// restore it.
				if (hitNode != null)
					_dragDrop_TreeNodeForeColor = _dragDrop_SelectedTreeNode.ForeColor;

				// highlight currently dragged onto node
				if (_dragDrop_SelectedTreeNode != null)
				{
					_dragDrop_SelectedTreeNode.BackColor = SystemColors.ActiveCaption;
					_dragDrop_SelectedTreeNode.ForeColor = SystemColors.ActiveCaptionText;
				}
				dd_count = 0;
			}
			else
			{ 
				// When the cursor stays within 5 pixels of the top or bottom edge, every fourth
				// DragOver scrolls by one visible node.
				this.dd_scroll++;
				if(dd_scroll > 3)
				{
					if(cursorNode != null && pos.Y <= 5)
					{
                        newNode = cursorNode.PrevVisibleNode;
						if(newNode != null)
						{
							newNode.EnsureVisible();
						}
					}
					if(cursorNode != null && pos.Y >= this.ClientSize.Height - 5)
					{
                        newNode = cursorNode.NextVisibleNode;
						if(newNode != null)
						{
							newNode.EnsureVisible();
						}
					}
					dd_scroll = 0;
				}

				//		Node was hit but no new DragEnter event is triggered
				//		so no effect is selected.
				//		Increment is done until 30, then we expand once.

				if( hitNode != null && dd_count != -1 )
                { 
                    if( ++dd_count > 30 )
					{
						hitNode.Expand();
						dd_count = -1;
					}
				}
			}
		}

		private void OnDragLeaveUI()
		{
			// Get rid of highlight

			if (_dragDrop_SelectedTreeNode != null)
			{
				_dragDrop_SelectedTreeNode.BackColor = SystemColors.Window;
				if (_dragDrop_TreeNodeForeColor != Color.Empty)
					_dragDrop_SelectedTreeNode.ForeColor = _dragDrop_TreeNodeForeColor;
				else
					_dragDrop_SelectedTreeNode.ForeColor = SystemColors.ControlText;
			}

			_dragDrop_SelectedTreeNode = null;
		}
		#endregion
		#region treeView Events

		/// <summary>
		/// Event fetched when start drag and drop.
		/// </summary>
		/// <param name="drgevent"></param>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			base.OnDragEnter (drgevent);
			ILibrary lib = null;
			if (_dragDrop_SelectedTreeNode != null)
				lib = ((LibraryTreeNodeBase)_dragDrop_SelectedTreeNode).Library;
			else if (SelectedNode != null)
				lib = ((LibraryTreeNodeBase)SelectedNode).Library;

            drgevent.Effect = DataObjectHelpers.GetEffects(((LibraryPaneCtrl)(this.Parent)).ServiceContainer, drgevent.Data, drgevent.KeyState, _dragDrop_SelectedTreeNode, lib);
		}

		/// <summary>
		/// Event fetched when start drag and drop.
		/// </summary>
		/// <param name="drgevent"></param>
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver (drgevent);
			ILibrary lib = null;
			if (_dragDrop_SelectedTreeNode != null)
				lib = ((LibraryTreeNodeBase)_dragDrop_SelectedTreeNode).Library;
			else if (SelectedNode != null)
				lib = ((LibraryTreeNodeBase)SelectedNode).Library;
			OnDragOverUI();
            drgevent.Effect = DataObjectHelpers.GetEffects(((LibraryPaneCtrl)(this.Parent)).ServiceContainer, drgevent.Data, drgevent.KeyState, _dragDrop_SelectedTreeNode, lib);
		}
		/// <summary>
		/// Handle ondrag leave.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave (e);
			OnDragLeaveUI();
		}

		/// <summary>
		/// Handle ondrag drop
		/// </summary>
		/// <param name="drgevent"></param>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            // When no highlighted node exists, the drop goes to the selected node. If both are
            // null, ltnb is null and dereferencing it throws.
            LibraryTreeNodeBase ltnb = ((_dragDrop_SelectedTreeNode != null) ? _dragDrop_SelectedTreeNode : SelectedNode) as LibraryTreeNodeBase;
            Library library = ltnb.Library;
            SubCategory subcat = ltnb.SubCategory;
            SubCategory startSubcat = null;
            if (_dragDrop_StartTreeNode != null)
            {
                startSubcat = _dragDrop_StartTreeNode.SubCategory;
                // The start node is cleared here so DragDropNodeStart falls back to SelectedNode
                // after the drop.
                _dragDrop_StartTreeNode = null;
            }

            OnDragLeaveUI();
            if (drgevent != null && drgevent.Data != null)
            {
                LibraryPaneCtrl libPaneCtrl = this.Parent as LibraryPaneCtrl;
                if (libPaneCtrl != null)
                {
                    PasteResult pasteResult = libPaneCtrl.DoPaste(startSubcat, library, subcat, drgevent.Data, drgevent.Effect, true);
                    // A pasted item selects the target node, while a pasted category rebuilds the
                    // whole tree through the pane.
                    if (pasteResult == PasteResult.Item)
                        this.SelectedNode = ltnb;
                    if (pasteResult == PasteResult.Category)
                        libPaneCtrl.ForceTreeViewUpdate();
                }
            }
        }
        #endregion
		#region Node Rename

        /// <summary>
		/// Handle onafter label edit.
		/// </summary>
		/// <param name="e"></param>
        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            _renamedNode = null;
            base.OnAfterLabelEdit(e);
        }

        /// <summary>
		/// Handle onbefore label edit.
		/// </summary>
		/// <param name="e"></param>
        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            LibraryTreeNodeBase ltnb = e.Node as LibraryTreeNodeBase;
            if (ltnb != null && ltnb.Renameable == false)
            {
                // A node that is not renameable has its edit cancelled at once. _renamedNode
                // records it so OnLostFocus can end any edit that is still pending.
                _renamedNode = ltnb;
                e.CancelEdit = true;
            }
            base.OnBeforeLabelEdit(e);
		}

		#endregion

		/// <summary>
		/// Handle treeview selection.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			// Selection changes made by ResortTreeView are ignored here. They are handled once the
			// sort has finished.
			if (_internalTreeViewChange == true) return;

			if (Nodes.Count > 0)
			{
                LibraryTreeNodeBase selectedLibraryTreeNode = GetLibraryNodeFromNode(SelectedNode);
				if (selectedLibraryTreeNode != null)
				{
					// Temporary workaround for display bug #890704
					selectedLibraryTreeNode.RefreshDisplayNameWithChildren();
				}

				// Every root is cast to LibraryTreeNode, so the root level must hold only library
				// nodes. Only the library that contains the selection shows the open icon.
				foreach (LibraryTreeNode node in Nodes)
					node.RefreshIcon(node == selectedLibraryTreeNode);
			}

			base.OnAfterSelect(e);
		}

        /// <summary>
        /// Show some informations about this library.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDoubleClick(EventArgs e)
        {
            // Ctrl+Shift+Alt double-click opens the object explorer for a library node. No base
            // handling runs in that case.
            if (ModifierKeys == (Keys.Shift | Keys.Control | Keys.Alt)) 
            {
                LibraryTreeNode node = SelectedNode as LibraryTreeNode;
                if (node != null)
                {
                    IHmiObject libObj = node.Library.LibraryLink.RootLibraryFolder;
                     
                    // temporary workaround for pre current versions of the project manager
                    HmiObjectManager hmiObjectManager = libObj.Context.Project.Manager as HmiObjectManager;
                    if (hmiObjectManager != null)
                    {
                        using (HmiObjectExplorerForm expForm = new HmiObjectExplorerForm(libObj.Context))
                        {
                            expForm.ShowDialog();
                        }
                    }
                }
            }

            else
            {
                if (ModifierKeys == (Keys.Shift | Keys.Control))
                {
                    string allowAppKeyProperty = ConfigurationManager.AppSettings.Get("AllowLibraryPropertyTable");

                    // The property tables appear only when the AllowLibraryPropertyTable setting
                    // reads "true", with case ignored.
                    if (allowAppKeyProperty != null && allowAppKeyProperty != String.Empty && allowAppKeyProperty.ToLower() == "true")
                    {
                        LibraryTreeNode node = SelectedNode as LibraryTreeNode;
                        if (node != null)
                        {
                            using (Form frmPropertyGrid = new Form())
                            {
                                PropertyGrid propTable = new PropertyGrid();
                                propTable.CommandsVisibleIfAvailable = true;
                                propTable.Location = new System.Drawing.Point(0, 0);
                                propTable.Dock = System.Windows.Forms.DockStyle.Fill;
                                frmPropertyGrid.Size = new System.Drawing.Size(500, 280);
                                propTable.Text = "LibraryProperties";
                                frmPropertyGrid.Controls.Add(propTable);
                                frmPropertyGrid.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                                frmPropertyGrid.Text = "Library Properties";
                                propTable.SelectedObject = new LibraryProperties(node.Library);
                                frmPropertyGrid.ShowDialog();
                            }       
                        }
                        else
                        {
                            SubcategoryTreeNode subcatNode = SelectedNode as SubcategoryTreeNode;
                            if (subcatNode != null)
                            {
                                using (Form frmPropertyGrid = new Form())
                                {
                                    PropertyGrid propTable = new PropertyGrid();
                                    propTable.CommandsVisibleIfAvailable = true;
                                    propTable.Location = new System.Drawing.Point(0, 0);
                                    propTable.Dock = System.Windows.Forms.DockStyle.Fill;
                                    frmPropertyGrid.Size = new System.Drawing.Size(500, 280);
                                    propTable.Text = "SubCatgoryProperties";
                                    frmPropertyGrid.Controls.Add(propTable);
                                    frmPropertyGrid.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                                    frmPropertyGrid.Text = "SubCategory Properties";
                                    propTable.SelectedObject = new SubCategoryProperties(subcatNode.SubCategory);
                                    frmPropertyGrid.ShowDialog();
                                }
                            }
                        }
                    }
                }
                base.OnDoubleClick(e);
            }
        }

        #region IHmiHelpObjectSupport Members
        /// <summary>
        /// Helpsupport
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ptMouse"></param>
        /// <returns></returns>
        string IHmiHelpObjectSupport.GetHelpString(object sender, System.Drawing.Point ptMouse)
        {
            // No help text is given while the tree is empty or its context menu is open.
            if (Nodes == null || (Nodes != null && Nodes.Count == 0))
                return string.Empty;

            LibraryPaneCtrl libPaneCtrl = this.Parent as LibraryPaneCtrl;
            if (libPaneCtrl != null && libPaneCtrl.ContextMenuTreeViewIsVisible == true)
                return string.Empty;

            TreeNode hitNode = GetNodeAt(PointToClient(ptMouse));
            if (hitNode != null)
            {
                LibraryTreeNode libNode = hitNode as LibraryTreeNode;
                if (libNode != null)
                {
                    ILibrary library = libNode.Library;
                    // The master library gets no path tooltip.
                    if (library != null && library.LibraryType != LibraryTypes.Master)
                        return library.PathName;
                }
            }

            return string.Empty;
        }

        string IHmiHelpObjectSupport.GetActualValue(object sender, string key)
        {
            return null;
        }

        Rectangle IHmiHelpObjectSupport.GetHelpObjectRectangle(object sender)
        {
            return System.Drawing.Rectangle.Empty;
        }


        string IHmiHelpObjectSupport.GetHelpKey(object sender, System.Drawing.Point ptMouse)
        {
            return null;
        }

        HelpSupportType IHmiHelpObjectSupport.GetSupportType()
        {
            return HelpSupportType.ExternalObject;
        }

        string IHmiHelpObjectSupport.HelpFile(object sender)
        {
            return null;
        }
        #endregion
        #region LibraryHelper
        private LibraryTreeNode GetLibraryNodeFromNode(TreeNode node)
        {
            TreeNode parent = node;
            // The walk goes up to the root node. The result is null when the root is not a library
            // node or node is null.
            while (parent != null && parent.Parent != null)
                parent = parent.Parent;

            return parent as LibraryTreeNode;
        }
        #endregion

	}
}
