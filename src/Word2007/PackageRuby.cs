/*
 * Holds a ruby annotation as a base run from w:rubyBase and a reading run from w:rt. Build
 * succeeds only when both parse.
 */
using System;
using System.Xml;

namespace MSOffice.Word2007
{
	internal class PackageRuby : PackageItem
	{
		public RubyBase rbBase = null;
		public RubyText rbText = null;
		public XmlNamespaceManager NameSpaceMgr;

		public PackageRuby(XmlNamespaceManager nsmgr)
		{
			NameSpaceMgr = nsmgr;
			Type = DocPackageItemType.Ruby;
			rbBase = new RubyBase(NameSpaceMgr);
			rbText = new RubyText(NameSpaceMgr);
		}

		public bool Ready()
		{
			bool ready = false;

			if (this.rbBase != null && 
				this.rbText != null)
			{
				if (this.rbBase.InnerRun != null &&
					this.rbText.InnerRun != null )
				{
					// Both runs must exist, but text in either one is enough, so a base with an
					// empty reading still counts as ready.
					if (!(this.rbBase.InnerRun.InnerText == String.Empty) ||
						!(this.rbText.InnerRun.InnerText == String.Empty))
					{
						ready = true;
					}
				}
			}

			return ready;
		}

		public bool Build(XmlNode RubyNode)
		{
			bool result = false;

			// The && skips parsing w:rt when the base fails.
			if (this.rbBase.Build(RubyNode.SelectSingleNode("w:rubyBase", NameSpaceMgr)) &&
				this.rbText.Build(RubyNode.SelectSingleNode("w:rt", NameSpaceMgr)))
			{
				result = true;
			}

			return result;
		}
	}

}
