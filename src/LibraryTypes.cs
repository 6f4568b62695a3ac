namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// The kind of a library. Internal, ltLocal and Project are the one project library kept
    /// inside the project.
    /// </summary>
    public enum LibraryTypes
    {
        Internal = 0,
        ltLocal = Internal,
        Project = Internal,
        Master,
        File
    }
}
