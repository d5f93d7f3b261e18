/*
 * Exposes dependency lookups as a WCF service. Each public operation logs its request at debug
 * level, then builds a new count, detail, neighbor or summary query over the one repository this
 * instance owns and runs it inside a snapshot transaction. The type-level operations pass a null
 * member list to the same Execute used for member lists. Errors are logged as fatal and rethrown,
 * and because faults include exception details, clients see them. Disposing releases the
 * repository.
 */
namespace DependDB.WebService {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Transactions;
    using DependDB.Database.Repositories;
    using DependDB.WebService.Interfaces;
    using DependDB.WebService.Queries;
    using DependDB.Xml.Count;
    using DependDB.Xml.Detail;
    using DependDB.Xml.Summary;
    using log4net;
    using DependDB.Util;

    /// <summary>
    /// IncludeExceptionDetailInFaults sends the details of a rethrown exception to the calling
    /// client inside the fault.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class DependDBServer : IDependDBServer, IDisposable {
        private static readonly ILog s_log = LogManager.GetLogger(typeof(DependDBServer));
        /// <summary>
        /// Shared by every operation of this instance and released in Dispose.
        /// </summary>
        private WebserviceEntityRepository _repo;

        public DependDBServer() {
            _repo = new WebserviceEntityRepository();
        }

        /// <summary>
        /// Runs func against the repository under snapshot isolation and returns its result.
        /// Complete is reached only when func returns, so a throwing query leaves the transaction
        /// uncompleted when the using block disposes it. The error is then logged and rethrown with
        /// a bare throw, which keeps its stack trace.
        /// </summary>
        private T RunInTransaction<T>(Func<EntityRepository, T> func) {
            try {
                using (var trans = _repo.StartTransaction(IsolationLevel.Snapshot)) {
                    var result = func(_repo);
                    trans.Complete();
                    return result;
                }
            } catch (Exception e) {
                s_log.Fatal(e);
                throw;
            }
        }

        public DependencyCount GetDependencyCountForTypeAndMembers(TypeIdentifier typeIdentifier, int projectCap, int dependencyCap) {
            LogTypeQuery("Count", typeIdentifier);
            // The lambda ignores ctx and reads _repo directly; both refer to the same repository
            // object.
            return RunInTransaction(ctx => new CountQuery(_repo).Execute(typeIdentifier, projectCap, dependencyCap));
        }

        public DependencyDetail GetDependencyDetailsForMember(TypeIdentifier typeIdentifier, MemberIdentifier memberIdentifier) {
            LogMemberQuery("Details", typeIdentifier, memberIdentifier);
            return RunInTransaction(ctx => new DetailQuery(_repo).Execute(typeIdentifier, memberIdentifier));
        }

        public DependencyDetail GetDependencyDetailsForType(TypeIdentifier typeIdentifier) {
            LogTypeQuery("Details", typeIdentifier);
            // The cast gives null a static type, which picks the Execute overload taking a member
            // list rather than the one taking a single MemberIdentifier.
            return RunInTransaction(ctx => new DetailQuery(_repo).Execute(typeIdentifier, (IEnumerable<MemberIdentifier>) null));
        }

        public DependencyDetail GetDependencyNeighborsForMember(TypeIdentifier typeIdentifier, MemberIdentifier memberIdentifier) {
            LogMemberQuery("Neighbors", typeIdentifier, memberIdentifier);
            return RunInTransaction(ctx => new NeighborQuery(_repo).Execute(typeIdentifier, memberIdentifier));
        }

        public DependencyDetail GetDependencyNeighborsForType(TypeIdentifier typeIdentifier) {
            LogTypeQuery("Neighbors", typeIdentifier);
            return RunInTransaction(ctx => new NeighborQuery(_repo).Execute(typeIdentifier, (IEnumerable<MemberIdentifier>) null));
        }

        public DependencySummary GetDependencySummaryForType(TypeIdentifier typeIdentifier) {
            LogTypeQuery("Summary", typeIdentifier);
            return RunInTransaction(ctx => new SummaryQuery(_repo).Execute(typeIdentifier, (IEnumerable<MemberIdentifier>) null));
        }

        public DependencySummary GetDependencySummaryForMembers(TypeIdentifier typeIdentifier, IEnumerable<MemberIdentifier> memberIdentifiers) {
            LogMembersQuery("Summary", typeIdentifier, memberIdentifiers);
            return RunInTransaction(ctx => new SummaryQuery(_repo).Execute(typeIdentifier, memberIdentifiers));
        }

        private void LogTypeQuery(string queryType, TypeIdentifier typeIdentifier) {
            s_log.DebugFormat("Getting {0} for type {1} (in assembly {2})", queryType, typeIdentifier.FullyQualifiedTypeName, typeIdentifier.AssemblyName);
        }

        private void LogMemberQuery(string queryType, TypeIdentifier typeIdentifier, MemberIdentifier memberIdentifier) {
            s_log.DebugFormat("Getting {0} for {1} {2} in type {3} (in assembly {4})", queryType, memberIdentifier.MemberType, memberIdentifier.MemberSignature, typeIdentifier.FullyQualifiedTypeName,
                typeIdentifier.AssemblyName);
        }

        private void LogMembersQuery(string queryType, TypeIdentifier typeIdentifier, IEnumerable<MemberIdentifier> memberIdentifiers) {
            // Each member is written as its type and signature, and the members are joined with
            // commas, so two members log as "T1 S1, T2 S2".
            s_log.DebugFormat("Getting {0} for {1} in type {2} (in assembly {3})", queryType, memberIdentifiers.Select(m => m.MemberType + " " + m.MemberSignature).SafeAggregate((a, b) => a + ", " + b), typeIdentifier.FullyQualifiedTypeName, typeIdentifier.AssemblyName);
        }

        public void Dispose() {
            // Setting _repo to null after disposing it makes a second Dispose call do nothing.
            if (_repo != null) {
                _repo.Dispose();
                _repo = null;
            }
        }
    }
}
