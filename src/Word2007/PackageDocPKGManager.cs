/*
 * Turns the main document part of an opened WordprocessingML package into an in-memory tree of
 * items. PackageDocPKGManager.LoadPackage must run first: it finds the document part, sets up the
 * shared namespace manager, walks the body and loads the numbering part, and its other methods
 * read docPart, NsMgr and numberingDoc. Each body w:p becomes a PackageParagraph whose runs,
 * hyperlinks and bookmark starts become items. Runs in turn hold text, inline pictures or
 * SmartArt, ruby, text-box pictures and OLE objects. Every builder is handed the same namespace
 * manager, and most return false to have the caller drop the item. Bookmark names met in body
 * paragraphs and table cells get sequential ids in a BookmarkManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;
using System.IO.Packaging;

namespace MSOffice.Word2007
{
    /// <summary>
    /// Reads the document part of an opened package: the body items in order, the last section,
    /// the bookmarks, and the parts behind the document part's relationship ids.
    /// </summary>
    class PackageDocPKGManager
    {
        /// <summary>
        /// The package given to the constructor; every part and relationship lookup resolves
        /// against it.
        /// </summary>
        private Package pack;
        private PackagePart docPart;
        /// <summary>
        /// Stays null when the document part has no numbering relationship; GetNumberingType then
        /// reports None for every paragraph.
        /// </summary>
        private XmlDocument numberingDoc;

        /// <summary>
        /// Created by LoadPackage from the document's name table and passed to every builder and to
        /// later lookups such as GetHeaderFooter, so those need a successful LoadPackage first.
        /// </summary>
        public XmlNamespaceManager NsMgr;
        /// <summary>
        /// Top-level body content in document order: paragraphs and tables whose build succeeded.
        /// </summary>
        public List<PackageItem> Items = new List<PackageItem>();
        /// <summary>
        /// Filled from the body's own w:sectPr, which closes the final section; sections ended
        /// inside paragraphs are kept on each paragraph's ParagraphProperty instead.
        /// </summary>
        public PackageSection LastSection = new PackageSection();
        public BookmarkManager Bookmarks = new BookmarkManager();

        /// <summary>
        /// Only keeps the reference; nothing is read until LoadPackage.
        /// </summary>
        public PackageDocPKGManager(ref Package package)
        {
            pack = package;
        }

        public bool LoadPackage()
        {
            // Only the first officeDocument relationship of the package is used; the loop breaks
            // after it.
            foreach (PackageRelationship rel in pack.GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument"))
            {
                docPart = pack.GetPart(PackUriHelper.ResolvePartUri(rel.SourceUri, rel.TargetUri));
                break;
            }
            // With no such relationship docPart stays null and the load fails before any XML is
            // read.
            if (docPart == null)
            {
                return false;
            }
            XmlDocument doc = LoadXml(docPart);
            // The prefixes registered here are the ones every XPath query in this file uses; a
            // query with an unregistered prefix would fail.
            NsMgr = new XmlNamespaceManager(doc.NameTable);
            NsMgr.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            NsMgr.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            NsMgr.AddNamespace("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            NsMgr.AddNamespace("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
            NsMgr.AddNamespace("pic", "http://schemas.openxmlformats.org/drawingml/2006/picture");
            NsMgr.AddNamespace("dgm", "http://schemas.openxmlformats.org/drawingml/2006/diagram");
            NsMgr.AddNamespace("v", "urn:schemas-microsoft-com:vml");
            NsMgr.AddNamespace("o", "urn:schemas-microsoft-com:office:office");

            XmlNode body = doc.SelectSingleNode("/w:document/w:body", NsMgr);
            if (body == null)
            {
                return false;
            }
            // Only direct children of the body are visited; anything other than w:p, w:tbl and
            // w:sectPr is skipped.
            foreach (XmlNode node in body.ChildNodes)
            {
                if (node.Name == "w:p")
                {
                    PackageParagraph para = new PackageParagraph(NsMgr);
                    if (para.BuildPara(node))
                    {
                        Items.Add(para);
                        // Bookmarks are registered as paragraphs are met, so their generated ids
                        // follow document order.
                        AddBookmarks(para);
                    }
                }
                else if (node.Name == "w:tbl")
                {
                    PackageTable table = new PackageTable(NsMgr);
                    if (table.Build(node))
                    {
                        Items.Add(table);
                        // Bookmarks in table cells are registered too, walking rows, then cells,
                        // then each cell's paragraphs.
                        foreach (TblRow row in table.Rows)
                            foreach (TblCell cell in row.Cells)
                                cell.Paras.ForEach(AddBookmarks);
                    }
                }
                else if (node.Name == "w:sectPr")
                {
                    LastSection.Build(node);
                }
            }

            // Loaded after the body walk; it is only read later, by GetNumberingType.
            PackagePart numberingPart = GetPartByType("numbering");
            if (numberingPart != null)
            {
                numberingDoc = LoadXml(numberingPart);
            }
            return true;
        }

        /// <summary>
        /// Reads a whole part into a new XmlDocument and closes the part stream before returning.
        /// </summary>
        private static XmlDocument LoadXml(PackagePart part)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTDs that the part refers to are not
            // fetched.
            doc.XmlResolver = null;
            using (Stream stream = part.GetStream(FileMode.Open, FileAccess.Read))
                doc.Load(stream);
            return doc;
        }

        /// <summary>
        /// Looks only at the paragraph's direct items, so only bookmark starts that are children of
        /// the w:p are seen; bookmarks with no w:name are skipped.
        /// </summary>
        private void AddBookmarks(PackageParagraph para)
        {
            foreach (PackageItem item in para.Items)
            {
                if (item.Type == PackageItem.DocPackageItemType.Bookmark && ((PackageBookmark)item).Name != null)
                {
                    Bookmarks.AddBookmark(((PackageBookmark)item).Name);
                }
            }
        }

        /// <summary>
        /// Returns the part behind the first relationship of the given type on the document part
        /// (for example "numbering" gives the numbering part), or null when there is none.
        /// </summary>
        private PackagePart GetPartByType(string relType)
        {
            foreach (PackageRelationship rel in docPart.GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/" + relType))
            {
                return pack.GetPart(PackUriHelper.ResolvePartUri(rel.SourceUri, rel.TargetUri));
            }
            return null;
        }

        /// <summary>
        /// The relationship of the document part with this id, or null.
        /// </summary>
        public PackageRelationship GetRelationship(string relId)
        {
            // Checking RelationshipExists first turns an empty or unknown id into null instead of
            // calling GetRelationship with an id the part lacks.
            if (String.IsNullOrEmpty(relId) || !docPart.RelationshipExists(relId))
            {
                return null;
            }
            return docPart.GetRelationship(relId);
        }

        /// <summary>
        /// The part behind a relationship id of the document part (an image, SmartArt data, a
        /// header or footer), or null.
        /// </summary>
        public PackagePart GetPart(string relId)
        {
            return OoxBase.GetRelatedPart(pack, docPart, relId);
        }

        /// <summary>
        /// The paragraphs of a header or footer part.
        /// </summary>
        public List<PackageParagraph> GetHeaderFooter(string relId)
        {
            List<PackageParagraph> paras = new List<PackageParagraph>();
            PackagePart part = GetPart(relId);
            if (part != null)
            {
                // Only w:p elements directly under the part's root element are read; tables in a
                // header or footer are not returned.
                foreach (XmlNode node in LoadXml(part).DocumentElement.SelectNodes("w:p", NsMgr))
                {
                    PackageParagraph para = new PackageParagraph(NsMgr);
                    if (para.BuildPara(node))
                    {
                        paras.Add(para);
                    }
                }
            }
            return paras;
        }

        /// <summary>
        /// The text of a part, each a:t on a line of its own (the data part of a SmartArt).
        /// </summary>
        public List<string> GetDrawingTexts(string relId)
        {
            List<string> texts = new List<string>();
            PackagePart part = GetPart(relId);
            if (part != null)
            {
                // Every a:t in the part at any depth, in document order; the list is empty when
                // the id resolves to no part.
                foreach (XmlNode node in LoadXml(part).SelectNodes("//a:t", NsMgr))
                {
                    texts.Add(node.InnerText);
                }
            }
            return texts;
        }

        /// <summary>
        /// w:num → w:abstractNum → w:lvl of its ilvl → w:numFmt: "bullet" is Bullet, any other
        /// format Decimal; no numbering None.
        /// </summary>
        public NumberingType GetNumberingType(NumberingProperty NumPr)
        {
            // A result needs a numId and a loaded numbering part; a null ListLevel is allowed.
            if (NumPr == null || NumPr.NumId == null || numberingDoc == null)
            {
                return NumberingType.None;
            }
            // First hop: the w:num with this numId names an abstract definition, e.g. numId "3"
            // whose w:abstractNumId has w:val "1".
            XmlNode abstractId = numberingDoc.SelectSingleNode(String.Format("/w:numbering/w:num[@w:numId='{0}']/w:abstractNumId/@w:val", NumPr.NumId), NsMgr);
            if (abstractId == null)
            {
                return NumberingType.None;
            }
            // Second hop: the level ListLevel, or "0" when the paragraph gave none, of that
            // abstract definition; in the example, abstractNum "1", w:lvl ilvl "0", and its
            // w:numFmt value.
            XmlNode numFmt = numberingDoc.SelectSingleNode(String.Format("/w:numbering/w:abstractNum[@w:abstractNumId='{0}']/w:lvl[@w:ilvl='{1}']/w:numFmt/@w:val", abstractId.Value, NumPr.ListLevel ?? "0"), NsMgr);
            if (numFmt == null)
            {
                return NumberingType.None;
            }
            // Any other format, such as "decimal" or "lowerRoman", maps to Decimal.
            return numFmt.Value == "bullet" ? NumberingType.Bullet : NumberingType.Decimal;
        }
    }
    /// <summary>
    /// One table cell: its width and the paragraphs directly inside it.
    /// </summary>
    class TblCell
    {
        public TblCellProperty CellProp = new TblCellProperty();
        public List<PackageParagraph> Paras = new List<PackageParagraph>();
        private XmlNamespaceManager NameSpaceMgr;

        public TblCell(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
        }
        /// <summary>
        /// Always returns true; a cell with no paragraphs keeps an empty Paras list, and only w:p
        /// children are selected, so nested tables are not read.
        /// </summary>
        public bool BuildCell(XmlNode cellNode)
        {
            XmlNode tcPrNode = cellNode.SelectSingleNode("w:tcPr", NameSpaceMgr);
            if (tcPrNode != null)
            {
                // Without w:tcPr, or without a w:tcW in it, the width stays 0.
                CellProp.Build(tcPrNode);
            }

            XmlNodeList paraNodes = cellNode.SelectNodes("w:p", NameSpaceMgr);
            PackageParagraph pkgPara = null;
            foreach (XmlNode iter in paraNodes)
            {
                pkgPara = new PackageParagraph(NameSpaceMgr);
                if (pkgPara.BuildPara(iter))
                {
                    Paras.Add(pkgPara);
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
        /// 1440 twips per inch at 96 pixels per inch gives 15 twips per pixel; integer division
        /// truncates, so 2880 twips is 192 pixels and 20 twips is 1.
        /// </summary>
        private int TwipsToPixel(int Twips)
        {
            return Twips / 15;
        }
        /// <summary>
        /// Takes the first w:tcW with a w:w attribute and stops; returns false when there is none.
        /// int.Parse throws on a value that is not a whole number.
        /// </summary>
        public bool Build(XmlNode tcPrNode)
        {
            foreach (XmlNode iter in tcPrNode.ChildNodes)
            {
                if (iter.Name == "w:tcW")
                {
                    foreach (XmlAttribute attr in iter.Attributes)
                    {
                        if (attr.Name == "w:w")
                        {
                            Width = TwipsToPixel(int.Parse(attr.Value));
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
    /// <summary>
    /// A w:p: its paragraph properties plus its runs, hyperlinks and bookmark starts in document
    /// order.
    /// </summary>
    class PackageParagraph : PackageItem
    {
        public List<PackageItem> Items = new List<PackageItem>();
        public ParagraphProperty Property = new ParagraphProperty();
        private XmlNamespaceManager NameSpaceMgr;

        public PackageParagraph(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
            this.Type = DocPackageItemType.Paragraph;
        }
        private void SetParagraphAttribute(XmlNode ParaNode)
        {
            if (ParaNode == null)
            {
                return;
            }
            Property.BuildParagraphProperty(ParaNode.SelectSingleNode("w:pPr", NameSpaceMgr));
        }
        /// <summary>
        /// Properties are read before the children; the method always returns true, so callers keep
        /// every paragraph, even an empty one.
        /// </summary>
        public bool BuildPara(XmlNode ParaNode)
        {
            SetParagraphAttribute(ParaNode);
            // Other children, such as w:bookmarkEnd or w:proofErr, are ignored.
            foreach (XmlNode iter in ParaNode.ChildNodes)
            {
                if (iter.Name == "w:r")
                {
                    PackageRun pkgRun = new PackageRun(NameSpaceMgr);
                    if (pkgRun.BuildRun(iter))
                    {
                        Items.Add(pkgRun);
                    }
                }
                else if (iter.Name == "w:hyperlink")
                {
                    Hyperlink hyperlink = new Hyperlink(NameSpaceMgr);
                    if (hyperlink.Build(iter))
                    {
                        Items.Add(hyperlink);
                    }
                }
                else if (iter.Name == "w:bookmarkStart")
                {
                    PackageBookmark pkgbookmark = new PackageBookmark(NameSpaceMgr);
                    if (pkgbookmark.Build(iter))
                    {
                        Items.Add(pkgbookmark);
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Numbering and section-break data read from a paragraph's w:pPr.
    /// </summary>
    class ParagraphProperty
    {
        public PackageSection Section = new PackageSection();
        /// <summary>
        /// Null unless the w:pPr has a w:numPr; GetNumberingType treats null as no numbering.
        /// </summary>
        public NumberingProperty NumPr;

        bool sectSep;
        public bool SectionSeparator
        {
            get { return sectSep; }
            set { sectSep = value; }
        }

        public void BuildParagraphProperty(XmlNode ParaPropNode)
        {
            if (ParaPropNode == null)
            {
                return;
            }
            foreach (XmlNode iter in ParaPropNode.ChildNodes)
            {
                // A later w:numPr in the same w:pPr replaces an earlier one.
                if (iter.Name == "w:numPr")
                {
                    NumPr = new NumberingProperty();
                    NumPr.Build(iter);
                }
                else if (iter.Name == "w:sectPr")
                {
                    // A w:sectPr inside w:pPr marks this paragraph as the end of a section;
                    // Section then holds that section's header and footer references.
                    SectionSeparator = true;
                    Section.Build(iter);
                }
            }
        }
    }

    class Bookmark
    {
        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public Bookmark(string name, string id)
        {
            this.Name = name;
            this.Id = id;
        }
    }
    /// <summary>
    /// Maps bookmark names to generated ids; names are compared exactly and entries are never
    /// removed.
    /// </summary>
    class BookmarkManager
    {
        private List<Bookmark> Bookmarks = new List<Bookmark>();

        public bool ExistBookmark(string name)
        {
            return Bookmarks.Exists(delegate(Bookmark bm)
            {
                return (bm.Name == name);
            });
        }
        public void AddBookmark(string name)
        {
            if (!ExistBookmark(name))
            {
                // The id comes from the count before adding, so the first three distinct names get
                // bmid_0, bmid_1 and bmid_2; a repeated name keeps its first id and adds nothing.
                string bmid = string.Format("bmid_{0}", Bookmarks.Count);
                Bookmarks.Add(new Bookmark(name, bmid));
            }
        }
        /// <summary>
        /// Returns null for an unknown name, and GetBookmarkIdForName passes that null on.
        /// </summary>
        public Bookmark GetBookmark(string name)
        {
            if (!ExistBookmark(name))
            {
                return null;
            }
            return Bookmarks.Find(delegate(Bookmark bm)
            {
                return (bm.Name == name);
            });
        }
        public string GetBookmarkIdForName(string name)
        {
            Bookmark bm= GetBookmark(name);
            if (bm == null)
            {
                return null;
            }
            return bm.Id;
        }
    }
    /// <summary>
    /// An inline w:drawing, either a picture or a SmartArt diagram; Type records which, and Id is
    /// the relationship id that GetPart resolves.
    /// </summary>
    class PackageImage : PackageItem
    {
        public XmlNamespaceManager NameSpaceMgr;
        private string altName;
        public string AltName
        {
            get { return altName; }
            set { altName = value; }
        }
        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        private int width;
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        private int height;
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public PackageImage(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
        }
        /// <summary>
        /// 9525 EMU make one pixel at 96 DPI (914400 per inch divided by 96); integer division
        /// means cx 1905000 gives 200 and anything below 9525 gives 0.
        /// </summary>
        private int EmuToPixel(int EMU)
        {
            return EMU / 9525;
        }
        private void ParsePictureSize(XmlNode PicPropNode)
        {
            if (PicPropNode == null)
            {
                return;
            }
            // Width and Height stay 0 when wp:extent or its cx or cy is missing; int.Parse throws
            // on a value that isn't a whole number or doesn't fit an Int32.
            foreach (XmlAttribute iter in PicPropNode.Attributes)
            {
                if (iter.Name == "cx")
                {
                    Width = EmuToPixel(int.Parse(iter.Value));
                }
                if (iter.Name == "cy")
                {
                    Height = EmuToPixel(int.Parse(iter.Value));
                }
            }
        }
        public bool Build(XmlNode ImageNode)
        {
            // Both queries look only under wp:inline, so a drawing with no wp:inline child matches
            // neither and is rejected.
            XmlNode PicNode = ImageNode.SelectSingleNode("wp:inline//pic:blipFill", NameSpaceMgr);
            XmlNode SmartArtNode = ImageNode.SelectSingleNode("wp:inline//dgm:relIds", NameSpaceMgr);

            // A drawing that has both a blip fill and SmartArt ids is treated as a picture.
            if (PicNode != null)
            {
                Type = DocPackageItemType.Image;
                // wp:docPr supplies AltName from name and FileName from descr; without a descr the
                // picture is dropped.
                XmlNode ImageProp = ImageNode.SelectSingleNode("wp:inline/wp:docPr", NameSpaceMgr);
                if (ImageProp == null || PicNode == null)
                {
                    return false;
                }
                foreach (XmlAttribute attr in ImageProp.Attributes)
                {
                    if (attr.Name == "name")
                    {
                        AltName = attr.Value;
                    }
                    else if (attr.Name == "descr")
                    {
                        FileName = attr.Value;
                    }
                }
                if (FileName == null)
                {
                    return false;
                }
                // Pictures whose descr ends in .wmf, in any letter case, are dropped, as are those
                // for which GetExtension throws ArgumentException.
                try
                {
                    string FileExt = System.IO.Path.GetExtension(FileName).ToLower();
                    if (FileExt == ".wmf")
                    {
                        return false;
                    }
                }
                catch (System.ArgumentException)
                {
                    return false;
                }

                ParsePictureSize(ImageNode.SelectSingleNode("wp:inline/wp:extent", NameSpaceMgr));
                // Id ends as the r:embed of the a:blip; it stays null when the blip has none, and
                // the picture is still kept.
                foreach (XmlNode node in PicNode.ChildNodes)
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
            else if (SmartArtNode != null)
            {
                // For SmartArt, Id is the r:dm relationship, the diagram data part whose text
                // GetDrawingTexts reads; size and names are not set.
                Type = DocPackageItemType.SmartArt;
                foreach (XmlAttribute attr in SmartArtNode.Attributes)
                {
                    if (attr.Name == "r:dm")
                    {
                        Id = attr.Value;
                        break;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// A VML w:pict, kept for the paragraphs of the text boxes inside it.
    /// </summary>
    class PackagePicture : PackageItem
    {
        public List<PackageParagraph> Paras = new List<PackageParagraph>();
        public XmlNamespaceManager NameSpaceMgr;

        public PackagePicture(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
            Type = DocPackageItemType.Picture;
        }

        public bool Build(XmlNode PictNode)
        {
            // Paragraphs of every w:txbxContent at any depth; Build returns true even when there
            // are none, so a shape without text is still kept.
            XmlNodeList paraNodes = PictNode.SelectNodes(".//w:txbxContent/w:p", NameSpaceMgr);
            PackageParagraph pkgPara = null;
            foreach (XmlNode iter in paraNodes)
            {
                pkgPara = new PackageParagraph(NameSpaceMgr);
                if (pkgPara.BuildPara(iter))
                {
                    Paras.Add(pkgPara);
                }
            }

            return true;
        }
    }

    class PackageEmbeddingObject : PackageItem
    {
        public XmlNamespaceManager NameSpaceMgr;
        public OLEObjectData oleObjData = new OLEObjectData();
        public List<PackageParagraph> Paras = new List<PackageParagraph>();
        /// <summary>
        /// SetAttributes is called on the field itself, not on a copy, so the values it assigns
        /// stay in oleObjData.
        /// </summary>
        public struct OLEObjectData
        {
            private string Type;
            private string ProgID;
            private string relID;
            public void SetAttributes(XmlAttributeCollection attrCollection)
            {
                foreach (XmlAttribute attr in attrCollection)
                {
                    if (attr.Name == "Type")
                    {
                        Type = attr.Value;
                    }
                    else if (attr.Name == "r:id")
                    {
                        relID = attr.Value;
                    }
                    else if (attr.Name == "ProgID")
                    {
                        ProgID = attr.Value;
                    }
                }
            }
        }

        public PackageEmbeddingObject(XmlNamespaceManager nsmgr)
        {
            Type = DocPackageItemType.EmbeddingObject;
            NameSpaceMgr = nsmgr;
        }

        public bool Build(XmlNode EmbObjectNode)
        {
            // Only the first o:OLEObject descendant is read; an object without one (a control or
            // a plain shape) is not kept.
            XmlNode oleObject = EmbObjectNode.SelectSingleNode(".//o:OLEObject", NameSpaceMgr);
            if (oleObject == null)
            {
                return false;
            }
            // Type, ProgID and r:id are read from that element; any that are absent stay null.
            oleObjData.SetAttributes(oleObject.Attributes);

            return true;
        }
    }

    /// <summary>
    /// A w:ruby: the base text with its annotation text.
    /// </summary>
    class PackageRuby : PackageItem
    {
        public RubyBase rbBase;
        public RubyText rbText;
        public XmlNamespaceManager NameSpaceMgr;

        public PackageRuby(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
            Type = DocPackageItemType.Ruby;
            rbBase = new RubyBase(NameSpaceMgr);
            rbText = new RubyText(NameSpaceMgr);
        }
        /// <summary>
        /// True when both runs exist and at least one of them carries text; a ruby whose base and
        /// annotation are both empty is not ready.
        /// </summary>
        public bool Ready()
        {
            bool ready = false;
            do
            {
                if (rbBase == null || rbText == null)
                {
                    break;
                }
                if (rbBase.InnerRun == null || rbText.InnerRun == null)
                {
                    break;
                }
                // InnerText is only the first w:t of each run.
                if (rbBase.InnerRun.InnerText == string.Empty && rbText.InnerRun.InnerText == string.Empty)
                {
                    break;
                }
                ready = true;
            } while (false);
            return ready;
        }
        /// <summary>
        /// Needs both w:rubyBase and w:rt, each holding a w:r; the do/while(false) block lets
        /// either missing piece break out with false, though a failure on w:rt still leaves rbBase
        /// built.
        /// </summary>
        public bool Build(XmlNode RubyNode)
        {
            bool ready = false;
            do
            {
                if (!rbBase.Build(RubyNode.SelectSingleNode("w:rubyBase", NameSpaceMgr)))
                {
                    break;
                }
                if (!rbText.Build(RubyNode.SelectSingleNode("w:rt", NameSpaceMgr)))
                {
                    break;
                }
                ready = true;
            } while(false);
            return ready;
        }
    }
    
    /// <summary>
    /// Holds the run inside w:rubyBase; RubyText does the same for w:rt.
    /// </summary>
    class RubyBase
    {
        public PackageRun InnerRun;
        public XmlNamespaceManager NameSpaceMgr;

        public RubyBase(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
        }
        public bool Build(XmlNode BaseNode)
        {
            if (BaseNode == null)
            {
                return false;
            }
            // The run is reused if Build runs again, so a second call adds its items to the same
            // run.
            if (InnerRun == null)
            {
                InnerRun = new PackageRun(NameSpaceMgr);
            }
            // Only the first w:r is taken; false when there is none.
            return InnerRun.BuildRun(BaseNode.SelectSingleNode("w:r", NameSpaceMgr));
        }
    }
    class RubyText
    {
        public PackageRun InnerRun;
        public XmlNamespaceManager NameSpaceMgr;

        public RubyText(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
        }
        public bool Build(XmlNode TextNode)
        {
            if (TextNode == null)
            {
                return false;
            }
            if (InnerRun == null)
            {
                InnerRun = new PackageRun(NameSpaceMgr);
            }
            return InnerRun.BuildRun(TextNode.SelectSingleNode("w:r", NameSpaceMgr));
        }
    }
    class RubyProperty
    { }

    /// <summary>
    /// A w:bookmarkStart; Name is what BookmarkManager registers, and Id is the document's own
    /// w:id.
    /// </summary>
    class PackageBookmark : PackageItem
    {
        public PackageRun InnerRun;
        public XmlNamespaceManager NameSpaceMgr;

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        public PackageBookmark(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
            Type = DocPackageItemType.Bookmark;
        }

        /// <summary>
        /// True when the bookmark start held no w:r child, since Build then drops InnerRun.
        /// </summary>
        public bool EmptyBookmark()
        {
            return (InnerRun == null);
        }
        private void ParseAttribute(XmlAttributeCollection Attrs)
        {
            foreach (XmlAttribute iter in Attrs)
            {
                if (iter.Name == "w:id")
                {
                    Id = iter.Value;
                }
                if (iter.Name == "w:name")
                {
                    Name = iter.Value;
                }
            }
        }
        public bool Build(XmlNode BookmarkNode)
        {
            if (InnerRun == null)
            {
                InnerRun = new PackageRun(NameSpaceMgr);
            }
            ParseAttribute(BookmarkNode.Attributes);
            // InnerRun is dropped when there is no w:r child, but the bookmark itself is always
            // kept because Build returns true.
            if (!InnerRun.BuildRun(BookmarkNode.SelectSingleNode("w:r", NameSpaceMgr)))
            {
                InnerRun = null;
            }
            return true;
        }
    }

    /// <summary>
    /// The list level and list id of a w:numPr, both kept as strings; either stays null when its
    /// element or its w:val is missing.
    /// </summary>
    class NumberingProperty
    {
        private string listLevel;
        public string ListLevel
        {
            get { return listLevel; }
            set { listLevel = value; }
        }
        private string numId;
        public string NumId
        {
            get { return numId; }
            set { numId = value; }
        }
        public bool Build(XmlNode NumPrNode)
        {
            foreach (XmlNode iter in NumPrNode.ChildNodes)
            {
                if (iter.Name == "w:ilvl")
                {
                    foreach (XmlAttribute attr in iter.Attributes)
                    {
                        if (attr.Name == "w:val")
                        {
                            ListLevel = attr.Value;
                        }
                    }
                }
                else if (iter.Name == "w:numId")
                {
                    foreach (XmlAttribute attr in iter.Attributes)
                    {
                        if (attr.Name == "w:val")
                        {
                            NumId = attr.Value;
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Header and footer references of one section; used for the body's last section and for
    /// sections ended inside paragraphs.
    /// </summary>
    class PackageSection
    {
        public List<PackageHeaderFooter> HeaderFooters = new List<PackageHeaderFooter>();

        private int _sectionCount;
        public int SectionCount
        {
            get { return _sectionCount; }
            set { _sectionCount = value; }
        }

        public bool Build(XmlNode SectionNode)
        {
            // Counts Build calls, one per call, and references from every call accumulate in
            // HeaderFooters.
            SectionCount += 1;
            foreach (XmlNode iter in SectionNode.ChildNodes)
            {
                if (iter.Name == "w:headerReference" || iter.Name == "w:footerReference")
                {
                    PackageHeaderFooter headerFooter = new PackageHeaderFooter();
                    if (headerFooter.Build(iter))
                    {
                        HeaderFooters.Add(headerFooter);
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// One w:headerReference or w:footerReference: which kind it is, its page type from w:type, and
    /// the r:id that GetHeaderFooter turns into paragraphs.
    /// </summary>
    class PackageHeaderFooter
    {
        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        private string pageType;
        public string PageType
        {
            get { return pageType; }
            set { pageType = value; }
        }
        private HeaderFooterType hfType;
        public HeaderFooterType HFType
        {
            get { return hfType; }
            set { hfType = value; }
        }
        /// <summary>
        /// Any other element name returns false and leaves the object unset.
        /// </summary>
        public bool Build(XmlNode Node)
        {
            if (Node.Name == "w:headerReference")
            {
                HFType = HeaderFooterType.Header;
            }
            else if (Node.Name == "w:footerReference")
            {
                HFType = HeaderFooterType.Footer;
            }
            else
            {
                return false;
            }

            foreach (XmlAttribute attr in Node.Attributes)
            {
                if (attr.Name == "r:id")
                {
                    Id = attr.Value;
                }
                if (attr.Name == "w:type")
                {
                    PageType = attr.Value;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// A w:r: its run properties and its content items in order.
    /// </summary>
    class PackageRun : PackageItem
    {
        public List<PackageItem> Items = new List<PackageItem>();
        public RunProperty Property;
        public XmlNamespaceManager NameSpaceMgr;

        /// <summary>
        /// Gives only the first text item's text, so a run with w:t "ab" then w:t "cd" returns
        /// "ab"; a run with no w:t returns an empty string. The setter discards its value.
        /// </summary>
        public string InnerText
        {
            private set { }
            get
            {
                foreach (PackageItem pkgItem in Items)
                {
                    if (pkgItem.Type == DocPackageItemType.Text)
                    {
                        return ((PackageText)pkgItem).Text;
                    }
                }
                return string.Empty;
            }
        }

        public PackageRun(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
            this.Type = DocPackageItemType.Run;
        }

        /// <summary>
        /// False only for a null node, which lets RubyBase, RubyText and PackageBookmark detect a
        /// missing w:r; a run with no content still returns true.
        /// </summary>
        public bool BuildRun(XmlNode RunNode)
        {
            if (RunNode == null)
            {
                return false;
            }
            // Run properties are read first so that each w:t below can take the run's format.
            BuildInlineAttribute(RunNode);
            foreach (XmlNode Node in RunNode.ChildNodes)
            {
                if (Node.Name == "w:t")
                {
                    PackageText pkgText = new PackageText();
                    pkgText.Text = Node.InnerText;
                    if (Property != null)
                    {
                        // Every text item of the run shares this one PackageCharFormat object, so
                        // a change made through one item shows in all; without w:rPr the text
                        // item's format is not set here.
                        pkgText.CharFormat = Property.CharFormat;
                    }
                    Items.Add(pkgText);
                }
                else if (Node.Name == "w:drawing")
                {
                    PackageImage pkgImage = new PackageImage(NameSpaceMgr);
                    if (pkgImage.Build(Node))
                    {
                        Items.Add(pkgImage);
                    }
                }
                else if (Node.Name == "w:ruby")
                {
                    PackageRuby pkgRuby = new PackageRuby(NameSpaceMgr);
                    if (pkgRuby.Build(Node))
                    {
                        Items.Add(pkgRuby);
                    }
                }
                else if (Node.Name == "w:pict")
                {
                    PackagePicture pkgPict = new PackagePicture(NameSpaceMgr);
                    if (pkgPict.Build(Node))
                    {
                        Items.Add(pkgPict);
                    }
                }
                else if (Node.Name == "w:object")
                {
                    PackageEmbeddingObject pkgEmbObject = new PackageEmbeddingObject(NameSpaceMgr);
                    if (pkgEmbObject.Build(Node))
                    {
                        Items.Add(pkgEmbObject);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false and leaves Property as it was when the run has no w:rPr.
        /// </summary>
        public bool BuildInlineAttribute(XmlNode RunNode)
        {
            bool ret = false;
            XmlNode rPrNode = RunNode.SelectSingleNode("w:rPr", NameSpaceMgr);
            if (rPrNode != null)
            {
                Property = new RunProperty(NameSpaceMgr);
                ret = Property.BuildAttribute(rPrNode);
            }
            return ret;
        }
    }

    /// <summary>
    /// Formatting read from a w:rPr: the four flags plus the font names and size.
    /// </summary>
    class RunProperty
    {
        private XmlNamespaceManager NameSpaceMgr;

        private PackageCharFormat format = new PackageCharFormat();
        private PackageFont font = new PackageFont();
        public RunProperty(XmlNamespaceManager NsMgr)
        {
            this.NameSpaceMgr = NsMgr;
        }
        public PackageCharFormat CharFormat
        {
            get { return format; }
            set { format = value; }
        }
        public PackageFont Font
        {
            get { return font; }
            set { font = value; }
        }

        /// <summary>
        /// Only the presence of w:b, w:i, w:u and w:strike or w:dstrike is tested, and their w:val
        /// is not read; the method always returns true.
        /// </summary>
        public bool BuildAttribute(XmlNode AttrNode)
        {
            XmlNode valNode = null;
            if (AttrNode.SelectSingleNode("w:b", NameSpaceMgr) != null)
            {
                format.Bold = true;
            }
            if (AttrNode.SelectSingleNode("w:i", NameSpaceMgr) != null)
            {
                format.Italic = true;
            }
            if (AttrNode.SelectSingleNode("w:u", NameSpaceMgr) != null)
            {
                format.UnderLine = true;
            }
            if (AttrNode.SelectSingleNode("w:strike", NameSpaceMgr) != null ||
                     AttrNode.SelectSingleNode("w:dstrike", NameSpaceMgr) != null)
            {
                format.Strikeout = true;
            }
            // Each font field is set only when its attribute exists; otherwise it stays null.
            if ((valNode = AttrNode.SelectSingleNode("w:rFonts/@w:ascii", NameSpaceMgr)) != null)
            {
                font.Ascii = valNode.Value;
            }
            if ((valNode = AttrNode.SelectSingleNode("w:rFonts/@w:hint", NameSpaceMgr)) != null)
            {
                font.Hint = valNode.Value;
            }
            if ((valNode = AttrNode.SelectSingleNode("w:rFonts/@w:hAnsi", NameSpaceMgr)) != null)
            {
                font.Ansi = valNode.Value;
            }
            // The w:sz value is stored as parsed, with no unit conversion; double.Parse throws on
            // a value that is not numeric.
            if ((valNode = AttrNode.SelectSingleNode("w:sz/@w:val", NameSpaceMgr)) != null)
            {
                font.Size = double.Parse(valNode.Value);
            }
            return true;
        }
    }
}
