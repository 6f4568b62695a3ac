using System;
using System.Collections;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region IContentControlToolbar

    /// <summary>
    /// A content control with its own toolbar; command IDs are passed without the prefix.
    /// </summary>
    public interface IContentControlToolbar
    {
        void GetToolbarItems(out ArrayList menuItems, out ImageList imageList);

        bool HandleToolbarCommand(object sender, string commandID);

        bool HandleToolbarUpdateUICommand(object sender, string commandID);

        bool HandleTooltipUpdateUICommand(object sender, string commandID);

        void UpdateToolbarItems(ContentControlToolbarUpdate reason);
    }
    #endregion

    #region ContentControlToolbarUpdate

    /// <summary>
    /// Reason for updating the toolbar items.
    /// </summary>
    public enum ContentControlToolbarUpdate
    {
        Visibility
    }
    #endregion
}
