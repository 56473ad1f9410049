/*
 * Holds the raw, unescaped text of one a:t element; WriteText escapes it.
 */
using System.IO.Packaging;

namespace MSOffice.PowerPoint2007
{
	class PackageText: PackageItem
	{
		private string text;
		public string Text
		{ get { return text; } set { text = value; } }
		
		public PackageText()
		{ this.Type = PptPackageItemType.Text; }
	}
}
