/*
 * Turns slide XML into a tree of typed items. ShapeTree keeps shapes, pictures and graphic frames;
 * Shape keeps text bodies; GraphicFrame keeps graphics, which keep tables; TextBody keeps
 * paragraphs. Each Build walks only the direct children of its node and compares qualified names
 * with fixed prefixes such as "p:" and "a:", so elements written with another prefix are skipped.
 * A child is kept only when its own Build returns true. The Type set in each constructor is what
 * the HTML writer switches and casts on.
 */
using System.IO.Packaging;
using System.Xml;

namespace MSOffice.PowerPoint2007
{
	class PackageItem
	{
		/// <summary>
		/// The codes the renderer switches on; each subclass sets its own code in its constructor.
		/// </summary>
		public enum PptPackageItemType
		{
			Slide       = 0x01,
			ShapeTree   = 0x02,
			Shape       = 0x03,
			GraphicFrame= 0x04,
			Graphic     = 0x05,
			Picture     = 0x06,
			TextBody    = 0x07,
			Paragraph   = 0x08,
			Run         = 0x09,
			Text        = 0x0A,
			Table       = 0x0B,
		};
		private PptPackageItemType type;
		public PptPackageItemType Type
		{ get{ return type; } set{ type = value; } }
	}
	
	class SlideData: PackageItem
	{
		public System.Collections.Generic.List<PackageItem> Items = new System.Collections.Generic.List<PackageItem>();
		
		public SlideData():base()
		{ this.Type = PptPackageItemType.Slide; }
		
		public bool Build(XmlNode SlideDataNode)
		{
			// slide
			foreach(XmlNode ChildNode in SlideDataNode.ChildNodes)
			{
				// Only the p:spTree child is kept; background, custom data, controls and extension
				// lists are recognised and skipped.
				if (ChildNode.Name == "p:bg"){ // 無視
				}else if (ChildNode.Name == "p:spTree"){
					ShapeTree shpTree = new ShapeTree();
					if (shpTree.Build(ChildNode))
					{
						Items.Add(shpTree);
					}
				}else if (ChildNode.Name == "p:custDataLst"){ // 無視
				}else if (ChildNode.Name == "p:controls"){ // 無視
				}else if (ChildNode.Name == "p:extLst"){	// 無視
				}
			}
			return true;
		}
	}
	
	class ShapeTree: PackageItem
	{
		public System.Collections.Generic.List<PackageItem> Items = new System.Collections.Generic.List<PackageItem>();
		
		public ShapeTree()
		{ this.Type = PptPackageItemType.ShapeTree; }
		
		public bool Build(XmlNode ShapeTreeNode)
		{
			//spTree
			foreach(XmlNode ChildNode in ShapeTreeNode.ChildNodes)
			{
				// These are separate checks, but a node has only one name, so at most one of them
				// matches; items keep their document order.
				if (ChildNode.Name == "p:sp")
				{
					Shape shp = new Shape();
					if (shp.Build(ChildNode))
					{
						Items.Add(shp);
					}
				}
				if (ChildNode.Name == "p:pic")
				{
					Picture pic = new Picture();
					if (pic.Build(ChildNode))
					{
						Items.Add(pic);
					}
				}
				if (ChildNode.Name == "p:graphicFrame")
				{
					GraphicFrame frm = new GraphicFrame();
					if (frm.Build(ChildNode))
					{
						Items.Add(frm);
					}
				}
			}
			return true;
		}
	}
	
	class Shape: PackageItem
	{
		public System.Collections.Generic.List<PackageItem> Items = new System.Collections.Generic.List<PackageItem>();
		
		public Shape()
		{ this.Type = PptPackageItemType.Shape; }
		
		public bool Build(XmlNode ShapeNode)
		{
			//sp
			foreach(XmlNode ChildNode in ShapeNode.ChildNodes)
			{
				if (ChildNode.Name == "p:txBody")
				{
					TextBody txBody = new TextBody();
					if (txBody.Build(ChildNode))
					{
						Items.Add(txBody);
					}
				}
			}
			return true;			
		}
	}
	
	class GraphicFrame: PackageItem
	{
		public System.Collections.Generic.List<PackageItem> Items = new System.Collections.Generic.List<PackageItem>();
		
		public GraphicFrame()
		{ this.Type = PptPackageItemType.GraphicFrame; }
		
		public bool Build(XmlNode GrpFrmNode)
		{
			// graphicFrame
			foreach (XmlNode ChildNode in GrpFrmNode.ChildNodes)
			{
				if (ChildNode.Name == "a:graphic")
				{
					Graphic grp = new Graphic();
					if (grp.Build(ChildNode))
					{
						Items.Add(grp);
					}
				}
			}
			return true;
		}
	}
	
	enum GraphicType
	{
		Table,
		Chart
	}
	
	class Graphic: PackageItem
	{
		/// <summary>
		/// Starts at the enum default, Table, and changes only when the graphicData uri equals the
		/// table or chart namespace.
		/// </summary>
		public GraphicType GrpType;
		public System.Collections.Generic.List<PackageItem> Items = new System.Collections.Generic.List<PackageItem>();
		
		public Graphic()
		{ this.Type = PptPackageItemType.Graphic; }
		
		private void ParseGrpType(string Uri)
		{
			// graphic
			if (Uri == "http://schemas.openxmlformats.org/drawingml/2006/table")
			{
				GrpType = GraphicType.Table;
			}
			else if (Uri == "http://schemas.openxmlformats.org/drawingml/2006/chart")
			{
				GrpType = GraphicType.Chart;
			}
		}
		
		private void ParseGrpData(XmlNode GrpDataNode)
		{
			foreach (XmlNode ChildNode in GrpDataNode.ChildNodes)
			{
				if (GrpType == GraphicType.Table && ChildNode.Name == "a:tbl")
				{
					PackageTbl tbl = new PackageTbl();
					if (tbl.BuildTbl(ChildNode))
					{
						Items.Add(tbl);
					}
				}
			}
		}
		
		public bool Build(XmlNode GrpNode)
		{
			foreach (XmlNode ChildNode in GrpNode.ChildNodes)
			{
				if (ChildNode.Name == "a:graphicData")
				{
					// ParseGrpType must run before ParseGrpData, because the data parse keeps an
					// a:tbl only when the type is Table; chart data therefore adds no items.
					foreach (XmlAttribute Attr in ChildNode.Attributes)
					{
						if (Attr.Name == "uri")
						{
							ParseGrpType(Attr.Value);
						}
					}
					ParseGrpData(ChildNode);
				}
			}
			return true;
		}
	}
	
	class TextBody: PackageItem
	{
		public System.Collections.Generic.List<PackageItem> Items = new System.Collections.Generic.List<PackageItem>();
		
		public TextBody()
		{ this.Type = PptPackageItemType.TextBody; }
		
		public bool Build(XmlNode TextBodyNode)
		{
			foreach (XmlNode WalkNode in TextBodyNode.ChildNodes)
			{
				// Only a:p children become paragraphs; any other children of the body are skipped.
				if (WalkNode.Name == "a:p")
				{
					PackageParagraph Para = new PackageParagraph();
					if (Para.Build(WalkNode))
					{
						Items.Add(Para);
					}
				}
			}
			return true;
		}
	}
}
