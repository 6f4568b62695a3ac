// Plain stand-in of the host workbench: the base of its options pages.
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>An options page; <see cref="SnapInContext"/> is the context the page works in.</summary>
    public class TemplateLayout : UserControl
    {
        /// <summary>How the page background image is drawn.</summary>
        public enum ImageMode
        {
            Plain
        }

        public IContext SnapInContext { get; set; }

        #region Page settings of the workbench, kept as given
        public int AnimationIndex { get; set; }
        public ImageMode BackgroundImageMode { get; set; }
        public object TextDisplay { get; set; }
        #endregion
    }
}
