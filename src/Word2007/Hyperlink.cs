/*
 * Holds one parsed w:hyperlink element: the relationship id or bookmark name it points to, plus
 * the runs it contains. OoxDocxDocument.WriteHyperlink turns it into an anchor around those runs,
 * preferring RelId when both are set.
 */
using System.Collections.Generic;
using System.Xml;

namespace MSOffice.Word2007
{
    /// <summary>
    /// w:hyperlink: an external link (r:id, a relationship of the document part) or a link to a
    /// bookmark (w:anchor), around its runs.
    /// </summary>
    class Hyperlink : PackageItem
    {
        public List<PackageRun> Runs = new List<PackageRun>();
        public XmlNamespaceManager NameSpaceMgr;

        private string relId;
        public string RelId
        {
            get { return relId; }
            set { relId = value; }
        }
        private string anchor;
        public string Anchor
        {
            get { return anchor; }
            set { anchor = value; }
        }

        public Hyperlink(XmlNamespaceManager nsmgr)
        {
            NameSpaceMgr = nsmgr;
            Type = DocPackageItemType.Hyperlink;
        }

        public bool Build(XmlNode LinkNode)
        {
            foreach (XmlAttribute attr in LinkNode.Attributes)
            {
                // Attributes are matched by their qualified names, so only the literal prefixes r:
                // and w: are recognised.
                if (attr.Name == "r:id")
                {
                    RelId = attr.Value;
                }
                else if (attr.Name == "w:anchor")
                {
                    Anchor = attr.Value;
                }
            }
            // Only direct w:r children are read, and a run whose BuildRun returns false is
            // dropped.
            foreach (XmlNode iter in LinkNode.SelectNodes("w:r", NameSpaceMgr))
            {
                PackageRun pkgRun = new PackageRun(NameSpaceMgr);
                if (pkgRun.BuildRun(iter))
                {
                    Runs.Add(pkgRun);
                }
            }
            // Returns true even when no attribute or run was found.
            return true;
        }
    }
}
