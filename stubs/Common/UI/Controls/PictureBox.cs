// Plain stand-in of the host workbench: its picture box.
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>The workbench's picture box; behaves like its WinForms base.</summary>
    public class PictureBox : System.Windows.Forms.PictureBox
    {
        /// <summary>The border drawn around the picture.</summary>
        public BorderStyle BorderStyleFlat
        {
            set { BorderStyle = value; }
        }
    }
}
