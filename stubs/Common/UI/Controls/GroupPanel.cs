// Plain stand-in of the host workbench: its group panel (a panel with a frame and an optional title).
using System.Drawing;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>A panel that draws a frame and, when visible and not empty, its title at the top.</summary>
    public class GroupPanel : System.Windows.Forms.Panel
    {
        /// <summary>How the frame is drawn.</summary>
        public enum Style
        {
            AllSides,
            Office,
            Round
        }

        /// <summary>Where the title is drawn.</summary>
        public enum Alignment
        {
            Near,
            Left
        }

        private Style drawStyle = Style.AllSides;
        private string title = string.Empty;
        private bool titleVisible = true;

        public GroupPanel()
        {
            ResizeRedraw = true;
        }

        #region Input settings of the workbench, kept as given
        public bool AcceptsReturn { get; set; }
        public bool AllowCopy { get; set; }
        public bool AllowCut { get; set; }
        public bool AllowEmptyInput { get; set; }
        public bool AllowPaste { get; set; }
        public bool AllowRedo { get; set; }
        public bool AllowUndo { get; set; }
        public bool AutoHeight { get; set; }
        public IUserInputConstraints[] UserInputConstraints { get; set; }
        #endregion

        public BorderStyle BorderStyleFlat
        {
            set { BorderStyle = value; }
        }

        public Style DrawStyle
        {
            set { drawStyle = value; Invalidate(); }
        }

        public string Title
        {
            set { title = value ?? string.Empty; Invalidate(); }
        }

        /// <summary>Both alignments draw the title at the left.</summary>
        public Alignment TitleAlignment { get; set; }

        public bool TitleVisible
        {
            set { titleVisible = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int top = 0;
            if (titleVisible && title.Length > 0)
            {
                TextRenderer.DrawText(e.Graphics, title, Font, new Point(4, 0), ForeColor);
                top = Font.Height / 2;
            }
            Rectangle frame = new Rectangle(0, top, Width - 1, Height - 1 - top);
            if (drawStyle == Style.Office)
            {
                e.Graphics.DrawLine(SystemPens.ControlDark, frame.Left, frame.Top, frame.Right, frame.Top);
            }
            else
            {
                e.Graphics.DrawRectangle(SystemPens.ControlDark, frame);
            }
        }
    }
}
