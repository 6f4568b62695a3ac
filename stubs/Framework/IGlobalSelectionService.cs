// Plain stand-in of the host workbench: the active editor view.
namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>The active editor view of the workbench.</summary>
    public interface IGlobalSelectionService
    {
        IView ActiveView { get; }
    }
}
