/*
 * Holds a text item: a string plus the PackageCharFormat applied to it. It is tagged with the Text
 * item type, so code walking PackageItem lists can tell it apart.
 */
using System;

namespace MSOffice.Word2007
{
    internal class PackageText : PackageItem
    {
        private string text;
        public string Text
        {
	        get
	        {
		        return text;
	        }
	        set
	        {
		        text = value;
	        }
        }

        private PackageCharFormat charFormat;
        public PackageCharFormat CharFormat
        {
            get { return charFormat; }
            set { charFormat = value; }
        }

        public PackageText()
        {
            Type = PackageItem.DocPackageItemType.Text;
        }
    }
}
