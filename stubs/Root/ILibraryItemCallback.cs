// Plain stand-in of the host workbench: contract of snap-ins that adjust new library items.
namespace Siemens.Welrator.Hmi.Utah
{
    /// <summary>
    /// Lets the snap-in responsible for pasted objects adjust the new library item.
    /// </summary>
    public interface ILibraryItemCallback
    {
        void CustomizeLibraryItem(ToolboxDataItem toolboxDataItem);
    }
}
