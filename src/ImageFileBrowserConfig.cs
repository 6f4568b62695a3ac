/*
 * Stores image browser folder links in an XML configuration whose root holds one FolderLinks
 * element with FolderLink children. Initialize sets the root name and version for the base
 * configuration. The FolderLinks property turns those children into FolderLink objects and back,
 * and MergeConfig copies in links from another configuration whose Key is not yet present. Reads
 * and writes go through the FolderLinks element, so a document without it yields an empty list and
 * ignores assignments.
 */
using System;
using System.Collections;
using System.Xml;
using System.Globalization;
using Siemens.Welrator.Hmi.Utah.Library;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region xml-node-names
    public class ImageFileBrowserConfig : XmlConfig
    {
        private const string _XmlNodeNameFolderLink = "FolderLink";

        /// <summary>
        /// Adds an empty FolderLinks element under the root only when the document already has a
        /// root; otherwise the getter and setter find no FolderLinks and do nothing.
        /// </summary>
        public ImageFileBrowserConfig()
        {
            XmlNode xml_root = this.XmlDocument.DocumentElement;
            if (xml_root != null)
            {
                XmlNode xml_folderlinks = this.XmlDocument.CreateElement("FolderLinks");
                xml_root.AppendChild(xml_folderlinks);
            }
        }

        public ImageFileBrowserConfig(string pathToXmlFile)
            : base(pathToXmlFile)
        {
        }

        #region overrides to enable XML serialization

        protected override void Initialize()
        {
            this.XMLROOTNAME = "ImageFileBrowser";
            this.XMLROOTCOMMENT = "data of the image file browser";
            this.XMLCURRENTVERSION = "1.00";
            this.CURRENTMAJORVERSION = 1;
            this.CURRENTMINORVERSION = 0;
            this.NAME = "ImageFileBrowser";
        }

        protected override bool MergeConfig(XmlConfig sourceConfig)
        {
            XmlNode xml_root = this.XmlDocument.DocumentElement.SelectSingleNode("FolderLinks");
            XmlNode xml_sourceRoot = sourceConfig.XmlDocument.DocumentElement;

            xml_sourceRoot = xml_sourceRoot.SelectSingleNode("FolderLinks");
            XmlNode xml_currentNode = null;

            // Store a clone of this document element in case of failure
            XmlNode xml_backup = this.XmlDocument.DocumentElement.Clone();

            try
            {
                // A missing source FolderLinks element makes this loop throw inside the try, which
                // restores the backup and returns false. Duplicate keys in the source collapse to
                // one: with two FolderLink entries Key="A", the first is appended to this
                // FolderLinks element, so the lookup for the second finds it and skips it.
                for (int i = 0; i < xml_sourceRoot.ChildNodes.Count; ++i)
                {
                    xml_currentNode = xml_sourceRoot.ChildNodes[i];
                    if (_XmlNodeNameFolderLink != xml_currentNode.Name) continue;

                    // Source entries without a Key attribute are skipped, as are children that are
                    // not FolderLink elements.
                    XmlAttribute key = xml_currentNode.Attributes["Key"];
                    if (null != key)
                    {
                        // The lookup runs against this FolderLinks element, so only FolderLink
                        // nodes directly under it count as existing matches.
                        XmlNode xml_existingNodeMatch = FindFolderLinkByKey(xml_root, key.InnerText);
                        if (xml_existingNodeMatch == null)
                        {
                            // Existing keys are never overwritten; a new key is copied only when
                            // MergeMode is ADD, otherwise the source entry is dropped.
                            if (MergeModes.ADD == MergeMode)
                            {
                                // The element is created from this document and filled from the
                                // source's inner XML and attributes, because a node owned by one
                                // XmlDocument cannot be appended to another without importing it.
                                XmlNode xmlNew = this.XmlDocument.CreateElement(_XmlNodeNameFolderLink);
                                xmlNew.InnerXml = xml_currentNode.InnerXml;
                                this.copyAttributes(xml_currentNode, xmlNew);
                                xml_root.AppendChild(xmlNew);
                            }
                        }
                    }
                }
            }
            catch (System.OutOfMemoryException mex)
            {
                // Out of memory is logged and rethrown without restoring the backup.
                ToolboxConstants.LogMessageError("OutOfMemory-Exception while merging toolbox-files.", this, mex);
                throw;
            }
            catch(Exception ex)
            {
                ToolboxConstants.LogMessageWarning("Merging of ToolboxItems failed", this, ex);
                // Restore
                this.XmlDocument.ReplaceChild(xml_backup, this.XmlDocument.DocumentElement);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first direct FolderLink child whose Key attribute equals key by ordinal,
        /// case-sensitive comparison, or null; children without attributes, such as text or comment
        /// nodes, are skipped.
        /// </summary>
        private static XmlNode FindFolderLinkByKey(XmlNode parent, string key)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.Name != _XmlNodeNameFolderLink || child.Attributes == null) continue;

                XmlAttribute attrib = child.Attributes["Key"];
                if (attrib != null && attrib.Value == key)
                {
                    return child;
                }
            }
            return null;
        }
        #endregion

        // Folderlinks
        #region IImageFileBrowserControl Member

        public ArrayList FolderLinks
        {
            get
            {
                // Builds a new list on each read, so changes to it are not written back; assign
                // the property to store links.
                ArrayList list = new ArrayList(10);
                if (this.IsValid)
                {
                    XmlNode xml_root = this.XmlDocument.DocumentElement;
                    if (xml_root != null)
                    {
                        xml_root = xml_root.SelectSingleNode("FolderLinks");
                    }
                    if (xml_root != null)
                    {
                        // The Type attribute sits on the FolderLinks element, not on each link, so
                        // every link read here gets the same type, User when the attribute is
                        // absent.
                        FolderLinkTypes type = FolderLinkTypes.User;
                        XmlAttribute xml_attrib = xml_root.Attributes["Type"];
                        if (xml_attrib != null)
                        {
                            type = GetFolderLinkType(xml_attrib.InnerText);
                        }
                        XmlNode xml_folderLink = null;
                        FolderLink unpackedFolderLink = null;
                        for (int i = 0; i < xml_root.ChildNodes.Count; ++i)
                        {
                            xml_folderLink = xml_root.ChildNodes[i];
                            if (xml_folderLink.Name != _XmlNodeNameFolderLink) continue;

                            unpackedFolderLink = new FolderLink();
                            // Links that fail to import are left out instead of aborting the read.
                            if (unpackedFolderLink.ImportFromXml(xml_folderLink))
                            {
                                unpackedFolderLink.LinkType = type;
                                list.Add(unpackedFolderLink);
                            }
                        }
                    }
                }
                return list;
            }
            set
            {
                // Existing FolderLink children are not removed, so an assignment appends the given
                // links to the ones already stored; entries that are not FolderLink objects, and
                // links whose export throws or returns null, are skipped.
                if (value == null || !this.IsValid) return;

                XmlNode xml_documentElement = this.XmlDocument.DocumentElement;
                if (xml_documentElement == null)
                    return;

                XmlNode xml_root = xml_documentElement;
                if (xml_root != null)
                {
                    xml_root = xml_root.SelectSingleNode("FolderLinks");
                }
                if (xml_root == null)
                    return;

                // create a node for each folder link in the list
                FolderLink folderLink = null;
                for (int i = 0; i < value.Count; ++i)
                {
                    folderLink = value[i] as FolderLink;
                    XmlElement newNode = null;

                    // unpack the Folder link into the XmlNode
                    if (null != folderLink)
                    {

                        try
                        {
                            newNode = folderLink.ExportToXml(this.XmlDocument);
                        }
                        catch (Exception)
                        {
                            newNode = null;
                        }
                        if (newNode != null)
                        {
                            xml_root.AppendChild(newNode);
                        }
                    }
                }
            }
        }
        #endregion


        private FolderLinkTypes GetFolderLinkType(string text)
        {
            FolderLinkTypes type = FolderLinkTypes.User;
            // Matches case-insensitively with the invariant culture: "SYSTEM" lowercases to
            // "system" and maps to System, "addon" to AddOn; null, empty or unknown text maps to
            // User.
            if (text == null || text.Length == 0)
            {
                return type;
            }
            switch (text.ToLower(CultureInfo.InvariantCulture))
            {
                case "system":
                    type = FolderLinkTypes.System;
                    break;
                case "addon":
                    type = FolderLinkTypes.AddOn;
                    break;
                case "user":
                    type = FolderLinkTypes.User;
                    break;
                default:
                    type = FolderLinkTypes.User;
                    break;
            }

            return type;
        }
    }
    #endregion
}
