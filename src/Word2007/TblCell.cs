/*
 * Builds one w:tc cell. It reads the optional w:tcPr into CellProp first, then turns each direct
 * w:p child into a PackageParagraph, keeping document order.
 */
using System.Collections.Generic;
using System.Xml;

namespace MSOffice.Word2007
{
    internal class TblCell
    {
        public TblCellProperty CellProp = new TblCellProperty();

        public List<PackageParagraph> Paras = new List<PackageParagraph>();

        private XmlNamespaceManager NameSpaceMgr;
        public TblCell(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
        }

        public bool BuildCell(XmlNode cellNode)
        {

            XmlNode tcPr = cellNode.SelectSingleNode("w:tcPr", NameSpaceMgr);
            if (tcPr != null)
            {
                CellProp.Build(tcPr);
            }

            //A table cell must contain at least one block-level elements (such as <p>) , even if it"s empty 
            XmlNodeList paras = cellNode.SelectNodes("w:p", NameSpaceMgr);

            // Only w:p children are selected, so other block-level content in the cell, such as a
            // nested w:tbl, is not collected.
            PackageParagraph Para = null;
            foreach (XmlNode paraNode in paras)
            {
                Para = new PackageParagraph(NameSpaceMgr);
                if (Para.BuildPara(paraNode))
                {
                    Paras.Add(Para);
                }
            }

            // Always reports success, even for a cell with no paragraphs.
            return true;
        }
    }
}
