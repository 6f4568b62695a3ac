using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Raised when a drag of a pane item starts.
    /// </summary>
    public delegate void ItemDragEventHandler(PaneItemCtrl sender, ItemDragEventArgs e);
}
