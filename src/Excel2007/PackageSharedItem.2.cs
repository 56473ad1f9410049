using System.Collections.Generic;
using System.Xml;
using MSOffice.Word2007;

namespace MSOffice.Excel2007
{
    /// <summary>
    /// One si entry, held as its list of text runs.
    /// </summary>
    class PackageSharedItem
    {
        public List<PackageRun> RunList = new List<PackageRun>();

        private PackageRun run;

        /// <summary>
        /// Runs whose BuildRun returns false are dropped. With no w:r children, one run is added
        /// only if a w:t element exists, and that run reads the si's own w:t. The method always
        /// returns true.
        /// </summary>
        public bool BuildSi(XmlNode SiNode, ref XmlNamespaceManager NsMgr)
        {
            XmlNodeList run_nodes;

            run_nodes = SiNode.SelectNodes("w:r", NsMgr);
            if (run_nodes.Count > 0)
            {
                foreach (XmlNode node in run_nodes)
                {
                    run = new PackageRun(NsMgr);

                    if (run.BuildRun(node))
                    {
                        RunList.Add(run);
                    }
                }
            }
            else
            {
                run = new PackageRun(NsMgr);

                XmlNode text_node = SiNode.SelectSingleNode("w:t",NsMgr);
                if( text_node != null && text_node.NodeType == XmlNodeType.Element && run.BuildRun(SiNode))
                {
                    // 解析成功
                    RunList.Add(run);
                }
            }

            return true;
        }
    }
}
