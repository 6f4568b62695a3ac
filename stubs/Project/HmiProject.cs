// Plain stand-in of the host workbench: the project object of the main context.
using System;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Project
{
    /// <summary>The project of a context (opened with HmiContext.OpenProject).</summary>
    public class HmiProject : IHmiProject, IHmiObjectEvents
    {
        private readonly HmiContext context;
        private Guid startFolder;
        private bool regulated;

        internal HmiProject(HmiContext context)
        {
            this.context = context;
        }

        public event ObjectChangedEventHandler ObjectChangedEvent;

        public Guid GuidofStartFolder
        {
            get { return startFolder; }
        }

        /// <summary>The folder manager of the project context.</summary>
        public object Manager
        {
            get { return context[TypeResolver.Folder]; }
        }

        public IContext ProjectContext
        {
            get { return context; }
        }

        /// <summary>A project setting; a change is announced with PropertyName "Regulated".</summary>
        public bool Regulated
        {
            get { return regulated; }
            set
            {
                regulated = value;
                if (ObjectChangedEvent != null)
                {
                    ObjectChangedEvent(this, new ObjectChangedEventArgs(this, "Regulated"));
                }
            }
        }

        internal void Open(Guid startFolder)
        {
            this.startFolder = startFolder;
        }

        internal void Close()
        {
            startFolder = Guid.Empty;
        }
    }
}
