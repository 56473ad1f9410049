/*
 * Numbers the two graphic kinds, table and chart, starting at one.
 */
namespace MSOffice.PowerPoint2007
{
	public enum GraphicType
	{
		Table	= 1,
		Chart	= 2
	}
}
