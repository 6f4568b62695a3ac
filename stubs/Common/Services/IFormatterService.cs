// Plain stand-in of the host workbench: the copy/paste service.
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>Hands out formatters (copy side) and mergers (paste side) for a context.</summary>
    public interface IFormatterService
    {
        IUtahFormatter GetFormatter(IContext context);

        IProjectMerger GetProjectMerger(IContext context);

        IProjectMerger GetProjectMerger(IContext context, IDataObject dataObject);

        bool IsDataObjectSupported(IDataObject dataObject, IContext context);
    }
}
