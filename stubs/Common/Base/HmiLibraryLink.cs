// Plain stand-in of the host workbench: the project object that links a library into the project.
namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>Links a library file (PathName) and its opened data context into the project.</summary>
    public class HmiLibraryLink : HmiObject, ILibraryLink
    {
        private IContext libraryContext;

        public string PathName
        {
            get { return this["PathName"] as string; }
            set { this["PathName"] = value; }
        }

        /// <summary>The opened library data context (not saved).</summary>
        public IContext LibraryContext
        {
            get { return libraryContext; }
            set { libraryContext = value; }
        }

        public IHmiFolder RootLibraryFolder
        {
            get
            {
                HmiContext hmiContext = HmiContext.From(libraryContext);
                return hmiContext == null ? null : hmiContext.RootFolder;
            }
        }
    }
}
