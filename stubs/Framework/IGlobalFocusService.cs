// Plain stand-in of the host workbench: the workbench-wide object selection.
namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>The workbench-wide selection of objects.</summary>
    public interface IGlobalFocusService : System.ComponentModel.Design.ISelectionService
    {
    }
}
