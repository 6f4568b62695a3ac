using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region BlackListUse

    /// <summary>
    /// Filters of the ActiveX control list; the app setting Toolbox_UseOCXBlackList holds the number.
    /// </summary>
    [Flags]
    public enum BlackListUse
    {
        None = 0,
        FilterUndesired = 1,
        FilterUnusuable = 2
    }
    #endregion
}
