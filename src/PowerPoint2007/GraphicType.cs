/*
 * Names the two graphic kinds, Table and Chart, numbered from 1.
 */
namespace MSOffice.PowerPoint2007
{
	public enum GraphicType
    {
        Table = 1,
        Chart
    }
}
