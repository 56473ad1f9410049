/*
 * Turns one w:p element into a paragraph model. Its w:pPr goes to Property, and its run, hyperlink
 * and bookmark-start children become PackageItem objects in Items, in document order. Every child
 * builder gets the same namespace manager, which the XPath lookups need to resolve the w prefix.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace MSOffice.Word2007
{
    internal class PackageParagraph : PackageItem
    {

        public List<PackageItem> Items = new List<PackageItem>();

        public ParagraphProperty Property = new ParagraphProperty();

        private XmlNamespaceManager NameSpaceMgr;
        /// <summary>
        /// The namespace manager must map the w prefix for the w:pPr lookup and for the child
        /// builders.
        /// </summary>
        public PackageParagraph(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
            Type = PackageItem.DocPackageItemType.Paragraph;
        }

        private void SetParagraphAttribute(XmlNode ParaNode)
        {
            if (ParaNode == null)
                return;

            // If there is no w:pPr child, SelectSingleNode yields null, and that null is passed on
            // as is.
            Property.BuildParagraphProperty(ParaNode.SelectSingleNode("w:pPr", NameSpaceMgr));
        }

        public bool BuildPara(XmlNode ParaNode)
        {
            SetParagraphAttribute(ParaNode);

            // Children are matched by qualified name, so they must carry the w prefix. Any other
            // child is skipped, and so is a child whose builder returns false.
            foreach (XmlNode node in ParaNode.ChildNodes)
            {
                if (node.Name == "w:r")
                {
                    PackageRun r = new PackageRun(NameSpaceMgr);
                    if (r.BuildRun(node))
                    {
                        Items.Add(r);
                    }
                }
                else if (node.Name == "w:hyperlink")
                {
                    Hyperlink link = new Hyperlink(NameSpaceMgr);
                    if (link.Build(node))
                    {
                        Items.Add(link);
                    }
                }
                else if (node.Name == "w:bookmarkStart")
                {
                    PackageBookmark bookmark = new PackageBookmark(NameSpaceMgr);

                    if (bookmark.Build(node))
                    {
                        Items.Add(bookmark);
                    }
                }
            }

            return true;
        }
    }
}
