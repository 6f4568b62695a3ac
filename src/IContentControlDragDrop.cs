using System;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region IContentControlDragDrop

    /// <summary>
    /// A content control that accepts drops on its container.
    /// </summary>
    public interface IContentControlDragDrop
    {
        void HandleDragDrop(DragEventArgs e);

        void HandleDragOver(DragEventArgs e);
    }
    #endregion
}
