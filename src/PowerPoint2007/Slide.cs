/*
 * Holds one slide's one-based number in presentation order and the shape tree parsed for it, both
 * filled by ooxPowerpoint.LoadPackage.
 */
using System.Collections.Generic;
using System.IO.Packaging;

namespace MSOffice.PowerPoint2007
{
	class Slide: PackageItem
	{
		private int slideNumber;
		public int SlideNumber
		{ get { return slideNumber; } set { slideNumber = value; } }
		
		public List<PackageItem> Items = new List<PackageItem>();
		
		public Slide(){}
	}
}
