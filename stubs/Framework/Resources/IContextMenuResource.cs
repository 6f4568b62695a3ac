// Plain stand-in of the host workbench: the context menu contract.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>A context menu.</summary>
    public interface IContextMenuResource
    {
        void AddItem(IMenuItemResource item);
        void AddItem(IMenuItemResource item, int index);
        void Release();
        void RemoveItem(IMenuItemResource item);
        void Show(Control control, Point screenPoint);
        event EventHandler CloseUp;
        event EventHandler PopupContextMenu;
        IEnumerable ListOfItems { get; }
        IMenuItemResource DefaultItem { set; }
    }
}
