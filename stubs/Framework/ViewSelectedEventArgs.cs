// Plain stand-in of the host workbench: the "ViewSelectedEvent" arguments.
using System;

namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>Names the view that became the active editor view.</summary>
    public class ViewSelectedEventArgs : EventArgs
    {
        private readonly IView selectedView;

        public ViewSelectedEventArgs(IView selectedView)
        {
            this.selectedView = selectedView;
        }

        public IView SelectedView
        {
            get { return selectedView; }
        }
    }

    public delegate void ViewSelectedEventHandler(object sender, ViewSelectedEventArgs e);
}
