/*
 * Holds a folder link (a display name, a path and a link type) and converts it to and from a
 * FolderLink XML element. Export writes the type as an attribute and writes DisplayName and Path
 * as child elements. Import parses the type, reads the children without regard to case, and passes
 * the path through FileSystemHelper.PathDesymbolizePath. Success depends only on ending up with a
 * non-empty path.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Windows.Forms;
using Common=Siemens.Welrator.Hmi.Utah.Common;

namespace Siemens.Welrator.Hmi.Utah.Library
{
	public class FolderLink
	{
		/// <summary>
		/// This default stays when the parameterless constructor is used and the imported XML has
		/// no DisplayName child.
		/// </summary>
		private string _displayName="DisplayName";
		private string _path=string.Empty;
		private string _resourceDLL=string.Empty;
		private string _resourceName=string.Empty;
		/// <summary>
		/// Kept when the Type attribute is absent or does not parse.
		/// </summary>
		private FolderLinkTypes _type=FolderLinkTypes.User;

		public FolderLink(string inName,string inPath)
		{
			_path=inPath;
			_displayName=inName;
		}

		public FolderLink()
		{
		}

		public string DisplayName
		{
			get
			{
				return _displayName;
			}
			set
			{
				_displayName=value;
			}
		}

		public string Path
		{
			get
			{
				return _path;
			}
			set
			{
				_path=value;
			}
		}

		public FolderLinkTypes LinkType
		{
			get 
			{ 
				return _type; 
			}
			set 
			{ 
				_type=value; 
			}
		}


		/// <summary>
		/// Returns null for a null document; the new element is not attached anywhere, so the
		/// caller must append it.
		/// </summary>
		public XmlElement ExportToXml(XmlDocument xmlDocument)
		{
			if(xmlDocument==null)
			{
				return null;
			}

			XmlElement myBMElement=xmlDocument.CreateElement("FolderLink");
			if(myBMElement==null)
			{
				return null;
			}

			XmlAttribute xmlAttribute=xmlDocument.CreateAttribute("Type");
			// The enum name is written here and read back by Enum.TryParse in ImportFromXml.
			xmlAttribute.InnerText=_type.ToString();
			myBMElement.Attributes.Append(xmlAttribute);

			XmlElement xmlNode=xmlDocument.CreateElement("DisplayName");
         xmlNode.InnerText=this.DisplayName;
			myBMElement.AppendChild(xmlNode);

			xmlNode=xmlDocument.CreateElement("Path");
         // Path is written as it is stored, without the symbolizing step that import reverses.
         xmlNode.InnerText=Path;
			myBMElement.AppendChild(xmlNode);

			return myBMElement;
		}

		/// <summary>
		/// Child element names are matched case-insensitively and unknown children are skipped; a
		/// known Type attribute gives the link type; the import fails only when no non-empty Path
		/// results.
		/// </summary>
		public bool ImportFromXml(XmlNode inElement)
		{
			if(inElement==null)
			{
				return false;
			}

			FolderLinkTypes type;
			XmlAttribute typeAttribute=inElement.Attributes==null ? null : inElement.Attributes["Type"];
			// Because of ignoreCase, "user" and "User" both give FolderLinkTypes.User.
			if(typeAttribute!=null && Enum.TryParse(typeAttribute.InnerText,true,out type))
			{
				_type=type;
			}

			string nameLower=null;
			XmlNodeList nodeList=inElement.ChildNodes;
			foreach(XmlNode subElement in nodeList)
			{
            // Invariant lowercasing lets "PATH" and "Path" both match the cases below.
            nameLower=subElement.Name.ToLower(CultureInfo.InvariantCulture);
				switch(nameLower)
				{
					case "displayname":
						_displayName= subElement.InnerText;
						break;
					case "path":
                  // If the same child appears more than once, the last one wins.
                  _path = FileSystemHelper.PathDesymbolizePath(subElement.InnerText);
						break;
					case "resourcedll":
						_resourceDLL=subElement.InnerText;
						break;
					case "resourcestring":
						_resourceName=subElement.InnerText;
						break;
				}
			}

         // A path already set before the call counts, so XML without a Path child still succeeds
         // in that case.
         if(_path== null || _path.Length==0)
			{
				return false;
			}
			return true;
		}

	}
}
