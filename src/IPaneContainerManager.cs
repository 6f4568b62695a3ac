/*
 * Declares how the pane containers of one frame are managed: content controls are added by pane or
 * by key, looked up and removed by key, containers can be activated or moved to another frame, and
 * icon size and text display can be switched.
 */
using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region IPaneContainerManager

    /// <summary>
    /// Manages the pane containers of one frame.
    /// </summary>
    public interface IPaneContainerManager
    {
        void Activate(IPaneContainerCtrl paneContainerCtrl);

        IContentControl AddContentControl(IPane pane);

        IContentControl AddContentControl(string key);

        void EnableBigIcons(bool newValue);

        void EnableShowText(bool newValue);

        IContentControl GetContentControl(string key);

        IPaneContainerCtrl GetPaneContainerControl(string key);

        void RelocatePaneContainer(string key, string frame);

        bool RemoveContentControl(string key);

        /// <summary>
        /// Name of the frame.
        /// </summary>
        string FrameID { get; }

        int NumberOfPaneContainer { get; }
    }
    #endregion
}
