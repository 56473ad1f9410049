/*
 * Reads a run's a:rPr element into character format flags and a hyperlink relationship id, which
 * WriteText uses to wrap the text.
 */
using System.Xml;

namespace MSOffice.PowerPoint2007
{
	class RunProperty
	{
		public PackageCharFormat Format = new PackageCharFormat();
		
		public string RelId = string.Empty;
		
		public void BuildAttribute(XmlNode RunPropNode)
		{
			// rPr
			XmlAttributeCollection Attrs = RunPropNode.Attributes;
			// Each flag is set only for one exact value: b and i must be "1", u must be "sng" and
			// strike must be "sngStrike"; any other value leaves the flag false.
			if (Attrs.GetNamedItem("b") != null && Attrs.GetNamedItem("b").Value == "1")
			{
				Format.Bold = true;
			}
			if (Attrs.GetNamedItem("u") != null && Attrs.GetNamedItem("u").Value == "sng")
			{
				Format.UnderLine = true;
			}
			if (Attrs.GetNamedItem("i") != null && Attrs.GetNamedItem("i").Value == "1")
			{
				Format.Italic = true;
			}
			if (Attrs.GetNamedItem("strike") != null && Attrs.GetNamedItem("strike").Value == "sngStrike")
			{
				Format.Strikeout = true;
			}
			
			foreach (XmlNode ChildNode in RunPropNode.ChildNodes)
			{
				if (ChildNode.Name == "a:hlinkClick")
				{
					//a:hlinkClick
					foreach (XmlAttribute Attr in ChildNode.Attributes)
					{
						// Attr.Name is the qualified name, so the id is found only under the r
						// prefix; without a link, RelId stays empty and WriteText skips the
						// relationship lookup.
						if (Attr.Name == "r:id")
						{
							RelId = Attr.Value;
						}
					}
				}
			}
		}
	}
}
