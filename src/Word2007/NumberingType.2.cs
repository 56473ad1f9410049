/*
 * Numbering kinds: zero means none, then bullet and decimal.
 */
namespace MSOffice.Word2007
{
	public enum NumberingType
	{
		None	= 0,
		Bullet	= 1,
		Decimal	= 2
	}
}
