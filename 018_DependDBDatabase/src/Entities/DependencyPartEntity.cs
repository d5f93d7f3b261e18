/*
 * Represents one end of a dependency: an assembly plus an optional type and member, with an
 * optional source file and line taken from the XML part. The navigation setters copy ids into the
 * foreign key columns. Hashing and equality instead compare the attached objects by their own
 * unique values, not by the ids.
 */
using System;
using System.Text;
using DependDB.Xml;
using DependDB.Xml.UniqueSignatureBuilders;

namespace DependDB.Database.Entities
{
	public class DependencyPartEntity : KeyedEntity<DependencyPartEntity, Int64>
	{
		public DependencyPartEntity() { }

		public DependencyPartEntity(DependencyPart xmlDependencyPart)
		{
			SourceFile = xmlDependencyPart.sourceFile;
			if (xmlDependencyPart.sourceLineSpecified)
				SourceLine = xmlDependencyPart.sourceLine;
		}

		public Int64 AssemblyId { get; set; }
		public Int32? TypeId { get; set; }
		public Int32? MemberId { get; set; }
		public String SourceFile { get; set; }
		public Int32? SourceLine { get; set; }

		private AssemblyEntity _assembly;
		[DbIgnore]
		public AssemblyEntity Assembly
		{
			get { return _assembly; }
			set
			{
				_assembly = value;
				AssemblyId = value.Id;
			}
		}

		private TypeEntity _type;
		[DbIgnore]
		public TypeEntity Type
		{
			get { return _type; }
			set
			{
				_type = value;
				// A null type leaves TypeId at whatever value it already had rather than clearing
				// it.
				if (value != null)
					TypeId = value.Id;
			}
		}

		private MemberEntity _member;
		[DbIgnore]
		public MemberEntity Member
		{
			get { return _member; }
			set
			{
				_member = value;
				if (value != null)
					MemberId = value.Id;
			}
		}

		public override int GetHashCodeFromUniqueValues()
		{
			return (Member == null ? 0 : Member.GetHashCodeFromUniqueValues())
				   ^ (Type == null ? 0 : Type.GetHashCodeFromUniqueValues())
				   ^ (Assembly == null ? 0 : Assembly.GetHashCodeFromUniqueValues());
		}

		public override bool EqualsByUniqueValues(DependencyPartEntity other)
		{
			// Assembly must be set on both sides; type and member match when both are null or both
			// are equal by unique values.
			return Assembly.EqualsByUniqueValues(other.Assembly)
				   && (Member == null && other.Member == null || Member != null && other.Member != null && Member.EqualsByUniqueValues(other.Member))
				   && (Type == null && other.Type == null || Type != null && other.Type != null && Type.EqualsByUniqueValues(other.Type));
		}

		public override string GetWhereClause()
		{
			StringBuilder builder = new StringBuilder("AssemblyId = @AssemblyId");
			// In SQL, = never matches NULL, so a missing id needs IS NULL; with no type and no
			// member this gives AssemblyId = @AssemblyId AND TypeId IS NULL AND MemberId IS NULL.
			builder.Append(!TypeId.HasValue ? " AND TypeId IS NULL" : " AND TypeId = @TypeId");
			builder.Append(!MemberId.HasValue ? " AND MemberId IS NULL" : " AND MemberId = @MemberId");
			return builder.ToString();
		}

		public override void CopyNonDbProperties(DependencyPartEntity entity)
		{
			// Just copy all references (they should all be available)
			Assembly = entity.Assembly;
			Type = entity.Type;
			Member = entity.Member;
		}
	}
}
