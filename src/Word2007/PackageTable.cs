namespace MSOffice.Word2007
{
    /// <summary>
    /// Empty placeholders for table, grid and row properties; nothing is read into them yet.
    /// </summary>
    internal class TblProperty
    {

    }

        internal class TblGrid
    {

    }

    internal class TblRowProperty
    {

    }
}
