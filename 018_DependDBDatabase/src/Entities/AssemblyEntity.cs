using System;
using DependDB.Xml;
using DependDB.Xml.Enums;

namespace DependDB.Database.Entities
{
	/// <summary>
	/// An assembly is identified by name, version, culture and public key token; Origin travels
	/// with it but is never stored.
	/// </summary>
	public class AssemblyEntity : KeyedEntity<AssemblyEntity, Int64>
	{
		public AssemblyEntity() { }

		public AssemblyEntity(Assembly xmlAssembly)
		{
			Name = xmlAssembly.name;
			Version = xmlAssembly.version;
			Culture = xmlAssembly.culture;
			PublicKeyToken = xmlAssembly.publicKeyToken;
			Origin = xmlAssembly.origin;
		}

		/// <summary>
		/// Gets or sets the name of the assembly.
		/// </summary>
		public String Name { get; set; }

		/// <summary>
		/// Gets or sets the public key token of the assembly.
		/// </summary>
		public String PublicKeyToken { get; set; }

		/// <summary>
		/// Gets or sets the version of the assembly.
		/// </summary>
		public String Version { get; set; }

		/// <summary>
		/// Gets or sets the culture of the assembly.
		/// </summary>
		public String Culture { get; set; }

		/// <summary>
		/// This represents some extra information that is not saved in the database.
		/// </summary>
		[DbIgnore]
		public AssemblyOrigin Origin { get; set; }

		/// <summary>
		/// All four parts must be non-null or this throws; XOR means swapping two equal-typed
		/// values gives the same hash, which only costs bucket collisions.
		/// </summary>
		public override int GetHashCodeFromUniqueValues()
		{
			return Name.GetHashCode() ^ Version.GetHashCode() ^ Culture.GetHashCode() ^ PublicKeyToken.GetHashCode();
		}

		public override bool EqualsByUniqueValues(AssemblyEntity other)
		{
			return Name == other.Name
				   && Version == other.Version
				   && Culture == other.Culture
				   && PublicKeyToken == other.PublicKeyToken;
		}

		/// <summary>
		/// Parameter names must match property names, since the entity itself is passed as the
		/// parameter object.
		/// </summary>
		public override string GetWhereClause()
		{
			return "Name = @Name AND Version = @Version AND Culture = @Culture AND PublicKeyToken = @PublicKeyToken";
		}

		/// <summary>
		/// Keeps Origin when a loaded database row replaces an entity built from XML.
		/// </summary>
		public override void CopyNonDbProperties(AssemblyEntity entity)
		{
			Origin = entity.Origin;
		}
	}
}
