/*
 * Holds one text paragraph as the list of its runs, in order; only a:r children are kept, and any
 * other child of a:p is skipped.
 */
using System.IO.Packaging;
using System.Xml;

namespace MSOffice.PowerPoint2007
{
	class PackageParagraph: PackageItem
	{
		public System.Collections.Generic.List<PackageItem> Items = new System.Collections.Generic.List<PackageItem>();
		
		public PackageParagraph()
		{ this.Type = PptPackageItemType.Paragraph; }
		
		public bool Build(XmlNode ParaNode)
		{
			// para
			foreach (XmlNode WalkNode in ParaNode.ChildNodes)
			{
				if (WalkNode.Name == "a:r")
				{
					PackageRun Run = new PackageRun();
					if (Run.BuildRun(WalkNode))
					{
						Items.Add(Run);
					}
				}
			}
			return true;
		}
	}
}
