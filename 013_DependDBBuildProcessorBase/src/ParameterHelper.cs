/*
 * Reads ParameterAttribute from property descriptors to decide which properties are parameters and
 * to get each one's name, optionality, type and converter. Every query looks the attribute up
 * again, and a property without it gets null or permissive answers.
 */
using System.ComponentModel;
using System.Linq;
using DependDB.BuildProcessor.Base.Converters;
using DependDB.Util;

namespace DependDB.BuildProcessor.Base
{
    public static class ParameterHelper
    {
        public static bool IsTaskParameterProperty(PropertyDescriptor property)
        {
            return GetAttribute<ParameterAttribute>(property) != null;
        }

        private static T GetAttribute<T>(PropertyDescriptor property)
        {
            // SingleOrDefault returns the default when the attribute is absent and throws if the
            // descriptor carries more than one.
            return property.Attributes.OfType<T>().SingleOrDefault();
        }

        public static bool IsOptional(PropertyDescriptor property)
        {
            var attribute = GetAttribute<ParameterAttribute>(property);
            // A property without the attribute counts as optional, so non-parameters are never
            // required.
            return attribute == null || attribute.IsOptional;
        }

        public static string GetParameterName(PropertyDescriptor property)
        {
            var attribute = GetAttribute<ParameterAttribute>(property);
            if (attribute == null)
                return null;

            // For example, a bare [Parameter] on Compress gives "Compress", while
            // [Parameter("compress")] gives "compress".
            return attribute.Name ?? property.Name;
        }

        public static System.Type GetParameterType(PropertyDescriptor property)
        {
            return property.PropertyType;
        }

        public static IConverter GetConverter(PropertyDescriptor property)
        {
            var attribute = GetAttribute<ParameterAttribute>(property);
            if (attribute == null || attribute.Converter == null)
                return null;

            // Each call builds a new converter through the type's public parameterless
            // constructor; the cast throws if the type is not an IConverter.
            return (IConverter)System.Activator.CreateInstance(attribute.Converter);
        }
    }
}
