// Plain stand-in of the host workbench: the service contract of the library snap-in.
namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>The library service as the workbench sees it.</summary>
    public interface ILibraryService
    {
        string GetLibraryPath(LibraryPath libraryPath);
    }

    /// <summary>The well-known library folders.</summary>
    public enum LibraryPath
    {
        LP_MyLibraries,
        LP_SystemLibraries
    }
}
