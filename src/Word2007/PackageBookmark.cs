/*
 * Models a bookmark element as a package item. It takes the id and name from the element's
 * attributes and builds any w:r child as an inner run, and EmptyBookmark reports whether that run
 * is present.
 */
using System;
using System.Xml;

namespace MSOffice.Word2007
{
	internal class PackageBookmark : PackageItem
	{
		string name;
		string id;
		public PackageRun InnerRun;
		public XmlNamespaceManager NameSpaceMgr;

		public string Name
		{
			set { this.name = value; }
			get { return this.name; }
		}

		public string Id
		{
			set { this.id = value; }
			get { return this.id; }
		}
		
		public PackageBookmark(XmlNamespaceManager nsmgr)
		{
			NameSpaceMgr = nsmgr;
			Type = DocPackageItemType.Bookmark;
		}

		public bool EmptyBookmark()
		{
			return this.InnerRun == null;
		}

		private void ParseAttribute(XmlAttributeCollection Attrs)
		{
			foreach (XmlAttribute attr in Attrs)
			{
				if (attr.Name == "w:id")
				{
					this.Id = attr.Value;
				}
				if (attr.Name == "w:name")
				{
					this.Name = attr.Value;
				}
			}
		}
		/// <summary>
		/// Returns true even when no run is found.
		/// </summary>
		public bool Build(XmlNode BookmarkNode)
		{
			// The run is created only when absent, so a second Build on the same object appends
			// the new run's items to the old ones.
			if (InnerRun == null) InnerRun = new PackageRun(NameSpaceMgr);
			ParseAttribute(BookmarkNode.Attributes);

			// –‹·‚³—pƒuƒbƒNƒ}[ƒNs
			if(!InnerRun.BuildRun(BookmarkNode.SelectSingleNode("w:r", NameSpaceMgr)))
			{
				// Only a bookmark with a w:r keeps its run; without one the bookmark is empty.
				InnerRun = null;
			}

			return true;
		}
	}

}
