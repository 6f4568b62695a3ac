using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region ContentControlState

    /// <summary>
    /// State bits of a pane container; 0 = inactive, collapsed, hidden.
    /// </summary>
    [Flags]
    public enum ContentControlState
    {
        ccsIsActive = 1,
        ccsIsExpanded = 2,
        ccsIsVisible = 4
    }
    #endregion

    #region ContentControlStateHelper

    /// <summary>
    /// Tests the bits of a ContentControlState.
    /// </summary>
    public static class ContentControlStateHelper
    {
        public static bool IsActive(ContentControlState state)
        {
            return (state & ContentControlState.ccsIsActive) != 0;
        }

        public static bool IsDecollapsed(ContentControlState state)
        {
            return (state & ContentControlState.ccsIsExpanded) != 0;
        }

        public static bool IsVisible(ContentControlState state)
        {
            return (state & ContentControlState.ccsIsVisible) != 0;
        }
    }
    #endregion
}
