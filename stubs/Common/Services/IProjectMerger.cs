// Plain stand-in of the host workbench: the paste side of copy/paste.
using System.Collections;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>Pastes the objects of a data object into a target context.</summary>
    public interface IProjectMerger
    {
        bool AttachToClipboard();

        IList GetRootObjectInfos();

        IList GetRootObjects();

        bool PasteObjects(HmiObjectHandle target, object options, IList rootObjects, CanPasteResults canPasteResult);

        void PasteObjects(IList rootObjects);

        void RenderMiniProject();

        void SetParent(IList rootObjects, HmiObjectHandle parent);

        IDataObject DataObject { get; set; }

        bool NoUndoRecording { set; }
    }

    /// <summary>The result of a paste check.</summary>
    public enum CanPasteResults
    {
        ValidForMove
    }

    /// <summary>The context the pasted objects come from.</summary>
    public interface ICopierContextProvider
    {
        IContext SourceContext { get; }
    }

    /// <summary>A root object of a data object.</summary>
    public class RootObjectInfo
    {
        public object Data;
        public HmiObjectHandle Handle;
    }

    /// <summary>Describes a folder among the root objects.</summary>
    public class CopyPasteFolderInfo
    {
        public FolderTypes FolderType;
    }
}
