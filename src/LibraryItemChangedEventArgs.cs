using System;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Handler of <see cref="Library.LibraryItemChanged"/>.
    /// </summary>
    public delegate void LibraryItemChangedEventHandler(object sender, LibraryItemChangedEventArgs e);

    /// <summary>
    /// A library item was inserted, removed or changed.
    /// </summary>
    public class LibraryItemChangedEventArgs : EventArgs
    {
        public LibraryChangeTypes changeType;
        public ILibrary library;
        public ILibraryItem libraryItem;

        public LibraryItemChangedEventArgs(LibraryChangeTypes changeType, ILibrary library, ILibraryItem libraryItem)
        {
            this.changeType = changeType;
            this.library = library;
            this.libraryItem = libraryItem;
        }
    }
}
