/*
 * Builds a w:rubyBase element's first w:r child as the base run. A missing element or run makes
 * Build return false.
 */
using System.Xml;

namespace MSOffice.Word2007
{
	class RubyBase
	{
		public PackageRun InnerRun;
		public XmlNamespaceManager NameSpaceMgr;

		public RubyBase(XmlNamespaceManager nsmgr)
		{
			NameSpaceMgr = nsmgr;
		}

		public bool Build(XmlNode BaseNode)
		{
			if (BaseNode == null) return false;
			if (this.InnerRun == null) this.InnerRun = new PackageRun(NameSpaceMgr);

			return this.InnerRun.BuildRun(BaseNode.SelectSingleNode("w:r", NameSpaceMgr));
		}
	}

}
