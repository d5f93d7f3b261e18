/*
 * Maps a parsed XML dependency element to a database row that describes a type. The constructor
 * copies the element's type kind and fully qualified name, and serializes any generic type
 * parameters to a Unicode XML string. Identity rests on the fully qualified name alone. Its hash
 * is worked out on each read, and the where clause matches on both the hash and the exact name.
 */
using System.Data.Linq;
using DependDB.Util;
using DependDB.Xml;
using DependDB.Xml.Enums;
using DependDB.Xml.Util;

namespace DependDB.Database.Entities
{
    public class TypeEntity : KeyedEntity<TypeEntity, int>
    {
        public TypeEntity()
        {
        }

        public TypeEntity(DependencyPart xmlDependencyPart)
        {
            TypeType = ((Element)xmlDependencyPart).typeType;
            FullyQualifiedTypeName = ((Element)xmlDependencyPart).fullyQualifiedTypeName;
            // When the element has no generic parameters, GenericTypeParametersXML stays null.
            if (((Element)xmlDependencyPart).GenericTypeParameters != null)
            {
                GenericTypeParametersXML = SerializationHelper.Serialize(((Element)xmlDependencyPart).GenericTypeParameters, new SerializationOptions
                {
                    Encoding = System.Text.Encoding.Unicode
                });
            }
        }

        public TypeTypeEnum TypeType { get; set; }

        public string FullyQualifiedTypeName { get; set; }

        public Binary FullyQualifiedTypeNameHash
        {
            get
            {
                if (FullyQualifiedTypeName == null)
                {
                    return null;
                }

                return HashHelper.Hash(FullyQualifiedTypeName);
            }
        }

        public string GenericTypeParametersXML { get; set; }

        public override int GetHashCodeFromUniqueValues()
        {
            // The hash code comes from the name's hash, so two entities with equal names get equal
            // codes, in line with EqualsByUniqueValues.
            return FullyQualifiedTypeNameHash.GetHashCode();
        }

        public override bool EqualsByUniqueValues(TypeEntity other)
        {
            return FullyQualifiedTypeName == other.FullyQualifiedTypeName;
        }

        public override string GetWhereClause()
        {
            return "FullyQualifiedTypeNameHash = @FullyQualifiedTypeNameHash AND FullyQualifiedTypeName = @FullyQualifiedTypeName";
        }
    }
}
