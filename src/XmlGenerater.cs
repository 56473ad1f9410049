/*
 * Renders a list of index items as an indented XML string. The root `index` element carries the
 * source file path and UrlBase as attributes, and each item becomes an `item` element holding
 * `title` and `link` text elements, in list order. XmlWriter escapes attribute and element text,
 * so a title with `<` or `&` comes out escaped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace MSOffice
{
    /// <summary>
    /// 索引用 XML を作ります: the root names the file and the URL base, one item per anchor.
    /// </summary>
    public class XmlGenerater
    {
        /// <summary>
        /// Starts empty, so an index written before anything sets UrlBase gets an empty urlbase
        /// attribute.
        /// </summary>
        private string urlBase = String.Empty;
        public string UrlBase
        {
            get { return urlBase; }
            set { urlBase = value; }
        }

        public void ToMemoryXml(ref string Storage, string FilePath, List<MSOfficeXmlItem> Items)
        {
            using (StringWriter sw = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sw, new XmlWriterSettings { Indent = true }))
                {
                    writer.WriteStartElement("index");
                    writer.WriteAttributeString("file", FilePath);
                    writer.WriteAttributeString("urlbase", UrlBase);
                    foreach (MSOfficeXmlItem item in Items)
                    {
                        writer.WriteStartElement("item");
                        writer.WriteElementString("title", item.Title);
                        writer.WriteElementString("link", item.Link);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                // The string is read only after the inner using has disposed the XmlWriter.
                // Disposing flushes the closing tags into the StringWriter, so reading it inside
                // that block could return incomplete XML.
                Storage = sw.ToString();
            }
        }
    }
}
