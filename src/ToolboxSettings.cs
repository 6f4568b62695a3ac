/*
 * Holds one integer setting, DummyProperty, backed by a field that starts at 1 and is read and
 * written without checks.
 */
using System.Windows.Forms;
using System.Drawing.Design;

using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Library {
    public class ToolboxSettings  {

        #region Fields

        private int _dummy = 1;

        #endregion

        #region Properties

        public int DummyProperty {
            get { return _dummy; }
            set { _dummy = value; }
        }//DummyProperty

        #endregion

    }//ToolboxSettings
}//Siemens.Welrator.Hmi.Utah.Library
