/*
 * Builds a table as the list of its a:tr rows in document order, with each row parsed by TblRow;
 * other children of a:tbl are skipped.
 */
using System.IO.Packaging;
using System.Xml;
using System.Collections.Generic;

namespace MSOffice.PowerPoint2007
{
	class PackageTbl: PackageItem
	{
		private TblProperty prop = new TblProperty();
		private TblGrid grid = new TblGrid();
		
		public List<TblRow> Rows = new List<TblRow>();
		
		public PackageTbl()
		{
			this.Type = PptPackageItemType.Table;
		}
		
		public bool BuildTbl(XmlNode tblNode)
		{
			foreach (XmlNode chNode in tblNode.ChildNodes)
			{
				if (chNode.Name == "a:tr")
				{
					TblRow Row = new TblRow();
					if (Row.BuildRow(chNode))
					{
						Rows.Add(Row);
					}
				}
			}
			return true;
		}
	}
	
	class TblProperty
	{
		public TblProperty(){ }
	}
	
	class TblGrid
	{
		public TblGrid(){ }
	}
}
