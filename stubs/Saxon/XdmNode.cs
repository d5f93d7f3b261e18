// Stand-in for Saxon's .NET API (Saxon.Api in saxon9api; no registry serves it): a node of a parsed document.
using System.Xml.XPath;

namespace Saxon.Api
{
    public class XdmNode
    {
        internal XdmNode(XPathNavigator navigator)
        {
            Navigator = navigator;
        }

        internal XPathNavigator Navigator { get; private set; }
    }
}
