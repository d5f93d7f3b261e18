/*
 * Covariant in T, so builders of derived types serve base-typed callers.
 */
namespace DependDB.Xml.Builders
{
    public interface IXmlBuilder<out T>
    {
        T ToXml();
    }
}
