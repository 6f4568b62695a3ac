namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// The state of a library. Open, USERLIBRARY_INSTALLED and stConsistent are the one working
    /// state of an opened library.
    /// </summary>
    public enum LibraryStates
    {
        Open = 0,
        USERLIBRARY_INSTALLED = Open,
        stConsistent = Open,
        Convertable,
        ConversionFailed,
        Invalid
    }
}
