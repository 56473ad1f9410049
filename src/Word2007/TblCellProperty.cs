/*
 * Reads a cell's width from the w:w attribute of its w:tcW element and stores it converted to
 * pixels.
 */
using System.Xml;

namespace MSOffice.Word2007
{
    internal class TblCellProperty
    {
        private int width;
	    public int Width
	    {
		    get
		    {
			    return width;
		    }
		    set
		    {
			    width = value;
		    }
	    }

        private int TwipsToPixel(int Twips)
        {
            // Integer division at 15 twips per pixel (96 DPI) truncates: 2880 twips gives 192, and
            // 20 gives 1.
            return Twips / 15;
        }
        /// <summary>
        /// Returns true at the first w:tcW carrying w:w. Returns false, leaving Width unchanged, if
        /// none is found. int.Parse throws on a value that is not an integer.
        /// </summary>
        public bool Build(XmlNode tcPrNode)
        {
            foreach (XmlNode node in tcPrNode.ChildNodes)
            {
                if (node.Name == "w:tcW")
                {
                    foreach (XmlAttribute a in node.Attributes)
                    {
                        if (a.Name == "w:w")
                        {
                            Width = TwipsToPixel(int.Parse(a.Value));
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
