// Plain stand-in of the host workbench: the headline bar at the top of its dialogs.
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>A bar filled with its shade colour showing the headline text in the fore colour.</summary>
    public class HeadLineBar : System.Windows.Forms.Control
    {
        /// <summary>Where the headline is drawn.</summary>
        public enum Alignment
        {
            Center,
            Far
        }

        private Alignment headlineAlignment = Alignment.Center;
        private Color shadeColor = SystemColors.ControlDark;

        public HeadLineBar()
        {
            ResizeRedraw = true;
            DoubleBuffered = true;
        }

        #region Input settings of the workbench, kept as given
        public bool AllowCopy { get; set; }
        public bool AllowCut { get; set; }
        public bool AllowPaste { get; set; }
        public bool AllowRedo { get; set; }
        public bool AllowUndo { get; set; }
        #endregion

        public string HeadLineText
        {
            set { Text = value; Invalidate(); }
        }

        public Alignment HeadlineAlignment
        {
            set { headlineAlignment = value; Invalidate(); }
        }

        public Color ShadeColor
        {
            set { shadeColor = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (SolidBrush brush = new SolidBrush(shadeColor))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis
                | (headlineAlignment == Alignment.Far ? TextFormatFlags.Right : TextFormatFlags.HorizontalCenter);
            using (Font font = new Font(Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, Text, font, ClientRectangle, ForeColor, flags);
            }
        }
    }
}
