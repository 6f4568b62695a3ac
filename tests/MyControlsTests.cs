/*
 * Checks the My Controls toolbox pane: choosing ActiveX controls in the configuration dialog,
 * deleting them, dumping the control list and filtering it through black-list files.
 * SampleControls writes control registrations under the classes root with fresh GUIDs and one
 * shared type library, and removes them again on Dispose. Each test registers controls, expands
 * the pane, drives the dialog through handlers given to Dialogs, and compares the pane's control
 * GUIDs after sorting. Restarting the workbench then shows whether the choice was saved. App
 * settings are changed in the loaded configuration by reflection and reset in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Siemens.Welrator.Hmi.Utah.Library;
using Xunit;
using static Library.Tests.TestWorkbench;

namespace Library.Tests
{
    public class MyControlsTests
    {
        [Fact]
        public void ChosenControlsAreAddedAndUncheckedOnesRemovedAcrossRestarts()
        {
            // The inner using is disposed first, so the workbench closes before the registry
            // entries are removed.
            using (SampleControls controls = new SampleControls())
            using (TestWorkbench test = new TestWorkbench())
            {
                // Only the gauge gets a toolbox bitmap; both controls share the sample type
                // library.
                Guid gauge = controls.Register("Sample Gauge", "/opt/ocx/a-gauge.ocx", "GaugeLib.Gauge.1", true, true);
                Guid slider = controls.Register("Sample Slider", "/opt/ocx/b-slider.ocx", "SliderLib.Slider.1", true, false);
                test.Expand(ToolboxConstants.MyControlsPaneName);

                Dialogs(() => Assert.True(test.Command("LibCMD.ConfigToolbox")), dialog =>
                {
                    ListView list = Find<ListView>(dialog, "listViewItems");
                    ListViewItem row = Row(list, gauge);
                    // The columns show the registered name, the server path and the type library's
                    // name.
                    Assert.Equal(new[] { "Sample Gauge", "/opt/ocx/a-gauge.ocx", "Sample Control Library" },
                        new[] { row.SubItems[0].Text, row.SubItems[1].Text, row.SubItems[2].Text });
                    // The control starts unchecked because it is not in the pane yet.
                    Assert.False(row.Checked);
                    row.Selected = true;
                    // Selecting a row shows its type library version, here the 1.0 key written by
                    // SampleControls.
                    Assert.Equal("1.0", Find<Label>(dialog, "labelVersionText").Text);

                    // Clicking the name column puts Sample Slider ahead of Sample Gauge
                    // (descending by name). Clicking the path column puts a-gauge.ocx ahead of
                    // b-slider.ocx, so the two orders differ.
                    ClickColumn(list, 0);
                    Assert.True(Row(list, slider).Index < Row(list, gauge).Index);
                    ClickColumn(list, 1);
                    Assert.True(Row(list, gauge).Index < Row(list, slider).Index);

                    Row(list, gauge).Checked = true;
                    Row(list, slider).Checked = true;
                    Find<Button>(dialog, "buttonOK").PerformClick();
                });
                Assert.Equal(Sorted(gauge, slider), Sorted(PaneControls(test)));
                // The pane item is named Gauge, not Sample Gauge as shown in the dialog.
                Assert.Contains("Gauge", PaneNames(test));

                // Close followed by Start restarts the workbench. The same controls coming back
                // shows the choice was saved.
                Assert.True(test.Close());
                test.Start();
                Assert.Equal(Sorted(gauge, slider), Sorted(PaneControls(test)));

                test.Expand(ToolboxConstants.MyControlsPaneName);
                // The pane's ID_OCX toolbar button opens the same dialog as the command.
                Dialogs(() => ToolbarButton(test, "ID_OCX").PerformClick(), dialog =>
                {
                    ListView list = Find<ListView>(dialog, "listViewItems");
                    Assert.True(Row(list, gauge).Checked);
                    Assert.True(Row(list, slider).Checked);
                    Row(list, gauge).Checked = false;
                    Find<Button>(dialog, "buttonOK").PerformClick();
                });
                Assert.Equal(Sorted(slider), Sorted(PaneControls(test)));
                Assert.True(test.Close());
                test.Start();
                Assert.Equal(Sorted(slider), Sorted(PaneControls(test)));
            }
        }

        [Fact]
        public void DeleteRemovesTheSelectedControlAndRemoveAllEmptiesThePaneBothSaved()
        {
            using (SampleControls controls = new SampleControls())
            using (TestWorkbench test = new TestWorkbench())
            {
                Guid gauge = controls.Register("Sample Gauge", "/opt/ocx/gauge.ocx", "GaugeLib.Gauge.1", true, false);
                Guid slider = controls.Register("Sample Slider", "/opt/ocx/slider.ocx", "SliderLib.Slider.1", true, false);
                test.Expand(ToolboxConstants.MyControlsPaneName);
                Choose(test, gauge, slider);

                Pane pane = MyControlsPane(test);
                // The delete command removes the pane's active item and clears ActiveItem. The
                // removal also survives a restart.
                pane.ActiveItem = FindItem(pane, gauge);
                Assert.True(test.Command("LibCMD.ToolboxDataItemDelete"));
                Assert.Equal(Sorted(slider), Sorted(PaneControls(test)));
                Assert.Null(pane.ActiveItem);
                Assert.True(test.Close());
                test.Start();
                Assert.Equal(Sorted(slider), Sorted(PaneControls(test)));

                test.Expand(ToolboxConstants.MyControlsPaneName);
                // RemoveAll empties the pane, and the empty pane also survives a restart.
                Assert.True(test.Command("LibCMD.PreconfigurationRemoveAll"));
                Assert.Empty(PaneControls(test));
                Assert.True(test.Close());
                test.Start();
                Assert.Empty(PaneControls(test));
            }
        }

        [Fact]
        public void DumpListsEveryRegisteredControlAndMarksBlackListedOnes()
        {
            using (SampleControls controls = new SampleControls())
            using (TestWorkbench test = new TestWorkbench())
            {
                Guid gauge = controls.Register("Sample Gauge", "/opt/ocx/gauge.ocx", "GaugeLib.Gauge.1", true, false);
                Guid slider = controls.Register("Sample Slider", "/opt/ocx/slider.ocx", "SliderLib.Slider.1", true, false);
                // The slider is listed as undesired; the unusable list stays empty.
                controls.WriteBlackList(new[] { slider }, new Guid[0]);
                test.Expand(ToolboxConstants.MyControlsPaneName);

                // With this setting on, the double click below also writes the dump file that is
                // read afterwards.
                SetAppSetting("Toolbox_DumpControls", "true");
                try
                {
                    Control list = FindList(test);
                    // The double click is raised through the list's protected OnDoubleClick, which
                    // opens the dialog.
                    Dialogs(() => Raise(list, "OnDoubleClick", EventArgs.Empty), dialog =>
                    {
                        // The black-listed slider is not offered in the dialog.
                        Assert.Null(Row(Find<ListView>(dialog, "listViewItems"), slider));
                        Find<Button>(dialog, "buttonCancel").PerformClick();
                    });
                }
                finally
                {
                    SetAppSetting("Toolbox_DumpControls", null);
                }

                string dump = Path.Combine(test.UserDirectory, "CommonData", "dumpedControls.xml");
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                document.Load(dump);
                // Each control is an AxItem element whose Guid child holds the GUID in its default
                // string form.
                System.Xml.XmlNode gaugeNode = document.SelectSingleNode("/ControlDump/Items/AxItem[Guid='" + gauge + "']");
                System.Xml.XmlNode sliderNode = document.SelectSingleNode("/ControlDump/Items/AxItem[Guid='" + slider + "']");
                Assert.Equal("Sample Gauge", gaugeNode.Attributes["DisplayName"].Value);
                Assert.Equal("/opt/ocx/gauge.ocx", gaugeNode.Attributes["FileName"].Value);
                // The black-listed control's entry begins with an XML comment; the gauge's entry
                // does not.
                Assert.False(gaugeNode.FirstChild is System.Xml.XmlComment);
                Assert.True(sliderNode.FirstChild is System.Xml.XmlComment);
                // The dialog was cancelled, so the pane stays empty.
                Assert.Empty(PaneControls(test));
            }
        }

        [Fact]
        public void BlackListFilterFollowsTheSettingAndTheListFiles()
        {
            using (SampleControls controls = new SampleControls())
            using (TestWorkbench test = new TestWorkbench())
            {
                Guid undesired = controls.Register("Undesired", "/opt/ocx/u.ocx", "Lib.Undesired.1", false, false);
                Guid unusable = controls.Register("Unusable", "/opt/ocx/x.ocx", "Lib.Unusable.1", false, false);
                Guid plain = controls.Register("Plain", "/opt/ocx/p.ocx", "Lib.Plain.1", false, false);
                controls.WriteBlackList(new[] { undesired }, new[] { unusable });
                test.Expand(ToolboxConstants.MyControlsPaneName);

                // Each row of shown tells whether undesired, unusable and plain appear for the
                // setting at the same index. Unset or not a number hides only undesired, "3" hides
                // both listed controls, and "0" hides neither.
                string[] settings = { null, "3", "0", "not a number" };
                bool[][] shown =
                {
                    new[] { false, true, true },
                    new[] { false, false, true },
                    new[] { true, true, true },
                    new[] { false, true, true }
                };
                try
                {
                    for (int i = 0; i < settings.Length; i++)
                    {
                        SetAppSetting("Toolbox_UseOCXBlackList", settings[i]);
                        bool[] expected = shown[i];
                        Dialogs(() => test.Command("LibCMD.ConfigToolbox"), dialog =>
                        {
                            ListView list = Find<ListView>(dialog, "listViewItems");
                            Assert.Equal(expected, new[] { Row(list, undesired) != null, Row(list, unusable) != null, Row(list, plain) != null });
                            Find<Button>(dialog, "buttonCancel").PerformClick();
                        });
                    }
                }
                finally
                {
                    SetAppSetting("Toolbox_UseOCXBlackList", null);
                }
            }
        }

        [Fact]
        public void OnlyChangedChecksAddOrRemoveAndCancelKeepsThePane()
        {
            using (SampleControls controls = new SampleControls())
            using (TestWorkbench test = new TestWorkbench())
            {
                Guid kept = controls.Register("Kept", "/opt/ocx/kept.ocx", "Lib.Kept.1", true, false);
                Guid toggled = controls.Register("Toggled", "/opt/ocx/toggled.ocx", "Lib.Toggled.1", true, false);
                // The bare control has no ProgID and no type library.
                Guid bare = controls.Register("Bare", "/opt/ocx/bare.ocx", "", false, false);
                test.Expand(ToolboxConstants.MyControlsPaneName);
                Choose(test, kept);

                Dialogs(() => test.Command("LibCMD.ConfigToolbox"), dialog =>
                {
                    ListView list = Find<ListView>(dialog, "listViewItems");
                    Row(list, bare).Checked = true;
                    // Cancel discards the new check, so the pane keeps only kept.
                    Find<Button>(dialog, "buttonCancel").PerformClick();
                });
                Assert.Equal(Sorted(kept), Sorted(PaneControls(test)));

                Dialogs(() => test.Command("LibCMD.ConfigToolbox"), dialog =>
                {
                    ListView list = Find<ListView>(dialog, "listViewItems");
                    Row(list, bare).Selected = true;
                    // Without a type library the version label reads Unknown.
                    Assert.Equal("Unknown", Find<Label>(dialog, "labelVersionText").Text);
                    // Checks that end where they began change nothing: kept stays and toggled is
                    // not added. Only bare is added.
                    Row(list, kept).Checked = false;
                    Row(list, kept).Checked = true;
                    Row(list, toggled).Checked = true;
                    Row(list, toggled).Checked = false;
                    Row(list, bare).Checked = true;
                    Find<Button>(dialog, "buttonOK").PerformClick();
                });
                Assert.Equal(Sorted(kept, bare), Sorted(PaneControls(test)));
                Assert.Contains("Bare", PaneNames(test));

                Dialogs(() => test.Command("LibCMD.ConfigToolbox"), dialog =>
                {
                    ListView list = Find<ListView>(dialog, "listViewItems");
                    // Unchecking kept removes it and checking toggled adds it, leaving bare and
                    // toggled.
                    Row(list, kept).Checked = false;
                    Row(list, toggled).Checked = true;
                    Find<Button>(dialog, "buttonOK").PerformClick();
                });
                Assert.Equal(Sorted(bare, toggled), Sorted(PaneControls(test)));
                Assert.True(test.Close());
                test.Start();
                Assert.Equal(Sorted(bare, toggled), Sorted(PaneControls(test)));
            }
        }

        #region Helpers

        /// <summary>Sample ActiveX controls registered in the (emulated) registry and removed again.</summary>
        private sealed class SampleControls : IDisposable
        {
            /// <summary>
            /// _controls collects every registered GUID for Dispose, _typeLib is one type library
            /// shared by all controls, and _blackList is set only once WriteBlackList has run.
            /// </summary>
            private readonly List<Guid> _controls = new List<Guid>();
            private readonly Guid _typeLib = Guid.NewGuid();
            private string _blackList;

            public SampleControls()
            {
                // The type library is registered under version 1.0, with its display name as the
                // default value.
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"TypeLib\" + _typeLib.ToString("B") + @"\1.0"))
                {
                    key.SetValue(null, "Sample Control Library");
                }
            }

            /// <summary>
            /// Writes a CLSID key with the name as its default value, a Control subkey and the
            /// InprocServer32 path, plus ProgID, TypeLib and ToolboxBitmap32 keys as asked. An
            /// empty progId skips the ProgID key.
            /// </summary>
            public Guid Register(string name, string path, string progId, bool withTypeLib, bool withBitmap)
            {
                Guid guid = Guid.NewGuid();
                _controls.Add(guid);
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + guid.ToString("B")))
                {
                    key.SetValue(null, name);
                    key.CreateSubKey("Control").Close();
                    using (RegistryKey server = key.CreateSubKey("InprocServer32"))
                    {
                        server.SetValue(null, path);
                    }
                    if (progId.Length > 0)
                    {
                        using (RegistryKey prog = key.CreateSubKey("ProgID"))
                        {
                            prog.SetValue(null, progId);
                        }
                    }
                    if (withTypeLib)
                    {
                        using (RegistryKey lib = key.CreateSubKey("TypeLib"))
                        {
                            lib.SetValue(null, _typeLib.ToString("B"));
                        }
                    }
                    if (withBitmap)
                    {
                        using (RegistryKey bitmap = key.CreateSubKey("ToolboxBitmap32"))
                        {
                            // The bitmap value is the server path with ",1" appended.
                            bitmap.SetValue(null, path + ",1");
                        }
                    }
                }
                return guid;
            }

            /// <summary>Writes an OCX_BlackList file into the snap-in settings folder.</summary>
            public void WriteBlackList(Guid[] undesired, Guid[] unusable)
            {
                string folder = Path.Combine(TestWorkbench.BaseDirectory, "SnapinSettings");
                Directory.CreateDirectory(folder);
                // The file name carries the type library GUID in N format: 32 hex digits without
                // hyphens or braces.
                _blackList = Path.Combine(folder, "OCX_BlackList_" + _typeLib.ToString("N") + ".config");
                // Builds root/Undesired/Guid and root/Unusable/Guid elements, with GUIDs in their
                // default hyphenated form.
                System.Text.StringBuilder xml = new System.Text.StringBuilder("<root><Undesired>");
                foreach (Guid guid in undesired)
                {
                    xml.Append("<Guid>" + guid + "</Guid>");
                }
                xml.Append("</Undesired><Unusable>");
                foreach (Guid guid in unusable)
                {
                    xml.Append("<Guid>" + guid + "</Guid>");
                }
                File.WriteAllText(_blackList, xml.Append("</Unusable></root>").ToString());
            }

            public void Dispose()
            {
                foreach (Guid guid in _controls)
                {
                    // With throwOnMissingSubKey set to false, keys that are already gone are
                    // skipped.
                    Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + guid.ToString("B"), false);
                }
                Registry.ClassesRoot.DeleteSubKeyTree(@"TypeLib\" + _typeLib.ToString("B"), false);
                // The black-list file is deleted only if this instance wrote one.
                if (_blackList != null)
                {
                    File.Delete(_blackList);
                }
            }
        }

        /// <summary>
        /// Checks the given controls in the configuration dialog and confirms with OK.
        /// </summary>
        private static void Choose(TestWorkbench test, params Guid[] controls)
        {
            Dialogs(() => test.Command("LibCMD.ConfigToolbox"), dialog =>
            {
                ListView list = Find<ListView>(dialog, "listViewItems");
                foreach (Guid guid in controls)
                {
                    Row(list, guid).Checked = true;
                }
                Find<Button>(dialog, "buttonOK").PerformClick();
            });
        }

        private static ListViewItem Row(ListView list, Guid guid)
        {
            foreach (ListViewItem row in list.Items)
            {
                // Rows are matched by a Tag holding the GUID string. The method returns null when
                // no row matches.
                if ((string)row.Tag == guid.ToString())
                {
                    return row;
                }
            }
            return null;
        }

        private static void ClickColumn(ListView list, int column)
        {
            // Raises the list's column click as if the header of the given column were clicked.
            Raise(list, "OnColumnClick", new ColumnClickEventArgs(column));
        }

        /// <summary>
        /// Sets an app setting of the test process (null removes it) in the configuration that Mono's
        /// ConfigurationManager keeps loaded (it reads no changes of the file at run time).
        /// </summary>
        private static void SetAppSetting(string key, string value)
        {
            // Reflection reads the non-public ConfigurationSystem of ConfigurationManager and then
            // its Configuration property.
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            object system = typeof(ConfigurationManager).GetProperty("ConfigurationSystem", flags).GetValue(null, null);
            Configuration configuration = (Configuration)system.GetType().GetProperty("Configuration", flags).GetValue(system, null);
            // The key is removed first, so the added value replaces any old one instead of joining
            // it.
            configuration.AppSettings.Settings.Remove(key);
            if (value != null)
            {
                configuration.AppSettings.Settings.Add(key, value);
            }
        }

        private static MyControlsPaneCtrl MyControlsPaneCtrl(TestWorkbench test)
        {
            // Fetches the pane's content control by pane name.
            return (MyControlsPaneCtrl)((IPaneContainerManager)test.Toolbox).GetContentControl(ToolboxConstants.MyControlsPaneName);
        }

        private static Control FindList(TestWorkbench test)
        {
            return Descendants(MyControlsPaneCtrl(test)).OfType<PaneItemListCtrl>().First();
        }

        private static Pane MyControlsPane(TestWorkbench test)
        {
            // Returns null when no pane has the My Controls name.
            foreach (Pane pane in test.SnapIn.ToolboxService.Panes)
            {
                if (pane.Name == ToolboxConstants.MyControlsPaneName)
                {
                    return pane;
                }
            }
            return null;
        }

        private static PaneItem FindItem(Pane pane, Guid guid)
        {
            foreach (PaneItem item in pane.Items)
            {
                // Every item is cast to AxToolboxDataItem, so an item of another type throws
                // InvalidCastException.
                if (((AxToolboxDataItem)item.ToolboxDataItem).GUID == guid)
                {
                    return item;
                }
            }
            return null;
        }

        private static Guid[] PaneControls(TestWorkbench test)
        {
            List<Guid> guids = new List<Guid>();
            foreach (PaneItem item in MyControlsPane(test).Items)
            {
                guids.Add(((AxToolboxDataItem)item.ToolboxDataItem).GUID);
            }
            return guids.ToArray();
        }

        private static Guid[] Sorted(params Guid[] guids)
        {
            // The array is cloned so the caller's array keeps its order. GUIDs are then sorted so
            // comparisons ignore pane order.
            Guid[] sorted = (Guid[])guids.Clone();
            Array.Sort(sorted);
            return sorted;
        }

        private static List<string> PaneNames(TestWorkbench test)
        {
            List<string> names = new List<string>();
            foreach (PaneItem item in MyControlsPane(test).Items)
            {
                names.Add(((AxToolboxDataItem)item.ToolboxDataItem).Name);
            }
            return names;
        }

        #endregion
    }
}
