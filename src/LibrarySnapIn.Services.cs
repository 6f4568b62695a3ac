using System;
using System.ComponentModel.Design;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Framework;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Creation of the snap-in's services and the current edit view.
    /// </summary>
    public partial class LibrarySnapIn
    {
        #region Services

        /// <summary>
        /// Creates the toolbox and library services and adds them to the context before DoAttach.
        /// </summary>
        protected override void DoInitialize()
        {
            IServiceContainer container = (IServiceContainer)Context;
            container.RemoveService(typeof(System.Drawing.Design.IToolboxService));
            container.AddService(typeof(System.Drawing.Design.IToolboxService), new ToolboxService(Context));
            container.RemoveService(typeof(ILibraryService));
            container.AddService(typeof(ILibraryService), new LibraryService(Context));
        }
        #endregion

        #region Edit view

        /// <summary>
        /// The editor view the toolbox works for; setting it refreshes the item states.
        /// </summary>
        private IView EditView
        {
            set
            {
                // the toolbox frames themselves are no edit views
                ToolboxContainer container = value as ToolboxContainer;
                if (container != null && frames != null && frames.ContainsValue(container))
                {
                    return;
                }
                if (value == currentEditView)
                {
                    return;
                }
                currentEditView = value;
                _currentToolboxUser = null;
                RefreshToolboxState(null, true);
            }
        }
        #endregion
    }
}
