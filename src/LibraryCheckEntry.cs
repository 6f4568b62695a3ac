/*
 * Wraps a Library so a list control shows its link's path name through ToString and still returns
 * the Library.
 */
namespace Siemens.Welrator.Hmi.Utah.Library
{
    public class LibraryCheckEntry
    {
        private Library lib;
        public Library Library { get { return lib; } }
        public LibraryCheckEntry(Library lib)
        {
            this.lib = lib;
        }
        public override string ToString()
        {
            return lib.LibraryLink.PathName;
        }
    }
}
