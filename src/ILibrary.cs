/*
 * Declares what is needed of an opened library: names, path and data context, type, state and
 * write status, plus closing, saving and exporting to one of its listed versions.
 */
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// A library opened in the library pane.
    /// </summary>
    public interface ILibrary
    {
        void Close();
        void ExportAs(string fileName, UtahVersion version);
        UtahVersion[] GetExportableVersions();
        void Save();
        string DisplayName { get; }
        IContext LibraryContext { get; }
        LibraryTypes LibraryType { get; }
        bool Modified { get; }
        string PathName { get; }
        bool Readonly { get; }
        LibraryStates State { get; }
    }
}
