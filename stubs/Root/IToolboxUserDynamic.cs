// Plain stand-in of the host workbench: contract of views and snap-ins that decide toolbox item states.
using System.Collections;
using Siemens.Welrator.Hmi.Utah.Framework;

namespace Siemens.Welrator.Hmi.Utah
{
    /// <summary>
    /// Sets the state of the given IToolboxItem objects for a view.
    /// </summary>
    public interface IToolboxUserDynamic
    {
        void SetToolboxItemsState(ICollection toolboxItems, IView currentView);
    }
}
