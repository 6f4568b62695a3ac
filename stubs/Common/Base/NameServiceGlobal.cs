// Plain stand-in of the host workbench: the global naming rules.
namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>Naming rules shared by all object names.</summary>
    public static class NameServiceGlobal
    {
        /// <summary>Characters not allowed in names.</summary>
        public static string DeadCharacters = "\\/:*?\"<>|";
    }
}
