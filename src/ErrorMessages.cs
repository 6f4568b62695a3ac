namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Keys of the error messages in the resource set of this type.
    /// </summary>
    public class ErrorMessages
    {
        public const string libInvalidCharacters = "libInvalidCharacters";
        public const string libFileAlreadyExists = "libFileAlreadyExists";
    }
}
