/*
 * Reads a paragraph's w:pPr children, taking list numbering from w:numPr and section settings from
 * w:sectPr. A null node leaves everything unset.
 */
using System.Xml;


namespace MSOffice.Word2007
{
	/// <summary>
	/// ParagraphPropNode
	/// </summary>
	internal class ParagraphProperty
	{
		public NumberingProperty NumPr;
		public PackageSection Section = new PackageSection();
		bool sectSep = false;		// 段落区切りフラグ
		public bool SectionSeparator
		{
			get { return this.sectSep; }
			set { this.sectSep = value; }
		}

		public void BuildParagraphProperty(XmlNode ParaPropNode)
		{
			if (ParaPropNode == null)
				return;

			foreach (XmlNode node in ParaPropNode.ChildNodes) 
			{
				// リスト番号
				if (node.Name == "w:numPr") 
				{
					this.NumPr = new NumberingProperty();
					this.NumPr.Build(node);
				}
				// 段落区切り
				else if (node.Name == "w:sectPr") 
				{
					// A w:sectPr marks the paragraph as a section end, and a second one is added
					// to the same Section.
					this.SectionSeparator = true;
					this.Section.Build(node);
				}
			}
		}
	}
}
