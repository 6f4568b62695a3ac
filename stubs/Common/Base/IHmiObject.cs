// Plain stand-in of the host workbench: the interfaces of the HMI object model.
using System;
using System.Drawing;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>An object of an HMI data context.</summary>
    public interface IHmiObject
    {
        void Delete();

        void Move(HmiObjectHandle newParent);

        IContext Context { get; }

        HmiObjectHandle Handle { get; }

        string Name { get; }
    }

    /// <summary>A folder of an HMI data context.</summary>
    public interface IHmiFolder : IHmiObject
    {
        FolderTypes FolderType { get; }

        HmiObjectHandle Parent { get; }

        object SourceHmiType { get; }
    }

    /// <summary>What a folder holds.</summary>
    public enum FolderTypes
    {
        Standard,
        SubCategory,
        Device
    }

    /// <summary>An item of a library.</summary>
    public interface ILibraryItem
    {
        IContext Context { get; }

        Guid Id { get; }
    }

    /// <summary>The project object linking a library file into the project.</summary>
    public interface ILibraryLink
    {
        IContext LibraryContext { get; }

        string Name { get; }

        string PathName { get; }

        IHmiFolder RootLibraryFolder { get; }
    }

    /// <summary>Whether an object has been deleted.</summary>
    public interface IHmiObjectState
    {
        bool Deleted { get; }
    }

    /// <summary>Display texts of an object.</summary>
    public interface IHmiObjectResources
    {
        string GetDisplayName();
    }

    /// <summary>The managers of an HMI data context, one per HMI type.</summary>
    public interface IManagerHost
    {
        IHmiObjects this[object hmiType] { get; }
    }

    /// <summary>The objects of one HMI type.</summary>
    public interface IHmiObjects
    {
        IHmiObject GetHmiObject(string path);

        object HmiType { get; }
    }

    /// <summary>Icons and names of an HMI type.</summary>
    public interface IHmiObjectManagerResources
    {
        Icon GetFolderIcon(bool open);

        Icon GetInstanceIcon();

        string HmiTypeName { get; }

        string HmiTypeNamePlural { get; }
    }

    /// <summary>The events of the objects of one HMI type.</summary>
    public interface IHmiObjectManagerEvents
    {
        event ObjectChangedEventHandler ObjectChangedEvent;

        event HmiObjectEventHandler ObjectCreatedEvent;

        event HmiObjectEventHandler ObjectDeletedEvent;

        event HmiObjectEventHandler ObjectLoadedEvent;
    }

    /// <summary>Change notification of a single object (the project).</summary>
    public interface IHmiObjectEvents
    {
        event ObjectChangedEventHandler ObjectChangedEvent;
    }
}
