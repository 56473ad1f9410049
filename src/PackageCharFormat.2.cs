/*
 * Holds four on/off character styles for a run. Each starts false, and RunProperty.BuildAttribute
 * turns on those whose element appears in the run's formatting.
 */
namespace MSOffice
{
	public class PackageCharFormat
	{
		bool bold;
		bool italic;
		bool underLine;
		bool strikeout;

		public bool Bold
		{
			set { this.bold = value; }
			get { return this.bold; }
		}

		public bool Italic
		{
			set { this.italic = value; }
			get { return this.italic; }
		}

		public bool UnderLine
		{
			set { this.underLine = value; }
			get { return this.underLine; }
		}

		public bool Strikeout
		{
			set { this.strikeout = value; }
			get { return this.strikeout; }
		}

		/// <summary>
		/// Bool fields already default to false, so these assignments only make the starting state
		/// explicit.
		/// </summary>
		public PackageCharFormat()
		{
			this.Bold = false;
			this.Italic = false;
			this.UnderLine = false;
			this.Strikeout = false;
		}
	}
}
