// Plain stand-in of the host workbench: the paste side of copy/paste.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>
    /// Pastes copies (with new ids) of the root objects of a data object into the target context,
    /// from the data object's mini project, rendered from the source context when missing.
    /// </summary>
    public class ProjectMerger : IProjectMerger, ICopierContextProvider
    {
        private readonly IContext targetContext;
        private readonly Dictionary<HmiObjectHandle, HmiObjectHandle> parents = new Dictionary<HmiObjectHandle, HmiObjectHandle>();
        private IDataObject dataObject;
        private bool noUndoRecording;

        public ProjectMerger(IContext targetContext, IDataObject dataObject)
        {
            this.targetContext = targetContext;
            this.dataObject = dataObject;
        }

        public IDataObject DataObject
        {
            get { return dataObject; }
            set { dataObject = value; }
        }

        /// <summary>When true, pastes are not journaled by an open transaction.</summary>
        public bool NoUndoRecording
        {
            set { noUndoRecording = value; }
        }

        /// <summary>The source context of the data object's formatter.</summary>
        public IContext SourceContext
        {
            get
            {
                IUtahFormatter formatter = Formatter;
                return formatter == null ? null : formatter.SourceContext;
            }
        }

        private IUtahFormatter Formatter
        {
            get
            {
                if (dataObject == null)
                {
                    return null;
                }
                object data = dataObject.GetData(UtahFormatter.FormatterFormat);
                UtahFormatterSerializer serializer = data as UtahFormatterSerializer;
                return serializer != null ? serializer.Formatter : data as IUtahFormatter;
            }
        }

        /// <summary>Takes the clipboard's data object; true when it carries objects.</summary>
        public bool AttachToClipboard()
        {
            IDataObject clipboard = null;
            try
            {
                clipboard = UtahClipboard.GetDataObject();
            }
            catch (ExternalException)
            {
            }
            if (clipboard == null || !clipboard.GetDataPresent(UtahFormatter.RootObjectsFormat))
            {
                return false;
            }
            dataObject = clipboard;
            return true;
        }

        /// <summary>A copy of the list of root object handles; null when the data object carries none.</summary>
        public IList GetRootObjects()
        {
            ArrayList rootObjects = dataObject == null ? null : dataObject.GetData(UtahFormatter.RootObjectsFormat) as ArrayList;
            return rootObjects == null ? null : new ArrayList(rootObjects);
        }

        /// <summary>A RootObjectInfo per root object (Data = CopyPasteFolderInfo for folders); null when there are none.</summary>
        public IList GetRootObjectInfos()
        {
            IList rootObjects = GetRootObjects();
            if (rootObjects == null)
            {
                return null;
            }
            Dictionary<Guid, XmlElement> elements = GetMiniProject();
            ArrayList infos = new ArrayList();
            foreach (HmiObjectHandle handle in rootObjects)
            {
                RootObjectInfo info = new RootObjectInfo();
                info.Handle = handle;
                XmlElement element;
                if (elements != null && elements.TryGetValue(handle.Id, out element))
                {
                    HmiFolder folder = HmiXml.Read(element, true) as HmiFolder;
                    if (folder != null)
                    {
                        CopyPasteFolderInfo folderInfo = new CopyPasteFolderInfo();
                        folderInfo.FolderType = folder.FolderType;
                        info.Data = folderInfo;
                    }
                }
                infos.Add(info);
            }
            return infos;
        }

        public void RenderMiniProject()
        {
            if (dataObject != null && !dataObject.GetDataPresent(UtahFormatter.MiniProjectFormat))
            {
                string xml = UtahFormatter.Render(SourceContext, GetRootObjects());
                if (xml != null)
                {
                    dataObject.SetData(UtahFormatter.MiniProjectFormat, xml);
                }
            }
        }

        /// <summary>The parent the given root objects are pasted under by PasteObjects(IList).</summary>
        public void SetParent(IList rootObjects, HmiObjectHandle parent)
        {
            foreach (HmiObjectHandle handle in rootObjects)
            {
                parents[handle] = parent;
            }
        }

        public void PasteObjects(IList rootObjects)
        {
            Paste(rootObjects, null);
        }

        public bool PasteObjects(HmiObjectHandle target, object options, IList rootObjects, CanPasteResults canPasteResult)
        {
            return Paste(rootObjects, target) > 0;
        }

        private int Paste(IList rootObjects, HmiObjectHandle? target)
        {
            HmiContext context = HmiContext.From(targetContext);
            Dictionary<Guid, XmlElement> elements = GetMiniProject();
            if (context == null || elements == null || rootObjects == null)
            {
                return 0;
            }
            int pasted = 0;
            IDisposable suspend = noUndoRecording ? HmiJournal.Suspend() : null;
            try
            {
                foreach (HmiObjectHandle handle in rootObjects)
                {
                    XmlElement element;
                    if (!elements.TryGetValue(handle.Id, out element))
                    {
                        continue;
                    }
                    HmiObjectHandle parent = HmiObjectHandle.Empty;
                    if (target.HasValue)
                    {
                        parent = target.Value;
                    }
                    else
                    {
                        parents.TryGetValue(handle, out parent);
                    }
                    context.Add(HmiXml.Read(element, true), parent);
                    pasted++;
                }
            }
            finally
            {
                if (suspend != null)
                {
                    suspend.Dispose();
                }
            }
            return pasted;
        }

        private Dictionary<Guid, XmlElement> GetMiniProject()
        {
            if (dataObject == null)
            {
                return null;
            }
            string xml = dataObject.GetData(UtahFormatter.MiniProjectFormat) as string;
            if (xml == null)
            {
                xml = UtahFormatter.Render(SourceContext, GetRootObjects());
            }
            return xml == null ? null : HmiXml.ReadObjects(xml);
        }
    }
}
