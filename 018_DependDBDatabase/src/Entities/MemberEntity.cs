using Binary = System.Data.Linq.Binary;
using System.Text;
using DependDB.Util;
using DependDB.Xml;
using DependDB.Xml.UniqueSignatureBuilders;
using DependDB.Xml.Util;

namespace DependDB.Database.Entities
{
	/// <summary>
	/// Identified by member type and signature; the hash column narrows the search.
	/// </summary>
	public class MemberEntity : KeyedEntity<MemberEntity, int>
	{
		public MemberEntity() { }

		public MemberEntity(DependencyPart xmlPart)
		{
			MemberType = xmlPart.MemberType;

			// Members of type None have no signature, leaving MemberSignature and its hash null.
			if (xmlPart.MemberType != MemberTypeEnum.None)
				MemberSignature = XmlUniqueSignatureBuilder.GetSignature(xmlPart);

			if (xmlPart.Item != null)
				MemberXML = SerializationHelper.Serialize(xmlPart.Item, new SerializationOptions { Encoding = Encoding.Unicode });
		}

		public MemberTypeEnum MemberType { get; set; }
		public string MemberSignature { get; set; }
		public Binary MemberSignatureHash
		{
			// Recomputed on every read, so it always follows MemberSignature.
			get { return MemberSignature == null ? null : HashHelper.Hash(MemberSignature); }
		}
		public string MemberXML { get; set; }

		public override int GetHashCodeFromUniqueValues()
		{
			// A member of type None has no signature and no hash; it hashes by its type alone.
			return MemberType.GetHashCode() ^ (MemberSignature == null ? 0 : MemberSignatureHash.GetHashCode());
		}

		public override bool EqualsByUniqueValues(MemberEntity other)
		{
			return string.Equals(MemberSignature, other.MemberSignature) // Signature hash is unique anyway, so don't check it
			       && MemberType == other.MemberType;
		}

		public override string GetWhereClause()
		{
			// The hash is checked first for index use, and the full signature is still compared in
			// case hashes collide.
			return "MemberSignatureHash = @MemberSignatureHash AND MemberType = @MemberType AND MemberSignature = @MemberSignature";
		}
	}
}
