// Plain stand-in of the host workbench: its list view.
namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>The workbench's list view; behaves like its WinForms base.</summary>
    public class ListView : System.Windows.Forms.ListView
    {
        /// <summary>As on Windows, checking items before the list has its window raises no ItemCheck (Mono raises it).</summary>
        protected override void OnItemCheck(System.Windows.Forms.ItemCheckEventArgs ice)
        {
            if (IsHandleCreated)
            {
                base.OnItemCheck(ice);
            }
        }
    }
}
