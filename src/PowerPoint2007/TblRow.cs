/*
 * Builds one table row as its a:tc cells in document order; row properties are matched and
 * skipped.
 */
using System.Collections.Generic;
using System.Xml;


namespace MSOffice.PowerPoint2007
{
	class TblRow
	{
		private TblRowProperty prop = new TblRowProperty();
		
		public List<TblCell> Cells = new List<TblCell>();
		
		public bool BuildRow(XmlNode rowNode)
		{
			foreach (XmlNode chNode in rowNode.ChildNodes)
			{
				if (chNode.Name == "a:trPr")
				{
				}
				else if (chNode.Name == "a:tc")
				{
					TblCell Cell = new TblCell();
					if (Cell.BuildCell(chNode))
					{
						Cells.Add(Cell);
					}
				}
			}
			return true;
		}
	}
	
	class TblRowProperty
	{
		public TblRowProperty(){ }
	}
}
