/*
 * Reads a paragraph's w:numPr list settings, copying the w:val of its w:ilvl and w:numId children
 * as strings into ListLevel and NumId.
 */
using System.Xml;


namespace MSOffice.Word2007
{
	/// <summary>
	/// XMLƒm[ƒh(w:numPr)
	/// </summary>
	internal class NumberingProperty
	{
		string listLevel;
		string numId;

		public string ListLevel
		{
			set { this.listLevel = value; }
			get { return this.listLevel; }
		}

		public string NumId
		{
			set { this.numId = value; }
			get { return this.numId; }
		}

		/// <summary>
		/// Other children and attributes are ignored. A missing child leaves its property
		/// unchanged, a repeated one overwrites the earlier value, and the method returns true in
		/// every case.
		/// </summary>
		public bool Build(XmlNode NumPrNode)
		{
			// Žq‚®‚à‚å‚ç‚ğ‰ñ‚·
			foreach (XmlNode node in NumPrNode.ChildNodes)
			{
				// w:iLvl‚©w:numId‚ğŒŸõ
				if (node.Name == "w:ilvl")
				{
					foreach (XmlAttribute attr in node.Attributes)
					{
						if (attr.Name == "w:val")
						{
							this.ListLevel = attr.Value;
						}
					}
				}
				else if (node.Name == "w:numId")
				{
					foreach (XmlAttribute attr in node.Attributes)
					{
						if (attr.Name == "w:val")
						{
							this.NumId = attr.Value;
						}
					}
				}
			}

			return true;
		}	
	}
}
