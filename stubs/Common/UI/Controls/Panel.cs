// Plain stand-in of the host workbench: its panel.
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>The workbench's panel; behaves like its WinForms base.</summary>
    public class Panel : System.Windows.Forms.Panel
    {
        /// <summary>The border drawn around the panel.</summary>
        public BorderStyle BorderStyleFlat
        {
            set { BorderStyle = value; }
        }
    }
}
