/*
 * Identifies a type by assembly and full type name, and computes a binary hash of the type name
 * once at construction. Equality and hashing compare only the two names.
 */
using System.Data.Linq;
using DependDB.Util;

namespace DependDB.WebService.Interfaces
{
	public class TypeIdentifier
	{
		public string AssemblyName { get; private set; }

		public string FullyQualifiedTypeName { get; private set; }

		public Binary FullyQualifiedTypeNameHash { get; private set; }

		public TypeIdentifier(string assemblyName, string fullyQualifiedTypeName)
		{
			AssemblyName = assemblyName;
			FullyQualifiedTypeName = fullyQualifiedTypeName;
			FullyQualifiedTypeNameHash = HashHelper.Hash(fullyQualifiedTypeName);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is TypeIdentifier))
				return false;

			var other = (TypeIdentifier)obj;

			return AssemblyName == other.AssemblyName && FullyQualifiedTypeName == other.FullyQualifiedTypeName;
		}

		public override int GetHashCode()
		{
			// Throws NullReferenceException if either name is null, unlike Equals.
			return AssemblyName.GetHashCode() ^ FullyQualifiedTypeName.GetHashCode();
		}
	}
}
