// Plain stand-in of the host workbench: frames (tool windows) of the workbench.
using System;

namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>A frame showing one view.</summary>
    public interface IFrame
    {
        void SetView(IView view);
        bool Visible { get; set; }
    }

    /// <summary>A frame docked in the workbench window.</summary>
    public interface IDockableFrame
    {
        void ActivateFrame();
        event UserVisibleChangedEventHandler UserVisibleChanged;
    }

    /// <summary>Arguments of UserVisibleChanged.</summary>
    public class UserVisibleChangedEventArgs : EventArgs
    {
    }

    public delegate void UserVisibleChangedEventHandler(object sender, UserVisibleChangedEventArgs e);
}
