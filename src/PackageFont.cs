/*
 * Holds a run's font names and size. A field that is never set stays null, and Size stays 0.
 */
using System.Text;

namespace MSOffice
{
	public class PackageFont
	{
		double size;
		string ascii;
		string hint;
		string ansi;

		public double Size
		{
			// RunProperty stores the w:sz value unchanged, which WordprocessingML gives in
			// half-points, so 24 means 12 pt.
			set { this.size = value; }
			get { return this.size; }
		}

		public string Ascii
		{
			set { this.ascii = value; }
			get { return this.ascii; }
		}

		public string Hint
		{
			set { this.hint = value; }
			get { return this.hint; }
		}

		public string Ansi
		{
			set { this.ansi = value; }
			get { return this.ansi; }
		}
	}
}
