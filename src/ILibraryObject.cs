namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// An object that belongs to a library.
    /// </summary>
    public interface ILibraryObject
    {
        ILibrary Library { get; }
    }
}
