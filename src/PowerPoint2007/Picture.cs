/*
 * Reads a PresentationML picture element into four string properties. Build walks the element's
 * direct children, passing p:blipFill to ParseBlipFill for the r:embed relationship id, and
 * p:nvPicPr to ParsePicPr for the cNvPr descr text and the placeholder's type and idx. Nodes with
 * any other name are ignored, properties never matched stay null, and Build returns true whatever
 * it finds.
 */
using System.Xml;

namespace MSOffice.PowerPoint2007
{
	//
	//	Base class
	//	Name	= PackageItem
	internal class Picture : PackageItem
	{
		//
		//	attributes
		private string	id;
		private string	filename;
		private string	type;
		private string	idx;

		/// <summary>
		/// Sets the inherited Type so this item is marked as a picture.
		/// </summary>
		public Picture()
		{
			Type	= PptPackageItemType.Picture;
		}

		public string Id
		{
			get	{ return id; }
			set	{ id = value; }
		}

		public string FileName
		{
			get	{ return filename; }
			set	{ filename = value; }
		}

		public string PicType
		{
			get	{ return type; }
			set	{ type = value; }
		}

		public string PicIndex
		{
			get	{ return idx; }
			set	{ idx = value; }
		}

		//
		//	blipFill
		private void ParseBlipFill(XmlNode blipFillNode)
		{
			foreach(XmlNode node in blipFillNode.ChildNodes)
			{
				// Matching is on the prefixed Name, so only the exact prefix shown matches; when
				// several attributes match, the last one read wins.
				if( node.Name == "a:blip" )
				{
					foreach(XmlAttribute attr in node.Attributes)
					{
						if( attr.Name == "r:embed" )
						{
							Id	= attr.Value;
						}
					}
				}
			}
		}

		//
		//	nvPicPr
		private void ParsePicPr(XmlNode PicPrNode)
		{
			foreach(XmlNode node in PicPrNode.ChildNodes)
			{
				if( node.Name == "p:cNvPr" )
				{
					//	cNvPr
					foreach(XmlAttribute attr in node.Attributes)
					{
						if( attr.Name == "descr" )
						{
							FileName	= attr.Value;
						}
					}
				}
				else if( node.Name == "p:nvPr" )
				{	//	nvPr
					foreach(XmlNode nvPrNode in node.ChildNodes)
					{
						if( nvPrNode.Name == "p:ph" )
						{
							foreach(XmlAttribute attr in nvPrNode.Attributes)
							{
								if( attr.Name == "type" )
								{
									PicType	= attr.Value;
								}
								else if ( attr.Name == "idx" )
								{
									PicIndex=attr.Value;
								}
							}
						}
					}
				}
			}
		}

		public bool Build(XmlNode PictureNode)
		{
			foreach(XmlNode node in PictureNode.ChildNodes)
			{
				if( node.Name == "p:blipFill" )
				{
					ParseBlipFill(node);
				}
				else if ( node.Name == "p:nvPicPr" )
				{
					ParsePicPr(node);
				}
			}
			return true;
		}
	}
}
