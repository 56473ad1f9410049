/*
 * Holds the ref, r:id, location and display attributes of a hyperlink element. The constructor
 * reads them once from the XML node, and any that are absent stay null.
 */
namespace MSOffice.Excel2007
{
    class Hyperlink
    {
        private string refPos;
        public string RefPos
        {
            get { return refPos; }
            set { refPos = value; }
        }

        private string relId;
        public string RelId
        {
            get { return relId; }
            set { relId = value; }
        }

        private string location;
        public string Location
        {
            get { return location; }
            set { location = value; }
        }

        private string display;
        public string Display
        {
            get { return display; }
            set { display = value; }
        }

        /// <summary>
        /// Names are compared exactly as written, prefix included, so "r:id" matches only when the
        /// file uses the prefix "r". Other attributes are ignored, and a repeated name keeps its
        /// last value.
        /// </summary>
        public Hyperlink(System.Xml.XmlNode linkNode)
        {
            foreach (System.Xml.XmlAttribute att in linkNode.Attributes)
            {
                if (att.Name == "ref")
                    RefPos = att.Value;
                else if (att.Name == "r:id")
                    RelId = att.Value;
                else if (att.Name == "location")
                    Location = att.Value;
                else if (att.Name == "display")
                    Display = att.Value;
            }
        }

    }
}
