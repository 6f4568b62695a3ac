// Plain stand-in of the host workbench: the HMI object of a screen-module type.
namespace Siemens.Welrator.Hmi.Utah.Modules.ScreenModules
{
    /// <summary>The HMI object of a screen-module type.</summary>
    public interface IHmiScreenModuleType
    {
    }
}
