namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Delegates with which the watcher event handlers marshal a change onto the UI thread.
    /// </summary>
    public class WatcherDelegates
    {
        public delegate void ItemCreatedDelegate(string name, string fullPath);

        public delegate void ItemRemovedDelegate(string name);

        public delegate void ItemChangedDelegate(string fullPath, string name);

        public delegate void ItemRenamedDelegate(string newName, string oldName, string newFullPath);
    }
}
