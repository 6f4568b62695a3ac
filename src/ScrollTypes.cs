using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region ScrollTypes

    /// <summary>
    /// Direction of a scroll button; the name is shown as its text.
    /// </summary>
    public enum ScrollTypes
    {
        Up,
        Down
    }
    #endregion
}
