/*
 * Holds a title and link pair for COM callers. Both values start as empty strings, not null. The
 * parameterless constructor lets COM create the object before setting its properties.
 */
using System;
using System.Runtime.InteropServices;

namespace MSOffice
{
	[Guid("0E09C970-37DC-403C-91E2-F0826CDC4136")]
	[ComVisible(true)]
    public class MSOfficeXmlItem
    {
        private String title = String.Empty;
        private String link = String.Empty;

        public String Title
        {
            get { return title; }
            set { title = value; }
        }

        public String Link
        {
            get { return link; }
            set { link = value; }
        }

        public MSOfficeXmlItem()
        {

        }

        public MSOfficeXmlItem(String title, String link)
        {
            Title = title;
            Link = link;
        }

    }
}
