namespace MSOffice.Excel2007
{
	//
	//	data type in cell: b, e, inlinestr, n, s, str
	//
	public enum CellDataType
	{
		/// <summary>
		/// Values start at 1, so a default zero holds no cell data type.
		/// </summary>
		Boolean = 1,
		Error = 2,
		InlineString = 3,
		Number = 4,
		SharedString = 5,
		String = 6
	}
}
