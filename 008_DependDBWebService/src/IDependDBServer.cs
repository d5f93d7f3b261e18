/*
 * Declares a disposable server contract for dependency queries on a type or its members, returning
 * counts, summaries, details or neighbor results from the DependDB.Xml namespaces.
 */
using System;
using System.Collections.Generic;
using DependDB.WebService.Interfaces;
using DependDB.Xml.Count;
using DependDB.Xml.Detail;
using DependDB.Xml.Summary;

namespace DependDB.WebService
{
	public interface IDependDBServer : IDisposable
	{
		/// <summary>
		/// Only the count query takes the two integer cap arguments; the summary, detail and
		/// neighbor queries take none.
		/// </summary>
		DependencyCount GetDependencyCountForTypeAndMembers(TypeIdentifier typeIdentifier, int projectCap, int dependencyCap);

		DependencySummary GetDependencySummaryForType(TypeIdentifier typeIdentifier);
		DependencySummary GetDependencySummaryForMembers(TypeIdentifier typeIdentifier, IEnumerable<MemberIdentifier> memberIdentifiers);

		DependencyDetail GetDependencyDetailsForMember(TypeIdentifier typeIdentifier, MemberIdentifier memberIdentifier);
		DependencyDetail GetDependencyDetailsForType(TypeIdentifier typeIdentifier);

		DependencyDetail GetDependencyNeighborsForMember(TypeIdentifier typeIdentifier, MemberIdentifier memberIdentifier);
		DependencyDetail GetDependencyNeighborsForType(TypeIdentifier typeIdentifier);
	}
}
