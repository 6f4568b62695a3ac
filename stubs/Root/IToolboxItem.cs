// Plain stand-in of the host workbench: a toolbox item as the snap-ins see it.
namespace Siemens.Welrator.Hmi.Utah
{
    /// <summary>
    /// A toolbox item whose state a snap-in decides.
    /// </summary>
    public interface IToolboxItem
    {
        /// <summary>
        /// Type name of the snap-in responsible for the item; empty if none.
        /// </summary>
        string SnapIn { get; }

        ToolboxItemState State { get; set; }
    }
}
