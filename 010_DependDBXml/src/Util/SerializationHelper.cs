using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using DependDB.Util;

namespace DependDB.Xml.Util
{
    public static class SerializationHelper
    {
        #region Serialization methods

        /// <summary>
        /// Serializes the specified object and returns it's xml representation.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>XML represetation of object.</returns>
        private static T SerializeTo<T>(
            object obj, T target, Func<T, XmlWriterSettings, XmlWriter> xmlWriterCreator,
            SerializationOptions options = null)
        {
            options = options ?? new SerializationOptions();
            var writerSettings = new XmlWriterSettings
                                 {
                                     Encoding = options.Encoding,
                                     OmitXmlDeclaration = options.OmitXmlDeclaration,
                                     Indent = options.Indent
                                 };
            using (XmlWriter xmlWriter = xmlWriterCreator(target, writerSettings))
            {
                // The serializer is chosen from the runtime type of obj, not from a declared type,
                // so obj must not be null.
                SerializerFactory.Instance.Create(obj.GetType()).Serialize(xmlWriter, obj);
            }
            // The target is returned only after the XmlWriter is disposed, so all buffered output
            // has been flushed into it.
            return target;
        }

        /// <summary>
        /// Serializes the specified object and returns it's xml representation.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>XML represetation of object.</returns>
        public static string SerializeToString(object obj, SerializationOptions options = null)
        {
            options = options ?? new SerializationOptions();
            // The writer reports options.Encoding, so the XML declaration in the returned string
            // names that encoding and not the UTF-16 that a plain StringWriter would report.
            return SerializeTo<StringWriter>(obj, new EncodingStringWriter(options.Encoding), XmlWriter.Create, options).ToString();
        }

        /// <summary>
        /// Serializes the specified object and stored the xml representation in the passed in stream.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>XML represetation of object.</returns>
        public static Stream SerializeToStream(this object obj, Stream stream = null, SerializationOptions options = null)
        {
            stream = stream ?? new MemoryStream();
            // A new MemoryStream comes back positioned at its end, so callers must rewind it
            // before reading.
            return SerializeTo(obj, stream, XmlWriter.Create, options);
        }

        /// <summary>
        /// Serializes the specified object and stored the xml representation in the passed in stream.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>XML represetation of object.</returns>
        public static Stream SerializeToStreamWithCompression(this object obj, SerializationOptions options = null)
        {
            options = options ?? new SerializationOptions();
            var mStream = new MemoryStream();
            using (var cStream = new GZipStream(mStream, CompressionMode.Compress))
            {
                SerializeToStream(obj, cStream, options);
                // The gzip stream is closed before the buffer is read so that its final block and
                // footer are written. Closing it also closes mStream, and ToArray still works on a
                // closed MemoryStream.
                cStream.Close();
            }

            // GZipStream closes the MemoryStream when its closed.
            // This is why we close the CompressionStream first, copy 
            // the buffer of the MemoryStream and return afterwards.
            var resultStream = new MemoryStream(mStream.ToArray());
            mStream.Dispose();
            return resultStream;
        }

        public static void SerializeToFileWithCompression(this object obj, FileStream fileStream)
        {
            using (var cStream = new GZipStream(fileStream, CompressionMode.Compress))
            {
                SerializeToStream(obj, cStream);
                // Closing the gzip stream also closes the passed-in FileStream, so the caller
                // cannot keep writing to it afterwards.
                cStream.Close();
            }
        }

        public static void SerializeToWriter(object obj, XmlWriter writer, SerializationOptions options = null)
        {
            SerializeTo(obj, writer, XmlWriter.Create, options);
        }

        /// <summary>
        /// Serializes the specified object and transforms to an XML representation.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <param name="options">The serialization options to use.</param>
        /// <returns>XML represetation of object.</returns>
        public static string Serialize(object obj, SerializationOptions options = null)
        {
            options = options ?? new SerializationOptions();
            var result = SerializeToString(obj, options);
            if (options.OmitXmlNamespaces)
            {
                // Removes default and prefixed namespace declarations, plus one trailing space
                // each, so the text has no xmlns attributes left. Prefixed element names stay as
                // they are.
                result = Regex.Replace(result, "xmlns(:[a-zA-Z]+)?=\"[^\"]+\"[ ]?", "");
            }
            return result;
        }

        #endregion

        public static Member DeserializeMember(string memberXml, string memberType)
        {
            if (memberXml == null) return null;

            MemberTypeEnum memberTypeEnum;
            // Matching is case-insensitive; an unknown type name gives null rather than an
            // exception.
            return Enum.TryParse(memberType, true, out memberTypeEnum) ? DeserializeMember(memberXml, memberTypeEnum) : null;
        }

        public static Member DeserializeMember(string memberXml, MemberTypeEnum memberType)
        {
            if (memberXml == null) return null;

            switch (memberType)
            {
                case MemberTypeEnum.Method:
                    return Deserialize<Method>(memberXml);
                case MemberTypeEnum.Property:
                    return Deserialize<Property>(memberXml);
                case MemberTypeEnum.Event:
                    return Deserialize<Event>(memberXml);
                case MemberTypeEnum.Field:
                    return Deserialize<Field>(memberXml);
                // Member kinds outside the four handled ones give null.
                default:
                    return null;
            }
        }

        public static T Deserialize<T>(string xml)
        {
            // A null string gives default(T) instead of a reader error.
            if (xml == null) return default(T);

            return (T) SerializerFactory.Instance.Create<T>().Deserialize(new StringReader(xml));
        }

        /// <summary>
        /// Deserilizes the xml file to an object
        /// </summary>
        /// <param name="filePath">xml file path</param>
        public static T DeserializeFrom<T>(this string filePath)
        {
            // The file must already exist; it is opened for reading only, and DeserializeFrom(Stream)
            // then detects gzip from its first two bytes.
            using (var stream = File.OpenRead(filePath))
            {
                return DeserializeFrom<T>(stream);
            }
        }


        public static T DeserializeFrom<T>(XmlReader reader)
        {
            return (T)SerializerFactory.Instance.Create<T>().Deserialize(reader);
        }

        public static T DeserializeFrom<T>(Stream stream)
        {
            var serializer = SerializerFactory.Instance.Create<T>();

            if (stream.IsCompressed())
            {
                using (var gzStream = new GZipStream(stream, CompressionMode.Decompress))
                {
                    return (T)serializer.Deserialize(gzStream);
                }
            }
            else
            {
                return (T)serializer.Deserialize(stream);
            }
        }

        private static bool IsCompressed(this Stream stream)
        {
            var header = new byte[2];
            // Requires a seekable stream positioned at its start, because the position is reset to
            // 0 afterwards. A stream shorter than two bytes leaves zeros in the header and counts
            // as uncompressed.
            stream.Read(header, 0, 2);
            stream.Position = 0;

            // A gzip stream starts with the two magic bytes 31 and 139 (0x1F 0x8B); any other
            // start is read as plain XML.
            return header[0] == 31 && header[1] == 139;
        }

        public static Stream GetUncompressedStream(this Stream stream)
        {
            // Returns the same stream when it is not compressed, so disposing the result may
            // dispose the caller's stream.
            return stream.IsCompressed() ? new GZipStream(stream, CompressionMode.Decompress) : stream;
        }

        public static T DeserializeWithValidation<T>(TextReader textReader, SchemaType schemaType, Action<ValidationEventArgs> onWarning)
        {
            return DeserializeWithValidation<T, TextReader>(textReader, XmlReader.Create, schemaType, onWarning);
        }

        public static T DeserializeWithValidation<T>(Stream stream, SchemaType schemaType, Action<ValidationEventArgs> onWarning)
        {
            // A gzip-compressed input is unwrapped first, so schema validation sees the plain XML;
            // the decompression stream is disposed afterwards, which also closes the input stream.
            Stream uncompressedStream = stream.GetUncompressedStream();
            using (uncompressedStream != stream ? uncompressedStream : null)
                return DeserializeWithValidation<T, Stream>(uncompressedStream, XmlReader.Create, schemaType, onWarning);
        }

        private static T DeserializeWithValidation<T, T1>(T1 input, Func<T1, XmlReaderSettings, XmlReader> creator, SchemaType schemaType,
                                                          Action<ValidationEventArgs> onWarning)
        {
            XmlSchemaSet schemaSet = new XmlSchemaSet
                                     {
                                         XmlResolver = new EmbeddedResourceResolver(System.Reflection.Assembly.GetExecutingAssembly())
                                     };
            // The embedded-resource resolver lets includes and imports in the loaded schema be
            // found inside this assembly, so Compile can resolve them before any reader is
            // created.
            schemaSet.Add(SchemaHelper.LoadSchema(schemaType));
            schemaSet.Compile();
            return DeserializeWithValidation<T, T1>(input, creator, schemaSet, onWarning);
        }

        private static T DeserializeWithValidation<T, T1>(T1 input, Func<T1, XmlReaderSettings, XmlReader> readerCreator, XmlSchemaSet schemaSet, Action<ValidationEventArgs> onWarning)
        {
            XmlReaderSettings settings = new XmlReaderSettings
                                         {
                                             Schemas = schemaSet,
                                             ValidationType = ValidationType.Schema,
                                             ValidationFlags = XmlSchemaValidationFlags.ProcessSchemaLocation | XmlSchemaValidationFlags.ReportValidationWarnings | XmlSchemaValidationFlags.ProcessIdentityConstraints
                                         };
            // Errors abort parsing by rethrowing the validation exception; only warnings reach
            // onWarning, which must not be null once a warning occurs.
            settings.ValidationEventHandler += (sender, args) => 
                                               {
                                                   if (args.Severity == XmlSeverityType.Error)
                                                   {
                                                       // Terminate parsing by throwing the exception.
                                                       throw args.Exception;
                                                   }
                                                   onWarning(args);
                                               };
            using (XmlReader reader = readerCreator(input, settings))
            {
                return DeserializeFrom<T>(reader);
            }
        }
    }
}
