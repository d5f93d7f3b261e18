/*
 * Describes one code element, either a type or a member of a type, by assembly, type name, member
 * kind and raw signature. AbstractType and AbstractSignature are derived lazily from
 * MemberSignature and cached. Property and event signatures are rebuilt through the signature
 * builders so that equivalent forms compare equal. BelongsTo matches elements on these derived
 * values. Equals and GetHashCode use only the four raw identity fields.
 */
using DependDB.Util;
using DependDB.Util.MethodSignatures;
using DependDB.Util.Signatures.Builders;
using DependDB.Util.Signatures.Details;

namespace DependDB.WebService.Interfaces
{
	public class ElementIdentifier
	{
		/// <summary>
		/// Stays null until AbstractType is first read, then holds the cached result.
		/// </summary>
		private MemberTypeEnum? _abstractType;
		/// <summary>
		/// Stays null until AbstractSignature is first read. If both the type name and the
		/// signature are null, it stays null and is recomputed on every read.
		/// </summary>
		private string _abstractSignature;

		public string AssemblyName { get; private set; }
		public string FullyQualifiedTypeName { get; private set; }
		public MemberTypeEnum MemberType { get; private set; }
		public string MemberName { get; private set; }
		public string MemberSignature { get; private set; }
		public SignatureDetail SignatureDetail { get; private set; }
		
		public MemberTypeEnum AbstractType
		{
			get
			{
				if (!_abstractType.HasValue)
				{
					// The ?? binds tighter than ?:. So a null signature always yields None, even
					// when MemberType is set. A parsed signature with no member type falls back to
					// MemberType.
					_abstractType = MemberSignature != null ? MethodSignatureHelpers.GetSignatureTypeFromSignature(MemberSignature).MemberType ?? MemberType : MemberTypeEnum.None;
				}
				return _abstractType.Value;
			}
		}
		
		public string AbstractSignature
		{
			get
			{
				if (_abstractSignature == null)
				{
					// The type name is the prefix, so elements of different types never share an
					// abstract signature.
					_abstractSignature = FullyQualifiedTypeName;

					if (MemberSignature != null)
					{
						var signature = MethodSignatureHelpers.GetSignatureTypeFromSignature(MemberSignature);

						// Properties and events are reparsed and rebuilt from name, static
						// qualifier and type, so only those parts take part in the comparison.
						if (signature is PropertySignature)
						{
							_abstractSignature += MethodSignatureHelpers.ParsePropertyMemberSignature(MemberSignature, FullyQualifiedTypeName,
							(fullName, name, qualifiers, propertyType, partType, paramList) =>
								new SimpleUniquePropertySignatureBuilder(name, qualifiers.Contains("static"), propertyType, paramList).GetSignature());
						}
						else if (signature is EventSignature)
						{
							_abstractSignature += MethodSignatureHelpers.ParseEventMemberSignature(MemberSignature, FullyQualifiedTypeName,
							(fullName, name, qualifiers, eventType, partType) =>
								new SimpleUniqueEventSignatureBuilder(name, qualifiers.Contains("static"), eventType).GetSignature());
						}
						else
						{
							// Any other signature kind is appended unchanged.
							_abstractSignature += MemberSignature;
						}
					}
				}

				return _abstractSignature;
			}
		}

		public ElementIdentifier(string assemblyName, string fullyQualifiedTypeName, MemberTypeEnum memberType, string memberName, string memberSignature, SignatureDetail signatureDetail)
		{
			AssemblyName = assemblyName;
			FullyQualifiedTypeName = fullyQualifiedTypeName;
			MemberType = memberType;
			MemberName = memberName;
			MemberSignature = memberSignature;
			SignatureDetail = signatureDetail;
		}

		/// <summary>
		/// Compares assembly, type, abstract signature and abstract type. When both sides are
		/// members and these differ, it retries after moving this side's bracket contents. Only
		/// this side is rewritten, so a.BelongsTo(b) can differ from b.BelongsTo(a).
		/// </summary>
		public bool BelongsTo(ElementIdentifier other)
		{
			var sameType = AssemblyName == other.AssemblyName && FullyQualifiedTypeName == other.FullyQualifiedTypeName && AbstractSignature == other.AbstractSignature && AbstractType == other.AbstractType;
			if (!sameType && other.AbstractType == MemberTypeEnum.Member && AbstractType == MemberTypeEnum.Member)
			{
				var thisSig = AbstractSignature;
				var otherSig = other.AbstractSignature;

				//cut out array signature part (ok because per definition there is no whitespace inside the signatures for typeref and memberref
				var arrayStart = thisSig.LastIndexOf('[');
				// A '[' at index 0 or none at all skips the rewrite, and the method returns
				// sameType, which is false here.
				if (arrayStart > 0)
				{
					var arrayEnd = thisSig.LastIndexOf(']');

					// The result is already false at this point; returning here just skips the
					// rewrite.
					if (arrayEnd == arrayStart + 1) //[] directly behind each other => no array
						return false;

					// Trace: "T Foo[Bar]" gives arraySigPart "Bar", then "T Foo", then "TBar Foo"
					// inserted before the first space. The signature must contain a space, or
					// Insert gets -1 and throws.
					var arraySigPart = thisSig.Substring(arrayStart + 1, arrayEnd - arrayStart - 1);
					// Remove drops everything from the last '[' onward, including any text after
					// the ']'.
					thisSig = thisSig.Remove(arrayStart);
					thisSig = thisSig.Insert(thisSig.IndexOf(' '), arraySigPart);

					return AssemblyName == other.AssemblyName && FullyQualifiedTypeName == other.FullyQualifiedTypeName && thisSig == otherSig && AbstractType == other.AbstractType;
				}
			}

			return sameType;
		}

		public override string ToString()
		{
			if (MemberType != MemberTypeEnum.None)
				return string.Format("{0}: {1}.{2} ({3})", AssemblyName, FullyQualifiedTypeName, MemberSignature, MemberType);

			return string.Format("{0}: {1}", AssemblyName, FullyQualifiedTypeName);
		}

		public override bool Equals(object obj)
		{
			var element = obj as ElementIdentifier;
			if (element == null)
				return false;

			// Ignores MemberName, SignatureDetail and the derived abstract values, so two elements
			// can be Equal yet differ in BelongsTo.
			return AssemblyName == element.AssemblyName && FullyQualifiedTypeName == element.FullyQualifiedTypeName && MemberType == element.MemberType && MemberSignature == element.MemberSignature;
		}

		public override int GetHashCode()
		{
			var assemblyNameHash = AssemblyName != null ? AssemblyName.GetHashCode() : 0;
			var fullyQualifiedTypeNameHash = FullyQualifiedTypeName != null ? FullyQualifiedTypeName.GetHashCode() : 0;
			var memberTypeHash = MemberType.GetHashCode();
			var memberSignatureHash = MemberSignature != null ? MemberSignature.GetHashCode() : 0;

			// Hashes exactly the fields Equals compares; a null string contributes 0.
			return assemblyNameHash ^ fullyQualifiedTypeNameHash ^ memberTypeHash ^ memberSignatureHash;
		}

		/// <summary>
		/// True only for an element with no member kind that still names a type.
		/// </summary>
		public bool IsType { get { return MemberType == MemberTypeEnum.None && FullyQualifiedTypeName != null; } }
	}
}
