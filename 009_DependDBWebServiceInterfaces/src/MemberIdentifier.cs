/*
 * Identifies a member by kind and signature text, and computes a binary hash of the signature once
 * in the constructor. Equality and hashing ignore that stored hash.
 */
using System.Data.Linq;
using DependDB.Util;

namespace DependDB.WebService.Interfaces
{
	public class MemberIdentifier
	{
		public string MemberType { get; private set; }

		public string MemberSignature { get; private set; }

		public Binary MemberSignatureHash { get; private set; }

		public MemberIdentifier(string memberType, string memberSignature)
		{
			MemberType = memberType;
			MemberSignature = memberSignature;
			MemberSignatureHash = HashHelper.Hash(memberSignature);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is MemberIdentifier))
				return false;

			var other = (MemberIdentifier)obj;

			return MemberType == other.MemberType && MemberSignature == other.MemberSignature;
		}

		public override int GetHashCode()
		{
			// A null MemberType or MemberSignature makes this throw NullReferenceException, though
			// Equals handles nulls.
			return MemberType.GetHashCode() ^ MemberSignature.GetHashCode();
		}
	}
}
