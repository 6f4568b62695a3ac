// Plain stand-in of the third-party bar library: the enums of its bar items and dock areas.
namespace DevExpress.XtraBars
{
    /// <summary>How a bar button behaves when clicked.</summary>
    public enum BarButtonStyle
    {
        Default,
        Check
    }

    /// <summary>How a bar item is painted.</summary>
    public enum BarItemPaintStyle
    {
        Standard
    }

    /// <summary>Where a bar may be docked.</summary>
    public enum BarCanDockStyle
    {
        Top
    }
}
