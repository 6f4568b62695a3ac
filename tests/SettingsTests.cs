/*
 * Checks how toolbox settings files are read from a temporary folder that each test gets for
 * itself. Two formats are covered: the newer format read by UISettingsEx.Load, with frame and
 * content-control settings, and the older format read by UISettings.ReadFromDisk. Each test writes
 * a small XML file, loads it and asserts on the values the loader exposes.
 */
using System;
using System.IO;
using Siemens.Welrator.Hmi.Utah.Library;
using Xunit;

namespace Library.Tests
{
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own folder name and no test
        /// sees another's files; the "N" format writes the Guid as bare hex digits.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));

        public SettingsTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes the XML files the test wrote.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void FrameWithoutSettingsReadsAsEmptyCollection()
        {
            string path = Path.Combine(_folder, "toolboxUIsettings.xml");
            File.WriteAllText(path, "<UISettings><Frames><Frame Name=\"ToolboxFrame\" Visible=\"True\" /></Frames></UISettings>");
            UISettingsEx loaded = new UISettingsEx();

            Assert.True(loaded.Load(path));
            // A Frame element with no Settings child must still yield an empty collection rather
            // than a missing one.
            Assert.Empty(loaded.FramesSettings.GetSetting("ToolboxFrame").Settings);
        }

        [Fact]
        public void CommentsInTheSettingsFileAreSkipped()
        {
            string path = Path.Combine(_folder, "toolboxUIsettings.xml");
            // An XML comment sits in every element list the reader walks: frames, frame settings,
            // content controls and content-control settings.
            File.WriteAllText(path, "<UISettings><Frames><!-- frames --><Frame Name=\"ToolboxFrame\" Visible=\"True\"><Settings><!-- icons -->"
                + "<Setting Name=\"BigIcons\">True</Setting></Settings></Frame></Frames><ContentControlSettings><!-- panes -->"
                + "<ContentControl Name=\"Image browser\"><!-- links --><Setting Name=\"Folder\">pictures</Setting></ContentControl></ContentControlSettings></UISettings>");
            UISettingsEx loaded = new UISettingsEx();

            Assert.True(loaded.Load(path));
            Assert.Equal("True", loaded.FramesSettings.GetSetting("ToolboxFrame").Settings["BigIcons"]);
            Assert.Equal("pictures", loaded.GetContentControlSettings("Image browser").GetSetting("Folder"));
        }

        [Fact]
        public void LegacyFileWithOtherRootKeepsDefaults()
        {
            string path = Path.Combine(_folder, "toolboxstates.xml");
            File.WriteAllText(path, "<Other><Toolbox><LargeIcons>true</LargeIcons></Toolbox></Other>");
            UISettings old = new UISettings();

            // A root other than UISettings makes the read fail, and the defaults stay in place:
            // LargeIconsForToolbox stays false although the file asks for large icons, and
            // LibraryInToolbox stays true.
            Assert.False(old.ReadFromDisk(path));
            Assert.False(old.LargeIconsForToolbox);
            Assert.True(old.LibraryInToolbox);
        }
    }
}
