/*
 * Checks how the folder-link configuration reads files written into a fresh temporary folder. A
 * missing path is invalid, and a file whose root element is not ImageFileBrowser gives no links. A
 * link exported to XML imports back with its link type. Merging the same source configuration
 * twice keeps a single link.
 */
using System;
using System.IO;
using System.Xml;
using Siemens.Welrator.Hmi.Utah.Library;
using Xunit;

namespace Library.Tests
{
    public class FolderLinkConfigTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form makes the folder name unique for each test instance, because xUnit
        /// builds a new instance for every test.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "links-" + Guid.NewGuid().ToString("N"));

        public FolderLinkConfigTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes the config files the tests wrote.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void MissingOrForeignFileGivesNoLinks()
        {
            string foreign = Path.Combine(_folder, "foreign.config");
            // The FolderLinks element is well formed but sits under a different root, so its link
            // is expected to be ignored.
            File.WriteAllText(foreign, "<Other><FolderLinks><FolderLink><Path>/x</Path></FolderLink></FolderLinks></Other>");

            Assert.False(new ImageFileBrowserConfig(Path.Combine(_folder, "missing.config")).IsValid);
            Assert.Empty(new ImageFileBrowserConfig(foreign).FolderLinks);
        }

        [Fact]
        public void ExportedLinkIsImportedWithItsType()
        {
            FolderLink link = new FolderLink("Add-on", _folder);
            link.LinkType = FolderLinkTypes.AddOn;
            // This link starts empty and is filled only from the element that the export appends
            // to a new document; the type is checked because AddOn was set after construction.
            FolderLink imported = new FolderLink();

            Assert.True(imported.ImportFromXml(link.ExportToXml(new XmlDocument())));
            Assert.Equal(FolderLinkTypes.AddOn, imported.LinkType);
        }

        [Fact]
        public void MergedLinksAreReadAndNotAddedTwice()
        {
            string source = Path.Combine(_folder, "source.config");
            File.WriteAllText(source, "<ImageFileBrowser><FolderLinks><FolderLink Key=\"k\"><DisplayName>New</DisplayName><Path>" +
                _folder + "</Path></FolderLink></FolderLinks></ImageFileBrowser>");
            MergingConfig config = new MergingConfig();

            // The second merge of the same source also returns true, yet the single-link assertion
            // below shows that the link is not added again.
            Assert.True(config.Merge(new ImageFileBrowserConfig(source)));
            Assert.True(config.Merge(new ImageFileBrowserConfig(source)));
            Assert.Equal("New", ((FolderLink)Assert.Single(config.FolderLinks)).DisplayName);
        }

        /// <summary>Reaches the merge as a configuration that derives from this one does.</summary>
        private sealed class MergingConfig : ImageFileBrowserConfig
        {
            /// <summary>
            /// Exposes MergeConfig to the tests through this derived class.
            /// </summary>
            public bool Merge(XmlConfig source)
            {
                return MergeConfig(source);
            }
        }
    }
}
