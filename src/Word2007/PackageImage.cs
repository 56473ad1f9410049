/*
 * Reads a w:drawing element as either an image or a SmartArt item. Build first looks under
 * wp:inline for a picture fill; for an image it takes the name and file name from wp:docPr, skips
 * .wmf files, converts the extent to pixels and keeps the a:blip embed id. Otherwise it looks for
 * SmartArt relationship ids and keeps only the r:dm id.
 */
using System;
using System.Xml;

namespace MSOffice.Word2007
{
	internal class PackageImage : PackageItem
	{
		string altName;
		string fileName;
		string id;
		int width;
		int height;
		public XmlNamespaceManager NameSpaceMgr;

		public string AltName
		{
			set { this.altName = value; }
			get { return this.altName; }
		}

		public string FileName
		{
			set { this.fileName = value; }
			get { return this.fileName; }
		}

		public string Id
		{
			set { this.id = value; }
			get { return this.id; }
		}

		public int Width
		{
			set { this.width = value; }
			get { return this.width; }
		}

		public int Height
		{
			set { this.height = value; }
			get { return this.height; }
		}

		public PackageImage(XmlNamespaceManager nsmgr)
		{
			// The prefixes are added to the manager passed in, so later queries through the same
			// manager can also resolve pic, wp, a and dgm.
			NameSpaceMgr = nsmgr;

			// “WŒü‚¯‚ÌDrawMLƒlƒCƒ€ƒXƒy[ƒXì¬‚Å‚«‚é‚©‚ç‚­‚é‚©
			NameSpaceMgr.AddNamespace("pic", "http://schemas.openxmlformats.org/drawingml/2006/picture");
			NameSpaceMgr.AddNamespace("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
			NameSpaceMgr.AddNamespace("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
			NameSpaceMgr.AddNamespace("dgm", "http://schemas.openxmlformats.org/drawingml/2006/diagram");
		}

		/// <summary>
		/// EMUPixel•ÏŠ·
		/// </summary>
		/// <param name="EMU"></param>
		/// <returns></returns>
		int EmuToPixel(int EMU)
		{
			// Integer division at 9525 EMU per 96-dpi pixel truncates, so 1905000 EMU gives 200 px
			// and 9524 EMU gives 0.
			return EMU / 9525;
		}

		/// <summary>
		/// ‰æ‘œƒTƒCƒY‚Ì‰ğÍ
		/// </summary>
		/// <param name="PicPropNode"></param>
		void ParsePictureSize(XmlNode PicPropNode)
		{
			if (PicPropNode == null) return;
			foreach (XmlAttribute attr in PicPropNode.Attributes)
			{
				if (attr.Name == "cx")
				{
					// int.Parse throws on a non-integer value or one beyond int range, and that
					// exception passes out of Build.
					this.Width = EmuToPixel(int.Parse(attr.Value));
				}

				if (attr.Name == "cy")
				{
					this.Height = EmuToPixel(int.Parse(attr.Value));
				}
			}
		}

		/// <summary>
		/// ‰æ‘œî•ñ‚ğŒŸõ
		/// </summary>
		/// <param name="ImageNode"></param>
		/// <returns></returns>
		public bool Build(XmlNode ImageNode)
		{
			// ‰æ‘œî•ñ‚Ì‚İ‚ğŒŸõ
			// Ž«—p”»’èƒŒƒm‚Ìw:drawingƒm[ƒh‚É‚àw:pict‚ÌPackagePic`ƒI[ƒo[‚É‚È‚é‚Ì‚ğ–h‚®
			XmlNode picNode = ImageNode.SelectSingleNode("wp:inline//pic:blipFill", NameSpaceMgr);
			// Both queries search at any depth below wp:inline only, so a drawing held in
			// wp:anchor matches neither and Build returns false.
			XmlNode RelIdsNode = ImageNode.SelectSingleNode("wp:inline//dgm:relIds", NameSpaceMgr);

			// ‰æ‘œî•ñ‚ÌŽæ“¾‚Å‚«‚½‚Æ‚«
			if (picNode != null)
			{
				// Type is set before the docPr and .wmf checks, so a rejected image still reports
				// Image, but PackageRun drops it because Build returns false.
				Type = DocPackageItemType.Image;

				// Œ™‘¼
				XmlNode nvPrNode = ImageNode.SelectSingleNode("wp:inline/wp:docPr", NameSpaceMgr);
				// An image with no wp:docPr is rejected.
				if (nvPrNode == null || picNode == null) return false;
				foreach (XmlAttribute nvAttr in nvPrNode.Attributes)
				{
					if (nvAttr.Name == "name")
					{
						this.AltName = nvAttr.Value;
					}
					else if (nvAttr.Name == "descr")
					{
						// The descr value serves as the file name, and the .wmf check below reads
						// it.
						this.FileName = nvAttr.Value;
					}
				}

				// wmf‚Ìê‡‚Í–³Ž‹
				string ext = System.IO.Path.GetExtension(this.FileName);
				// The compare ignores case, so ".WMF" is skipped too. A missing descr gives a null
				// FileName, GetExtension returns null and the image is kept.
				if (String.Equals(ext, ".wmf", StringComparison.OrdinalIgnoreCase)) return false;
				

				// ‰æ‘œ‚Ì‘å‚«‚³
				ParsePictureSize(ImageNode.SelectSingleNode("wp:inline/wp:extent", NameSpaceMgr));
				// ‰æ‘œid
				foreach (XmlNode pChild in picNode.ChildNodes)
				{
					if (pChild.Name == "a:blip")
					{
						foreach (XmlAttribute bAttr in pChild.Attributes)
						{
							if (bAttr.Name == "r:embed")
							{
								this.Id = bAttr.Value;
							}
						}

					}
				}
			}
			// SmartArt‚Ìê‡
			else if (RelIdsNode != null)
			{
				Type = DocPackageItemType.SmartArt;
				foreach (XmlAttribute attr in RelIdsNode.Attributes)
				{
					// SmartArt‚ÌID
					if (attr.Name == "r:dm")
					{
						this.Id = attr.Value;
						// Stops at the first r:dm, so other relationship ids on the element are
						// not kept.
						break;
					}
				}
			}
			else
				return false;

			return true;
		}
	}


}
