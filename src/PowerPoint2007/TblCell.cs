/*
 * Builds one table cell from its a:txBody children and carries a pixel width for the td it renders
 * to.
 */
using System.IO.Packaging;
using System.Xml;
using System.Collections.Generic;

namespace MSOffice.PowerPoint2007
{
	class TblCell
	{
		public bool BuildCell(XmlNode cellNode)
		{
			foreach (XmlNode chNode in cellNode.ChildNodes)
			{
				if (chNode.Name == "a:tcPr")
				{
				}
				else if (chNode.Name == "a:txBody")
				{
					TextBody body = new TextBody();
					if (body.Build(chNode))
					{
						Items.Add(body);
					}
				}
			}
			return true;
		}
		
		public TblCellProperty CellProp = new TblCellProperty();
		
		public List<PackageItem> Items = new List<PackageItem>(); 
	}
	
	class TblCellProperty
	{
		private int width;
		public int Width
		{ get { return width; } set { width = value; } }
		
		/// <summary>
		/// Converts with integer division at 15 twips per pixel, which is 1440 twips per inch over
		/// 96 pixels: 1500 twips give 100 pixels and 29 give 1.
		/// </summary>
		private int TwipsToPixel(int Twips)
		{
			return Twips / 15;
		}
		
		/// <summary>
		/// Takes the first a:w attribute under an a:tcW child and returns true once Width is set,
		/// or false when none is found; int.Parse throws on a non-numeric value.
		/// </summary>
		public bool Build(XmlNode tcPrNode)
		{
			foreach (XmlNode chNode in tcPrNode.ChildNodes)
			{
				if (chNode.Name == "a:tcW")
				{
					foreach (XmlAttribute Attr in chNode.Attributes)
					{
						if (Attr.Name == "a:w")
						{
							Width = TwipsToPixel(int.Parse(Attr.Value));
							return true;
						}
					}
				}
			}
			return false;
		}
	}
}
