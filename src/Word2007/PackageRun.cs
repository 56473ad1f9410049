/*
 * Turns a w:r element into a run item. Its w:rPr goes into a RunProperty, and its text, drawing,
 * ruby and VML picture children become package items in document order. A child is kept only when
 * its own Build succeeds, and every child builder shares the run's namespace manager. RunProperty
 * records bold, italic, underline and strike flags plus font names and size.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections.Generic;

namespace MSOffice.Word2007
{
	internal class PackageRun : PackageItem
	{
		
		//---- public ----
		public string InnerText
		{
			get {
				// Only the first text item is returned, so a run with two w:t children shows just
				// the first, and a run without text gives String.Empty.
				foreach (PackageItem item in this.Items) 
				{
					if (item.Type == DocPackageItemType.Text) 
					{
						return ((PackageText)item).Text;
					}
				}
				return String.Empty;
			}
			private set { 
			}
		}
		public RunProperty Property;
		public List<PackageItem> Items = new List<PackageItem>();
		public XmlNamespaceManager NameSpaceMgr;

		//---- public functions ----
		public PackageRun(XmlNamespaceManager nsmgr)
		{
			NameSpaceMgr = nsmgr;
			Type = DocPackageItemType.Run;
		}

		public bool BuildRun(XmlNode RunNode)
		{
			// A null node, as when a caller's w:r query finds nothing, returns false, and any
			// non-null run returns true.
			if (RunNode == null) return false;
			// Formatting is parsed before the children, so Property is set even when the run has
			// no text.
			BuildInlineAttribute(RunNode);

			// ‡‚ÉŒŸõ‚µ‚Ä‚¢‚­
			foreach (XmlNode node in RunNode.ChildNodes)
			{
				// Children other than these four names, including w:rPr itself, are skipped here.
				if (node.Name == "w:t")
				{
					// TEXT
					PackageText text = new PackageText();
					text.Text = node.InnerText;
					this.Items.Add(text);
				}
				else if (node.Name == "w:drawing")
				{
					// IMAGE
					PackageImage img = new PackageImage(NameSpaceMgr);
					// A drawing that Build rejects, such as an anchored or .wmf image, stays out
					// of Items.
					if (img.Build(node))
					{
						this.Items.Add(img);
					}
				}
				else if (node.Name == "w:ruby")
				{
					// ruby
					PackageRuby rby = new PackageRuby(NameSpaceMgr);
					if (rby.Build(node))
					{
						this.Items.Add(rby);
					}
				}
				else if (node.Name == "w:pict")
				{
					// PICTURE
					PackagePicture pct = new PackagePicture(NameSpaceMgr);
					if (pct.Build(node))
					{
						this.Items.Add(pct);
					}
				}
			}

			return true;
		}
		/// <summary>
		/// •¶šƒvƒƒpƒeƒ‹‚Ì‰ğÍ
		/// </summary>
		/// <param name="RunNode"></param>
		/// <returns></returns>
		public bool BuildInlineAttribute(XmlNode RunNode)
		{
			bool result = false;

			// •¶šƒvƒƒpƒeƒ‹w:rPr‚Ìˆ—
			XmlNode rPrNode = RunNode.SelectSingleNode("w:rPr", NameSpaceMgr);
			// Without w:rPr, Property keeps its earlier value, null for a new run, and the method
			// returns false. BuildRun ignores that result.
			if (rPrNode != null)
			{
				Property = new RunProperty(NameSpaceMgr);
				result = Property.BuildAttribute(rPrNode);
			}

			return result;
		}	
	}

	/// <summary>
	/// ƒƒCƒ“•¶•ƒXƒ^ƒCƒ‹
	/// </summary>
	internal class RunProperty
	{
		private System.Xml.XmlNamespaceManager NameSpaceMgr;

		/// <summary>
		/// Both are created along with the object and hold defaults until BuildAttribute sets them.
		/// </summary>
		public PackageCharFormat format = new PackageCharFormat();
		public PackageFont font = new PackageFont();

		public RunProperty(System.Xml.XmlNamespaceManager NsMgr)
		{
			NameSpaceMgr = NsMgr;
		}

		/// <summary>
		/// Each element is tested on its own, so a bold run keeps its italic, font and size too.
		/// Always returns true.
		/// </summary>
		public bool BuildAttribute(XmlNode AttrNode)
		{
			XmlNode valNode = null;

			// Presence alone counts, so w:b with w:val of 0 still sets Bold, and these checks
			// never turn a flag off.
			if (AttrNode.SelectSingleNode("w:b", NameSpaceMgr) != null)
			{
				format.Bold = true;
			}
			if (AttrNode.SelectSingleNode("w:i", NameSpaceMgr) != null)
			{
				format.Italic = true;
			}
			if (AttrNode.SelectSingleNode("w:u", NameSpaceMgr) != null)
			{
				format.UnderLine = true;
			}
			// Single and double strikethrough both set the one Strikeout flag.
			if (AttrNode.SelectSingleNode("w:strike", NameSpaceMgr) != null ||
					AttrNode.SelectSingleNode("w:dstrike", NameSpaceMgr) != null)
			{
				format.Strikeout = true;
			}
			if ((valNode = AttrNode.SelectSingleNode("w:rFonts/@w:ascii", NameSpaceMgr)) != null)
			{
				font.Ascii = valNode.Value;
			}
			if ((valNode = AttrNode.SelectSingleNode("w:rFonts/@w:hint", NameSpaceMgr)) != null)
			{
				font.Hint = valNode.Value;
			}
			if ((valNode = AttrNode.SelectSingleNode("w:rFonts/@w:hAnsi", NameSpaceMgr)) != null)
			{
				font.Ansi = valNode.Value;
			}
			if ((valNode = AttrNode.SelectSingleNode("w:sz/@w:val", NameSpaceMgr)) != null)
			{
				// double.Parse follows the current culture and throws on a non-numeric value.
				font.Size = double.Parse(valNode.Value);
			}
			return true;
		}
	}
}
