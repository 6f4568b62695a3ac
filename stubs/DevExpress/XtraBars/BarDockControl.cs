// Plain stand-in of the third-party bar library: the area a bar manager docks its bars into.
namespace DevExpress.XtraBars
{
    /// <summary>A dock area for bars; a plain control.</summary>
    public class BarDockControl : System.Windows.Forms.Control
    {
    }
}
