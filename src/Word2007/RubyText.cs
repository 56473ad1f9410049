/*
 * Builds a w:rt element's first w:r child as the ruby reading run. A missing w:rt or w:r makes
 * Build return false.
 */
using System.Xml;

namespace MSOffice.Word2007
{
	class RubyText
	{
		public PackageRun InnerRun;	//Ž–ŽÀãRuby‚Ìƒ‹ƒrí•ñ‚Íw:rˆÈ‰º‚É‚ ‚é‚ªA
		//Constructor‚És‚È‚í‚¸AŽæ“¾‚·‚é‚Æ‚«‚És‚¤‚æ‚¤‚É‚·‚é
		public XmlNamespaceManager NameSpaceMgr;

		public RubyText(XmlNamespaceManager nsmgr)
		{
			NameSpaceMgr = nsmgr;
		}

		public bool Build(XmlNode TextNode)
		{
			if (TextNode == null) return false;
			// The run is kept between calls, so a second Build appends to it.
			if (this.InnerRun == null) this.InnerRun = new PackageRun(NameSpaceMgr);

			return this.InnerRun.BuildRun(TextNode.SelectSingleNode("w:r", NameSpaceMgr));
		}
	}

}
