/*
 * Reads a w:sectPr element into a list of header and footer references, each with its relationship
 * id, page type and kind.
 */
using System.Collections.Generic;
using System.Xml;

namespace MSOffice.Word2007
{
	internal class PackageSection
	{
		private int _sectionCount = 0;
		public List<PackageHeaderFooter> HeaderFooters = new List<PackageHeaderFooter>();
		public int SectionCount
		{
			get { return _sectionCount; }
			set { _sectionCount = value; }
		}
		public bool Build(XmlNode SectionNode)
		{
			// The count rises on each Build call, so one PackageSection used for two w:sectPr
			// elements shows 2 and holds both sets of references in one list.
			SectionCount += 1;
			foreach(XmlNode node in SectionNode.ChildNodes)
			{
				if(node.Name == "w:headerReference" ||
					node.Name == "w:footerReference")
				{
					PackageHeaderFooter headerFooter = new PackageHeaderFooter();
					if(headerFooter.Build(node))
					{
						this.HeaderFooters.Add(headerFooter);
					}
				}
			}
			return true;
		}
	}
	// w:headerReference r:idForm
	class PackageHeaderFooter
	{
		private string id;
		private string pageType;
		private HeaderFooterType hfType;

		public string Id
		{
			set { this.id = value; }
			get { return this.id; }
		}

		public string PageType
		{
			set { this.pageType = value; }
			get { return this.pageType; }
		}

		public HeaderFooterType HFType
		{
			get { return hfType; }
			set { hfType = value; }
		}

		/// <summary>
		/// Returns false for any other element name and leaves Id and PageType unset.
		/// PackageSection passes only the two reference names.
		/// </summary>
		public bool Build(XmlNode Node)
		{
			if (Node.Name == "w:headerReference")
			{
				HFType = HeaderFooterType.Header;
			}
			else if (Node.Name == "w:footerReference")
			{
				HFType = HeaderFooterType.Footer;
			}
			else { return false; }
			foreach (XmlAttribute attr in Node.Attributes)
			{
				if (attr.Name == "r:id")
				{
					this.Id = attr.Value;
				}
				if (attr.Name == "w:type")
				{
					this.PageType = attr.Value;
				}
			}
			return true;
		}
	}

}
