using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region AxToolboxDataItem

    /// <summary>
    /// Toolbox item of one ActiveX control, identified by its CLSID.
    /// </summary>
    public class AxToolboxDataItem : ToolboxDataItem
    {
        private Guid _guid;
        private string _name;

        public AxToolboxDataItem() : base("ActiveX")
        {
        }

        /// <summary>
        /// CLSID of the control.
        /// </summary>
        public Guid GUID
        {
            get { return _guid; }
            set { _guid = value; }
        }

        /// <summary>
        /// ProgID or display name of the control.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
    #endregion
}
