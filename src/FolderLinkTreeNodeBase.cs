/*
 * Builds a Windows Forms folder tree in which each node mirrors a directory on disk. Subfolders
 * are read a fixed number of levels deep, and a placeholder child lets unread folders still show
 * an expander. FolderLinkTreeNodeBase holds a directory path and takes its label from the path's
 * last segment. It finds descendants by splitting a relative path on the directory separator and
 * matching child labels case-insensitively. FolderLinkTreeNode roots one FolderLink: it checks
 * reachability, reads two levels and attaches a DirectoryWatcher whose notifications are
 * marshalled through the TreeView to add, remove or relabel descendants.
 */
using System.Windows.Forms;
using System.IO;
using System;


namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Subfolder nodes are plain instances of this class; path lookups rely on each node's Text
    /// equalling its folder name.
    /// </summary>
    public class FolderLinkTreeNodeBase : System.Windows.Forms.TreeNode, IDisposable
    {
        #region [ private members ]

        /// <summary>
        /// Guards Dispose so the child subtree is disposed once; separate from the derived class's
        /// flag of the same name.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Full directory path; Rename keeps it unchanged for a null or empty argument, and the
        /// derived class sets it directly from its FolderLink.
        /// </summary>
        protected string _path = String.Empty;
        /// <summary>
        /// Depth last read by StartReadingChildNodes; zero after InvalidateIt and while a read is
        /// in progress.
        /// </summary>
        private int _childLevelsRead;

        #endregion


        #region [ constructor/destructor ]
        /// <summary>
        /// The label is the last path segment, so "C:\Data\Images" shows as "Images" with the
        /// Windows separator.
        /// </summary>
        public FolderLinkTreeNodeBase(string inPath)
        {
            this.Rename( inPath );
            this.SelectedImageIndex = (int)ImageFileBrowserTreeView.ImageIndices.FOLDEROPEN;
            this.ImageIndex = (int)ImageFileBrowserTreeView.ImageIndices.FOLDERCLOSED;
        }

        /// <summary>
        /// Leaves _path empty and Text unset; the derived link node fills both.
        /// </summary>
        public FolderLinkTreeNodeBase()
        {
            this.SelectedImageIndex = (int)ImageFileBrowserTreeView.ImageIndices.FOLDEROPEN;
            this.ImageIndex = (int)ImageFileBrowserTreeView.ImageIndices.FOLDERCLOSED;
        }
        #endregion

        #region [ static methodes ]

        /// <summary>
        /// Returns the last segment, ignoring one trailing separator. With '\': "C:\Data\Images"
        /// gives index 7, len 14, len2 6, so "Images". For "C:\Data\Images\", len is 15 and index
        /// 14, so the search restarts before the trailing separator, finds 7, and len2 is 15-2-7 =
        /// 6.
        /// </summary>
        private static String Directory_Extract(string path)
        {
            if (path == null || path.Length <= 0)
                return string.Empty;

            int index = path.LastIndexOf(System.IO.Path.DirectorySeparatorChar);

            // end of the string
            int len = path.Length;	// mor actual characters than string-element-numeric
            int len2 = len - 1 - index;
            if (len == index + 1 && len > 1)
            {
                index = path.LastIndexOf(System.IO.Path.DirectorySeparatorChar, len - 2);
                len2 = len - 2 - index;
            }

            // No separator (index -1) or one only at position 0 yields an empty label, as for
            // "Temp" or "\Temp".
            if (index > 0)
            {
                return path.Substring(index + 1, len2);
            }

            return String.Empty;

        }

        #endregion


        #region [ protected code ]
        /// <summary>
        /// Descends from parentNode, matching nodeNames[index..] against child Text
        /// case-insensitively and trying only the first match per level. It returns null when a
        /// name has no match or the node reached is not a FolderLinkTreeNodeBase, such as the
        /// "dummy" placeholder.
        /// </summary>
        protected FolderLinkTreeNodeBase GetNode(TreeNode parentNode, string[] nodeNames, int index)
        {
            if (parentNode != null && nodeNames != null)
            {

                // All names consumed, so parentNode is the target.
                if (nodeNames.Length == index)
                {
                    return (parentNode as FolderLinkTreeNodeBase);
                }
                else if (nodeNames.Length >= index)
                {

                    foreach (TreeNode node in parentNode.Nodes)
                    {

                        if (0 == string.Compare(node.Text, nodeNames[index], true))
                        {
                            return this.GetNode(node, nodeNames, index + 1);
                        }

                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Finds the node that should hold the folder named by a relative path, i.e. the node for
        /// all but the last segment. Example: "A\B\C" gives three names; the walk matches A then B
        /// and returns the B node. A single name such as "C" returns this node, and null or empty
        /// input gives null.
        /// </summary>
        protected FolderLinkTreeNodeBase GetParentNode(string relativePath)
        {
            if (relativePath != null && relativePath.Length > 0)
            {
                char[] pathSeperator = {Path.DirectorySeparatorChar};
                String[] nodeNames = relativePath.Split( pathSeperator );
                if (nodeNames != null && nodeNames.Length > 0)
                {
                    if (nodeNames.Length == 1)
                    {
                        return this;
                    }
                    else
                    {
                        return this.GetParentNode(this, nodeNames, 0);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same descent as GetNode but stops one name early, at index Length-1, so the last segment
        /// need not exist in the tree yet.
        /// </summary>
        private FolderLinkTreeNodeBase GetParentNode(TreeNode parentNode, string[] nodeNames, int index)
        {
            if (parentNode != null && nodeNames != null)
            {

                if (nodeNames.Length == index + 1)
                {
                    return (parentNode as FolderLinkTreeNodeBase);
                }
                else if (nodeNames.Length - 1 >= index)
                {

                    foreach (TreeNode node in parentNode.Nodes)
                    {

                        if (0 == string.Compare(node.Text, nodeNames[index], true))
                        {
                            return this.GetParentNode(node, nodeNames, index + 1);
                        }

                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Resolves a relative path to its node; "A\B" gives child B of this node's child A.
        /// </summary>
        protected FolderLinkTreeNodeBase GetNode(String path)
        {
            if (path != null && path.Length > 0)
            {
                char[] pathSeperator = {Path.DirectorySeparatorChar};
                String[] nodeNames = path.Split( pathSeperator );
                if (nodeNames != null)
                {
                    return this.GetNode(this, nodeNames, 0);
                }
            }
            return null;
        }

        #endregion


        #region [ public Code ]

        /// <summary>
        /// Climbs the Parent chain until FolderLinkTreeNode's override returns itself; null if the
        /// chain ends or meets another node type first.
        /// </summary>
        public virtual FolderLinkTreeNode GetFolderLinkNode()
        {
            FolderLinkTreeNodeBase node  = this.Parent as FolderLinkTreeNodeBase;
            if (node != null)
            {
                return node.GetFolderLinkNode();
            }
            else
            {
                return null;
            }
        }

        public virtual void UpdateNode()
        {
            this.UpdateChildNodes();
        }


        /// <summary>
        /// Depth is marked unread and existing children dropped before subfolders and one
        /// placeholder level are rebuilt.
        /// </summary>
        protected void UpdateChildNodes()
        {
            InvalidateIt();

            this.Nodes.Clear();

            // Two levels: direct subfolders as real nodes, each holding a placeholder.
            this.StartReadingChildNodes( 2 );
        }

        /// <summary>
        /// Resets only the depth counter; existing children stay.
        /// </summary>
        public void InvalidateIt()
        {
            _childLevelsRead = 0;
        }

        /// <summary>
        /// Start reading folders.
        /// </summary>
        protected void StartReadingChildNodes(int hierarchyLevels)
        {
            // The counter holds hierarchyLevels only after the whole recursive read returns.
            _childLevelsRead = 0;
            ReadChildNodes( hierarchyLevels );
            _childLevelsRead = hierarchyLevels;
        }

        /// <summary>
        /// Read folders recursively.
        /// </summary>
        protected void ReadChildNodes(int hierarchyLevels)
        {
            // Zero or negative depth, or a path that is not an existing directory, adds no
            // children and so no expander.
            if (hierarchyLevels <= 0 )
                return;

            if( ! FileSystemHelper.DirectoryExists( _path ) )
                return;

            // At the last level a placeholder is added whenever the folder exists, even if it has
            // no subfolders.
            if( hierarchyLevels == 1 )
            {
                // In order to display the '+'.
                Nodes.Add( new TreeNode( "dummy" ) );
            }
            else
            {
                // Each subfolder node reads one level less; with hierarchyLevels 2, each subfolder
                // that exists gets one placeholder child.
                string[] folders = FileSystemHelper.DirectoryGetDirectories( _path );

                if( folders != null && folders.Length > 0 )
                {
                    int nNodes = folders.Length;
                    FolderLinkTreeNodeBase[] currentFolders = new FolderLinkTreeNodeBase[ nNodes ];
                    for( int j = 0; j < nNodes; j++ )
                    {
                        currentFolders[j] = new FolderLinkTreeNodeBase( folders[j] );
                        currentFolders[j].StartReadingChildNodes(hierarchyLevels-1);
                    }
                    // Children are fully built before being added in one call.
                    Nodes.AddRange( currentFolders );
                }
            }

        }



        /// <summary>
        /// A null or empty inPath keeps the old _path but still sets an empty label.
        /// </summary>
        public void Rename(string inPath)
        {
            if( inPath != null && inPath.Length > 0 )
                _path = inPath;

            this.Text = FolderLinkTreeNodeBase.Directory_Extract( inPath );
        }
        /// <summary>
        /// Disposing each IDisposable child recurses through nested FolderLinkTreeNodeBase nodes,
        /// so the whole subtree goes; later calls do nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                System.IDisposable disposableObj = null;

                foreach (TreeNode node in Nodes)
                {
                    disposableObj = node as System.IDisposable;
                    if (disposableObj != null)
                    {
                        disposableObj.Dispose();
                    }
                }
                this.Nodes.Clear();
                _disposed = true;
            }

        }
        #endregion


        #region [ public properties]

        /// <summary>
        /// Queries the file system on every call, unlike the cached IsValid of the link node.
        /// </summary>
        public virtual bool IsPathValid
        {
            get { return (FileSystemHelper.DirectoryExists( _path)); }
        }

        /// <summary>
        /// Base nodes always report valid; the link node returns its cached check.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Zero means the levels below this node have to be read again.
        /// </summary>
        public int SubDirectoryLevelsRead
        {
            get { return this._childLevelsRead; }
        }


        public virtual string LinkPath
        {
            get { return _path; }
        }

        #endregion
    }

    /// <summary>
    /// Owns the directory watcher for one FolderLink and relays its notifications to descendant
    /// nodes.
    /// </summary>
    public class FolderLinkTreeNode : FolderLinkTreeNodeBase
    {

        #region [ private members ]
        private bool _disposed;
        /// <summary>
        /// Result of the last watcher SetPath or Start; false after StopWatching.
        /// </summary>
        private bool _isWatcherAttached;
        /// <summary>
        /// Cached result of the last existence check; drives icons, tooltip and IsValid.
        /// </summary>
        private bool _isValid;
        /// <summary>
        /// Starts true; CreateWatcher sets it again after subscribing, RemoveWatcher clears it.
        /// </summary>
        private bool _watcherConnected = true;
        private FolderLink _folderLink;
        private DirectoryWatcher _watcher;
        #endregion


        #region [ constructor/destructor ]
        /// <summary>
        /// Uses the parameterless base constructor, so Text comes from DisplayName rather than the
        /// path.
        /// </summary>
        public FolderLinkTreeNode(FolderLink inFolderLink)
        {
            _folderLink = inFolderLink;
            // A null link leaves the base folder icons and an empty path.
            if (_folderLink == null)
            {
                return;
            }

            _path = _folderLink.Path;
            this.Text = _folderLink.DisplayName;

            // Without a mapped drive _isValid stays false and the folder is not checked.
            if (FileSystemHelper.DriveMapped(_path))
            {
                _isValid = FileSystemHelper.DirectoryExists(_path);
            }

            if (_isValid)
            {
                this.SelectedImageIndex = (int)ImageFileBrowserTreeView.ImageIndices.LINKOPEN;
                this.ImageIndex = (int)ImageFileBrowserTreeView.ImageIndices.LINKCLOSED;

                this.StartReadingChildNodes( 2 );

                // A new node is not in a tree, so TreeView is null here and CreateWatcher sets no
                // synchronizing object.
                _isWatcherAttached = CreateWatcher();
            }
            else
            {
                this.SelectedImageIndex = (int)ImageFileBrowserTreeView.ImageIndices.LINKINVALID;
                this.ImageIndex = (int)ImageFileBrowserTreeView.ImageIndices.LINKINVALID;
                _isWatcherAttached = false;
            }

        }
        #endregion


        #region [ event handlers ]
        // File system notifications
        private void OnDirectoryChanged(object source, FileSystemEventArgs e)
        {
            // Changed events also arrive here but fall through the switch. Invoke runs the update
            // on the TreeView's thread and waits for it to finish.
            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Created:
                {
                    this.TreeView.Invoke( new WatcherDelegates.ItemCreatedDelegate(this.DirectoryCreated), new object[]{ e.Name, e.FullPath} );
                }
                break;
                case WatcherChangeTypes.Deleted:
                {
                    this.TreeView.Invoke( new WatcherDelegates.ItemRemovedDelegate( this.DirectoryDeleted ), new object[]{ e.Name } );
                }
                break;
            }

        }

        // File system notifications
        private void OnDirectoryRenamed(object source, RenamedEventArgs e)
        {
            // Passes new and old names relative to the watched folder, plus the new full path.
            this.TreeView.Invoke( new WatcherDelegates.ItemRenamedDelegate(this.DirectoryRenamed), new object[]{ e.Name, e.OldName, e.FullPath} );
        }


        #endregion


        #region [ public code ]

        public override FolderLinkTreeNode GetFolderLinkNode()
        {
            return this;
        }
        /// <summary>
        /// The watcher is detached and disposed before base.Dispose frees the children;
        /// base.Dispose runs on every call and guards itself.
        /// </summary>
        public override void Dispose()
        {
            if (!_disposed)
            {
                this.RemoveWatcher();
                _folderLink = null;
                _disposed =true;
            }
            base.Dispose();
        }

        /// <summary>
        /// Does nothing without a watcher, as for a link that was invalid at construction.
        /// </summary>
        public void StartWatching()
        {
            if (_watcher != null)
            {
                _isWatcherAttached = _watcher.Start();
            }
        }

        public void StopWatching()
        {
            if (_watcher != null)
            {
                _watcher.Stop();
                _isWatcherAttached = false;
            }
        }

        /// <summary>
        /// The handlers reach the UI through this.TreeView, which Remove leaves null, so the
        /// watcher is detached first; Dispose then frees the subtree.
        /// </summary>
        public void RemoveNode()
        {
            this.StopWatching();
            this.RemoveWatcher();

            this.Remove();
            this.Dispose();
        }

        /// <summary>
        /// Changes only the label and the link's display name; path and watcher stay. Empty or
        /// unchanged names are ignored.
        /// </summary>
        public void RenameNode(String newName)
        {
            if (newName == null || newName.Length == 0)
                return;
            if (newName == this.Text)
            {
                return;
            }

            this.Text = newName;
            _folderLink.DisplayName = newName;
        }


        /// <summary>
        /// Returns false for an empty or identical (case-sensitive) path. Otherwise it points link,
        /// node and watcher at newPath and rebuilds through UpdateNode.
        /// </summary>
        public bool UpdateLinkPath(String newPath)
        {
            if (newPath == null || newPath.Length == 0)
                return false;
            if (newPath == _path)
            {
                return false;
            }

            // Watching restarts only if UpdateNode finds the new folder.
            this.StopWatching();

            this.FolderLink.Path = newPath;

            _path = newPath;

            if (_watcher != null)
            {
                _isWatcherAttached = _watcher.SetPath(newPath);
            }

            this.UpdateNode();

            return true;
        }



        /// <summary>
        /// Rechecks with DirectoryExists alone, without the constructor's drive-mapped test. A
        /// valid folder gets children reloaded and watching restarted; an invalid one loses
        /// children, depth count and watching.
        /// </summary>
        public override void UpdateNode()
        {
            _isValid = FileSystemHelper.DirectoryExists(_path);

            this.UpdateIcons();

            if( _isValid )
            {
                this.UpdateChildNodes();
                this.StartWatching();
            }
            else
            {
                Nodes.Clear();
                this.UpdateIcons();
                this.InvalidateIt();
                // stop the filechangewatchers, if there are any.
                this.StopWatching();
            }

        }

        private void UpdateIcons()
        {
            if( this.IsValid )
            {
                this.SelectedImageIndex = (int)ImageFileBrowserTreeView.ImageIndices.LINKOPEN;
                this.ImageIndex = (int)ImageFileBrowserTreeView.ImageIndices.LINKCLOSED;
            }
            else
            {
                this.SelectedImageIndex = (int)ImageFileBrowserTreeView.ImageIndices.LINKINVALID;
                this.ImageIndex = (int)ImageFileBrowserTreeView.ImageIndices.LINKINVALID;
            }
        }

        /// <summary>
        /// Fresh delegates remove the handlers because they wrap the same methods on this node.
        /// </summary>
        private void RemoveWatcher()
        {
            this.StopWatching();

            if (_watcher != null && _watcherConnected)
            {
                _watcher.Changed -= new FileSystemEventHandler(this.OnDirectoryChanged);
                _watcher.Created -= new FileSystemEventHandler(this.OnDirectoryChanged);
                _watcher.Deleted -= new FileSystemEventHandler(this.OnDirectoryChanged);
                _watcher.Renamed -= new RenamedEventHandler(this.OnDirectoryRenamed);
                _watcher.Dispose();
                _watcher = null;
            }
            _watcherConnected = false;
        }


        /// <summary>
        /// Replaces any earlier watcher and returns whether SetPath accepted LinkPath; an empty
        /// LinkPath returns false before one is created.
        /// </summary>
        private bool CreateWatcher()
        {
            if (_watcher != null)
            {
                this.RemoveWatcher();
            }
            if (this.LinkPath == null || this.LinkPath.Length == 0)
            {
                return false;
            }

            _watcher = new DirectoryWatcher();

            if (this.TreeView != null)
            {
                _watcher.SynchronizingObject = this.TreeView;
            }

            _watcher.Changed += new FileSystemEventHandler(this.OnDirectoryChanged);
            _watcher.Created += new FileSystemEventHandler(this.OnDirectoryChanged);
            _watcher.Deleted += new FileSystemEventHandler(this.OnDirectoryChanged);
            _watcher.Renamed += new RenamedEventHandler(this.OnDirectoryRenamed);

            _watcherConnected = true;
            return _watcher.SetPath(this.LinkPath);
        }
        #endregion


        #region [ delegates ]
        /// <summary>
        /// "A\New" goes under child A, labelled from fullPath's last segment. Nothing is added if
        /// the parent is not loaded, and the new node gets no children or placeholder.
        /// </summary>
        private void DirectoryCreated(string relativePath, string fullPath)
        {
            FolderLinkTreeNodeBase parentNode = this.GetParentNode(relativePath);
            if (parentNode != null)
            {
                FolderLinkTreeNodeBase treeNode = new FolderLinkTreeNodeBase( fullPath );
                parentNode.Nodes.Add(treeNode);
            }
        }

        /// <summary>
        /// Detaches the loaded node and its subtree; unknown paths are ignored.
        /// </summary>
        private void DirectoryDeleted(string relativePath)
        {
            TreeNode node = this.GetNode(relativePath);
            if (node != null)
            {
                node.Remove();
            }
        }

        /// <summary>
        /// Finds the node by its old relative path and resets its path and label from the new full
        /// path.
        /// </summary>
        private void DirectoryRenamed(string relativePath, string oldRelativePath, string fullPath)
        {
            FolderLinkTreeNodeBase node = this.GetNode(oldRelativePath);
            if (node != null)
            {
                node.Rename( fullPath );
            }
        }
        #endregion


        #region [ public properties ]
        /// <summary>
        /// {0} receives LinkPath.
        /// </summary>
        public static string LINKINVALID = "{0} is not accessible.";

        public FolderLink FolderLink
        {
            get { return this._folderLink; }
        }

        public override bool IsValid
        {
            get { return this._isValid; }
        }

        /// <summary>
        /// An invalid link at "D:\Share" shows "D:\Share is not accessible."; a valid one shows the
        /// bare path.
        /// </summary>
        public string ToolTip
        {
            get
            {
                if (!_isValid)
                {
                    return string.Format(FolderLinkTreeNode.LINKINVALID, this.LinkPath);
                }
                else
                {
                    return this.LinkPath;
                }
            }
        }

        /// <summary>
        /// The three edit permissions share one rule: only User links.
        /// </summary>
        public bool CanBeEdited
        {
            get { return this._folderLink.LinkType == FolderLinkTypes.User; }
        }

        public bool CanBeDeleted
        {
            get { return this._folderLink.LinkType == FolderLinkTypes.User; }
        }
        public bool CanBeRenamed
        {
            get { return this._folderLink.LinkType == FolderLinkTypes.User; }
        }

        /// <summary>
        /// Reflects the last Start or SetPath result.
        /// </summary>
        public bool IsWatcherAttached
        {
            get { return this._isWatcherAttached; }
        }
        #endregion



    }
}
