// Stand-in for Saxon's .NET API (Saxon.Api in saxon9api; no registry serves it), written from DependDB's callers:
// a processor hands out document builders and stylesheet compilers. The transformations run on
// System.Xml.Xsl.XslCompiledTransform, so stylesheets are XSLT 1.0.
namespace Saxon.Api
{
    public class Processor
    {
        public DocumentBuilder NewDocumentBuilder()
        {
            return new DocumentBuilder();
        }

        public XsltCompiler NewXsltCompiler()
        {
            return new XsltCompiler();
        }
    }
}
