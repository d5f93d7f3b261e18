/*
 * Loads XML schemas either from a file path or from an embedded resource named by a SchemaType.
 * Both overloads read the whole text into a string, close the source, and parse it with
 * XmlSchema.Read. Schema errors throw and warnings are logged. SchemaType names the embedded
 * schema resources.
 */
using System.IO;
using System.Xml.Schema;
using log4net;

namespace DependDB.Xml.Util
{
    /// <summary>
    /// Methods for simplified XML schema loading and validation.
    /// </summary>
    public static class SchemaHelper
    {
        private static readonly ILog s_log = LogManager.GetLogger(typeof (SchemaHelper));

        public static XmlSchema LoadSchema(string filePath)
        {
            // make sure the file is freed afterwards
            string filePreload;
            using (StreamReader xmlFile = new StreamReader(filePath))
            {
                filePreload = xmlFile.ReadToEnd();
            }

            // Errors are rethrown from the handler and so escape Read; warnings are only logged
            // and parsing goes on.
            XmlSchema xmlSchema = XmlSchema.Read(new StringReader(filePreload),
                (sender, args) =>
                    {
                        switch (args.Severity)
                        {
                            case XmlSeverityType.Error:
                                throw args.Exception;
                            case XmlSeverityType.Warning:
                                s_log.Warn(args.Message);
                                break;
                        }
                    });

            return xmlSchema;
        }

        public static XmlSchema LoadSchema(SchemaType schemaType)
        {
            // Resources are looked up in the assembly holding this code, not in the caller's.
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // An unknown name gives a null stream, which makes the StreamReader constructor throw
            // ArgumentNullException.
            var stream = assembly.GetManifestResourceStream(schemaType.ResourcePath);
            string filePreload;
            // Disposing the reader also closes the resource stream.
            using (StreamReader xmlFile = new StreamReader(stream))
            {
                filePreload = xmlFile.ReadToEnd();
            }

            // Same error and warning handling as the path overload.
            XmlSchema xmlSchema = XmlSchema.Read(new StringReader(filePreload),
                                                 (sender, args) =>
                                                     {
                                                         switch (args.Severity)
                                                         {
                                                             case XmlSeverityType.Error:
                                                                 throw args.Exception;
                                                             case XmlSeverityType.Warning:
                                                                 s_log.Warn(args.Message);
                                                                 break;
                                                         }
                                                     });

            return xmlSchema;
        }
    }

    /// <summary>
    /// Instances exist only as the static fields below, since the constructor is private.
    /// </summary>
    public class SchemaType
    {
        /// <summary>
        /// Each name joins namespace, folder and file with dots, the same form
        /// EmbeddedResourceResolver builds for included schemas.
        /// </summary>
        public static readonly SchemaType Report = new SchemaType("DependDB.Xml.Report.DepXML_Report.xsd");
        public static readonly SchemaType Package = new SchemaType("DependDB.Xml.Package.DepXML_Package.xsd");
        public static readonly SchemaType VisualStudioConfig = new SchemaType("DependDB.Xml.VisualStudioConfig.DepXML_VisualStudioConfig.xsd");
        public static readonly SchemaType BuildProcessorConfig = new SchemaType("DependDB.Xml.BuildProcessorConfig.DepXML_BuildProcessorConfig.xsd");
        public static readonly SchemaType Summary = new SchemaType("DependDB.Xml.Summary.DepXML_Summary.xsd");
        public static readonly SchemaType Detail = new SchemaType("DependDB.Xml.Detail.DepXML_Detail.xsd");        
         
        private SchemaType(string resourcePath)
        {
            ResourcePath = resourcePath;
        }

        public string ResourcePath { get; set; }
    }
}
