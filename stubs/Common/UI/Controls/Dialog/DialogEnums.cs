// Plain stand-in of the host workbench: the style and buttons of its dialog frames.
using System;

namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls.Dialog
{
    /// <summary>The look of a dialog frame.</summary>
    public enum DialogStyle
    {
        Default
    }

    /// <summary>The buttons a dialog frame shows.</summary>
    [Flags]
    public enum DialogButtons
    {
        OK = 1,
        Cancel = 2
    }
}
