using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region IPaneContainerCtrl

    /// <summary>
    /// A container with caption and toolbar around one content control.
    /// </summary>
    public interface IPaneContainerCtrl : IContentControlBase, IDisposable
    {
        void EnableBigIcons(bool newValue);

        void EnableShowText(bool newValue);

        IContentControl GetContentCtrl();

        bool Active { get; set; }

        IContentControl ContentControl { get; }

        bool DeCollapsed { get; set; }

        bool Visible { get; set; }
    }
    #endregion
}
