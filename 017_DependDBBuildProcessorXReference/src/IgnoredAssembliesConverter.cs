/*
 * Turns an XML parameter element into the name attribute values of its IgnoredAssembly children,
 * skipping children without that attribute; an element with no children yields an empty sequence.
 */
namespace DependDB.BuildProcessor.XReferencer {
    using System.Linq;
    using System.Xml.Linq;
    using DependDB.BuildProcessor.Base.Converters;

    internal class IgnoredAssembliesConverter : XElementConverter {
        protected override object Convert(XElement xElement) {
            if (xElement.Elements().Any()) {
                return xElement.Elements()
                    .Where(e => e.Name.LocalName == "IgnoredAssembly" && e.Attribute("name") != null)
                    .Select(e => e.Attribute("name").Value);
            }

            return Enumerable.Empty<string>();
        }
    }
}
