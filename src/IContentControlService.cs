using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region IContentControlService

    /// <summary>
    /// Service a pane container offers to its content control.
    /// </summary>
    public interface IContentControlService
    {
        void Activate();

        void EnableBigIcons(bool newValue);

        void EnableShowText(bool newValue);

        /// <summary>
        /// Moves the container to another frame.
        /// </summary>
        void Relocate(string newFrame);

        /// <summary>
        /// Name of the frame holding the container.
        /// </summary>
        string FrameID { get; }
    }
    #endregion
}
