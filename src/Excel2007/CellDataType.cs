/*
 * Lists the kinds of value a cell can hold, numbered from 1.
 */
using System;
using System.IO.Packaging;
using System.Xml.XPath;

namespace MSOffice.Excel2007
{
    public enum CellDataType { Boolean = 1, Error, InlineString, Number, SharedString, String };
}
