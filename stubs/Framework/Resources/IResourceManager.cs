// Plain stand-in of the host workbench: the resource manager contract.
using System;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>Creates and hands out the host resources (frames, menus, menu items) of the snap-ins.</summary>
    public interface IResourceManager
    {
        void CreateContextMenuForInstance(Type type, IContextMenuResource menu);
        void CreateResource(IContext context, ISnapIn snapIn);
        IResource CreateResource(string name, ResourceType resourceType, string xmlFile, Type type);
        object GetResource(string name, Type ownerType);
        void ReleaseResource(string id, Type type);
        IContext Context { get; }
    }
}
