// Plain stand-in of the host workbench: the base class of every snap-in and its life cycle.
using System;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Framework.Resources;

namespace Siemens.Welrator.Hmi.Utah.Framework
{
    /// <summary>
    /// Base of a snap-in. The host calls the public entry points; snap-ins override the Do… hooks.
    /// </summary>
    public abstract class SnapInBase : ISnapIn
    {
        private IContext context;

        public IContext Context
        {
            get { return context; }
        }

        protected IEventManager EventManager
        {
            get { return context.GetService(typeof(IEventManager)) as IEventManager; }
        }

        protected IResourceManager ResourceManager
        {
            get { return context.GetService(typeof(IResourceManager)) as IResourceManager; }
        }

        protected ISnapInHost SnapInHost
        {
            get { return context.GetService(typeof(ISnapInHost)) as ISnapInHost; }
        }

        #region Host entry points

        /// <summary>
        /// Attaches the snap-in to a context: DoInitialize, DoAttach, DoSetTypeResponsibility,
        /// DoCreateResources, DoRegisterEvents. Returns the result of DoAttach.
        /// </summary>
        public bool Attach(IContext context)
        {
            this.context = context;
            DoInitialize();
            bool attached = DoAttach();
            DoSetTypeResponsibility();
            DoCreateResources();
            DoRegisterEvents();
            return attached;
        }

        public PreDetachResult PreDetach(bool canCloseQuery)
        {
            return DoPreDetach(canCloseQuery);
        }

        public void Detach()
        {
            DoDetach();
        }

        public bool ExecuteCommand(object sender, CommandArgs commandArgs)
        {
            return DoCommand(sender, commandArgs);
        }

        #endregion

        #region Hooks

        /// <summary>Called after the context is set and before DoAttach.</summary>
        protected virtual void DoInitialize()
        {
        }

        protected virtual bool DoAttach()
        {
            return true;
        }

        protected virtual void DoSetTypeResponsibility()
        {
        }

        protected virtual void DoCreateResources()
        {
        }

        protected virtual void DoRegisterEvents()
        {
        }

        protected virtual bool DoCommand(object sender, CommandArgs commandArgs)
        {
            return false;
        }

        protected virtual PreDetachResult DoPreDetach(bool canCloseQuery)
        {
            return PreDetachResult.OK;
        }

        protected virtual void DoDetach()
        {
        }

        public virtual bool IsVisible(Type hmiType, VisibleCases requestedCase)
        {
            return false;
        }

        #endregion
    }
}
