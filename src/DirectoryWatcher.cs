using System;
using System.ComponentModel;
using System.IO;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Watches the folders below a folder link, subfolders included. Only folders are reported;
    /// <see cref="FileSystemEventArgs.Name"/> is the path relative to the watched folder.
    /// </summary>
    public class DirectoryWatcher : IDisposable
    {
        #region Fields

        private FileSystemWatcher _watcher;
        private ISynchronizeInvoke _synchronizingObject;
        private string _path = string.Empty;

        #endregion

        #region Events

        public event FileSystemEventHandler Changed;
        public event FileSystemEventHandler Created;
        public event FileSystemEventHandler Deleted;
        public event RenamedEventHandler Renamed;

        #endregion

        #region Construction

        public DirectoryWatcher()
            : this(true, NotifyFilters.DirectoryName)
        {
        }

        protected DirectoryWatcher(bool includeSubdirectories, NotifyFilters notifyFilter)
        {
            _watcher = new FileSystemWatcher();
            _watcher.IncludeSubdirectories = includeSubdirectories;
            _watcher.NotifyFilter = notifyFilter;
            _watcher.Changed += new FileSystemEventHandler(OnChanged);
            _watcher.Created += new FileSystemEventHandler(OnCreated);
            _watcher.Deleted += new FileSystemEventHandler(OnDeleted);
            _watcher.Renamed += new RenamedEventHandler(OnRenamed);
        }

        public void Dispose()
        {
            if (_watcher != null)
            {
                Stop();
                _watcher.Dispose();
                _watcher = null;
            }
        }

        #endregion

        #region Public members

        /// <summary>
        /// The object the events are raised through (e.g. the tree or list view); null raises them on the
        /// watcher's thread.
        /// </summary>
        public ISynchronizeInvoke SynchronizingObject
        {
            set { _synchronizingObject = value; }
        }

        /// <summary>
        /// Sets the folder to watch; false if it does not exist. A running watcher goes on with
        /// the new folder.
        /// </summary>
        public bool SetPath(string path)
        {
            if (_watcher == null || !FileSystemHelper.DirectoryExists(path))
            {
                return false;
            }
            try
            {
                _path = FileSystemHelper.PathGetFullPath(path);
                _watcher.Path = _path;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts raising events; false if no folder is set or it cannot be watched.
        /// </summary>
        public bool Start()
        {
            if (_watcher == null || _path.Length == 0)
            {
                return false;
            }
            try
            {
                _watcher.EnableRaisingEvents = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Stop()
        {
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = false;
            }
        }

        #endregion

        #region File system notifications

        /// <summary>
        /// True for the entries this watcher reports: folders.
        /// </summary>
        protected virtual bool IsReported(string fullPath)
        {
            return Directory.Exists(fullPath);
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            if (IsReported(e.FullPath))
            {
                Raise(Changed, new FileSystemEventArgs(e.ChangeType, _path, GetRelativePath(e.FullPath)));
            }
        }

        private void OnCreated(object sender, FileSystemEventArgs e)
        {
            if (IsReported(e.FullPath))
            {
                Raise(Created, new FileSystemEventArgs(e.ChangeType, _path, GetRelativePath(e.FullPath)));
            }
        }

        // A deleted entry can no longer be told apart; the receiver finds nothing for the other kind.
        private void OnDeleted(object sender, FileSystemEventArgs e)
        {
            Raise(Deleted, new FileSystemEventArgs(e.ChangeType, _path, GetRelativePath(e.FullPath)));
        }

        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            if (IsReported(e.FullPath))
            {
                Raise(Renamed, new RenamedEventArgs(e.ChangeType, _path, GetRelativePath(e.FullPath), GetRelativePath(e.OldFullPath)));
            }
        }

        private string GetRelativePath(string fullPath)
        {
            string relativePath = fullPath;
            if (fullPath.StartsWith(_path, StringComparison.Ordinal))
            {
                relativePath = fullPath.Substring(_path.Length);
            }
            return relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);
        }

        private void Raise(FileSystemEventHandler handler, FileSystemEventArgs e)
        {
            if (handler != null && !Marshal(handler, e))
            {
                handler(this, e);
            }
        }

        private void Raise(RenamedEventHandler handler, RenamedEventArgs e)
        {
            if (handler != null && !Marshal(handler, e))
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Posts the call to the thread of SynchronizingObject; false if it is to be made here.
        /// </summary>
        private bool Marshal(Delegate handler, EventArgs e)
        {
            ISynchronizeInvoke synchronizingObject = _synchronizingObject;
            if (synchronizingObject == null || !synchronizingObject.InvokeRequired)
            {
                return false;
            }
            try
            {
                synchronizingObject.BeginInvoke(handler, new object[] { this, e });
            }
            catch (InvalidOperationException)
            {
                // The synchronizing control is gone; nobody is left to tell.
            }
            return true;
        }

        #endregion
    }
}
