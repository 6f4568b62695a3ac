using System;
using Siemens.Welrator.Hmi.Utah.Framework;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region IContentControl

    /// <summary>
    /// The control shown inside a pane container.
    /// </summary>
    public interface IContentControl : IContentControlBase
    {
        string GetCaption();

        bool HandleCommand(object sender, CommandArgs commandArgs);

        bool HandleUpdateUICommand(object sender, CommandArgs commandArgs);

        void OnActivate();

        void OnCollapse();

        void OnDeActivate();

        void OnDeCollapse();

        void OnDestroy();

        void OnHide();

        void OnInit();

        void OnShow();

        void SetBigIcons(bool newValue);

        void SetShowText(bool newValue);

        /// <summary>
        /// Settings of the content control saved with the UI settings.
        /// </summary>
        IPaneSettings PaneSettings { get; set; }
    }
    #endregion
}
