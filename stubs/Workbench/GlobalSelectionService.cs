// Plain stand-in of the host workbench: the active editor view and the workbench-wide object selection.
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Framework;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>Keeps the active editor view and the selected objects of the workbench.</summary>
    public class GlobalSelectionService : LocalSelectionService, IGlobalSelectionService, IGlobalFocusService
    {
        private IView activeView;

        public IView ActiveView
        {
            get { return activeView; }
            set { activeView = value; }
        }
    }
}
