/*
 * Declares an empty ruby property type with no members.
 */
namespace MSOffice.Word2007
{
	internal class RubyProperty
	{
	}
}
