/*
 * Defines the kinds of toolbox service events and the argument object that pairs each kind with
 * the pane it concerns, along with the matching handler delegate.
 */
using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region ToolboxServiceEvents

    /// <summary>
    /// Kinds of toolbox service events.
    /// </summary>
    public enum ToolboxServiceEvents
    {
        ActiveItemChanged,
        ActivePaneChanged,
        ItemResolveData,
        PaneItemsChanged,
        ItemRemove,
        ItemInsert,
        ItemsCleared
    }
    #endregion

    #region ToolboxServiceEventArgs

    /// <summary>
    /// Arguments of a toolbox service event.
    /// </summary>
    public class ToolboxServiceEventArgs : EventArgs
    {
        /// <summary>
        /// Public fields rather than properties: the constructor sets them, but any handler can
        /// overwrite them afterwards.
        /// </summary>
        public ToolboxServiceEvents action;
        public Pane pane;

        public ToolboxServiceEventArgs(ToolboxServiceEvents action, Pane pane)
        {
            this.action = action;
            this.pane = pane;
        }
    }
    #endregion

    /// <summary>
    /// Handlers receive the raising object as sender and read the kind and pane from e.
    /// </summary>
    public delegate void ToolboxServiceEventHandler(object sender, ToolboxServiceEventArgs e);
}
