// Plain stand-in of the host workbench: a resource created by the resource manager.
namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>A host resource that can be released.</summary>
    public interface IResource
    {
        void Release();
        string ID { get; }
    }

    /// <summary>Kinds of resources CreateResource makes.</summary>
    public enum ResourceType
    {
        Frame
    }
}
