using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Lists the image files of one folder and creates their thumbnails one at a time on a timer,
    /// so the UI stays responsive. After the last thumbnail it watches the folder for changes.
    /// </summary>
    public class ImageFileBrowserListView : ListView
    {
        private static readonly Size IMAGESIZELARGE = new Size(48, 48);
        private static readonly Size IMAGESIZESMALL = new Size(16, 16);

        private System.Windows.Forms.ColumnHeader _listViewColumnHeader = new System.Windows.Forms.ColumnHeader();
        private bool _valid = false;

        #region thumbnail creation

        private UtahTimer _readTimer = new UtahTimer();
        private bool _disposed = false;

        private FileWatcher _watcher = null;
        private bool _watcherConnected = false;


        private delegate void ThumbnailCreateDelegate();

        private string[] _files = null;
        private int _remainingFiles = 0;
        private int _counter = 0;
        private bool _stopReading = false;

        #endregion


        #region imageindex

        /// <summary>
        /// _imageIndex is counting automatically.
        /// </summary>
        private int _imageIndex = 1;

        #endregion

        readonly ArrayList _allowedExtensions = new ArrayList(ToolboxConstants.IMAGEFILEEXTENSIONS);

        private string _path = string.Empty;

        // Public functions
        public ImageFileBrowserListView()
        {
            MultiSelect = false;
            FullRowSelect = true;
            Font = ToolboxConstants.PaneItemSmallFont;
            Initialize();
        }

        private void Initialize()
        {
            BackColor = ToolboxConstants.PaneAreaFillColor;

            //columns in list view
            _listViewColumnHeader.Text = "Name";
            _listViewColumnHeader.Width = 100;
            Columns.Add(_listViewColumnHeader);

            //interval for the timer
            _readTimer.Interval = 10;

            //register the event handler for the tick event
            _readTimer.Tick += OnTimerElapsed;
        }

        public bool IsValid
        {
            get
            {
                return _valid;
            }
        }

        /// <summary>
        /// Returns the path currently displayed,
        /// string.Empty if none
        /// </summary>
        public string DisplayedPath
        {
            get
            {
                return _path;
            }
        }

        public void InvalidatePath()
        {
            // Clears the view only when the displayed folder no longer exists.
            if (FileSystemHelper.DirectoryExists(_path)) return;
            Reset();
        }

        public void Reset()
        {
            _valid = false;
            StopReading();
            StopWatcher();

            // Remove the items from the list control :
            // stop public and private workers and
            // remove all the Items from the listview. The ImageLists are then
            // recreated/renewed
            Items.Clear();
            InitImageLists();
        }

        /// <summary>
        /// Like Reset, but the image lists are kept.
        /// </summary>
        public void ClearIt()
        {
            _valid = false;
            StopReading();
            StopWatcher();

            // Remove the items from the list control :
            // stop public and private workers and
            // remove all the Items from the listview. The ImageLists are then
            // recreated/renewed
            Items.Clear();
        }

        public void ShowFiles(string path)
        {
            // Reset stops the timer and watcher first, so no pending thumbnail from the previous
            // folder writes into the new list.
            Reset();
            _path = string.Empty;

            if (path == null || path.Length == 0)
            {
                return;
            }

            if (!FileSystemHelper.DirectoryExists(path))
            {
                return;
            }

            _valid = true;

            // Set this new controls worker path
            _path = path;
            // Get all files in the path and store filenames
            // in an ArrayList
            ArrayList filesFound = new ArrayList(100);
            // A file matching more than one extension pattern would be listed twice.
            foreach (string extension in ToolboxConstants.IMAGEFILEEXTENSIONS)
            {
                string[] filesFiltered = FileSystemHelper.DirectoryGetFiles(path, "*" + extension);
                if (filesFiltered != null && filesFiltered.Length > 0)
                {
                    filesFound.AddRange(filesFiltered);
                }
            }

            _imageIndex = 1;	// reset the current image index
            // any files? An empty folder is watched at once, so images copied into it appear.
            if (filesFound.Count == 0)
            {
                StartWatcher(_path);
                return;
            }

            // Copy the file names to an array
            _files = new string[filesFound.Count];
            filesFound.CopyTo(_files);

            // Reset some variables
            _remainingFiles = 0;
            _counter = 0;
            _stopReading = false;

            // Go on !
            if (_files != null && _files.Length > 0)
            {
                _remainingFiles = _files.Length;

                // Fill the array of ListViewItems
                ArrayList listViewItems = new ArrayList(_remainingFiles);
                ImageFileBrowserListViewItem listViewItem = null;

                for (int i = 0; i < _remainingFiles; ++i)
                {
                    // CreateListViewItem may drop a file; the kept files move up in _files, so the
                    // item positions stay the file positions that CreateThumbnail indexes by _counter.
                    listViewItem = CreateListViewItem(_files[i]);
                    if (listViewItem != null)
                    {
                        listViewItems.Add(listViewItem);
                        _files[listViewItems.Count - 1] = _files[i];
                    }
                }
                _remainingFiles = listViewItems.Count;

                int count = listViewItems.Count;
                if (count > 0)
                {
                    ImageFileBrowserListViewItem[] items = new ImageFileBrowserListViewItem[count];
                    listViewItems.CopyTo(0, items, 0, count);

                    // Lock window updates so no unnecessary redrawing work is done
                    // during the creation of Icons
                    this.SuspendLayout();
                    BeginUpdate();

                    // Fill list controls
                    Items.AddRange(items);

                    // Let the window update itself
                    EndUpdate();
                    this.ResumeLayout();
                }
                // The watcher is started only after the timer loop finishes, in CreateThumbnail.
                _readTimer.Start();
            }
        }

        /// <summary>
        /// ViewMode property for the list.
        /// </summary>
        public System.Windows.Forms.View ViewMode
        {
            get
            {
                return View;
            }
            set
            {
                View = value;
                _listViewColumnHeader.Width = this.ClientSize.Width;
            }
        }

        private void StopWatcher()
        {
            if (_watcher != null)
            {
                _watcher.Stop();
            }
        }

        private void StartWatcher(string path)
        {
            if (_watcher == null)
            {
                if (!CreateWatcher(path))
                {
                    return;
                }
            }

            if (_watcher != null && _watcher.SetPath(path))
            {
                _watcher.Start();
            }
        }

        private bool CreateWatcher(string path)
        {

            if (_watcher != null)
            {
                RemoveWatcher();
            }

            if (path == null || path.Length == 0)
            {
                return false;
            }


            _watcher = new FileWatcher();
            _watcher.SynchronizingObject = this;

            _watcher.Changed += OnFileChanged;
            _watcher.Created += OnFileChanged;
            _watcher.Deleted += OnFileChanged;
            _watcher.Renamed += OnFileRenamed;

            _watcherConnected = true;

            return _watcher.SetPath(path);
        }

        private void RemoveWatcher()
        {
            StopWatcher();
            if (_watcher != null && _watcherConnected)
            {
                _watcher.Changed -= OnFileChanged;
                _watcher.Created -= OnFileChanged;
                _watcher.Deleted -= OnFileChanged;
                _watcher.Renamed -= OnFileRenamed;
                _watcher.Dispose();
                _watcher = null;
                _watcherConnected = false;
            }
        }

        /// <summary>
        /// Creates the thumbnails of the image and stores them in the small
        /// and large image lists.
        /// It returns the image index of the item, 0 if no thumbnail was created.
        /// </summary>
        private int AddImageToImageLists(string fullName, int nodeIndex)
        {
            // Both image lists are appended to, and _imageIndex advances once per thumbnail. The
            // two lists stay aligned only while both bitmaps are present.
            int imageIndex = 0;
            try
            {
                // get the bitmaps
                Bitmap[] bitmaps = Tools.GetBitmapsFromFile(fullName, IMAGESIZESMALL, IMAGESIZELARGE);

                // has to be EXACTLY 2
                if (bitmaps.Length == 2)
                {
                    // store the elements
                    Bitmap bmpLarge = bitmaps[1];
                    Bitmap bmpSmall = bitmaps[0];

                    // add to the list of the long symbols
                    if (bmpLarge != null)
                    {
                        LargeImageList.Images.Add(bmpLarge);
                    }

                    // add to the small list
                    if (bmpSmall != null)
                    {
                        SmallImageList.Images.Add(bmpSmall);
                    }

                    if (bmpSmall != null || bmpLarge != null)
                    {
                        // Example: after two thumbnails, _imageIndex is 3, so the next item gets
                        // image 3 in both lists.
                        if (nodeIndex < Items.Count)
                        {
                            Items[nodeIndex].ImageIndex = _imageIndex;
                            imageIndex = _imageIndex++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                imageIndex = 0;
            }
            return imageIndex;
        }

        /// <summary>
        /// InitImageLists. If the lists have already been instantiated, they will be
        /// cleared, otherwise they will be created.
        /// </summary>
        private void InitImageLists()
        {
            // create SmallImageList
            if (SmallImageList != null)
            {
                SmallImageList.Images.Clear();
            }
            else
            {
                SmallImageList = new ImageList();
                SmallImageList.ImageSize = IMAGESIZESMALL;
            }

            // create LargeImageList
            if (LargeImageList != null)
            {
                LargeImageList.Images.Clear();
            }
            else
            {
                LargeImageList = new ImageList();
                LargeImageList.ImageSize = IMAGESIZELARGE;
            }



            // the resource must be located in this assembly
            ResourceManager rm = new ResourceManager("Siemens.Welrator.Hmi.Utah.Library.Toolbox", Assembly.GetExecutingAssembly());

            // this could be unsuccessful
            if (rm != null)
            {
                Bitmap icon = null;

                // add the small symbol
                Icon resource = rm.GetObject("EmptyImageSmall") as Icon;
                if (resource != null)
                {
                    icon = resource.ToBitmap();
                    SmallImageList.Images.Add(icon);
                }

                // add the large symbol
                resource = rm.GetObject("EmptyImageLarge") as Icon;
                if (resource != null)
                {
                    icon = resource.ToBitmap();	
                    LargeImageList.Images.Add(icon);
                }
            }
        }

        private void ItemChanged(string path, string name)
        {
            if (path == null || path.Length == 0)
            {
                return;
            }

            int itemIndex = GetItem(name);
            if (itemIndex < 0)
            {
                return;
            }

            // A changed file adds a new thumbnail instead of replacing the old one, so the image
            // lists grow with every change.
            AddImageToImageLists(path, itemIndex);
        }

        /// <summary>
        /// Add item in the current list control
        /// </summary>
        private void ItemCreated(string newName, string fullPath)
        {
            CreateItemFromPath(fullPath, false);
        }

        private void CreateItemFromPath(string path, bool imageCreated)
        {
            ListViewItem newItem = CreateListViewItem(path);
            if (newItem == null)
            {
                return;
            }

            try
            {
                // Add
                try
                {
                    Items.Add(newItem);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // topmost... but without any visual effect
                }
            }
            finally
            {
                if (!imageCreated)
                {
                    // Runs even when adding failed, and then assigns the thumbnail to whatever
                    // item is last.
                    newItem.ImageIndex = AddImageToImageLists(path, Items.Count - 1);
                }
            }
        }

        private ImageFileBrowserListViewItem CreateListViewItem(string path)
        {
            if (path == null || path.Length == 0)
            {
                return null;
            }

            // Check if its a image-file that can be displayed by the
            // image file browser
            string fileName = FileSystemHelper.PathGetFileName(path);
            FileSystemHelper.PathGetFileNameWithoutExtension(fileName);
            // Lowercased so that, for example, ".PNG" matches a lowercase entry in the allowed
            // extension list.
            string fileExtension = FileSystemHelper.PathGetExtension(fileName).ToLower();

            if (!_allowedExtensions.Contains(fileExtension))
            {
                return null;
            }

            ImageFileBrowserListViewItem newItem = new ImageFileBrowserListViewItem(fileName, 0);
            newItem.SubItems.Add(fileExtension);
            newItem.Tag = path;
            newItem.Font = ToolboxConstants.PaneItemSmallFont;
            return newItem;
        }

        /// <summary>
        /// Find a item in the listview with a given name.
        /// </summary>
        /// <param name="name">The name that the listview item is looking for.</param>
        /// <returns>Returns the item-index if the search was successful. Otherwise -1.</returns>
        private int GetItem(string name)
        {
            if (name == null || name.Length == 0)
            {
                return -1;
            }

            foreach (ListViewItem item in Items)
            {
                // The match is case-insensitive, on the item text, which is the file name without
                // its directory.
                if (string.Compare(item.Text, name, true) == 0)
                {
                    return item.Index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Remove an entry from the currently showed ListControl
        /// Case-insensitive search
        /// </summary>
        private void ItemRemoved(string name)
        {
            if (name == null || name.Length == 0)
            {
                return;
            }

            int itemIndex = GetItem(name);
            if (itemIndex < 0)
            {
                return;
            }

            ListViewItem listViewItem = Items[itemIndex];
            if (listViewItem != null)
            {
                listViewItem.Remove();
            }
        }

        /// <summary>
        /// Rename an entry from the currently showed ListControl
        /// Case-insensitive search
        /// </summary>
        /// <param name="newName">The name that the listview item should change from oldName to this string, if successfull searched by oldName.</param>
        private void ItemRenamed(string newName, string oldName, string newFullPath)
        {
            if (newName == null || newName.Length == 0)
            {
                return;
            }

            if (oldName == null || oldName.Length == 0)
            {
                return;
            }

            if (newFullPath == null || newFullPath.Length == 0)
            {
                return;
            }

            string oldExtension = Path.GetExtension(oldName).ToLower();
            string newExtension = Path.GetExtension(newName).ToLower();

            bool oldAllowed = _allowedExtensions.Contains(oldExtension);
            bool newAllowed = _allowedExtensions.Contains(newExtension);

            // A rename within allowed types updates the item in place. Otherwise it becomes a
            // removal and/or a creation, depending on which name is an image file.
            if (oldAllowed && newAllowed == true)
            {
                int oldItemIndex = GetItem(oldName);
                if (oldItemIndex < 0)
                {
                    return;
                }

                ListViewItem oldItem = Items[oldItemIndex];
                if (oldItem != null)
                {
                    oldItem.Text = newName;
                    oldItem.SubItems[1].Text = newExtension;
                    oldItem.Tag = newFullPath;
                }
            }
            else
            {
                if (oldAllowed)
                {
                    ItemRemoved(oldName);
                }

                if (newAllowed)
                {
                    CreateItemFromPath(newFullPath, false);
                }
            }
        }

        /// <summary>
        /// StopReading. Stops the creation of the thumbnails.
        /// </summary>
        private void StopReading()
        {
            // stop workers
            _stopReading = true;

            // stop timer
            if (_readTimer != null)
            {
                _readTimer.Stop();
            }
        }

        /// <summary>
        /// RefreshView. Refreshes view. Is interruptable because it's called after a cancel.
        /// </summary>
        private void RefreshView()
        {
            // Stop the running thumbnail creation
            StopReading();

            // start a new refresh
            ShowFiles(_path);
        }

        #region FileWatcher events

        private void OnFileChanged(object source, FileSystemEventArgs e)
        {
            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Created:
                    // Invoke marshals each change to the UI thread before the item list is
                    // touched.
                    this.Invoke(new WatcherDelegates.ItemCreatedDelegate(ItemCreated), new object[2] { e.Name, e.FullPath });
                    break;

                case WatcherChangeTypes.Deleted:
                    this.Invoke(new WatcherDelegates.ItemRemovedDelegate(ItemRemoved), new object[1] { e.Name });
                    break;

                case WatcherChangeTypes.Changed:
                    this.Invoke(new WatcherDelegates.ItemChangedDelegate(ItemChanged), new object[2] { e.FullPath, e.Name });
                    break;
            }
        }

        private void OnFileRenamed(object source, RenamedEventArgs e)
        {
            this.Invoke(new WatcherDelegates.ItemRenamedDelegate(ItemRenamed), new object[3] { e.Name, e.OldName, e.FullPath });
        }

        #endregion


        #region thumbnail creation

        private void CreateThumbnail()
        {
            // Either end condition stops the timer, clears the cancel flag and starts the watcher,
            // so Escape still ends with the folder being watched.
            if (_stopReading || _remainingFiles <= 0)
            {
                //the creation of the imagelist is finished or cancelled do some 
                //house keeping
                _readTimer.Stop();

                //refresh the whole list control, because no items are added, if they are
                //added in the same time where the image of the item is created
                Invalidate();

                //this is used because if the refresh button is pressed we don't need
                //the main items created
                _stopReading = false;

                StartWatcher(_path);

                //we exit the function
                return;
            }



            // create a thumbnail
            AddImageToImageLists(_files[_counter], _counter);

            // Timer interval for performance
            _remainingFiles--;
            _counter++;

            //start the timer for the next thumbnail
            _readTimer.Start();

        }

        private void OnTimerElapsed(object sender, EventArgs args)
        {
            // Stop the set off timer 
            _readTimer.Stop();

            // At this point, we want to update the control
            // So start an asynchronous call to update thumbnails
            this.BeginInvoke(new ThumbnailCreateDelegate(CreateThumbnail));

        }

        #endregion

        #region eventhandlers

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            _listViewColumnHeader.Width = this.ClientSize.Width;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                //remove watcher for FileNotify
                RemoveWatcher();

                //dispose timer
                if (_readTimer != null)
                {
                    _readTimer.Stop();
                    _readTimer.Dispose();
                    _readTimer = null;
                }
                _disposed = true;
            }
            base.Dispose(disposing);
        }


        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Only cancels thumbnail creation; items already in the list remain.
                _stopReading = true;
            }
            if (e.KeyCode == Keys.F5)
            {
                RefreshView();
            }

            base.OnKeyDown(e);
        }

        #endregion
    }
}
