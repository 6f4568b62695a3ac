using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// The actions reported by <see cref="LibraryPane.Events"/>.
    /// </summary>
    public enum LibraryPaneEvents
    {
        Insert,
        Remove
    }

    /// <summary>
    /// Handler of <see cref="LibraryPane.Events"/>.
    /// </summary>
    public delegate void LibraryPaneEventHandler(object sender, LibraryPaneEventArgs e);

    /// <summary>
    /// A library was opened in (Insert) or closed from (Remove) the library pane.
    /// </summary>
    public class LibraryPaneEventArgs : EventArgs
    {
        public LibraryPaneEvents action;

        /// <summary>
        /// The library inserted or removed.
        /// </summary>
        public object data;

        public LibraryPaneEventArgs(LibraryPaneEvents action, object data)
        {
            this.action = action;
            this.data = data;
        }
    }
}
