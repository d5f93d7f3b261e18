/*
 * Converts member lists to and from the single query string used by the members summary route.
 * Deserialize yields MemberIdentifier values with the member type as text.
 * CreateCompoundElementIdentifier merges several members of one type into one ElementIdentifier by
 * space-joining their names and signatures.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using DependDB.Util;
using DependDB.Util.MethodSignatures;

namespace DependDB.WebService.Interfaces
{
	public static class MembersSerializer
	{
		private const string c_memberSeparator = "||";
		private const string c_typeAndSignatureSeparator = "|";

		public static string Serialize(IEnumerable<ElementIdentifier> elements)
		{
			//serialization format memberType|memberSignature||memberType|memberSignature ...
			return elements.Select(e => e.MemberType + c_typeAndSignatureSeparator + e.MemberSignature).Join(c_memberSeparator);
		}

		public static IEnumerable<MemberIdentifier> Deserialize(string members)
		{
			// RemoveEmptyEntries makes an empty input yield no members and skips doubled
			// separators. The Select is lazy, so FormatException only surfaces when the result is
			// enumerated.
			return members.Split(new[] { c_memberSeparator }, StringSplitOptions.RemoveEmptyEntries)
				.Select(s =>
				{
					if (!s.Contains(c_typeAndSignatureSeparator))
					{
						throw new FormatException(string.Format("The members string '{0}' was not of the right format!", members));
					}

					// "Method|Foo(int)" yields ["Method","Foo(int)"]. "Method|" yields one part
					// and a signature containing '|' yields three, both failing the check below.
					var typeAndSignature = s.Split(new[] { c_typeAndSignatureSeparator }, StringSplitOptions.RemoveEmptyEntries);
						
					if (typeAndSignature.Length != 2)
					{
						throw new FormatException(string.Format("The members string '{0}' was not of the right format!", members));
					}

					return new MemberIdentifier(typeAndSignature[0], typeAndSignature[1]);
				});
		}

		public static ElementIdentifier CreateCompoundElementIdentifier(IEnumerable<ElementIdentifier> identifiers)
		{
			// Materialized once so the checks and joins below do not enumerate the source
			// repeatedly.
			identifiers = identifiers.ToArray();

			if (identifiers.Select(i => i.AssemblyName).Distinct().Count() > 1)
			{
				throw new NotSupportedException("When querying for members summary all elements have to be from the same assembly");
			}

			if (identifiers.Select(i => i.FullyQualifiedTypeName).Distinct().Count() > 1)
			{
				throw new NotSupportedException("When querying for members summary all elements have to be from the same type");
			}

			// An empty input throws InvalidOperationException here, after passing both distinct
			// checks.
			var first = identifiers.First();

			var memberName = identifiers.Select(s => s.MemberName).Join(" ");
			var memberSignature = identifiers.Select(s => s.MemberSignature).Join(" ");
			
			// Keeps the first element's member kind for the whole compound, and sets no
			// SignatureDetail.
			return new ElementIdentifier(first.AssemblyName, first.FullyQualifiedTypeName, first.MemberType, memberName, memberSignature, null);
		}
	}
}
