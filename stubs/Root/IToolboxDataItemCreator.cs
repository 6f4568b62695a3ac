// Plain stand-in of the host workbench: editor contract for the default settings of toolbox items.
namespace Siemens.Welrator.Hmi.Utah
{
    /// <summary>
    /// Offered by an editor view; edits the default settings (data description) of a toolbox item.
    /// </summary>
    public interface IToolboxDataItemCreator
    {
        bool CanEditProperties(ToolboxDataItem toolboxDataItem);

        void EditProperties(ToolboxDataItem toolboxDataItem);
    }
}
