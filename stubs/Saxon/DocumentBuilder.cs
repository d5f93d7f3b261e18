// Stand-in for Saxon's .NET API (Saxon.Api in saxon9api; no registry serves it): parses a document into a tree.
using System;
using System.Xml.XPath;

namespace Saxon.Api
{
    public class DocumentBuilder
    {
        /// <summary>Reads the whole document at the URI (the file is closed again) and returns its root node.</summary>
        public XdmNode Build(Uri uri)
        {
            return new XdmNode(new XPathDocument(uri.AbsoluteUri).CreateNavigator());
        }
    }
}
