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
        public CellDataType DataType;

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

        public CellData Data = new CellData();

        public Cell()
        {
            Type = ExlPackageItemType.Cell;
            DataType = CellDataType.Number;
        }

        /// <summary>
        /// Unknown codes leave DataType as it was, so a cell without a matching "t" stays Number.
        /// </summary>
        private void ParseType( string t)
        {
            if (t == "b")
                DataType = CellDataType.Boolean;
            else if (t == "e")
                DataType = CellDataType.Error;
            else if (t == "inlineStr")
                DataType = CellDataType.InlineString;
            else if (t == "n")
                DataType = CellDataType.Number;
            else if (t == "s")
                DataType = CellDataType.SharedString;
            else if (t == "str")
                DataType = CellDataType.String;
        }

        /// <summary>
        /// Takes the type from "t" and the address from "r", such as "B3". The result comes only
        /// from Data.ParseCellData, because reading the attributes cannot fail.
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

            return Data.ParseCellData(CellNode);
        }
    }
}
