// Plain stand-in of the host workbench: the HMI type of a device.
namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>A device (TypeResolver.IsDevice is true for it and its subclasses).</summary>
    public class HmiDevice : HmiObject
    {
    }
}
