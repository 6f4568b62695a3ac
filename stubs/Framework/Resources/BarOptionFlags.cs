// Plain stand-in of the host workbench: options of a toolbar.
namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>Options set on a ToolBarX.</summary>
    public enum BarOptionFlags
    {
        Customizing,
        AllowRename
    }
}
