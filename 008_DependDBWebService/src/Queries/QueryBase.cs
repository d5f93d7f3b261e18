using System;
using System.Collections.Generic;
using System.Linq;
using DependDB.Database;
using DependDB.Database.Entities;
using DependDB.WebService.Interfaces;

namespace DependDB.WebService.Queries
{
    /// <summary>
    /// This base class handles forward and backwards dependencies, and traversal over indirect dependencies.
    /// </summary>
    /// <typeparam name="TResult">The type of result that this query shall return.</typeparam>
    /// <typeparam name="TIntermediate">The intermediate state of this query. <see cref="Initialize"/> will be called initially to 
    /// initialize the intermediate state, and <see cref="ProcessDirect"/> and <see cref="ProcessIndirect"/> will be able to modify 
    /// the intermediate state as needed during the search. Query-specific data shall always be stored in here. When the query has 
    /// finished its search, the result shall be generated from the intermediate state in <see cref="Finish"/>. When this type is 
    /// a value type (struct) the instance will be copied at some points, so if copying of changes to the data is required, this 
    /// type must be a reference type (class).</typeparam>
    public abstract class QueryBase<TResult, TIntermediate> : IQuery<TResult>
        where TIntermediate : new()
    {
        /// <summary>
        /// When implemented in a derived class, returns a value indicating whether to search for indirect dependencies or not.
        /// </summary>
        protected abstract bool SearchRecursively { get; }

        /// <summary>
        /// When implemented in a derived class, returns a value indicating whether to not only search forward dependencies indirectly, but also backwards.
        /// </summary>
        protected abstract bool SearchInBothDirections { get; }

        /// <summary>
        /// When implemented in a derived class, returns a value indicating whether to include members and their dependencies in the search or not.
        /// </summary>
        protected abstract bool IncludeMembersInSearch { get; }

        /// <summary>
        /// When implemented in a derived class, allows the derived class to process a set of direct dependencies and store resulting state in the intermediate state if wanted.
        /// </summary>
        /// <param name="state">The state of the current direct (part-)dependency query containing all information available for processing and the intermediate state. Data shall be stored in the intermediate state.</param>
        /// <returns>The now modified intermediate state. It might be necessary to return a copy of the intermediate state, if it is stored in a struct (value type).</returns>
        protected abstract TIntermediate ProcessDirect(DirectDependencyQueryState state);

        /// <summary>
        /// When implemented in a derived class, allows the derived class to process a set of indirect dependencies and store resulting state in the intermediate state if wanted.
        /// </summary>
        /// <param name="state">The state of the current indirect (part-)dependency query containing all information available for processing and the intermediate state. Data shall be stored in the intermediate state.</param>
        /// <returns>The now modified intermediate state. It might be necessary to return a copy of the intermediate state, if it is stored in a struct (value type).</returns>
        protected abstract TIntermediate ProcessIndirect(IndirectDependencyQueryState state);

        /// <summary>
        /// When implemented in a derived class, allows the derived class to create the return value from the finished intermediate state.
        /// </summary>
        /// <param name="state">The finished intermediate state.</param>
        /// <returns>The return value of the query.</returns>
        protected abstract TResult Finish(TIntermediate state);

        /// <summary>
        /// This query's repository
        /// </summary>
        protected IWebserviceEntityRepository Repository { get; private set; }

        /// <summary>
        /// Initializes a new query instance with the repository supplied.
        /// </summary>
        /// <param name="repo">The repository to use.</param>
        protected QueryBase(IWebserviceEntityRepository repo)
        {
            Repository = repo;
        }

        /// <summary>
        /// Initializes the intermediate state. Optionally overwritten by a derived class.
        /// </summary>
        /// <returns>A new instance of the <typeparamref name="TIntermediate"/> state type.</returns>
        protected virtual TIntermediate Initialize()
        {
            // For a value type default is non-null, so the zeroed struct is returned. Only
            // reference types reach new, which the new() constraint allows.
            if (default(TIntermediate) != null)
                return default(TIntermediate);

            return new TIntermediate();
        }

        /// <summary>
        /// Optionally modifies the results from a search of indirect dependencies.
        /// </summary>
        /// <param name="result">The results of the next level of dependency search.</param>
        /// <param name="parentResult">The results of the previous level of dependency search.</param>
        /// <param name="forward">True if this search was forward, false if backwards.</param>
        protected virtual void ModifyResults(IEnumerable<DependencyEntity> result,
                                             IEnumerable<DependencyEntity> parentResult, bool forward)
        {
        }

        /// <summary>
        /// Executes this query for the type and optionally members supplied.
        /// </summary>
        /// <param name="typeIdentifier">The type to search around.</param>
        /// <param name="memberIdentifiers">Optional members to search around.</param>
        /// <returns>Whatever this query is set up to return</returns>
        public TResult Execute(TypeIdentifier typeIdentifier, IEnumerable<MemberIdentifier> memberIdentifiers = null)
        {
            var data = Initialize();

            // ToArray runs the query once, so the BaseParts changes below and ProcessDirect act on
            // the same loaded entities and not on a fresh query result.
            var forwardDeps = Repository.GetForwardDependencies(typeIdentifier, memberIdentifiers, IncludeMembersInSearch).ToArray(); // execute SQL here

            // Each starting dependency records its referenced part as a base part; backward ones
            // record their dependent part instead, the part on the far side from the searched
            // type.
            foreach (var dep in forwardDeps)
                dep.BaseParts.Add(dep.ReferencedPart);

            IEnumerable<DependencyEntity> backwardDeps = null;
            if (SearchInBothDirections)
            {
                backwardDeps = Repository.GetBackwardDependencies(typeIdentifier, memberIdentifiers, IncludeMembersInSearch).ToArray(); // execute SQL here

                foreach (var dep in backwardDeps)
                    dep.BaseParts.Add(dep.DependentPart);
            }

            var operation = new DirectDependencyQueryState(data, forwardDeps, backwardDeps);

            // The returned value replaces data, because a struct state changed inside
            // ProcessDirect would otherwise be lost.
            data = ProcessDirect(operation);

            if (SearchRecursively)
            {
                IndirectDependencySearchArgs forwardArgs = null;

                // An abort flag set by ProcessDirect leaves forwardArgs null, so SearchIndirect
                // skips that direction from the first level on.
                if (!operation.ForwardAbort)
                {
                    // Only dependency types listed by the repository are followed beyond the
                    // direct level; other types are reported directly but never traversed.
                    var depTypes =
                        Repository.GetDependencyTypesToTraverseIndirectly().Select(t => t.Id).ToArray();

                    // One dictionary is shared by every level of the forward search through
                    // NextLevel, keyed by EntityComparer equality. ToDictionary throws if two
                    // starting dependencies compare equal under EntityComparer.
                    var cycleDetectionDictionary = forwardDeps.ToDictionary(d => (IEntityBase) d,
                                                                            d => d,
                                                                            new EntityComparer());

                    forwardArgs = new IndirectDependencySearchArgs(forwardDeps, depTypes, cycleDetectionDictionary);
                }

                IndirectDependencySearchArgs backwardArgs = null;
                if (SearchInBothDirections && !operation.BackwardAbort)
                {
                    // The backward search gets its own dictionary, so a dependency found in both
                    // directions is checked for cycles separately in each.
                    var cycleDetectionDictionary = backwardDeps.ToDictionary(d => (IEntityBase) d,
                                                                             d => d,
                                                                             new EntityComparer());

                    // Backward traversal uses its own, separately fetched set of allowed
                    // dependency types.
                    var depTypes =
                        Repository.GetDependencyTypesToTraverseIndirectlyAndInBothDirections().Select(t => t.Id).ToArray();
                    backwardArgs = new IndirectDependencySearchArgs(backwardDeps, depTypes, cycleDetectionDictionary);
                }

                // Indirect levels start at 1; the direct results count as level 0.
                SearchIndirect(forwardArgs, backwardArgs, 1, data);
            }

            return Finish(data);
        }

        /// <summary>
        /// Executes this query for the type and member supplied.
        /// </summary>
        /// <param name="typeIdentifier">The type to search around.</param>
        /// <param name="memberIdentifier">Member to search around.</param>
        /// <returns>Whatever this query is set up to return</returns>
        public TResult Execute(TypeIdentifier typeIdentifier, MemberIdentifier memberIdentifier)
        {
            // A single member is wrapped in an array, so members are always passed as a sequence
            // of members.
            return Execute(typeIdentifier, new[] {memberIdentifier});
        }

        /// <summary>
        /// Recursively searches for indirect dependencies.
        /// </summary>
        private void SearchIndirect(IndirectDependencySearchArgs forwardArgs, IndirectDependencySearchArgs backwardArgs, int level, TIntermediate data)
        {
            var direction = SearchForward(forwardArgs);
            var opposite = SearchBackwards(backwardArgs);
            var operation = new IndirectDependencyQueryState(data, direction, opposite, level);

            // As with ProcessDirect, the returned state must be kept for the next level, since the
            // state passed in may be a copy.
            data = ProcessIndirect(operation);
            
            // Abort flags only stop the search after this level has been processed. Entries added
            // to DontTraverse take effect at the next level, because TraversableDependencies is
            // evaluated lazily when the next query runs.
            if (operation.ForwardAbort) direction = null;
            if (operation.BackwardAbort) opposite = null;

            // Recursion ends once both directions are null, from an abort, an empty query result,
            // or a level that holds only dependencies already in the cycle dictionary. Each level
            // adds one stack frame, so a very deep chain could exhaust the stack.
            if (direction != null || opposite != null)
                SearchIndirect(direction, opposite, level + 1, data);
        }

        private IndirectDependencySearchArgs SearchForward(IndirectDependencySearchArgs args)
        {
            if (args == null)
                return null;

            // TraversableDependencies is evaluated here, after ProcessIndirect had its chance to
            // add entries to DontTraverse.
            var result = Repository.GetForwardDependencies(args.TraversableDependencies); // execute SQL here
            // ModifyResults runs before the emptiness check and before cycle filtering, so an
            // override sees every fetched dependency. result is enumerated by Any and again in
            // NextLevel, so a deferred query may run more than once.
            ModifyResults(result, args.Dependencies, true);
            if (result.Any())
                return args.NextLevel(result);

            return null;
        }

        private IndirectDependencySearchArgs SearchBackwards(IndirectDependencySearchArgs args)
        {
            if (args == null)
                return null;

            var result = Repository.GetBackwardDependencies(args.TraversableDependencies); // execute SQL here
            ModifyResults(result, args.Dependencies, false);
            if (result.Any())
                return args.NextLevel(result);

            return null;
        }

        /// <summary>
        /// Base class for exposing query state to derived classes.
        /// </summary>
        protected abstract class DependencyQueryState
        {
            /// <summary>
            /// The forward dependencies in this (part-)dependency set.
            /// </summary>
            public abstract IEnumerable<DependencyEntity> ForwardDependencies {get;}

            /// <summary>
            /// The backwards dependencies in this (part-)dependency set.
            /// </summary>
            public abstract IEnumerable<DependencyEntity> BackwardDependencies { get; }

            /// <summary>
            /// The intermediate state of this query
            /// </summary>
            public TIntermediate Data { get; private set; }

            /// <summary>
            /// True if the indirect forwards dependency search shall not be continued
            /// </summary>
            public bool ForwardAbort { get; set; }

            /// <summary>
            /// True if the indirect backwards dependency search shall not be continued
            /// </summary>
            public bool BackwardAbort { get; set; }

            /// <summary>
            /// All dependencies in this (part-)dependency set. Is the forward and backward search both active at the same 
            /// time, the union of both.
            /// </summary>
            public IEnumerable<DependencyEntity> TotalDependencies
            {
                get
                {
                    // In the direct state the backward set is null when SearchInBothDirections is
                    // false. The indirect state returns empty sets in place of null.
                    if (BackwardDependencies == null)
                        return ForwardDependencies;
                    
                    if (ForwardDependencies == null)
                        return BackwardDependencies;

                    // Concat does not remove duplicates; a dependency found in both directions
                    // appears twice.
                    return ForwardDependencies.Concat(BackwardDependencies);
                }
            }

            /// <summary>
            /// Initializes a new <see cref="DependencyQueryState"/>
            /// </summary>
            /// <param name="data">The intermediate state of this query</param>
            public DependencyQueryState(TIntermediate data)
            {
                Data = data;
            }
        }

        protected class DirectDependencyQueryState : DependencyQueryState
        {
            private readonly IEnumerable<DependencyEntity> _forwardDependencies;

            private readonly IEnumerable<DependencyEntity> _backwardDependencies;

            public DirectDependencyQueryState(TIntermediate data,
                                              IEnumerable<DependencyEntity> forwardDependencies,
                                              IEnumerable<DependencyEntity> backwardDependencies)
                : base(data)
            {
                _forwardDependencies = forwardDependencies;
                _backwardDependencies = backwardDependencies;
            }

            public override IEnumerable<DependencyEntity> ForwardDependencies { get { return _forwardDependencies; } }
            public override IEnumerable<DependencyEntity> BackwardDependencies { get { return _backwardDependencies; } }

        }

        protected class IndirectDependencyQueryState : DependencyQueryState
        {
            private readonly IndirectDependencySearchArgs _forwardSearchArgs;

            private readonly IndirectDependencySearchArgs _backwardSearchArgs;

            public int Level { get; private set; }

            public IndirectDependencyQueryState(TIntermediate data, IndirectDependencySearchArgs forwardSearchArgs, IndirectDependencySearchArgs backwardSearchArgs, int level) :
                base(data)
            {
                _forwardSearchArgs = forwardSearchArgs;
                _backwardSearchArgs = backwardSearchArgs;
                Level = level;
            }

            /// <summary>
            /// Throws NullReferenceException if the forward search has already stopped, because
            /// _forwardSearchArgs is then null.
            /// </summary>
            public void DontTraverseForwardDependencyFurther(DependencyEntity forwardDependency)
            {
                _forwardSearchArgs.DontTraverse.Add(forwardDependency);
            }

            /// <summary>
            /// Throws NullReferenceException when the backward search is inactive or has stopped,
            /// for the same reason.
            /// </summary>
            public void DontTraverseBackwardDependencyFurther(DependencyEntity backwardDependency)
            {
                _backwardSearchArgs.DontTraverse.Add(backwardDependency);
            }

            public override IEnumerable<DependencyEntity> ForwardDependencies
            {
                get
                {
                    if (_forwardSearchArgs == null)
                        return Enumerable.Empty<DependencyEntity>();

                    return _forwardSearchArgs.Dependencies;
                }
            }

            public override IEnumerable<DependencyEntity> BackwardDependencies
            {
                get
                {
                    if (_backwardSearchArgs == null)
                        return Enumerable.Empty<DependencyEntity>();

                    return _backwardSearchArgs.Dependencies;
                }
            }

        }

        /// <summary>
        /// Contains the available arguments that derived classes can use in a search.
        /// </summary>
        protected class IndirectDependencySearchArgs
        {
            private readonly IEnumerable<int> _dependencyTypeIdsToTraverse;

            private readonly IDictionary<IEntityBase, DependencyEntity> _cycleDetectionDictionary;

            /// <summary>
            /// The current (part-)set of dependencies
            /// </summary>
            public IEnumerable<DependencyEntity> Dependencies { get; private set; }

            /// <summary>
            /// A list of dependencies to not further traverse, if wanted.
            /// </summary>
            public IList<DependencyEntity> DontTraverse { get; private set; }

            /// <summary>
            /// The dependencies to traverse; Dependencies minus DontTraverse, restricted to the dependency types to traverse.
            /// </summary>
            public IEnumerable<DependencyEntity> TraversableDependencies
            {
                get
                {
                    // Except and Distinct use the default equality of DependencyEntity, not
                    // EntityComparer. The type-id check runs Contains over the array from the
                    // repository for each dependency. Example: with type ids {1, 3}, a dependency
                    // of type 2 is reported at its level but its own dependencies are not fetched.
                    return
                        Dependencies.Except(DontTraverse)
                            .Where(d => _dependencyTypeIdsToTraverse.Contains(d.DependencyType.Id)).Distinct();
                }
            }

            /// <summary>
            /// Initializes a new set of (part-)dependencies along with cycle detection. Dependencies that cycle are not traversed.
            /// </summary>
            /// <param name="parentDependencies">The set of parent dependencies</param>
            /// <param name="dependencyTypeIdsToTraverse">The database ids of dependency types to traverse.</param>
            /// <param name="cycleDetectionDictionary">A dictionary used to detect cycles</param>
            public IndirectDependencySearchArgs(IEnumerable<DependencyEntity> parentDependencies,
                                                IEnumerable<int> dependencyTypeIdsToTraverse, 
                                                IDictionary<IEntityBase, DependencyEntity> cycleDetectionDictionary)
            {
                _dependencyTypeIdsToTraverse = dependencyTypeIdsToTraverse;
                _cycleDetectionDictionary = cycleDetectionDictionary;

                Dependencies = parentDependencies;
                // Each level starts with an empty DontTraverse, so exclusions added for one level
                // never carry into the next.
                DontTraverse = new List<DependencyEntity>();
            }

            /// <summary>
            /// Initializes a new set of (part-)dependencies.
            /// </summary>
            /// <param name="dependencies">The set of dependencies of the next level</param>
            /// <returns>Null if the dependency set contained no dependencies.</returns>
            public IndirectDependencySearchArgs NextLevel(IEnumerable<DependencyEntity> dependencies)
            {
                // Only dependencies not already keyed in the shared dictionary go on, so a
                // dependency reached before is not searched again; the new ones are added to it,
                // so a cycle at any level ends. An empty filtered set yields null, which ends
                // that direction of the search.
                var newDependencies = dependencies.Where(d => !_cycleDetectionDictionary.ContainsKey(d)).ToArray();
                foreach (var dependency in newDependencies)
                    _cycleDetectionDictionary[dependency] = dependency;
                var result = new IndirectDependencySearchArgs(newDependencies, _dependencyTypeIdsToTraverse,  _cycleDetectionDictionary);

                if (result.Dependencies.Any())
                    return result;

                return null;
            }
        }
    }
}
