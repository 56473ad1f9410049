using System;

namespace MSOffice.Excel2007
{
    /// <summary>
    /// セル要素
    /// </summary>
    class Cell : PackageItem
    {
        /// <summary>
        /// Set to Number by the constructor and changed only when a "t" attribute holds one of the
        /// known codes.
        /// </summary>
        public CellDataType cdType;

        private string address;
        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public CellData clData = new CellData();

        public Cell()
        {
            Type = ExlPackageItemType.Cell;
            cdType = CellDataType.Number;
        }

        /// <summary>
        /// Unknown codes leave cdType as it was, so a cell without a matching "t" stays Number.
        /// </summary>
        private void ParseType( string t)
        {
            if (t == "b")
                cdType = CellDataType.Boolean;
            else if (t == "e")
                cdType = CellDataType.Error;
            else if (t == "inlineStr")
                cdType = CellDataType.InlineString;
            else if (t == "n")
                cdType = CellDataType.Number;
            else if (t == "s")
                cdType = CellDataType.SharedString;
            else if (t == "str")
                cdType = CellDataType.String;
        }

        /// <summary>
        /// Takes the type from "t" and the address from "r", such as "B3". The result comes only
        /// from clData.ParseCellData, because reading the attributes cannot fail.
        /// </summary>
        public bool Build(System.Xml.XmlNode CellNode)
        {
            foreach (System.Xml.XmlAttribute att in CellNode.Attributes)
            {
                if (att.Name == "t")
                    ParseType(att.Value);
                if (att.Name == "r")
                    Address = att.Value;
            }

            return clData.ParseCellData(CellNode);
        }
    }
}
