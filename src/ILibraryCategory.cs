namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// A category (folder) of a library.
    /// </summary>
    public interface ILibraryCategory
    {
        ILibrary Library { get; }
        string Name { get; }
    }
}
