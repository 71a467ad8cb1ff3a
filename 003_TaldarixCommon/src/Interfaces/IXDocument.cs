/*
 * Abstracts a subset of System.Xml.Linq document operations: add content, find an element or
 * descendants, load and save.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Taldarix.Common.Interfaces
{
    public interface IXDocument
    {
        void Add(object content);
        IEnumerable<XElement> Descendants(XName name);
        XElement Element(XName name);
        void Load(string uri);
        void Save(string fileName);
    }
}
