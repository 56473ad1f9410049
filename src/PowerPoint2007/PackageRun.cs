/*
 * Holds one text run. Each a:t child becomes a PackageText holding the element's inner text, and
 * the first a:rPr child becomes the run's RunProperty.
 */
using System.IO.Packaging;
using System.Xml;

namespace MSOffice.PowerPoint2007
{
	class PackageRun: PackageItem
	{
		/// <summary>
		/// Returns the text of the first text item only, or an empty string when the run has none.
		/// </summary>
		public string InnerText
		{
			get{
				foreach (PackageItem item in Items)
					if (item.Type == PptPackageItemType.Text)
						return ((PackageText)item).Text;
				return string.Empty;
			}
			private set{}
		}
		public RunProperty Property;
		public System.Collections.Generic.List<PackageItem> Items = new System.Collections.Generic.List<PackageItem>();
		public PackageRun():base(){ this.Type = PptPackageItemType.Run;
		}
		
		public bool BuildRun(XmlNode RunNode)
		{
			// A null node returns false, so PackageParagraph does not add the run.
			if (RunNode == null) return false;
			// r
			foreach (XmlNode WalkNode in RunNode.ChildNodes)
			{
				if (WalkNode.Name == "a:t")
				{
					PackageText text = new PackageText();
					text.Text = WalkNode.InnerText;
					Items.Add(text);
				}
				else if (Property == null && WalkNode.Name == "a:rPr")
				{
					Property = new RunProperty();
					Property.BuildAttribute(WalkNode);
				}
			}
			return true;
		}
	}
}
