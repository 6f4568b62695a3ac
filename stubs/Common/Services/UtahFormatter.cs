// Plain stand-in of the host workbench: the copy side of copy/paste.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>
    /// Puts objects of its source context into its data object: "utah_root_objects" (ArrayList of
    /// HmiObjectHandle) and "utah_formatter" (the formatter); RenderMiniProject adds "utah_mini_project"
    /// (the XML of the root objects' subtrees), which a merger can paste after the originals are gone.
    /// </summary>
    public class UtahFormatter : IUtahFormatter
    {
        public const string RootObjectsFormat = "utah_root_objects";
        public const string FormatterFormat = "utah_formatter";
        public const string MiniProjectFormat = "utah_mini_project";

        private readonly IContext sourceContext;
        private IDataObject dataObject;

        public UtahFormatter(IContext sourceContext)
        {
            this.sourceContext = sourceContext;
        }

        public CopyModes CopyMode { get; set; }

        public IContext SourceContext
        {
            get { return sourceContext; }
        }

        public IDataObject DataObject
        {
            get
            {
                if (dataObject == null)
                {
                    dataObject = new UtahDataObject();
                }
                return dataObject;
            }
        }

        /// <summary>A new empty data object, which becomes this formatter's data object.</summary>
        public IDataObject GetEmptyDataObject()
        {
            dataObject = new UtahDataObject();
            return dataObject;
        }

        /// <summary>Adds an object of the source context (an IHmiObject or its handle).</summary>
        public void AddRootObject(object rootObject)
        {
            ArrayList rootObjects = DataObject.GetData(RootObjectsFormat) as ArrayList;
            if (rootObjects == null)
            {
                rootObjects = new ArrayList();
            }
            IHmiObject hmiObject = rootObject as IHmiObject;
            rootObjects.Add(hmiObject != null ? hmiObject.Handle : (HmiObjectHandle)rootObject);
            DataObject.SetData(RootObjectsFormat, rootObjects);
            DataObject.SetData(FormatterFormat, this);
        }

        public void RenderMiniProject()
        {
            string xml = Render(sourceContext, DataObject.GetData(RootObjectsFormat) as IList);
            if (xml != null)
            {
                DataObject.SetData(MiniProjectFormat, xml);
            }
        }

        public DragDropEffects DoDragDrop(Control control, DragDropEffects allowedEffects)
        {
            return control.DoDragDrop(DataObject, allowedEffects);
        }

        /// <summary>The mini project of the given root objects of a context; null if none is found there.</summary>
        internal static string Render(IContext context, IList rootObjects)
        {
            HmiContext hmiContext = HmiContext.From(context);
            if (hmiContext == null || rootObjects == null)
            {
                return null;
            }
            List<HmiObject> objects = new List<HmiObject>();
            foreach (object handle in rootObjects)
            {
                HmiObject obj = handle is HmiObjectHandle ? hmiContext.GetObject((HmiObjectHandle)handle) : null;
                if (obj != null)
                {
                    objects.Add(obj);
                }
            }
            return objects.Count == 0 ? null : HmiXml.WriteObjects(objects);
        }
    }
}
