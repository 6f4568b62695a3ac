/*
 * Wraps a toolbox data item for a tree node and remembers whether it was preconfigured when
 * wrapped. The constructor clones the item's data description if it is a UtahDataObject and the
 * item is predefined. ResetDescription later puts that clone back, or resets the item's
 * description when none was captured. IsPreconfigured reads the item's current state, while
 * WasPreconfigured reports the state at construction.
 */
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;

using Siemens.Welrator.Hmi.Utah.Common.Services;

namespace Siemens.Welrator.Hmi.Utah.Library {
    internal class ToolboxTreeNodeData {

        private ToolboxDataItem _toolboxDataItem;
        private UtahDataObject _utahDataObject;
        private bool _resetPreconfiguration = false;
        private bool _wasPreconfigured = false;

        public ToolboxDataItem ToolboxDataItem {
            get {
                return _toolboxDataItem;
            }
        }

        public bool ResetPreconfiguration {
            get {
                return _resetPreconfiguration;
            }//get
            set {
                _resetPreconfiguration = value;
            }//set
        }

        public bool WasPreconfigured {
            get {
                return _wasPreconfigured;
            }
        }

        public bool IsPreconfigured {
            get {
                return _toolboxDataItem != null && _toolboxDataItem.IsPredefined;
            }
        }//IsPreconfigured

        public void ResetDescription() {
            if (_wasPreconfigured) {
                // A new clone is assigned each time, so the kept copy is not handed to the item
                // and can be restored again.
                _toolboxDataItem.DataDescription = _utahDataObject.Clone() as UtahDataObject;
            } else {
                _toolboxDataItem.ResetDataDescription();
            }//if
        }//ResetDescription();


        public  ToolboxTreeNodeData(ToolboxDataItem toolboxDataItem) {
            _toolboxDataItem = toolboxDataItem;
            // The item is dereferenced here, so it must not be null.
            UtahDataObject uDataObject = _toolboxDataItem.DataDescription as UtahDataObject;
            if (uDataObject != null && this.IsPreconfigured) {
                // save preconfigured description to reset true
                _utahDataObject = uDataObject.Clone() as UtahDataObject;
                _wasPreconfigured = true;
            }//if
        }//Construtor();

    }//class ToolboxTreeNodeData
}//namespace Siemens.Welrator.Hmi.Utah.Library
