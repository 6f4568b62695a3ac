// Plain stand-in of the host workbench: shortcuts to the managers and services of a context.
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Modules.ScreenModules;

namespace Siemens.Welrator.Hmi.Utah.Common.Utils
{
    /// <summary>Shortcuts to the managers and services of a context.</summary>
    public class HmiSimplifier
    {
        private readonly IContext context;

        public HmiSimplifier(IContext context)
        {
            this.context = context;
        }

        /// <summary>The context of the open project (HmiContext.MainProjectContext, set by the host).</summary>
        public static IContext GetMainProjectContext()
        {
            return HmiContext.MainProjectContext;
        }

        public ManagerAccess Managers
        {
            get { return new ManagerAccess(this); }
        }

        public ServiceAccess Services
        {
            get { return new ServiceAccess(this); }
        }

        /// <summary>The manager of an HMI type in the context; null if there is none.</summary>
        public IHmiObjects GetManagerForHmiObject(object hmiType)
        {
            IManagerHost managerHost = GetService(typeof(IManagerHost)) as IManagerHost;
            return managerHost == null || hmiType == null ? null : managerHost[hmiType];
        }

        private object GetService(System.Type serviceType)
        {
            return context == null ? null : context.GetService(serviceType);
        }

        /// <summary>Managers of well-known types.</summary>
        public class ManagerAccess
        {
            private readonly HmiSimplifier owner;

            internal ManagerAccess(HmiSimplifier owner)
            {
                this.owner = owner;
            }

            public object ScreenModuleTypeManager
            {
                get { return owner.GetManagerForHmiObject(typeof(HmiScreenModuleType)); }
            }
        }

        /// <summary>Well-known services.</summary>
        public class ServiceAccess
        {
            private readonly HmiSimplifier owner;

            internal ServiceAccess(HmiSimplifier owner)
            {
                this.owner = owner;
            }

            public IEventManager EventManager
            {
                get { return owner.GetService(typeof(IEventManager)) as IEventManager; }
            }
        }
    }
}
