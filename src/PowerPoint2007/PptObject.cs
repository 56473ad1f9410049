/*
 * Turns the XML of a PowerPoint shape tree into a tree of PackageItem objects. ShapeTree.Build
 * passes p:sp, p:pic and p:graphicFrame children to Shape, Picture and GraphicFrame. Each of these
 * builds its own children the same way, down through text bodies, paragraphs and runs to
 * PackageText leaves, or through graphics to table rows and cells. Nodes are matched by their
 * prefixed name, so any other element is skipped. Most Build methods always return true, so a
 * child is kept whenever its element is seen.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace MSOffice.PowerPoint2007
{
    class ShapeTree : PackageItem
    {
        /// <summary>
        /// Holds Shape, Picture and GraphicFrame items in document order.
        /// </summary>
        public List<PackageItem> Items = new List<PackageItem>();

        public ShapeTree()
        {
            Type = PptPackageItemType.ShapeTree;
        }

        public bool Build(XmlNode ShapeTreeNode)
        {
            // The three checks are separate ifs, but a node has only one name, so at most one of
            // them matches.
            foreach (XmlNode node in ShapeTreeNode.ChildNodes)
            {
                if (node.Name == "p:sp")
                {
                    Shape shape = new Shape();
                    if (shape.Build(node))
                    {
                        Items.Add(shape);
                    }
                }
                if (node.Name == "p:pic")
                {
                    Picture pic = new Picture();
                    if (pic.Build(node))
                    {
                        Items.Add(pic);
                    }
                }
                if (node.Name == "p:graphicFrame")
                {
                    GraphicFrame graphicFrm = new GraphicFrame();
                    if (graphicFrm.Build(node))
                    {
                        Items.Add(graphicFrm);
                    }
                }
            }
            return true;
        }
    }

    class Shape : PackageItem
    {
        public List<PackageItem> Items = new List<PackageItem>();


        public Shape()
        {
            Type = PptPackageItemType.Shape;
        }

        /// <summary>
        /// Only p:txBody children are kept and geometry is ignored. A shape without text still
        /// returns true with an empty Items list, so ShapeTree adds it anyway.
        /// </summary>
        public bool Build(XmlNode ShapeNode)
        {
            foreach (XmlNode node in ShapeNode.ChildNodes)
            {
                if (node.Name == "p:txBody")
                {
                    TextBody textBody = new TextBody();
                    if (textBody.Build(node))
                    {
                        Items.Add(textBody);
                    }
                }
            }
            return true;
        }

    }

    /// <summary>
    /// Holds the Graphic items found under a:graphic; p:xfrm and the other frame children are
    /// ignored.
    /// </summary>
    class GraphicFrame : PackageItem
    {
        public List<PackageItem> Items = new List<PackageItem>();


        public GraphicFrame()
        {
            Type = PptPackageItemType.GraphicFrame;
        }

        public bool Build(XmlNode GrpFrmNode)
        {
            foreach (XmlNode node in GrpFrmNode.ChildNodes)
            {
                if (node.Name == "a:graphic")
                {
                    Graphic grp = new Graphic();
                    if (grp.Build(node))
                    {
                        Items.Add(grp);
                    }
                }
            }
            return true;
        }
    }

    class Graphic : PackageItem
    {
        /// <summary>
        /// Keeps its default value unless the uri names a table or a chart.
        /// </summary>
        public GraphicType GrpType;
        public List<PackageItem> Items = new List<PackageItem>();


        public Graphic()
        {
            Type = PptPackageItemType.Graphic;
        }


        /// <summary>
        /// The namespace URI must match exactly; any other uri leaves GrpType unchanged.
        /// </summary>
        private void ParseGrpType(string Uri)
        {
            if (Uri == "http://schemas.openxmlformats.org/drawingml/2006/table")
            {
                GrpType = GraphicType.Table;
            }
            if (Uri == "http://schemas.openxmlformats.org/drawingml/2006/chart")
            {
                GrpType = GraphicType.Chart;
            }
        }

        private void ParseGrpData(XmlNode GrpDataNode)
        {
            foreach (XmlNode node in GrpDataNode.ChildNodes)
            {
                // Only tables are parsed; chart data is recognised by GrpType but produces no
                // items.
                if (GrpType == GraphicType.Table && node.Name == "a:tbl")
                {
                    PackageTbl pTbl = new PackageTbl();
                    if (pTbl.BuildTbl(node))
                    {
                        Items.Add(pTbl);
                    }
                }
            }
        }

        /// <summary>
        /// The uri attribute is read before ParseGrpData because that method builds a table only
        /// when GrpType is already Table.
        /// </summary>
        public bool Build(XmlNode GrpNode)
        {
            foreach (XmlNode node in GrpNode.ChildNodes)
            {
                if (node.Name == "a:graphicData")
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (attr.Name == "uri")
                        {
                            ParseGrpType(attr.Value);
                        }
                    }
                    ParseGrpData(node);

                }
            }
            return true;
        }

    }

    /// <summary>
    /// Used both by shapes and by table cells. Only a:p paragraphs are kept, so body and list
    /// properties are not read.
    /// </summary>
    class TextBody : PackageItem
    {
        public List<PackageItem> Items = new List<PackageItem>();


        public TextBody()
        {
            Type = PptPackageItemType.TextBody;
        }


        public bool Build(XmlNode TextBodyNode)
        {
            foreach (XmlNode node in TextBodyNode.ChildNodes)
            {
                if (node.Name == "a:p")
                {
                    PackageParagraph para = new PackageParagraph();
                    if (para.Build(node))
                    {
                        Items.Add(para);
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// SlideNumber and Items are plain storage, and this class sets no Type of its own.
    /// </summary>
    class Slide : PackageItem
    {
        private int slideNumber;
        public int SlideNumber { set { slideNumber = value; } get { return slideNumber; } }

        public List<PackageItem> Items = new List<PackageItem>();

    }




    class PackageParagraph : PackageItem
    {
        public List<PackageItem> Items = new List<PackageItem>();

        public PackageParagraph()
        {
            Type = PptPackageItemType.Paragraph;
        }

        /// <summary>
        /// Only a:r runs are kept. Other paragraph children, such as a:br or a:fld, are dropped, so
        /// their text is lost.
        /// </summary>
        public bool Build(XmlNode ParaNode)
        {
            foreach (XmlNode node in ParaNode.ChildNodes)
            {
                if (node.Name == "a:r")
                {
                    PackageRun run = new PackageRun();
                    if (run.BuildRun(node))
                    {
                        Items.Add(run);
                    }
                }
            }
            return true;
        }

    }

    class PackageRun : PackageItem
    {
        public RunProperty Property;
        public List<PackageItem> Items = new List<PackageItem>();


        public PackageRun()
        {
            Type = PptPackageItemType.Run;
        }

        /// <summary>
        /// Formatting reaches a text only if a:rPr comes before a:t; text seen earlier gets no
        /// format or link. Only the first a:rPr is used, and every later a:t in the run shares its
        /// Format and RelId.
        /// </summary>
        public bool BuildRun(XmlNode RunNode)
        {
            if (RunNode == null) return false;
            foreach (XmlNode node in RunNode.ChildNodes)
            {
                if (node.Name == "a:t")
                {
                    PackageText PkgText = new PackageText();
                    PkgText.Text = node.InnerText;
                    if (Property != null)
                    {
                        PkgText.CharFormat = Property.Format;
                        PkgText.RelId = Property.RelId;
                    }
                    Items.Add(PkgText);
                }
                else if ((Property == null) && (node.Name == "a:rPr"))
                {
                    Property = new RunProperty();
                    Property.BuildAttribute(node);
                }
            }
            return true;
        }


        /// <summary>
        /// Returns the text of the first Text item only, or an empty string when there is none. The
        /// setter does nothing.
        /// </summary>
        public string InnerText
        {
            get
            {
                foreach (PackageItem item in Items)
                {
                    if (item.Type == PptPackageItemType.Text)
                    {
                        return ((PackageText)item).Text;
                    }
                }
                return String.Empty;
            }
            private set {}
        }


    }

    class RunProperty
    {
        public PackageCharFormat Format = new PackageCharFormat();
        public string RelId = String.Empty;

        /// <summary>
        /// A flag is set only for the exact value tested. For example, b="true" or u="dbl" leaves
        /// the format unchanged. Flags are never cleared here.
        /// </summary>
        public void BuildAttribute(XmlNode RunPropNode)
        {
            // 取得
            XmlAttributeCollection attrs = RunPropNode.Attributes;

            if ((attrs.GetNamedItem("b") != null) && (attrs.GetNamedItem("b").Value == "1"))
            {
                Format.Bold = true;
            }
            if ((attrs.GetNamedItem("u") != null) && (attrs.GetNamedItem("u").Value == "sng"))
            {
                Format.UnderLine = true;
            }
            if ((attrs.GetNamedItem("i") != null) && (attrs.GetNamedItem("i").Value == "1"))
            {
                Format.Italic = true;
            }
            if ((attrs.GetNamedItem("strike") != null) && (attrs.GetNamedItem("strike").Value == "sngStrike"))
            {
                Format.Strikeout = true;
            }

            /*ハイパーリンク*/
            foreach (XmlNode node in RunPropNode.ChildNodes)
            {
                // Only the r:id of a:hlinkClick is kept, and with several, the last one wins. The
                // id names a relationship, not the link target itself.
                if (node.Name == "a:hlinkClick")
                {
                    foreach (XmlAttribute attr in node.Attributes) {
                        if (attr.Name == "r:id")
                        {
                            RelId = attr.Value;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// CharFormat and RelId stay null when the run had no a:rPr before this text.
    /// </summary>
    class PackageText : PackageItem
    {
        private string text;
        private PackageCharFormat charFormat;
        private string rId;

        public PackageText()
        {
            Type = PptPackageItemType.Text;
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public PackageCharFormat CharFormat
        {
            get { return charFormat; }
            set { charFormat = value; }
        }

        public string RelId
        {
            get { return rId; }
            set { rId = value; }
        }
    }

    class PackageTbl : PackageItem
    {
        private TblProperty prop = new TblProperty();
        private TblGrid grid = new TblGrid();
        public List<TblRow> Rows = new List<TblRow>();


        public PackageTbl()
        {
            Type = PptPackageItemType.Table;
        }

        /// <summary>
        /// Only a:tr children are read; a:tblPr and a:tblGrid are not parsed, so prop and grid stay
        /// as constructed.
        /// </summary>
        public bool BuildTbl(XmlNode tblNode)
        {
            foreach (XmlNode node in tblNode.ChildNodes)
            {
                if (node.Name == "a:tr")
                {
                    TblRow row = new TblRow();
                    if (row.BuildRow(node))
                    {
                        Rows.Add(row);
                    }
                }
            }
            return true;
        }
    }

    class TblProperty
    {
    }

    class TblGrid // Table Column set
    {
    }

    class TblRow
    {
        private TblRowProperty prop = new TblRowProperty();
        public List<TblCell> Cells = new List<TblCell>();

        /// <summary>
        /// Each a:tc becomes a cell in order. No attribute of a:tc is read, so cells covered by a
        /// merge are listed like any other.
        /// </summary>
        public bool BuildRow(XmlNode rowNode)
        {
            foreach (XmlNode node in rowNode.ChildNodes)
            {
                if (node.Name == "a:tc")
                {
                    TblCell cell = new TblCell();
                    if (cell.BuildCell(node))
                    {
                        Cells.Add(cell);
                    }
                }
            }
            return true;
        }
    }

    class TblRowProperty
    {
    }

    class TblCell
    {
        public TblCellProperty CellProp = new TblCellProperty();
        public List<PackageItem> Items = new List<PackageItem>();

        /// <summary>
        /// Only the cell's text body is parsed. a:tcPr is never handed to CellProp here, so its
        /// Width stays 0.
        /// </summary>
        public bool BuildCell(XmlNode cellNode)
        {
            foreach (XmlNode node in cellNode.ChildNodes)
            {
                if (node.Name == "a:txBody")
                {
                    TextBody textBody = new TextBody();
                    if (textBody.Build(node))
                    {
                        Items.Add(textBody);
                    }
                }
            }
            return true;
        }
    }
    class TblCellProperty
    {
        private int width;
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Integer division truncates: 1440 gives 96, and 20 gives 1.
        /// </summary>
        private int TwipsToPixel(int Twips)
        {
            return Twips / 15;
        }

        /// <summary>
        /// Sets Width and returns true at the first a:w attribute found on an a:tcW child; a
        /// non-numeric value makes Int32.Parse throw. False means no such attribute was found and
        /// Width is unchanged.
        /// </summary>
        public bool Build(XmlNode tcPrNode)
        {
            foreach(XmlNode node in tcPrNode.ChildNodes)
            {
                if (node.Name == "a:tcW")
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (attr.Name == "a:w")
                        {
                            Width = TwipsToPixel(Int32.Parse(attr.Value)); // Change to Pixel from Twips
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }

    class Picture : PackageItem
    {
        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }

        }

        private string filename;
        public string FileName
        {
            get { return filename; }
            set { filename = value; }
        }

        private string type;
        public string PicType
        {
            get { return type; }
            set { type = value; }
        }

        private string idx;
        public string PicIndex
        {
            get { return idx; }
            set { idx = value; }
        }

        public Picture()
        {
            Type = PptPackageItemType.Picture;
        }

        /// <summary>
        /// Keeps the r:embed id of a:blip, which is a relationship id for the image part, not a
        /// file path.
        /// </summary>
        private void ParseBlipFill(XmlNode blipFillNode)
        {
            foreach (XmlNode node in blipFillNode.ChildNodes)
            {
                if (node.Name == "a:blip")
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (attr.Name == "r:embed")
                        {
                            Id = attr.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// FileName comes from the descr description text, so it stays null when there is no
        /// description. The type and idx of a placeholder p:ph are stored as the strings written.
        /// </summary>
        private void ParsePicPr(XmlNode PicPrNode)
        {

            foreach (XmlNode node in PicPrNode.ChildNodes)
            {
                if (node.Name == "p:cNvPr")
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (attr.Name == "descr")
                        {
                            FileName = attr.Value;
                        }
                    }
                }
                else if (node.Name == "p:nvPr")
                {
                    foreach (XmlNode lvNode in node.ChildNodes)
                    {
                        if (lvNode.Name == "p:ph")
                        {
                            foreach (XmlAttribute attr in lvNode.Attributes)
                            {
                                if (attr.Name == "type")
                                {
                                    PicType = attr.Value;
                                }
                                else if (attr.Name == "idx")
                                {
                                    PicIndex = attr.Value;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Children other than p:blipFill and p:nvPicPr, such as p:spPr with position and size, are
        /// ignored. Build always returns true, so ShapeTree keeps a picture even when it has no
        /// image id.
        /// </summary>
        public bool Build(XmlNode PictureNode)
        {
            foreach (XmlNode node in PictureNode.ChildNodes)
            {
                if (node.Name == "p:blipFill")
                {
                    ParseBlipFill(node);
                }
                else if (node.Name == "p:nvPicPr")
                {
                    ParsePicPr(node);

                }
            }
            return true;
        }
    }
}
