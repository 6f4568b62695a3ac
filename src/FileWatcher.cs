using System;
using System.ComponentModel;
using System.IO;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Watches the files of one folder, without its subfolders. Only files are reported;
    /// <see cref="FileSystemEventArgs.Name"/> is the bare file name.
    /// </summary>
    public class FileWatcher : IDisposable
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

        public FileWatcher()
        {
            _watcher = new FileSystemWatcher();
            _watcher.IncludeSubdirectories = false;
            _watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.Size;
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
        /// The object the events are raised through (e.g. the list view); null raises them on the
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

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            if (File.Exists(e.FullPath))
            {
                Raise(Changed, e);
            }
        }

        private void OnCreated(object sender, FileSystemEventArgs e)
        {
            if (File.Exists(e.FullPath))
            {
                Raise(Created, e);
            }
        }

        // A deleted entry can no longer be told apart; the receiver finds no item for a folder.
        private void OnDeleted(object sender, FileSystemEventArgs e)
        {
            Raise(Deleted, e);
        }

        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            if (File.Exists(e.FullPath))
            {
                Raise(Renamed, e);
            }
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
