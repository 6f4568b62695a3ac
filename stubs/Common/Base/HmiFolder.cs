// Plain stand-in of the host workbench: a folder of an HMI data context.
using System;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>A folder; library categories are folders of type SubCategory.</summary>
    public class HmiFolder : HmiObject, IHmiFolder
    {
        public FolderTypes FolderType
        {
            get
            {
                object value = this["FolderType"];
                return value is int ? (FolderTypes)(int)value : FolderTypes.Standard;
            }
            set { this["FolderType"] = (int)value; }
        }

        /// <summary>The HMI type of the objects the folder holds (null if not set).</summary>
        public object SourceHmiType
        {
            get
            {
                string typeName = this["SourceHmiType"] as string;
                return typeName == null ? null : HmiXml.ResolveType(typeName);
            }
            set
            {
                Type type = value as Type;
                this["SourceHmiType"] = type == null ? null : type.FullName;
            }
        }
    }
}
