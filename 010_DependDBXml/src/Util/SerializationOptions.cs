/*
 * Holds XML serialization settings. By default it writes the declaration and namespaces, does not
 * indent, and uses UTF-8.
 */
namespace DependDB.Xml.Util
{
    using System.Text;

    public class SerializationOptions
    {
        public bool OmitXmlDeclaration { get; set; }
        public bool Indent { get; set; }
        public Encoding Encoding { get; set; }
        public bool OmitXmlNamespaces { get; set; }

        public SerializationOptions()
        {
            OmitXmlDeclaration = false;
            Indent = false;
            // Encoding.UTF8 is the static instance from the framework.
            Encoding = Encoding.UTF8;
            OmitXmlNamespaces = false;
        }
    }
}
