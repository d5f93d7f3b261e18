/*
 * Describes one configured query and turns it into a request string: subclasses supply a URI
 * template with {attributeName} placeholders, and QueryString fills them from the element's
 * configuration properties. The properties are found by reflection on the runtime type, so
 * attributed properties declared in subclasses take part too.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;

namespace DependDB.HealthMonitor.Configuration.Queries
{
    public abstract class QueryElement : ConfigurationElement
    {
        /// <summary>
        /// Placeholders are keyed by the ConfigurationProperty attribute names, such as
        /// {resultType}, not by the C# property names.
        /// </summary>
        protected abstract string UriTemplate { get; }

        [ConfigurationProperty("resultType", IsRequired = false, DefaultValue = ResultType.Xml)]
        public ResultType ResultType
        {
            get { return (ResultType)this["resultType"]; }
            set { this["resultType"] = value; }
        }

        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("assemblyName", IsRequired = true)]
        public string AssemblyName
        {
            get { return (string)this["assemblyName"]; }
            set { this["assemblyName"] = value; }
        }

        [ConfigurationProperty("fullyQualifiedTypeName", IsRequired = true)]
        public string FullyQualifiedTypeName
        {
            get { return (string)this["fullyQualifiedTypeName"]; }
            set { this["fullyQualifiedTypeName"] = value; }
        }

        public virtual string QueryString
        {
            get
            {
                // GetType() reflects on the concrete subclass, so its attributed properties and
                // inherited ones like ResultType are all substituted.
                var properties = GetType().GetProperties().Where(p => p.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), true).Any());
                var queryString = UriTemplate;

                foreach (var property in properties)
                {
                    var configurationPropertyAttribute = (ConfigurationPropertyAttribute)property.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), true).Single();
                    var value = property.GetValue(this, null);
                    var key = "{" + configurationPropertyAttribute.Name + "}";

                    // A set value fills every occurrence of its placeholder with its ToString,
                    // URL-encoded, so a nested type's '+' or a ref parameter's '&' reaches the service.
                    if (value != null)
                    {
                        queryString = queryString.Replace(key, Uri.EscapeDataString(value.ToString()));
                        continue;
                    }

                    // A null value drops its whole parameter, cut from the nearest '&' before the
                    // placeholder through the placeholder's end: with template 'q?a={a}&b={b}' and
                    // b null, '&b={b}' is removed, leaving 'q?a=...'.
                    var keyPos = queryString.IndexOf(key);
                    var StartIndex = queryString.LastIndexOf('&', keyPos);

                    // Only the first occurrence of a null property's placeholder is removed this
                    // way.
                    queryString = queryString.Remove(StartIndex, (keyPos - StartIndex) + key.Length);
                }

                return queryString;
            }
        }
    }
}
