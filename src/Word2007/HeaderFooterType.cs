/*
 * Tells headers from footers, numbered 1 and 2.
 */
namespace MSOffice.Word2007
{
    public enum HeaderFooterType
    {
        Header = 1,
        Footer = 2
    }
}
