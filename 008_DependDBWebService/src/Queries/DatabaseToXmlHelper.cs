/*
 * Turns a database dependency part into an XML Element and caches it in a process-wide dictionary.
 * The key is the assembly name, type name and member signature, so later calls with the same names
 * return the same instance.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using DependDB.Database.Entities;
using DependDB.Xml;
using DependDB.Xml.Util;

namespace DependDB.WebService.Queries
{
	public static class DatabaseToXmlHelper
	{
		/// <summary>
		/// Value key: two keys are equal when all three strings match, with null matching null.
		/// </summary>
		private class ElementKey
		{
			public ElementKey(string assemblyName, string fullyQualifiedTypeName, string memberSignature)
			{
				AssemblyName = assemblyName;
				FullyQualifiedTypeName = fullyQualifiedTypeName;
				MemberSignature = memberSignature;
			}

			protected bool Equals(ElementKey other)
			{
				return string.Equals(AssemblyName, other.AssemblyName) && string.Equals(FullyQualifiedTypeName, other.FullyQualifiedTypeName) && string.Equals(MemberSignature, other.MemberSignature);
			}

			public override bool Equals(object obj)
			{
				if (ReferenceEquals(null, obj)) return false;
				if (ReferenceEquals(this, obj)) return true;
				// Requires the exact same runtime type, so an instance of a subclass never equals
				// an ElementKey.
				if (obj.GetType() != this.GetType()) return false;
				return Equals((ElementKey)obj);
			}

			public override int GetHashCode()
			{
				unchecked
				{
					// Null parts hash as 0. Multiplying by 397 before each XOR makes the position
					// of each field affect the result.
					var hashCode = (AssemblyName != null ? AssemblyName.GetHashCode() : 0);
					hashCode = (hashCode * 397) ^ (FullyQualifiedTypeName != null ? FullyQualifiedTypeName.GetHashCode() : 0);
					hashCode = (hashCode * 397) ^ (MemberSignature != null ? MemberSignature.GetHashCode() : 0);
					return hashCode;
				}
			}

			public string AssemblyName { get; private set; }
			public string FullyQualifiedTypeName { get; private set; }
			public string MemberSignature { get; private set; }
		}

		// Concurrent, since requests are served in parallel; two requests that build the same new
		// key at once both get the Element added first.
		private static readonly ConcurrentDictionary<ElementKey, Element> _elementDictionary = new ConcurrentDictionary<ElementKey, Element>();

		public static Element CreateElement(DependencyPartEntity dependencyPart)
		{
			var assemblyName = dependencyPart.Assembly.Name;
			var fullyQualifiedName = dependencyPart.Type == null ? null : dependencyPart.Type.FullyQualifiedTypeName;
			var memberSignature = dependencyPart.Member == null ? null : dependencyPart.Member.MemberSignature;

			var key = new ElementKey(assemblyName, fullyQualifiedName, memberSignature);

			// A cache miss builds a new Element, but only the first TryAdd for a key is stored.
			if (!_elementDictionary.ContainsKey(key))
			{
				var element = new Element
				              	{
				              		assemblyRef = 1,
				              		assemblyName = key.AssemblyName
				              	};
				// A part with no type becomes an assembly-level element. Member data is read only
				// when a type is present.
				if (dependencyPart.Type == null)
				{
					element.typeType = Xml.Enums.TypeTypeEnum.Assembly;
				}
				else
				{
					element.fullyQualifiedTypeName = key.FullyQualifiedTypeName;
					element.GenericTypeParameters = dependencyPart.Type == null ? null : SerializationHelper.Deserialize<GenericParameter[]>(dependencyPart.Type.GenericTypeParametersXML);
					element.typeType = dependencyPart.Type.TypeType;
					if (dependencyPart.Member != null)
					{
						element.memberSignature = key.MemberSignature;
						element.Item = dependencyPart.Member == null ? null : SerializationHelper.DeserializeMember(dependencyPart.Member.MemberXML, dependencyPart.Member.MemberType);
					}
				}
				_elementDictionary.TryAdd(key, element);
			}
			// Indexing after TryAdd returns the stored instance. That may be one added by another
			// request rather than the element just built.
			return _elementDictionary[key];
		}
	}
}
