using System.Collections.Generic;
using System.IO.Packaging;

namespace MSOffice.PowerPoint2007
{
	class Slide: PackageItem
	{
		private int sno;
		public int SlideNumber
		{ get { return sno; } set { sno = value; } }
		
		public List<PackageItem> Items = new List<PackageItem>();
		
		public Slide(){}
	}
}
