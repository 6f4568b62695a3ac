/*
 * Starts the real workbench through TestWorkbench and checks what the Library snap-in sets up and
 * keeps. It covers the registered services, which frames show, the panes of the toolbox frame,
 * resize events and the View Library menu command. It also checks layout toggles saved to
 * toolboxUIsettings.xml on close and read at the next start, and the conversion of the older
 * toolboxstates.xml. Tests that span sessions call Close to end one start and Start to begin the
 * next on the same user folder, so state carries over only through files in that folder. The using
 * block disposes the fixture, which answers any dialogs left open and deletes the folder.
 */
using System.Collections.Generic;

using System.IO;
using Siemens.Welrator.Hmi.Utah.Common.Base;
using Siemens.Welrator.Hmi.Utah.Framework;
using Siemens.Welrator.Hmi.Utah.Library;
using Siemens.Welrator.Hmi.Utah.Workbench;
using Xunit;

namespace Library.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensBothFramesWithEveryConfiguredPane()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                // Services are requested by interface type, and the asserts pin the concrete
                // classes behind them after a start.
                Assert.IsType<ToolboxService>(test.Workbench.Context.GetService(typeof(System.Drawing.Design.IToolboxService)));
                Assert.IsType<LibraryService>(test.Workbench.Context.GetService(typeof(ILibraryService)));
                Assert.True(test.SnapIn.IsFrameVisible("ToolboxFrame"));
                // On a fresh user folder only the toolbox frame shows, and the Library pane is one
                // of its panes, as the keys collected below show.
                Assert.False(test.SnapIn.IsFrameVisible("LibraryFrame"));

                List<string> keys = new List<string>();
                foreach (Pane pane in test.SnapIn.ToolboxService.Panes)
                {
                    keys.Add(pane.Name);
                    // Every pane of the toolbox service must have a content control in the toolbox
                    // frame, looked up by the pane's name.
                    Assert.NotNull(((IPaneContainerManager)test.Toolbox).GetContentControl(pane.Name));
                }
                Assert.Contains("Simple Objects", keys);
                Assert.Contains(ToolboxConstants.MyControlsPaneName, keys);
                Assert.Contains(ToolboxConstants.ImageFileBrowserPaneName, keys);
                Assert.Contains("Library", keys);
                Assert.True(test.Close());
            }
        }

        [Fact]
        public void LayoutIsSavedOnCloseAndRestoredOnTheNextStart()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                // A pane is activated before the toggles are sent, and the same pane is checked
                // again after the restart.
                test.Expand("Simple Objects");
                Assert.True(test.Command("LibCMD.ToggleBigIcons"));
                Assert.True(test.Command("LibCMD.ToggleText"));
                foreach (Pane pane in test.SnapIn.ToolboxService.Panes)
                {
                    PaneCtrl paneCtrl = ((IPaneContainerManager)test.Toolbox).GetContentControl(pane.Name) as PaneCtrl;
                    // Controls that are not PaneCtrl come back null and are skipped, and the
                    // Library pane control is excluded, so the toggles are only required on the
                    // other panes.
                    if (paneCtrl != null && !(paneCtrl is LibraryPaneCtrl))
                    {
                        Assert.True(paneCtrl.BigIcons);
                        Assert.False(paneCtrl.ShowText);
                    }
                }
                Assert.True(test.Close());
                // Close returning true must leave the file in the Toolbox subfolder of the user
                // directory.
                Assert.True(File.Exists(Path.Combine(test.UserDirectory, "Toolbox", "toolboxUIsettings.xml")));

                test.Start();
                // After the restart the frame settings hold the toggles as the strings "True" and
                // "False".
                Assert.Equal("True", test.Toolbox.PCM_GetFrameSettings(true).Settings["BigIcons"]);
                Assert.Equal("False", test.Toolbox.PCM_GetFrameSettings(true).Settings["ShowText"]);
                PaneCtrl simpleObjects = (PaneCtrl)((IPaneContainerManager)test.Toolbox).GetContentControl("Simple Objects");
                Assert.True(simpleObjects.BigIcons);

                // Two big-icon toggles bring BigIcons back to true, and the next assert requires
                // ShowText to be on again as well; the later start must then read ShowText as
                // "True".
                Assert.True(test.Command("LibCMD.ToggleBigIcons"));
                Assert.True(test.Command("LibCMD.ToggleBigIcons"));
                Assert.True(simpleObjects.BigIcons && simpleObjects.ShowText);
                Assert.True(test.Close());
                test.Start();
                Assert.Equal("True", test.Toolbox.PCM_GetFrameSettings(true).Settings["ShowText"]);
            }
        }

        [Fact]
        public void ResizingTheToolboxFrameRaisesTheToolboxResizeEvents()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                int sizeChanged = 0;
                int resized = 0;
                test.Toolbox.SizeChanged += delegate { sizeChanged++; };
                test.Toolbox.Resize += delegate { resized++; };
                // Shrinking the parent by 50 pixels must reach the toolbox control; DoEvents lets
                // the queued layout messages run before the counters are read.
                test.Toolbox.Parent.Height -= 50;
                System.Windows.Forms.Application.DoEvents();
                Assert.NotEqual(0, sizeChanged);
                Assert.NotEqual(0, resized);
            }
        }

        [Fact]
        public void LegacyStatesFileIsConvertedAtStart()
        {
            // One fixture serves three starts, so they all share one user folder.
            using (TestWorkbench first = new TestWorkbench())
            {
                first.Close();
                string folder = Path.Combine(first.UserDirectory, "Toolbox");
                // With the newer file deleted, only the older toolboxstates.xml written next is
                // left for the start to read.
                File.Delete(Path.Combine(folder, "toolboxUIsettings.xml"));
                File.WriteAllText(Path.Combine(folder, "toolboxstates.xml"),
                    "<UISettings><Toolbox><LibraryInToolbox>false</LibraryInToolbox><LargeIcons>true</LargeIcons><ShowText>true</ShowText></Toolbox></UISettings>");

                first.Start();
                // LibraryInToolbox false must put the Library pane in its own visible frame, and
                // LargeIcons true must become the BigIcons frame setting.
                Assert.True(first.SnapIn.IsFrameVisible("LibraryFrame"));
                Assert.Equal("True", first.Toolbox.PCM_GetFrameSettings(true).Settings["BigIcons"]);

                first.Close();
                File.Delete(Path.Combine(folder, "toolboxUIsettings.xml"));
                // This file keeps the library in the toolbox but adds a Library section with
                // LargeIcons false; the Library pane must take that false, not the toolbox's true.
                File.WriteAllText(Path.Combine(folder, "toolboxstates.xml"),
                    "<UISettings><Toolbox><LibraryInToolbox>true</LibraryInToolbox><LargeIcons>true</LargeIcons><ShowText>true</ShowText></Toolbox><Library><LargeIcons>false</LargeIcons><ShowText>true</ShowText></Library></UISettings>");
                first.Start();
                Assert.False(first.SnapIn.IsFrameVisible("LibraryFrame"));
                Assert.False(TestWorkbench.PaneCtrl(first).BigIcons);
            }
        }

        [Fact]
        public void ViewLibraryTogglesTheLibraryFrameWhileItHoldsThePane()
        {
            using (TestWorkbench test = new TestWorkbench())
            {
                HostMenuItem item = FindViewLibrary(test.Workbench);
                ICommandRouter router = (ICommandRouter)test.Workbench.Context.GetService(typeof(ICommandRouter));
                // The UpdateCommandUI form of the command only sets the item's state, and while
                // the library sits in the toolbox frame the item stays hidden.
                router.DispatchCommand(item, new CommandArgs("LibCMD.ViewLibrary.UpdateCommandUI", null));
                Assert.False(item.Visible);

                // Moving the Library pane from the toolbox frame to the library frame shows that
                // frame, and after that the menu item is visible.
                test.SnapIn.PaneContainerMove("Library", "ToolboxFrame", "LibraryFrame");
                Assert.True(test.SnapIn.IsFrameVisible("LibraryFrame"));
                router.DispatchCommand(item, new CommandArgs("LibCMD.ViewLibrary.UpdateCommandUI", null));
                Assert.True(item.Visible);

                // Clicks on the menu item then hide and show the library frame in turn.
                item.MenuItem.PerformClick();
                Assert.False(test.SnapIn.IsFrameVisible("LibraryFrame"));
                item.MenuItem.PerformClick();
                Assert.True(test.SnapIn.IsFrameVisible("LibraryFrame"));
            }
        }

        /// <summary>
        /// Searches only the first level of drop-down items under each top menu, matching the
        /// HostMenuItem kept in each entry's Tag by command id; returns null when no entry matches.
        /// </summary>
        private static HostMenuItem FindViewLibrary(WorkbenchForm workbench)
        {
            foreach (System.Windows.Forms.ToolStripMenuItem top in workbench.MainMenuStrip.Items)
            {
                foreach (System.Windows.Forms.ToolStripItem entry in top.DropDownItems)
                {
                    HostMenuItem item = entry.Tag as HostMenuItem;
                    if (item != null && item.CommandID == "LibCMD.ViewLibrary")
                    {
                        return item;
                    }
                }
            }
            return null;
        }
    }
}
