// Plain stand-in of the host workbench: the menu item contract.
namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>A menu item or toolbar button; the sender of its commands.</summary>
    public interface IMenuItemResource
    {
        string CommandID { get; }
        bool Checked { set; }
        bool Enabled { set; }
        bool Visible { set; }
    }
}
