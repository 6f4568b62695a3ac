using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region CountArgs

    /// <summary>
    /// Which items of a pane to count.
    /// </summary>
    public enum CountArgs
    {
        AllItems,
        UserItems,
        VisibleUserItems
    }
    #endregion
}
