// Plain stand-in of the host workbench: a screen-module type in a context.
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Modules.ScreenModules
{
    /// <summary>A screen-module type; its instances are the objects whose property "ModuleType" holds its id.</summary>
    public class HmiScreenModuleType : HmiObject, IHmiScreenModuleType
    {
    }
}
