using System.IO;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Watches the files of one folder, without its subfolders. Only files are reported;
    /// <see cref="FileSystemEventArgs.Name"/> is the bare file name.
    /// </summary>
    public class FileWatcher : DirectoryWatcher
    {
        public FileWatcher()
            : base(false, NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.Size)
        {
        }

        protected override bool IsReported(string fullPath)
        {
            return File.Exists(fullPath);
        }
    }
}
