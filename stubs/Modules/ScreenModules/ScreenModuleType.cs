// Plain stand-in of the host workbench: the editing access to a screen-module type.
using System.Collections;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Framework;

namespace Siemens.Welrator.Hmi.Utah.Modules.ScreenModules
{
    /// <summary>Wraps a screen-module type object.</summary>
    public class ScreenModuleType
    {
        private readonly HmiScreenModuleType hmiType;

        private ScreenModuleType(HmiScreenModuleType hmiType)
        {
            this.hmiType = hmiType;
        }

        /// <summary>The wrapper of a screen-module type object; null for null or a foreign implementation.</summary>
        public static ScreenModuleType FromHmiScreenModuleType(IHmiScreenModuleType hmiScreenModuleType)
        {
            HmiScreenModuleType hmiType = hmiScreenModuleType as HmiScreenModuleType;
            return hmiType == null ? null : new ScreenModuleType(hmiType);
        }

        /// <summary>Asks the workbench to open the type in its editor (command "ScreenModuleType.Edit" with the type object).</summary>
        public void Edit(ICommandRouter commandRouter)
        {
            commandRouter.DispatchCommand(this, new CommandArgs("ScreenModuleType.Edit", hmiType));
        }

        /// <summary>The objects of the type's context whose "ModuleType" is the type's id (the flag is not used by the stand-in).</summary>
        public IList GetInstances(bool flag)
        {
            ArrayList instances = new ArrayList();
            HmiContext context = HmiContext.From(hmiType.Context);
            if (context != null)
            {
                Collect(context.RootFolder, instances);
            }
            return instances;
        }

        private void Collect(HmiObject parent, ArrayList instances)
        {
            foreach (HmiObject child in parent.Children)
            {
                if (child["ModuleType"] is System.Guid && (System.Guid)child["ModuleType"] == hmiType.Id)
                {
                    instances.Add(child);
                }
                Collect(child, instances);
            }
        }
    }
}
