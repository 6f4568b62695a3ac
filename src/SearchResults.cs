namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Where a library item or folder was found in a library.
    /// </summary>
    public class SearchResults
    {
        public Library Library;

        /// <summary>
        /// The category holding the object; null for the root of the library.
        /// </summary>
        public SubCategory SubCategory;

        /// <summary>
        /// The pane item of a found library item; null when a folder was searched.
        /// </summary>
        public LibraryPaneItem LibraryPaneItem;
    }
}
