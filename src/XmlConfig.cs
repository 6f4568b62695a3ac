using System;
using System.Xml;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region XmlConfig

    /// <summary>
    /// Base of the XML configuration files: keeps one XmlDocument whose root element, comment and
    /// version are given by the derived class in Initialize().
    /// </summary>
    public class XmlConfig
    {
        #region fields set by Initialize()
        protected string XMLROOTNAME;
        protected string XMLROOTCOMMENT;
        protected string XMLCURRENTVERSION;
        protected int CURRENTMAJORVERSION;
        protected int CURRENTMINORVERSION;
        protected string NAME;
        #endregion

        #region private attributes
        private XmlDocument _xmlDocument = new XmlDocument();
        private bool _isValid;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty, valid document holding only the root element.
        /// </summary>
        public XmlConfig()
        {
            Initialize();
            _xmlDocument.AppendChild(_xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null));
            _xmlDocument.AppendChild(_xmlDocument.CreateComment(XMLROOTCOMMENT));
            XmlElement root = _xmlDocument.CreateElement(XMLROOTNAME);
            root.SetAttribute("Version", XMLCURRENTVERSION);
            _xmlDocument.AppendChild(root);
            _isValid = true;
        }

        /// <summary>
        /// Loads the file; a missing or unreadable file, or one with another root element, is not valid.
        /// </summary>
        public XmlConfig(string pathToXmlFile)
        {
            Initialize();
            try
            {
                _xmlDocument.Load(pathToXmlFile);
                _isValid = _xmlDocument.DocumentElement != null && _xmlDocument.DocumentElement.Name == XMLROOTNAME;
            }
            catch (Exception)
            {
                _isValid = false;
            }
        }
        #endregion

        #region Properties
        public XmlDocument XmlDocument
        {
            get { return _xmlDocument; }
        }

        public bool IsValid
        {
            get { return _isValid; }
        }

        protected MergeModes MergeMode
        {
            get { return MergeModes.ADD; }
        }
        #endregion

        #region Methods

        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Hook for merging another configuration into this one; the base merges nothing.
        /// </summary>
        protected virtual bool MergeConfig(XmlConfig sourceConfig)
        {
            return false;
        }

        /// <summary>
        /// Writes the document to the file, creating it; false when it cannot be written.
        /// </summary>
        public bool SaveConfig(string pathToXmlFile)
        {
            try
            {
                _xmlDocument.Save(pathToXmlFile);
                return true;
            }
            catch (Exception exception)
            {
                ToolboxConstants.LogMessageWarning("Saving " + pathToXmlFile + " failed", this, exception);
                return false;
            }
        }

        protected void copyAttributes(XmlNode source, XmlNode target)
        {
            foreach (XmlAttribute attribute in source.Attributes)
            {
                XmlAttribute copy = target.OwnerDocument.CreateAttribute(attribute.Name);
                copy.Value = attribute.Value;
                target.Attributes.Append(copy);
            }
        }
        #endregion
    }
    #endregion

    public enum MergeModes
    {
        ADD
    }
}
