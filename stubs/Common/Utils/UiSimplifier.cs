// Plain stand-in of the host workbench: shortcuts to the user interface of a context.
using System;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Framework;

namespace Siemens.Welrator.Hmi.Utah.Common.Utils
{
    /// <summary>Shortcuts to the active view and to the snap-ins of a context.</summary>
    public class UiSimplifier
    {
        private readonly IContext context;

        public UiSimplifier(IContext context)
        {
            this.context = context;
        }

        /// <summary>The active editor view (from IGlobalSelectionService).</summary>
        public IView ActiveView
        {
            get
            {
                IGlobalSelectionService selection = context == null ? null : context.GetService(typeof(IGlobalSelectionService)) as IGlobalSelectionService;
                return selection == null ? null : selection.ActiveView;
            }
        }

        /// <summary>The view of the active frame: the active editor view.</summary>
        public IView ActiveFrame
        {
            get { return ActiveView; }
        }

        /// <summary>The snap-in responsible for an HMI type.</summary>
        public ISnapIn GetSnapInForHmiObject(object hmiType)
        {
            ISnapInHost host = context == null ? null : context.GetService(typeof(ISnapInHost)) as ISnapInHost;
            Type type = hmiType as Type;
            return host == null || type == null ? null : host[type] as ISnapIn;
        }
    }
}
