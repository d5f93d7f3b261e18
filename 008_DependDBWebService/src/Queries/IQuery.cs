/*
 * Declares a query run on a type with optional members; the member list defaults to null, and the
 * result type is covariant.
 */
using System.Collections.Generic;
using DependDB.WebService.Interfaces;

namespace DependDB.WebService.Queries
{
	public interface IQuery<out TResult>
	{
		TResult Execute(TypeIdentifier typeIdentifier, IEnumerable<MemberIdentifier> memberIdentifiers = null);
		TResult Execute(TypeIdentifier typeIdentifier, MemberIdentifier memberIdentifier);
	}
}
