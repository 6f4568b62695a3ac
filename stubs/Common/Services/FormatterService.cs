// Plain stand-in of the host workbench: the copy/paste service.
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>Hands out UtahFormatter and ProjectMerger objects.</summary>
    public class FormatterService : IFormatterService
    {
        public IUtahFormatter GetFormatter(IContext context)
        {
            return new UtahFormatter(context);
        }

        public IProjectMerger GetProjectMerger(IContext context)
        {
            return new ProjectMerger(context, null);
        }

        public IProjectMerger GetProjectMerger(IContext context, IDataObject dataObject)
        {
            return new ProjectMerger(context, dataObject);
        }

        /// <summary>True when the data object carries objects of a context.</summary>
        public bool IsDataObjectSupported(IDataObject dataObject, IContext context)
        {
            return dataObject != null && dataObject.GetDataPresent(UtahFormatter.RootObjectsFormat);
        }
    }
}
