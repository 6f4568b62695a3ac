using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region IPane

    /// <summary>
    /// A pane of the toolbox, identified by its key.
    /// </summary>
    public interface IPane
    {
        /// <summary>
        /// Key of the pane; equals Name.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Name of the pane.
        /// </summary>
        string Name { get; }
    }
    #endregion
}
