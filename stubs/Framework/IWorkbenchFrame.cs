// Plain stand-in of the host workbench: the main window.
namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>The main window of the workbench.</summary>
    public interface IWorkbenchFrame
    {
        System.Windows.Forms.Form MainFrame { get; }
    }
}
