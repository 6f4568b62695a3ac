using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region TBButtonStates

    /// <summary>
    /// States of a toolbox button.
    /// </summary>
    public enum TBButtonStates
    {
        Hovering,
        Captured,
        Checked
    }
    #endregion
}
