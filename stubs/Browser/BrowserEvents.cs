// Plain stand-in of the browser control library: its event argument and delegate types.
using System;

namespace Browser
{
    /// <summary>Raised when a navigated page has been loaded and shown.</summary>
    public class DocumentCompleteEventArgs : EventArgs
    {
    }

    public delegate void DocumentCompleteEventHandler(object sender, DocumentCompleteEventArgs e);

    /// <summary>Handler of a page element's event; the sender is the element.</summary>
    public delegate bool HtmlEvent(object sender);
}
