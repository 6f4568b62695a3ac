using System;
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
