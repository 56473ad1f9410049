/*
 * Loads a SpreadsheetML workbook from an open package into an in-memory model. LoadPackage follows
 * the package's officeDocument relationship to the workbook part and reads each x:sheet element's
 * name and r:id. It resolves each sheet part and parses it, appending SheetData and DrawingItem
 * entries to Items and Hyperlink entries to Links. It then builds SharedStrings from the
 * workbook's sharedStrings part, if there is one. The namespace manager created for the workbook,
 * with prefix "x", is reused for every sheet and for the shared strings. Resolved sheet parts are
 * kept in SheetParts so GetSheetPart can return them by position.
 */
using System;
using System.Data;
using System.Windows.Forms;

using System.IO.Packaging;
using System.IO;
using System.Xml;
using System.Web;

using System.Collections.Generic;

using MSOffice.Word2007;

namespace MSOffice.Excel2007
{
    class ooxExcel
    {
        // the package which contains all the parts
        private Package pack;

        public XmlNamespaceManager NsMgr;
        public SharedStringManager SharedStrings = new SharedStringManager();
        public List<PackageSharedItem> SiList = new List<PackageSharedItem>();

        private List<PackagePart> SheetParts = new List<PackagePart>();
        public List<PackageItem> Items = new List<PackageItem>();
        public List<Hyperlink> Links = new List<Hyperlink>();

        /// <summary>
        /// Only stores the package; nothing is read until LoadPackage is called.
        /// </summary>
        public ooxExcel(ref Package package)
        {
            this.pack = package;
        }

        public bool SavePackage()
        {
            return true;
        }
        /// <summary>
        /// If the package has no officeDocument relationship, docPart stays null and the GetStream
        /// call below throws, so this method needs a package that points to a workbook part.
        /// </summary>
        public bool LoadPackage()
        {
            PackagePart docPart = null;
            PackagePart sheetPart = null;

            // Get the main document part (workbook.xml). 
            Uri partUri = null;
            string documentRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument"; 
            // Only the first relationship of this type is used; the break ends the loop after it.
            foreach (System.IO.Packaging.PackageRelationship relationship in pack.GetRelationshipsByType(documentRelationshipType)) 
            { 
                //Resolve partUri from the relative Uri. 
                partUri = PackUriHelper.ResolvePartUri(relationship.SourceUri, relationship.TargetUri); 
                docPart = pack.GetPart(partUri);

                // Here we expect a single relationship pointing to the workbook part. 
                break; 
            }

            // Parse the main document to extract the sheet list 
            XmlDocument workbookDoc = new XmlDocument();
            // With no resolver, loading fetches no DTDs or external entities referenced by the
            // XML.
            workbookDoc.XmlResolver = null;
            using (System.IO.Stream stream = docPart.GetStream(System.IO.FileMode.Open, System.IO.FileAccess.Read))
                workbookDoc.Load(stream);

            // XPath prefixes are matched by namespace URI, so this manager also serves the sheet
            // and shared strings documents, which are loaded into other XmlDocuments.
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(workbookDoc.NameTable); 
            string mainNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main"; 
            nsMgr.AddNamespace("x", mainNamespace);

            string SheetName = string.Empty;

            string relId = string.Empty;
            XmlNodeList sheetNodes = workbookDoc.SelectNodes("//x:sheet", nsMgr);
            foreach (XmlNode sheetNode in sheetNodes)
            {
                // Reset for each sheet so a sheet missing one attribute does not inherit the value
                // from the previous sheet.
                SheetName = string.Empty;
                relId = string.Empty;
                foreach (XmlAttribute attr in sheetNode.Attributes)
                {
                    // Attribute names are compared as qualified names, so the relationship id is
                    // found only when its prefix is written exactly as "r".
                    if (attr.Name == "name")
                        SheetName = attr.Value;
                    if (attr.Name == "r:id")
                        relId = attr.Value;
                }
                // A sheet lacking either a name or an r:id is skipped entirely. It adds no items
                // and no entry to SheetParts.
                if (relId != string.Empty && SheetName != string.Empty)
                {
                    PackageRelationship sheetRel;
                    if ((sheetRel = docPart.GetRelationship(relId)) != null)
                    {
                        Uri sheetUri = PackUriHelper.ResolvePartUri(sheetRel.SourceUri, sheetRel.TargetUri);
                        sheetPart = pack.GetPart(sheetUri);
                        // Every sheet appends to the shared Items and Links lists. SheetData and the
                        // links keep the sheet name; a drawing follows the SheetData of its sheet.
                        ParseSheet(SheetName, sheetPart, nsMgr);

                        // Added after parsing, so an index into SheetParts counts only the sheets
                        // that resolved. If the second of three sheets is skipped, the third sheet
                        // is returned for index 1.
                        SheetParts.Add(sheetPart);
                    }
                }
            }

            PackagePart sharedStringsPart = null;

            string sharedStringsRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings";
            // The shared strings relationship belongs to the workbook part, not the package, so it
            // is looked up on docPart.
            foreach (System.IO.Packaging.PackageRelationship relationship in docPart.GetRelationshipsByType(sharedStringsRelationshipType))
            {
                //Resolve partUri from the relative Uri. 
                partUri = PackUriHelper.ResolvePartUri(relationship.SourceUri, relationship.TargetUri);
                sharedStringsPart = pack.GetPart(partUri);

                // Here we expect a single relationship pointing to the shared strings part. 
                break;
            }

            // Without a shared strings part, SharedStrings stays empty and every index lookup
            // returns null.
            if (sharedStringsPart != null)
            {
                SharedStrings.Build(sharedStringsPart, nsMgr);
            }

            // Always true when it returns; failures surface as exceptions from the packaging or
            // XML calls.
            return true;
        }

        /// <summary>
        /// Only direct children of worksheet become items, while hyperlinks are collected from
        /// anywhere in the part, each with the name of its sheet.
        /// </summary>
        private void ParseSheet(string SheetName, PackagePart SheetPart, XmlNamespaceManager nsMgr)
        {
            // Find sheetData node
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            using (System.IO.Stream stream = SheetPart.GetStream(System.IO.FileMode.Open, System.IO.FileAccess.Read))
                doc.Load(stream);
            // A part whose document has no worksheet element contributes nothing, not even its
            // hyperlinks.
            XmlNode sheetnode = doc.SelectSingleNode("//x:worksheet", nsMgr);
            if (sheetnode == null)
                return;
            foreach (XmlNode n in sheetnode.ChildNodes)
            {
                // Child names are compared as qualified names, so these branches match only when
                // the main namespace is unprefixed in the sheet XML.
                if (n.Name == "sheetData")
                {
                    SheetData sheetData = new SheetData(SheetName);
                    sheetData.Build(n);
                    Items.Add(sheetData);
                }
                else if (n.Name == "drawing")
                {
                    DrawingItem drawing = new DrawingItem();
                    // DrawingItem.Build always returns true, so every drawing element is added, in
                    // document order after the sheet's SheetData if it follows it.
                    if(drawing.Build(n))
                        Items.Add(drawing);
                }
            }
            // The // search finds hyperlink elements at any depth of the sheet document, not only
            // under a hyperlinks element.
            XmlNodeList hlinkList = doc.SelectNodes("//x:hyperlink", nsMgr);
            foreach (XmlNode n in hlinkList)
            {
                Links.Add(new Hyperlink(n) { SheetName = SheetName });
            }
        }

        /// <summary>
        /// Returns null when index is at or past the count. A negative index reaches the List
        /// indexer, which throws ArgumentOutOfRangeException.
        /// </summary>
        public PackagePart GetSheetPart(int index)
        {
            if(SheetParts.Count <= index)
                return null;
            return SheetParts[index];
        }

        public void PackageClose()
        {
            pack.Close();
        }
    }

    /// <summary>
    /// Base for parsed items; each subclass constructor sets Type, so a consumer can check Type
    /// before casting an item from Items, Rows or Cells.
    /// </summary>
    class PackageItem
    {
        public enum ExlPackageItemType
        {
            /// <summary>
            /// Starting at 1 means a default value of 0 matches no member.
            /// </summary>
            SheetData = 1,
            Row,
            Cell,
            Drawing
        }

        private ExlPackageItemType type;

        public ExlPackageItemType Type
        {
            get { return type; }
            set { type = value; }
        }
    }

    class SharedItem
    {
        private string text;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// A plain t child sets the text and ends the scan; the runs (r) of rich text are joined.
        /// Scanning also stops at the first rPh child, so nothing after it is read.
        /// </summary>
        public bool Build(XmlNode siNode)
        {
            // Text begins as null, and appending a string to null yields that string. For example,
            // two runs with t values "ab" and "c" give "abc". A later plain t overwrites whatever
            // the runs built.
            foreach (XmlNode child in siNode.ChildNodes)
            {
                if (child.Name == "t")
                {
                    this.Text = child.InnerText;
                    break;
                }
                else if (child.Name == "r")
                {
                    foreach(XmlNode runChild in child.ChildNodes)
                    {
                        if (runChild.Name == "t")
                        {
                            this.Text += runChild.InnerText;
                            // Only the first t inside each run is read.
                            break;
                        }
                    }
                }
                else if (child.Name == "rPh")
                    break;
            }

            // False only when no t was found. An empty t sets Text to "" and still returns true.
            if (this.Text == null)
                return false;
            return true;
        }
    }

    class SharedStringManager
    {
        /// <summary>
        /// Positions in this list follow the document order of si elements, which is what a shared
        /// string index refers to.
        /// </summary>
        private List<SharedItem> SiList = new List<SharedItem>(); 
        
        public bool Build(PackagePart ssPart, XmlNamespaceManager nsmgr)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            using (System.IO.Stream stream = ssPart.GetStream(System.IO.FileMode.Open, System.IO.FileAccess.Read))
                doc.Load(stream);

            SharedItem item;
            // Every si in the document is selected, in document order.
            XmlNodeList siNodes = doc.SelectNodes("//x:si", nsmgr);
            foreach (XmlNode n in siNodes)
            {
                item = new SharedItem();
                // An si without text is kept too, so that every later index still finds its own si.
                item.Build(n);
                SiList.Add(item);
            }

            return true;
        }

        /// <summary>
        /// Returns null for a negative index or one at or past the count; for example, index 3 with
        /// three items gives null.
        /// </summary>
        public SharedItem IndexToSharedItem(int ItemIndex)
        {
            if (ItemIndex < 0 || SiList.Count <= ItemIndex)
                return null;

            return SiList[ItemIndex];
        }
    }

    class SheetData : PackageItem
    {
        private string sheetName = string.Empty;
        /// <summary>
        /// Set by Build to true when no row was added.
        /// </summary>
        public bool Empty;
        public string SheetName
        {
            get { return sheetName; }
            set { sheetName = value; }
        }
        public List<PackageItem> Rows = new List<PackageItem>();
        public bool OutPut = true;

        public SheetData(string SName)
        {
            Type = ExlPackageItemType.SheetData;
            SheetName = SName;
        }

        public bool Build(XmlNode SheetDataNode)
        {
            Row pkgrow;
            foreach (XmlNode n in SheetDataNode.ChildNodes)
            {
                if (n.Name == "row")
                {
                    pkgrow = new Row();
                    if (pkgrow.Build(n))
                        Rows.Add(pkgrow);
                }
            }

            // Row.Build always returns true, so Empty is true only when the sheetData has no row
            // children.
            Empty = Rows.Count == 0;
            return true;
        }
    }

    class Row : PackageItem
    {
        public List<PackageItem> Cells = new List<PackageItem>();
        public Row()
        {
            Type = ExlPackageItemType.Row;
        }
        /// <summary>
        /// A cell whose Build returns false is not added, so Cells can have gaps; Address gives
        /// each kept cell's real position.
        /// </summary>
        public bool Build(XmlNode RowNode)
        {
            Cell c;
            foreach (XmlNode n in RowNode.ChildNodes)
            {
                if (n.Name == "c")
                {
                    c = new Cell();
                    if (c.Build(n))
                        Cells.Add(c);
                }
            }
            return true;
        }
    }

    class CellData
    {
        private string function;
        private string cellval;
        private string richText;
        private string extlst;

        public string Function
        {
            get { return function; }
            set { function = value; }
        }
        public string Value
        {
            get { return cellval; }
            set { cellval = value; }
        }
        public string RichText
        {
            get { return richText; }
            set { richText = value; }
        }
        public string ExtLst
        {
            get { return extlst; }
            set { extlst = value; }
        }

        /// <summary>
        /// Returns false only for a cell with no child nodes, such as a styled cell with no value.
        /// Row.Build then drops that cell.
        /// </summary>
        public bool ParseCellData(XmlNode CellNode)
        {
            XmlNodeList nl = CellNode.ChildNodes;
            if (nl.Count == 0)
                return false;
            foreach(XmlNode n in nl)
            {
                // A repeated child overwrites the earlier value. The InnerText of is joins all
                // text beneath it, including the text of every run.
                if (n.Name == "f")
                    Function = n.InnerText;
                else if (n.Name == "v")
                    Value = n.InnerText;
                else if (n.Name == "is")
                    RichText = n.InnerText;
                else if (n.Name == "extLst")
                    ExtLst = n.InnerText;
            }

            return true;
        }
    }

    class Cell : PackageItem
    {
        /// <summary>
        /// Number is the default because SpreadsheetML treats a cell without a t attribute as a
        /// number.
        /// </summary>
        public CellDataType DataType;
        private string address;
        private string text;
        public string Address
        {
            get { return address; }
            set { address = value; }
        }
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
        /// An unrecognised t value leaves DataType as it was, which is Number unless changed
        /// earlier.
        /// </summary>
        private void ParseType(string t)
        {
            switch(t)
            {
                case "b":
                    this.DataType = CellDataType.Boolean;
                    break;
                case "e":
                    this.DataType = CellDataType.Error;
                    break;
                case "inlineStr":
                    this.DataType = CellDataType.InlineString;
                    break;
                case "n":
                    this.DataType = CellDataType.Number;
                    break;
                case "s":
                    this.DataType = CellDataType.SharedString;
                    break;
                case "str":
                    this.DataType = CellDataType.String;
                    break;
            }
        }
        /// <summary>
        /// The result of ParseCellData decides whether Row.Build keeps this cell. Attributes are
        /// read first, so a dropped cell still parses its type and address.
        /// </summary>
        public bool Build(XmlNode CellNode)
        {
            foreach (XmlAttribute attr in CellNode.Attributes)
            {
                if (attr.Name == "t")
                    ParseType(attr.Value);
                if (attr.Name == "r")
                    this.Address = attr.Value; 
            }

            return Data.ParseCellData(CellNode);

        }
    }

    class DrawingItem : PackageItem
    {
        private string relId;

        public string RelId
        {
            get { return relId; }
            set { relId = value; }
        }

        public DrawingItem()
        {
            this.Type = ExlPackageItemType.Drawing;
        }

        /// <summary>
        /// Stores only the relationship id from r:id; an r:id with another prefix is not matched.
        /// Returns true even when no such attribute exists.
        /// </summary>
        public bool Build(XmlNode DrwItemNode)
        {
            foreach (XmlAttribute attr in DrwItemNode.Attributes)
            {
                if (attr.Name == "r:id")
                    this.RelId = attr.Value; 
            }

            return true;
        }
    }

    class Hyperlink
    {
        private string refPos;
        private string relId;
        private string location;
        private string display;
        public string SheetName;
        public string RefPos
        {
            get { return refPos; }
            set { refPos = value; }
        }
        public string RelId
        {
            get { return relId; }
            set { relId = value; }
        }
        public string Location
        {
            get { return location; }
            set { location = value; }
        }
        public string Display
        {
            get { return display; }
            set { display = value; }
        }

        /// <summary>
        /// Attributes not present leave their properties null. In SpreadsheetML, r:id names a
        /// relationship of the sheet part for an external target, while location holds a place
        /// inside the workbook.
        /// </summary>
        public Hyperlink(XmlNode linkNode)
        {
            foreach (XmlAttribute attr in linkNode.Attributes)
            {
                if (attr.Name == "ref")
                    RefPos = attr.Value;
                else if(attr.Name == "r:id")
                    RelId = attr.Value; 
                else if (attr.Name == "location")
                    Location = attr.Value; 
                else if (attr.Name == "display")
                    Display = attr.Value;
            }
        }
    }
}
