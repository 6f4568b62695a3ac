using System;
using System.IO;
using Siemens.Welrator.Hmi.Utah.Library;
using Xunit;

namespace Library.Tests
{
    public class SettingsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));

        public SettingsTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void LayoutFileKeepsFramesSnapInPanesAndContentControls()
        {
            UISettingsEx settings = new UISettingsEx();
            FrameSetting toolbox = settings.FramesSettings.GetSetting("ToolboxFrame");
            toolbox.Visible = false;
            System.Collections.Specialized.NameValueCollection values = toolbox.Settings;
            values.Set("BigIcons", "True");
            toolbox.Settings = values;
            settings.SnapInSettings.SetDefaultPane("ScreenSnapIn", "Graphics");
            PaneSettings pane = new PaneSettings("Simple Objects");
            pane.AddSetting("BigIcons", "True");
            pane.AddSetting("ShowText", "False");
            settings.SetContentControlSettings("Simple Objects", pane);
            string path = Path.Combine(_folder, "toolboxUIsettings.xml");

            Assert.True(settings.Save(path, null));
            UISettingsEx loaded = new UISettingsEx();
            Assert.True(loaded.Load(path));

            FrameSetting frame = loaded.FramesSettings.GetSetting("ToolboxFrame");
            Assert.False(frame.Visible);
            Assert.Equal("True", frame.Settings["BigIcons"]);
            Assert.Equal("True", frame.Settings["ShowText"]);
            Assert.False(loaded.FramesSettings.GetSetting("LibraryFrame").Visible);
            Assert.Equal("Graphics", loaded.SnapInSettings.GetDefaultPane("ScreenSnapIn"));
            Assert.Equal("Report Objects", loaded.SnapInSettings.GetDefaultPane("RuntimeSnapIn"));
            IPaneSettings loadedPane = loaded.GetContentControlSettings("Simple Objects");
            Assert.Equal("True", loadedPane.GetSetting("BigIcons"));
            Assert.Equal("False", loadedPane.GetSetting("ShowText"));
        }

        [Fact]
        public void FrameWithoutSettingsReadsAsEmptyCollection()
        {
            string path = Path.Combine(_folder, "toolboxUIsettings.xml");
            File.WriteAllText(path, "<UISettings><Frames><Frame Name=\"ToolboxFrame\" Visible=\"True\" /></Frames></UISettings>");
            UISettingsEx loaded = new UISettingsEx();

            Assert.True(loaded.Load(path));
            Assert.Empty(loaded.FramesSettings.GetSetting("ToolboxFrame").Settings);
        }

        [Fact]
        public void LegacyStatesFileConvertsIntoLayout()
        {
            string path = Path.Combine(_folder, "toolboxstates.xml");
            File.WriteAllText(path,
                "<UISettings><Toolbox><LibraryInToolbox>false</LibraryInToolbox><LargeIcons>true</LargeIcons><ShowText>false</ShowText></Toolbox>" +
                "<Library><LargeIcons>false</LargeIcons><ShowText>true</ShowText></Library>" +
                "<SnapIn Name=\"ScreenSnapIn\" DefaultPane=\"Graphics\" /><SnapIn Name=\"AlarmSnapIn\" DefaultPane=\"Alarms\" /></UISettings>");
            UISettings old = new UISettings();

            Assert.True(old.ReadFromDisk(path));
            UISettingsEx converted = new UISettingsEx(old);

            FrameSetting toolbox = converted.FramesSettings.GetSetting("ToolboxFrame");
            Assert.Equal("True", toolbox.Settings["BigIcons"]);
            Assert.Equal("False", toolbox.Settings["ShowText"]);
            FrameSetting library = converted.FramesSettings.GetSetting("LibraryFrame");
            Assert.True(library.Visible);
            Assert.Equal("False", library.Settings["BigIcons"]);
            Assert.Equal("Graphics", converted.SnapInSettings.GetDefaultPane("ScreenSnapIn"));
            Assert.Equal("Alarms", converted.SnapInSettings.GetDefaultPane("AlarmSnapIn"));
            Assert.Equal("Report Objects", converted.SnapInSettings.GetDefaultPane("RuntimeSnapIn"));
        }

        [Fact]
        public void LegacyFileWithOtherRootKeepsDefaults()
        {
            string path = Path.Combine(_folder, "toolboxstates.xml");
            File.WriteAllText(path, "<Other><Toolbox><LargeIcons>true</LargeIcons></Toolbox></Other>");
            UISettings old = new UISettings();

            Assert.False(old.ReadFromDisk(path));
            Assert.False(old.LargeIconsForToolbox);
            Assert.True(old.LibraryInToolbox);
        }
    }
}
