// Plain stand-in of the host workbench: the HMI type of binary library data.
namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>Binary data kept in a library.</summary>
    public class HmiLibraryBlob : HmiObject
    {
    }
}
