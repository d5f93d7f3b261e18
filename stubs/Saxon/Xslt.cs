// Stand-in for Saxon's .NET API (Saxon.Api in saxon9api; no registry serves it): compiling a stylesheet and running
// it over a document into a serializer, on System.Xml.Xsl.XslCompiledTransform (XSLT 1.0).
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Saxon.Api
{
    public class XsltCompiler
    {
        /// <summary>Compiles the stylesheet read from the stream; the stream is left open, as the caller gave it.</summary>
        public XsltExecutable Compile(Stream stylesheet)
        {
            var transform = new XslCompiledTransform();
            using (var reader = XmlReader.Create(stylesheet, new XmlReaderSettings { CloseInput = false }))
                transform.Load(reader);
            return new XsltExecutable(transform);
        }
    }

    /// <summary>A compiled stylesheet; each Load gives a transformer of its own.</summary>
    public class XsltExecutable
    {
        private readonly XslCompiledTransform _transform;

        internal XsltExecutable(XslCompiledTransform transform)
        {
            _transform = transform;
        }

        public XsltTransformer Load()
        {
            return new XsltTransformer(_transform);
        }
    }

    public class XsltTransformer
    {
        private readonly XslCompiledTransform _transform;

        internal XsltTransformer(XslCompiledTransform transform)
        {
            _transform = transform;
        }

        /// <summary>The node the transformation starts from.</summary>
        public XdmNode InitialContextNode { get; set; }

        /// <summary>Transforms the initial context node and writes the result to the serializer's output, in the form the
        /// stylesheet's xsl:output asks for.</summary>
        public void Run(Serializer destination)
        {
            using (var writer = XmlWriter.Create(destination.OutputWriter, _transform.OutputSettings))
                _transform.Transform(InitialContextNode.Navigator, null, writer);
        }
    }

    /// <summary>Where a transformation's result goes.</summary>
    public class Serializer
    {
        internal TextWriter OutputWriter { get; private set; }

        public void SetOutputWriter(TextWriter textWriter)
        {
            OutputWriter = textWriter;
        }
    }
}
