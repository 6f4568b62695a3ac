using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region IContentControlDefaultToolbar

    /// <summary>
    /// A content control that handles the commands of the default toolbar.
    /// </summary>
    public interface IContentControlDefaultToolbar
    {
        bool HandleDefaultToolbarCommand(object sender, string commandID);

        bool HandleDefaultToolbarUpdateUICommand(object sender, string commandID);
    }
    #endregion
}
