/*
 * Exercises the library toolbox through a TestWorkbench that hosts the snap-in, its screen editor
 * and its toolbox panes. Each test builds a fresh workbench, drives it with simulated mouse, key,
 * command and workbench events, and checks item selection, item states, pane placement, drag data,
 * preconfiguration and culture updates. Several tests close and start the same workbench again to
 * show that a setting survives a restart. The private helpers at the end find item controls and
 * states by display name, and simulate clicks and key presses by raising the protected handlers
 * directly, so no real input or focus is needed.
 */
using System;
using System.Drawing;
using System.Linq;
using IToolboxService = System.Drawing.Design.IToolboxService;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah;
using Siemens.Welrator.Hmi.Utah.Device;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Common.Services;
using Siemens.Welrator.Hmi.Utah.Library;
using Siemens.Welrator.Hmi.Utah.Workbench;
using Xunit;
using static Library.Tests.TestWorkbench;

namespace Library.Tests
{
    public class ToolboxItemTests
    {
        [Fact]
        public void ClickSelectsAndTheEditorInsertsPointerDropsStampingKeepsKeysMove()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                test.Expand("Simple Objects");
                IToolboxService toolbox = test.SnapIn.ToolboxService;
                PaneItemCtrl line = FindItem(test, "Simple Objects", "Line");
                // A single click makes the line the toolbox's selected item; the same object is
                // expected, not an equal copy.
                Click(line);
                Assert.Same(line.Item.ToolboxDataItem, toolbox.GetSelectedToolboxItem());

                // Without stamping, one insertion uses up the selection, so the selected item is
                // null afterwards.
                Assert.True(test.Workbench.Editor.InsertSelectedItem(new Point(10, 10)));
                Assert.Equal("Line", test.Workbench.Editor.Objects[0]);
                Assert.Null(toolbox.GetSelectedToolboxItem());

                ToolStripButton stamping = ToolbarButton(test, "ID_Stamping");
                // The tooltip is checked after a mouse move raised on the owning tool strip, two
                // pixels inside the button's bounds.
                Raise(stamping.Owner, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, stamping.Bounds.X + 2, stamping.Bounds.Y + 2, 0));
                Assert.Equal("Stamping", stamping.ToolTipText);
                stamping.PerformClick();
                Assert.True(test.SnapIn.ToolboxService.Stamping);
                // With stamping on, the selection stays after each insertion: one object from
                // before plus two here gives the expected count of 3.
                Click(line);
                test.Workbench.Editor.InsertSelectedItem(new Point(10, 60));
                test.Workbench.Editor.InsertSelectedItem(new Point(10, 110));
                Assert.Equal(3, test.Workbench.Editor.Objects.Count);
                Assert.Same(line.Item.ToolboxDataItem, toolbox.GetSelectedToolboxItem());

                // The pointer button clears the selection; a second click on the stamping button
                // then switches stamping off.
                ToolbarButton(test, "ID_Pointer").PerformClick();
                Assert.Null(toolbox.GetSelectedToolboxItem());
                stamping.PerformClick();
                Assert.False(test.SnapIn.ToolboxService.Stamping);
                test.Expand(ToolboxConstants.ImageFileBrowserPaneName);
                // The button is looked up again after the image file browser pane is expanded, and
                // its tooltip is checked on that lookup.
                stamping = ToolbarButton(test, "ID_Stamping");
                Raise(stamping.Owner, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, stamping.Bounds.X + 2, stamping.Bounds.Y + 2, 0));
                Assert.Equal("Stamping", stamping.ToolTipText);
                test.Expand("Simple Objects");

                Pane pane = test.SnapIn.ToolboxService.GetPane("Simple Objects", false);
                Click(line);
                Key(line, Keys.Down);
                Assert.Equal(1, pane.SelectedIndexOfVisible);
                // The Up key is sent to the parent panel rather than the item control, and the
                // selection still moves back to index 0.
                Key(line.Parent, Keys.Up);
                Assert.Equal(0, pane.SelectedIndexOfVisible);
                Key(line, Keys.End);
                // End selects the last visible index, which is the item count minus one, e.g. 5
                // for six items.
                Assert.Equal(pane.GetItemCount(CountArgs.AllItems) - 1, pane.SelectedIndexOfVisible);
                Key(line, Keys.Home);
                Assert.Equal(0, pane.SelectedIndexOfVisible);
                Key(line, Keys.Escape);
                Assert.Null(toolbox.GetSelectedToolboxItem());
                // Key masks out the modifier bits for the message, but OnKeyUp still receives
                // Control+A.
                Key(line, Keys.Control | Keys.A);
                foreach (PaneItem item in pane.Items)
                {
                    Assert.True(item.Selected);
                }
            }
        }

        [Fact]
        public void RightOnTheLastLargeIconOfAPartlyFilledRowKeepsTheSelection()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                test.Expand("Simple Objects");
                // Large icons lay the items out in rows, which gives the Right and Left keys
                // something to move across.
                Assert.True(test.Command("LibCMD.ToggleBigIcons"));
                Pane pane = test.SnapIn.ToolboxService.GetPane("Simple Objects", false);
                int last = pane.GetItemCount(CountArgs.AllItems) - 1;
                PaneItemCtrl switchCtrl = FindItem(test, "Simple Objects", "Switch");
                Assert.Same(pane.Items[last], switchCtrl.Item);
                // the last row has room for one more icon
                Assert.True(switchCtrl.Right + switchCtrl.Width <= switchCtrl.Parent.ClientSize.Width);

                Click(switchCtrl);
                // Right on the last item has no item to move to, so the index stays at last; Left
                // then moves to last minus one.
                Key(switchCtrl, Keys.Right);
                Assert.Equal(last, pane.SelectedIndexOfVisible);
                Key(switchCtrl, Keys.Left);
                Assert.Equal(last - 1, pane.SelectedIndexOfVisible);
            }
        }

        [Fact]
        public void StatesFollowTheEditorViewAndTheDeviceType()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                ToolboxService service = test.SnapIn.ToolboxService;
                // Before any device change the editor is the current view, so only the simple
                // objects are enabled and the report pane is hidden.
                Assert.Same(test.Workbench.Editor, test.SnapIn.CurrentEditView);
                Assert.Equal(ToolboxItemState.Enabled, State(service, "Simple Objects", "Line"));
                Assert.Equal(ToolboxItemState.Disabled, State(service, "Report Objects", "Alarm report"));
                Assert.False(service.GetPane("Report Objects", false).Visible);
                Assert.True(service.GetPane("Simple Objects", false).Visible);
                Assert.Equal("Simple Objects", ((IToolboxService)service).SelectedCategory);

                // After a device type change there is no current view: Line becomes disabled and
                // the report pane is shown.
                test.Workbench.EventManager.Fire("DeviceTypeChanged", test.Workbench, new DeviceTypeChangeEventArgs());
                Assert.Null(test.SnapIn.CurrentEditView);
                Assert.Equal(ToolboxItemState.Disabled, State(service, "Simple Objects", "Line"));
                Assert.True(service.GetPane("Report Objects", false).Visible);

                // Selecting the editor again restores the first state, with Line enabled and the
                // report pane hidden.
                test.Workbench.EventManager.Fire("ViewSelectedEvent", test.Workbench, new ViewSelectedEventArgs(test.Workbench.Editor));
                Assert.Equal(ToolboxItemState.Enabled, State(service, "Simple Objects", "Line"));
                Assert.False(service.GetPane("Report Objects", false).Visible);
            }
        }

        [Fact]
        public void LibraryPaneMovesBetweenTheFramesAndStaysThereAfterARestart()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                // The library starts inside the toolbox, not in its own frame.
                Assert.False(test.SnapIn.IsFrameVisible("LibraryFrame"));
                test.Expand("Library");
                Assert.True(test.Command("LibCMD.LibraryInToolbox"));
                // Pending window messages are pumped so the move into the separate frame is
                // applied before it is checked.
                Application.DoEvents();
                Assert.True(test.SnapIn.IsFrameVisible("LibraryFrame"));
                Assert.Null(((IPaneContainerManager)test.Toolbox).GetContentControl("Library"));

                Assert.True(test.Close());
                // After a restart the library is still in its frame and still absent from the
                // toolbox panes.
                test.Start();
                Assert.True(test.SnapIn.IsFrameVisible("LibraryFrame"));
                Assert.Null(((IPaneContainerManager)test.Toolbox).GetContentControl("Library"));
            }
        }

        [Fact]
        public void DraggedItemFillsTheDataAndTheEditorCreatesItsObject()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                test.Expand("Simple Objects");
                PaneItem line = FindItem(test, "Simple Objects", "Line").Item;
                // The dragged item is created from the pane item's data and is not predefined.
                ToolboxDataItem dragged = ToolboxService.CreateToolboxDataItem(line.ToolboxDataItem);
                Assert.False(dragged.IsPredefined);
                UtahDataObject data = new UtahDataObject();
                // Only the item and its display name are given; the data object then carries
                // "Line" under the component_types format.
                DataObjectHelpers.Fill(data, null, null, dragged, line.DisplayName, null, null, true, false);
                Assert.Equal("Line", data.GetData("component_types"));

                ScreenEditor editor = test.Workbench.Editor;
                // The drop point is given in screen coordinates, converted from the editor point
                // (20, 20).
                Point point = editor.PointToScreen(new Point(20, 20));
                Raise(editor, "OnDragDrop", new DragEventArgs(data, 0, point.X, point.Y, DragDropEffects.All, DragDropEffects.Copy));
                Assert.Equal(new[] { "Line" }, editor.Objects);
                // Creating the object from the drop leaves the original item not predefined.
                Assert.False(line.ToolboxDataItem.IsPredefined);
            }
        }

        [Fact]
        public void PreconfigurationEditMarksTheItemResetRestoresBothKeptAfterARestart()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                test.Expand("Simple Objects");
                PaneItemCtrl line = FindItem(test, "Simple Objects", "Line");
                Click(line);
                // The command opens a dialog; the handler sets the label in the property grid and
                // accepts the dialog.
                Dialogs(() => Assert.True(test.Command("LibCMD.PreconfigurationEdit")), form =>
                {
                    ((ScreenEditor.ItemDefaults)Descendants(form).OfType<PropertyGrid>().First().SelectedObject).Label = "Thick line";
                    ((Button)form.AcceptButton).PerformClick();
                });
                // An edited item shows a trailing " *" after its name.
                Assert.Equal("Line *", line.DisplayName);
                Click(line);
                test.Workbench.Editor.InsertSelectedItem(new Point(10, 10));
                // The inserted object takes the edited label, not the item name.
                Assert.Equal("Thick line", test.Workbench.Editor.Objects[0]);

                Assert.True(test.Close());
                test.Start();
                test.Expand("Simple Objects");
                line = FindItem(test, "Simple Objects", "Line");
                // After a restart the item is still predefined; reset then removes the marker from
                // its name.
                Assert.True(line.Item.ToolboxDataItem.IsPredefined);
                Click(line);
                Assert.True(test.Command("LibCMD.PreconfigurationReset"));
                Assert.Equal("Line", line.DisplayName);

                Assert.True(test.Close());
                test.Start();
                // The reset also survives a restart: the item read straight from the pane is no
                // longer predefined.
                Assert.False(test.SnapIn.ToolboxService.GetPane("Simple Objects", false).Items
                    .Cast<PaneItem>().First(i => i.DisplayName == "Line").ToolboxDataItem.IsPredefined);
            }
        }

        [Fact]
        public void OptionsDialogListsAndEditsItemsCancelRestoresThem()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                test.Expand("Simple Objects");
                PaneItem line = FindItem(test, "Simple Objects", "Line").Item;
                string listed = null;
                string afterEdit = null;
                // Two dialog handlers run in order: the first gets the options form, the second
                // the edit dialog it opens.
                Dialogs(() => ToolbarButton(test, "ID_Config").PerformClick(), form =>
                {
                    System.Windows.Forms.TreeView tree = Descendants((CfgForm)form).OfType<System.Windows.Forms.TreeView>().First();
                    TreeNode pane = tree.Nodes.Cast<TreeNode>().First(n => n.Text == "Simple Objects");
                    listed = string.Join(",", pane.Nodes.Cast<TreeNode>().Select(n => n.Text));
                    tree.SelectedNode = pane.Nodes.Cast<TreeNode>().First(n => n.Text == "Line");
                    // the edit dialog is the next step; the options dialog is read and cancelled once it is closed
                    form.BeginInvoke((MethodInvoker)delegate
                    {
                        Find<Button>(form, "buttonEdit").PerformClick();
                        // Records the node colour and the predefined flag as one string, as
                        // Color.ToString formats it, e.g. "Color [LightGray] True".
                        afterEdit = tree.SelectedNode.BackColor + " " + line.ToolboxDataItem.IsPredefined;
                        // Cancel discards the edit, so after the dialog the item is no longer
                        // predefined.
                        Find<Button>(form, "buttonCancel").PerformClick();
                    });
                }, form =>
                {
                    ((ScreenEditor.ItemDefaults)Descendants(form).OfType<PropertyGrid>().First().SelectedObject).Label = "Thick line";
                    ((Button)form.AcceptButton).PerformClick();
                });
                Assert.Contains("Line", listed.Split(','));
                // During the options dialog an edited node is light gray and the item already
                // predefined.
                Assert.Equal("Color [LightGray] True", afterEdit);
                Assert.False(line.ToolboxDataItem.IsPredefined);
            }
        }

        [Fact]
        public void WithTheFallbackSettingUnknownItemsGoToTheSnapInNamedOnThem()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                RuntimeSnapIn runtime = new RuntimeSnapIn();
                // The extra snap-in is attached before any device or view event, so it is there to
                // be asked about item states.
                test.Workbench.AttachSnapIn(runtime);
                ToolboxService service = test.SnapIn.ToolboxService;
                test.Workbench.EventManager.Fire("DeviceTypeChanged", test.Workbench, new DeviceTypeChangeEventArgs());
                // With no current view after the device change, the snap-in is asked about no
                // items.
                Assert.Empty(runtime.Asked);

                test.Workbench.EventManager.Fire("ViewSelectedEvent", test.Workbench, new ViewSelectedEventArgs(test.Workbench.Editor));
                Assert.Contains("Alarm report", runtime.Asked);
                // The snap-in is asked about the report items but not about Polyline.
                Assert.DoesNotContain("Polyline", runtime.Asked);
                Assert.Equal(ToolboxItemState.Enabled, State(service, "Report Objects", "Alarm report"));
                // Recipe report stays disabled because the snap-in enables only the alarm report.
                Assert.Equal(ToolboxItemState.Disabled, State(service, "Report Objects", "Recipe report"));
                Assert.Equal(ToolboxItemState.Enabled, State(service, "Simple Objects", "Line"));
            }
        }

        [Fact]
        public void CultureChangeRereadsTooltipsAndItemNames()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                test.Expand("Simple Objects");
                ToolStripButton pointer = ToolbarButton(test, "ID_Pointer");
                // Both texts are set to a stale value so that only the culture event can restore
                // them.
                pointer.ToolTipText = "stale";
                PaneItem line = FindItem(test, "Simple Objects", "Line").Item;
                line.ToolboxDataItem.DisplayName = "stale";

                test.Workbench.EventManager.Fire("CultureChanged", test.Workbench, new HmiObjectEventArgs(null));
                Assert.Equal("Pointer", pointer.ToolTipText);
                Assert.Equal("Line", line.DisplayName);

                // The Graphics pane is made active before the second culture change; after the
                // restart it is still the active pane.
                test.Expand("Graphics");
                test.Workbench.EventManager.Fire("CultureChanged", test.Workbench, new HmiObjectEventArgs(null));
                Assert.True(test.Close());
                test.Start();
                Assert.Equal("Graphics", test.Toolbox.ActivePane);
            }
        }

        #region Stand-ins and helpers

        /// <summary>A snap-in named on the report items; it enables only the alarm report.</summary>
        private class RuntimeSnapIn : SnapInBase, IToolboxUserDynamic
        {
            /// <summary>
            /// Every item name the toolbox hands over, in the order given, so tests can check which
            /// items were asked about.
            /// </summary>
            public readonly System.Collections.Generic.List<string> Asked = new System.Collections.Generic.List<string>();

            /// <summary>
            /// Enables only the item named "Alarm report" and leaves every other item's state as it
            /// was.
            /// </summary>
            public void SetToolboxItemsState(System.Collections.ICollection toolboxItems, IView currentView)
            {
                foreach (PaneItem item in toolboxItems)
                {
                    Asked.Add(item.DisplayName);
                    if (item.DisplayName == "Alarm report")
                    {
                        item.State = ToolboxItemState.Enabled;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the state of the first item with that display name in the pane, and throws
        /// ArgumentException with the name when none matches.
        /// </summary>
        private static ToolboxItemState State(ToolboxService service, string paneKey, string displayName)
        {
            foreach (PaneItem item in service.GetPane(paneKey, false).Items)
            {
                if (item.DisplayName == displayName)
                {
                    return item.State;
                }
            }
            throw new ArgumentException(displayName);
        }

        /// <summary>
        /// Searches the control tree of the pane's content control and returns the first visible
        /// item control with that name, or null when there is none.
        /// </summary>
        private static PaneItemCtrl FindItem(TestWorkbench test, string paneKey, string displayName)
        {
            Control pane = (Control)((IPaneContainerManager)test.Toolbox).GetContentControl(paneKey);
            return Descendants(pane).OfType<PaneItemCtrl>().FirstOrDefault(c => c.Visible && c.Item != null && c.Item.DisplayName == displayName);
        }

        /// <summary>
        /// Raises enter, down and up with the left button at (3, 3), then pumps messages so the
        /// effects of the click are applied before the caller checks them.
        /// </summary>
        private static void Click(PaneItemCtrl itemCtrl)
        {
            Raise(itemCtrl, "OnMouseEnter", EventArgs.Empty);
            Raise(itemCtrl, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 3, 3, 0));
            Raise(itemCtrl, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 3, 3, 0));
            Application.DoEvents();
        }

        /// <summary>As the message loop does, a key that the control does not take as input is a dialog key (it moves the focus).</summary>
        private static void Key(Control control, Keys keys)
        {
            // 0x100 is the Windows key-down message; the key code with its modifiers masked out
            // goes in wParam.
            Message down = Message.Create(control.Handle, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero);
            // When pre-processing does not handle the message, the key is given to OnKeyUp with
            // its modifiers.
            if (!control.PreProcessMessage(ref down))
            {
                Raise(control, "OnKeyUp", new KeyEventArgs(keys));
            }
        }

        #endregion
    }
}
