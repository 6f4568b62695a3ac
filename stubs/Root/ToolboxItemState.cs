// Plain stand-in of the host workbench: state of a toolbox item, set by the snap-ins.
namespace Siemens.Welrator.Hmi.Utah
{
    /// <summary>
    /// State of a toolbox item; Enabled and Ready are the same value 0.
    /// </summary>
    public enum ToolboxItemState
    {
        Enabled = 0,
        Ready = Enabled,
        Unknown,
        Disabled
    }
}
