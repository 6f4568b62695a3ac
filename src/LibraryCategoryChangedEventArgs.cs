using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Handler of <see cref="Library.LibraryCategoryChanged"/> and <see cref="SubCategory.Changed"/>.
    /// </summary>
    public delegate void LibraryCategoryChangedEventHandler(object sender, LibraryCategoryChangedEventArgs e);

    /// <summary>
    /// A category was added, removed or changed.
    /// </summary>
    public class LibraryCategoryChangedEventArgs : EventArgs
    {
        public LibraryChangeTypes changeType;
        public ILibrary library;
        public ILibraryCategory category;

        /// <summary>
        /// The parent category; null for the root of the library.
        /// </summary>
        public ILibraryCategory parentCategory;

        /// <summary>
        /// The sibling after which the category is inserted; null to append it.
        /// </summary>
        public ILibraryCategory topCategory;

        public LibraryCategoryChangedEventArgs(LibraryChangeTypes changeType, ILibrary library, ILibraryCategory category, ILibraryCategory parentCategory, ILibraryCategory topCategory)
        {
            this.changeType = changeType;
            this.library = library;
            this.category = category;
            this.parentCategory = parentCategory;
            this.topCategory = topCategory;
        }
    }
}
