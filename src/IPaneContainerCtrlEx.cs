using System;
using System.Collections;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region IPaneContainerCtrlEx

    /// <summary>
    /// Toolbar items of a pane container.
    /// </summary>
    public interface IPaneContainerCtrlEx
    {
        void AddToolbarItems(ArrayList inList);

        void ClearToolbarItems();

        ArrayList GetToolbarItems();
    }
    #endregion
}
