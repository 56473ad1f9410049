using System.Collections.Generic;
using System.Xml;
using MSOffice.Word2007;

namespace MSOffice.Excel2007
{
    /// <summary>
    /// Uses the "w" prefix, so NsMgr must map it before BuildSi is called.
    /// </summary>
    class PackageSharedItem
    {
        public List<PackageRun> RunList = new List<PackageRun>();
        private PackageRun run;
        public bool BuildSi(XmlNode SiNode, ref XmlNamespaceManager NsMgr)
        {
            XmlNodeList runNodes = SiNode.SelectNodes("w:r", NsMgr);
            if (runNodes.Count > 0)
            {
                foreach (XmlNode n in runNodes)
                {
                    run = new PackageRun(NsMgr);
                    if (run.BuildRun(n))
                        RunList.Add(run);
                }
            }
            else
            {
                // With no w:r children, a single run is added only when a w:t element exists; it
                // reads the w:t of the si itself.
                run = new PackageRun(NsMgr);
                XmlNode textNode = SiNode.SelectSingleNode("w:t", NsMgr);
                if (textNode != null)
                {
                    if (textNode.NodeType == XmlNodeType.Element && run.BuildRun(SiNode))
                        RunList.Add(run);
                }
            }

            // Always true, even when no run was added.
            return true;
        }
    }
}
