/*
 * Gathers the paragraphs of any text box inside a VML w:pict as PackageParagraph items.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace MSOffice.Word2007
{
	class PackagePicture : PackageItem
	{
		public XmlNamespaceManager NameSpaceMgr;
		public List<PackageParagraph> Paras = new List<PackageParagraph>();

		public PackagePicture(XmlNamespaceManager nsmgr)
		{
			NameSpaceMgr = nsmgr;
			Type = DocPackageItemType.Picture;
			NameSpaceMgr.AddNamespace("v", "urn:schemas-microsoft-com:vml");
		}

		public bool Build(XmlNode PictNode)
		{
			XmlNodeList paraList = PictNode.SelectNodes(".//w:txbxContent/w:p", NameSpaceMgr);

			PackageParagraph para = null;
			foreach (XmlNode paraNode in paraList)
			{
				para = new PackageParagraph(NameSpaceMgr);
				// A paragraph whose BuildPara fails is dropped, and Build still returns true even
				// when no paragraph is found.
				if (para.BuildPara(paraNode))
				{
					this.Paras.Add(para);
				}
			}

			return true;
		}
	}
}
