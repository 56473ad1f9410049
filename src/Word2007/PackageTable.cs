/*
 * Walks a w:tbl element into a table model. Each direct w:tr child becomes a TblRow, and each w:tc
 * in a row becomes a TblCell built by TblCell.BuildCell. Rows and cells keep document order, and
 * one namespace manager is handed down to every level.
 */
using System.Collections.Generic;
using System.Xml;

namespace MSOffice.Word2007
{
    /// <summary>
    /// w:tbl: its rows (w:tr) of cells (w:tc).
    /// </summary>
    class PackageTable : PackageItem
    {
        public List<TblRow> Rows = new List<TblRow>();
        private XmlNamespaceManager NameSpaceMgr;

        public PackageTable(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
            Type = DocPackageItemType.Table;
        }

        public bool Build(XmlNode tblNode)
        {
            // The relative XPath selects only direct w:tr children, so rows of tables nested
            // inside cells are not collected here.
            foreach (XmlNode node in tblNode.SelectNodes("w:tr", NameSpaceMgr))
            {
                TblRow row = new TblRow(NameSpaceMgr);
                if (row.Build(node))
                {
                    Rows.Add(row);
                }
            }
            return true;
        }
    }

    class TblRow
    {
        public List<TblCell> Cells = new List<TblCell>();
        private XmlNamespaceManager NameSpaceMgr;

        public TblRow(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
        }

        public bool Build(XmlNode rowNode)
        {
            // Only direct w:tc children are taken. A row with none still returns true and is kept
            // by the table as an empty row.
            foreach (XmlNode node in rowNode.SelectNodes("w:tc", NameSpaceMgr))
            {
                TblCell cell = new TblCell(NameSpaceMgr);
                if (cell.BuildCell(node))
                {
                    Cells.Add(cell);
                }
            }
            return true;
        }
    }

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
