/*
 * Lets schema loading find included schemas inside an assembly. ResolveUri packs a relative path
 * into the query of a resource URI, and GetEntity unpacks it into a manifest resource name under
 * DependDB.Xml and returns that resource's stream. baseUri is ignored, and URIs of other schemes
 * get no entity.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using log4net;

namespace DependDB.Xml.Util
{
	/// <summary>
	///     Implements an <see cref="XmlResolver"/> which resolves schemas against embedded resources.
	/// </summary>
	/// <seealso cref="System.Xml.Schema.XmlSchemaSet"/>
	public class EmbeddedResourceResolver : XmlUrlResolver
	{
        private static readonly ILog s_log = LogManager.GetLogger(typeof(EmbeddedResourceResolver));

        private const string c_resourceNamespace = "DependDB.Xml.{0}";

		private readonly System.Reflection.Assembly _resourceAssembly;

		public EmbeddedResourceResolver(System.Reflection.Assembly resourceAssembly) {
			if (resourceAssembly == null) {
				throw new ArgumentNullException("resourceAssembly");
			}

			_resourceAssembly = resourceAssembly;

            s_log.Debug(string.Format("_resourceAssembly='{0}'", _resourceAssembly));
            s_log.Debug(string.Format("_resourceAssembly.Location='{0}'", _resourceAssembly.Location));
		}

		public override Uri ResolveUri(Uri baseUri, string relativeUri)
		{
            s_log.Debug(string.Format("ResolveUri: baseUri='{0}', relativeUri='{1}'", baseUri, relativeUri));

		    // Strips a single leading ../ or ..\, so '../Report/DepXML_Report.xsd' becomes
		    // 'Report/DepXML_Report.xsd', while '../../x.xsd' keeps one '../'.
		    string plainRelativeUri = System.Text.RegularExpressions.Regex.Replace(relativeUri, @"^\.\.[\\/]", "");
            s_log.Debug(string.Format("ResolveUri: plainRelativeUri='{0}'", plainRelativeUri));

		    Uri resolvedUri = new Uri("resource://embedded?" + Uri.EscapeDataString(plainRelativeUri));
            s_log.DebugFormat("ResolveUri: resolvedUri='{0}'", resolvedUri);

		    return resolvedUri;
		}

		public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
		{
			s_log.DebugFormat("GetEntity: absoluteUri='{0}'", absoluteUri);
            
            if (absoluteUri.Scheme == "resource")
			{
				string resourceAssemblyDirectoryPath = Path.GetDirectoryName(_resourceAssembly.Location);

                // If the assembly location has no directory part, no entity is returned.
                if (resourceAssemblyDirectoryPath == null)
                    return null;

				// Substring(1) drops the '?'; the example above decodes to
				// 'Report/DepXML_Report.xsd' and becomes the resource name
				// 'DependDB.Xml.Report.DepXML_Report.xsd'.
				string simpleResourceName = Uri.UnescapeDataString(absoluteUri.Query.Substring(1));
				string simpleResourceNameNativeDirectorySeparator = simpleResourceName.Replace('/', '.');
                s_log.DebugFormat("GetEntity: simpleResourceName='{0}'", simpleResourceNameNativeDirectorySeparator);

				string fullResourceName = string.Format(c_resourceNamespace, simpleResourceNameNativeDirectorySeparator);
                s_log.DebugFormat("GetEntity: fullResourceName='{0}'", fullResourceName);

				// GetManifestResourceStream yields null for an unknown name, so a missing schema
				// gives null here rather than an exception.
				return _resourceAssembly.GetManifestResourceStream(fullResourceName);
			}

			return null;
		}
	}
}
