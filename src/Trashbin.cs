using System;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region Trashbin

    /// <summary>
    /// Bottom strip of the toolbox frame.
    /// </summary>
    [System.ComponentModel.DesignerCategory("None")]
    public class Trashbin : Control
    {
        private IContext _context;

        public Trashbin(IContext context)
        {
            _context = context;
            Height = 4;
            BackColor = ToolboxConstants.ToolboxBackColor;
        }

        /// <summary>
        /// Repaints after a language change; the strip carries no text.
        /// </summary>
        public void CultureChanged()
        {
            Invalidate();
        }
    }
    #endregion
}
