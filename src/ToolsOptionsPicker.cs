/*
 * A service provider that answers only a request for IObjectPickerItems, returning itself. Its
 * picker indexer returns null for every property descriptor, so no picker items are supplied.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Common.Utils;

namespace Siemens.Welrator.Hmi.Utah.Library {
    public class ToolsOptionsPicker : IServiceProvider, IObjectPickerItems {

        //ObjectPickerItems IObjectPickerItems.this[PropertyDescriptor]
        ObjectPickerItems IObjectPickerItems.this[PropertyDescriptor pd] {
            get {
                return null;
            }//get
        }//ObjectPickerItems()

        //Object IServiceProvider.GetService(Type)
        public object GetService(Type serviceType) {
            if (serviceType == typeof(IObjectPickerItems)) {
                return this;
            }
            return null;
        }//IServiceProvider.GetService();
    }

}//Siemens.Welrator.Hmi.Utah.Library
