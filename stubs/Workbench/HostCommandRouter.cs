// Plain stand-in of the host workbench: routes menu, context-menu and toolbar commands.
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Framework;

namespace Siemens.Welrator.Hmi.Utah.Workbench
{
    /// <summary>
    /// A command goes to its target snap-in if it names one; otherwise to the ICommandTarget of the view that owns
    /// the origin control (the focused control for DispatchCommand, else the editor view), then to every snap-in's DoCommand.
    /// </summary>
    public class HostCommandRouter : ICommandRouter
    {
        private readonly WorkbenchForm workbench;

        public HostCommandRouter(WorkbenchForm workbench)
        {
            this.workbench = workbench;
        }

        public bool DispatchCommand(object sender, CommandArgs commandArgs)
        {
            return DispatchCommandFrom(FocusedControl(), sender, commandArgs);
        }

        public bool DispatchCommandFrom(Control origin, object sender, CommandArgs commandArgs)
        {
            if (commandArgs.TargetSnapIn != null)
            {
                SnapInBase target = workbench.SnapInHost[commandArgs.TargetSnapIn] as SnapInBase;
                return target != null && target.ExecuteCommand(sender, commandArgs);
            }

            IView view = FindView(origin);
            if (view == null)
            {
                view = workbench.Editor;
            }
            ICommandTarget commandTarget = view as ICommandTarget;
            if (commandTarget == null && view.ServiceProvider != null)
            {
                commandTarget = view.ServiceProvider.GetService(typeof(ICommandTarget)) as ICommandTarget;
            }
            if (commandTarget != null && commandTarget.OnCommand(sender, commandArgs))
            {
                return true;
            }

            foreach (ISnapIn snapIn in workbench.SnapInHost.SnapIns)
            {
                SnapInBase snapInBase = snapIn as SnapInBase;
                if (snapInBase != null && snapInBase.ExecuteCommand(sender, commandArgs))
                {
                    return true;
                }
            }
            return false;
        }

        private Control FocusedControl()
        {
            Control control = workbench;
            ContainerControl container = control as ContainerControl;
            while (container != null && container.ActiveControl != null)
            {
                control = container.ActiveControl;
                container = control as ContainerControl;
            }
            return control;
        }

        private static IView FindView(Control control)
        {
            while (control != null && !(control is IView))
            {
                control = control.Parent;
            }
            return control as IView;
        }
    }
}
