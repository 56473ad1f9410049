/*
 * Distinguishes header from footer, numbered one and two.
 */
namespace MSOffice.Word2007
{
	public enum HeaderFooterType
	{
		Header	= 1,
		Footer	= 2
	}
}
