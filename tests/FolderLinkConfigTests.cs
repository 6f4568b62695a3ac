using System;
using System.Collections;
using System.IO;
using Siemens.Welrator.Hmi.Utah.Library;
using Xunit;

namespace Library.Tests
{
    public class FolderLinkConfigTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "links-" + Guid.NewGuid().ToString("N"));

        public FolderLinkConfigTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string WriteConfig(string name, string type, string links)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllText(path, "<?xml version=\"1.0\"?><ImageFileBrowser Version=\"1.00\"><FolderLinks" +
                (type == null ? "" : " Type=\"" + type + "\"") + ">" + links + "</FolderLinks></ImageFileBrowser>");
            return path;
        }

        [Fact]
        public void LinksReadWithTheTypeOfTheirFile()
        {
            string system = WriteConfig("SystemFolderLinks.config", "System",
                "<FolderLink><DisplayName>Graphics</DisplayName><Path>/opt/graphics</Path></FolderLink>" +
                "<FolderLink><DisplayName>No path</DisplayName><Path></Path></FolderLink>");
            string addOn = WriteConfig("toolboxAddOn.xml", "addon",
                "<FolderLink><displayname>Symbols</displayname><path>/opt/symbols</path><ResourceDLL>x.dll</ResourceDLL></FolderLink>");
            string user = WriteConfig("UserFolderLinks.config", null,
                "<FolderLink><DisplayName>Mine</DisplayName><Path>/home/me/pictures</Path></FolderLink>");

            ArrayList systemLinks = new ImageFileBrowserConfig(system).FolderLinks;
            ArrayList addOnLinks = new ImageFileBrowserConfig(addOn).FolderLinks;
            ArrayList userLinks = new ImageFileBrowserConfig(user).FolderLinks;

            FolderLink link = (FolderLink)Assert.Single(systemLinks);
            Assert.Equal(FolderLinkTypes.System, link.LinkType);
            Assert.Equal("Graphics", link.DisplayName);
            Assert.Equal("/opt/graphics", link.Path);
            link = (FolderLink)Assert.Single(addOnLinks);
            Assert.Equal(FolderLinkTypes.AddOn, link.LinkType);
            Assert.Equal("Symbols", link.DisplayName);
            link = (FolderLink)Assert.Single(userLinks);
            Assert.Equal(FolderLinkTypes.User, link.LinkType);
            Assert.Equal("/home/me/pictures", link.Path);
        }

        [Fact]
        public void SavedUserLinksReadBack()
        {
            ImageFileBrowserConfig config = new ImageFileBrowserConfig();
            config.FolderLinks = new ArrayList { new FolderLink("Photos", "/home/me/photos"), new FolderLink("Icons", "/home/me/icons") };
            string path = Path.Combine(_folder, "UserFolderLinks.config");

            Assert.True(config.SaveConfig(path));
            ArrayList links = new ImageFileBrowserConfig(path).FolderLinks;

            Assert.Equal(2, links.Count);
            Assert.Equal("Photos", ((FolderLink)links[0]).DisplayName);
            Assert.Equal("/home/me/icons", ((FolderLink)links[1]).Path);
            foreach (FolderLink link in links)
            {
                Assert.Equal(FolderLinkTypes.User, link.LinkType);
            }
        }

        [Fact]
        public void MissingOrForeignFileGivesNoLinks()
        {
            string foreign = Path.Combine(_folder, "foreign.config");
            File.WriteAllText(foreign, "<Other><FolderLinks><FolderLink><Path>/x</Path></FolderLink></FolderLinks></Other>");

            Assert.False(new ImageFileBrowserConfig(Path.Combine(_folder, "missing.config")).IsValid);
            Assert.Empty(new ImageFileBrowserConfig(foreign).FolderLinks);
        }
    }
}
