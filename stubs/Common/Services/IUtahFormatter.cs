// Plain stand-in of the host workbench: the copy side of copy/paste.
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>Puts objects of a source context into a data object.</summary>
    public interface IUtahFormatter
    {
        void AddRootObject(object rootObject);

        DragDropEffects DoDragDrop(Control control, DragDropEffects allowedEffects);

        IDataObject GetEmptyDataObject();

        void RenderMiniProject();

        IDataObject DataObject { get; }

        IContext SourceContext { get; }

        CopyModes CopyMode { set; }
    }

    /// <summary>How objects are copied.</summary>
    public enum CopyModes
    {
        FullClone
    }

    /// <summary>Wraps a formatter stored in a data object.</summary>
    public class UtahFormatterSerializer
    {
        private readonly IUtahFormatter formatter;

        public UtahFormatterSerializer(IUtahFormatter formatter)
        {
            this.formatter = formatter;
        }

        public IUtahFormatter Formatter
        {
            get { return formatter; }
        }
    }
}
