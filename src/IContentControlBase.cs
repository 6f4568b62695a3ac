using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region IContentControlBase

    /// <summary>
    /// Members shared by content controls and the pane containers that hold them.
    /// </summary>
    public interface IContentControlBase
    {
        /// <summary>
        /// Re-reads the texts after a language change.
        /// </summary>
        void CultureChanged();

        /// <summary>
        /// Returns the pane shown.
        /// </summary>
        IPane GetPane();

        /// <summary>
        /// Relayouts the content, optionally resetting the selection.
        /// </summary>
        void RefreshContent(bool resetSelection);

        /// <summary>
        /// Prefix of the toolbar command IDs ("LibPCnnn.").
        /// </summary>
        string CommandPrefix { get; set; }

        /// <summary>
        /// Display order of the pane.
        /// </summary>
        int Index { get; set; }

        /// <summary>
        /// Whether the pane is shown.
        /// </summary>
        bool IsPaneVisible { get; }

        /// <summary>
        /// Key of the pane.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Maximum content height in pixels.
        /// </summary>
        int MaxPaneHeight { get; }
    }
    #endregion
}
