// Plain stand-in of the host workbench: an item of a library data context.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>A library item: typed views on the property bag, saved with the library.</summary>
    public class HmiLibraryItem : HmiObject, ILibraryItem
    {
        public string Creator
        {
            get { return this["Creator"] as string; }
            set { this["Creator"] = value; }
        }

        public DateTime DateOfCreation
        {
            get { return GetDate("DateOfCreation"); }
            set { this["DateOfCreation"] = value; }
        }

        public DateTime DateOfLastChange
        {
            get { return GetDate("DateOfLastChange"); }
            set { this["DateOfLastChange"] = value; }
        }

        public string Comment
        {
            get { return this["Comment"] as string; }
            set { this["Comment"] = value; }
        }

        public string ItemType
        {
            get { return this["ItemType"] as string; }
            set { this["ItemType"] = value; }
        }

        public Image SmallImage
        {
            get { return this["SmallImage"] as Image; }
            set { this["SmallImage"] = value; }
        }

        public Image LargeImage
        {
            get { return this["LargeImage"] as Image; }
            set { this["LargeImage"] = value; }
        }

        /// <summary>The payload, e.g. the data object of a toolbox item.</summary>
        public IDataObject Data
        {
            get { return this["Data"] as IDataObject; }
            set { this["Data"] = value; }
        }

        private DateTime GetDate(string property)
        {
            object value = this[property];
            return value is DateTime ? (DateTime)value : DateTime.MinValue;
        }
    }
}
