/*
 * Pairs a bookmark's name with the id that BookmarkManager generates for it, such as bmid_0 for
 * the first name added.
 */
namespace MSOffice.Word2007
{
	/// <summary>
	/// ”•ñ‚ğŠi”[‚·‚é
	/// </summary>
	internal class Bookmark
	{
		string id;
		string name;

		public string Id
		{
			set { this.id = value; }
			get { return this.id; }
		}

		public string Name
		{
			set { this.name = value; }
			get { return this.name; }
		}

		public Bookmark(string name, string id)
		{
			Name = name;
			Id = id;
		}
	}
}
