using System.Collections.Generic;
using System.Xml.Linq;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab
{
    /// <summary>
    /// IXDocument over an XDocument.
    /// </summary>
    public class XDocumentWrapper : IXDocument
    {
        private XDocument _document = new XDocument();

        public void Add(object content) => _document.Add(content);
        public IEnumerable<XElement> Descendants(XName name) => _document.Descendants(name);
        public XElement Element(XName name) => _document.Element(name);
        public void Load(string uri) => _document = XDocument.Load(uri);
        public void Save(string fileName) => _document.Save(fileName);
    }
}
