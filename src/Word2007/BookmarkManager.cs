/*
 * Keeps bookmark names with generated ids. A lookup by name gives the bookmark or its id, or null
 * for a name never added.
 */
using System;
using System.Collections.Generic;

namespace MSOffice.Word2007
{
	internal class BookmarkManager
	{
		List<Bookmark> Bookmarks = new List<Bookmark>();

		public bool ExistBookmark(string name)
		{
			return Bookmarks.Exists(bm => bm.Name == name);
		}

		public void AddBookmark(string name)
		{
			if (!ExistBookmark(name))
			{
				// Ids follow the list size, so the first three names get bmid_0, bmid_1 and
				// bmid_2, and a repeated name adds nothing.
				string cnvId = string.Format("bmid_{0}", Bookmarks.Count);

				Bookmarks.Add(new Bookmark(name, cnvId));
			}
		}

		public Bookmark GetBookmark(string name)
		{
			if (!ExistBookmark(name)) return null;

			return Bookmarks.Find(bm => bm.Name == name);
		}

		public string GetBookmarkIdForName(string name)
		{
			Bookmark bm = GetBookmark(name);
			if (bm == null)
				return null;

			return bm.Id;
		}
	}

}
