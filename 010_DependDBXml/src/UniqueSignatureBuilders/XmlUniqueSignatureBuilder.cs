/*
 * Picks a signature builder for a DependencyPart and returns its signature. Assembly parts give an
 * empty string. Types are handled by XmlUniqueTypeSignatureBuilder using the fully qualified type
 * name. Members are dispatched by MemberType to the matching adapter, with Item cast to Method,
 * Property, Event, or Field. Any other MemberType throws.
 */
namespace DependDB.Xml.UniqueSignatureBuilders
{
    using System;
    using DependDB.Util;
    using DependDB.Xml.Enums;

    public static class XmlUniqueSignatureBuilder
    {
        public static string GetSignature(DependencyPart dependencyPart)
        {
            ArgumentUtility.CheckNotNull("dependencyPart", dependencyPart);

            // Assemblies are checked first, so their MemberType is never examined.
            if (dependencyPart.typeType == TypeTypeEnum.Assembly)
            {
                return "";
            }

            switch (dependencyPart.MemberType)
            {
                // MemberType None means the part is a type, not a member.
                case MemberTypeEnum.None:
                    {
                        var typeSignatureBuilder = new XmlUniqueTypeSignatureBuilder(dependencyPart.fullyQualifiedTypeName, dependencyPart.GenericTypeParameters);
                        return typeSignatureBuilder.GetSignature();
                    }
                case MemberTypeEnum.Method:
                    {
                        // Each member case casts Item to the class matching MemberType; a mismatch
                        // throws InvalidCastException.
                        var methodSignatureBuilder = new XmlUniqueMethodSignatureBuilder((Method) dependencyPart.Item, dependencyPart.GenericTypeParameters);
                        return methodSignatureBuilder.GetSignature();
                    }
                case MemberTypeEnum.Property:
                    {
                        var propertySignatureBuilder = new XmlUniquePropertySignatureBuilder((Property) dependencyPart.Item, dependencyPart.GenericTypeParameters);
                        return propertySignatureBuilder.GetSignature();
                    }
                case MemberTypeEnum.Event:
                    {
                        var eventSignatureBuilder = new XmlUniqueEventSignatureBuilder((Event) dependencyPart.Item, dependencyPart.GenericTypeParameters);
                        return eventSignatureBuilder.GetSignature();
                    }
                case MemberTypeEnum.Field:
                    {
                        var fieldSignatureBuilder = new XmlUniqueFieldSignatureBuilder((Field) dependencyPart.Item, dependencyPart.GenericTypeParameters);
                        return fieldSignatureBuilder.GetSignature();
                    }
                default:
                    // Reached for any MemberType value not listed above.
                    throw new ArgumentOutOfRangeException("dependencyPart");
            }
        }
    }
}
