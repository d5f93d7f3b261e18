/*
 * Base class for detectors that turn analyzer metadata events into Dependency records and publish
 * them through DependencyFound. Subclasses hook an IAssemblyAnalyzer in Subscribe and hand each
 * Dependency they build to RaiseDependencyFound or RaiseDependenciesFound. Two filters run before
 * subscribers see it. The composed AssemblyNameFilter must allow the referenced assembly name. A
 * reference into an OwnProject assembly is reported only when its first dependent has one of the
 * kinds that IndirectTraversalHelper accepts.
 */
namespace DependDB.Analyzer.Base
{
   using System.Collections.Generic;
   using System.ComponentModel.Composition;
   using DependDB.Util;
   using DependDB.Xml;

   /// <summary>
   /// Provides a base class for dependency detectors.
   /// </summary>
   public abstract class DependencyDetector : IDependencyDetector
   {

      /// <summary>
      /// Filled in by composition; RaiseDependencyFound calls it without a null check, so it must
      /// be set before any dependency is raised.
      /// </summary>
      [Import(typeof(IAssemblyNameFilter))]
      public IAssemblyNameFilter AssemblyNameFilter { get; set; }

      private DependencyEventHandler m_DependencyFound;

      /// <summary>
      /// Raised when a new dependency is found.
      /// </summary>
      public event DependencyEventHandler DependencyFound
      {
         add
         {
            // Lock-free add: take a snapshot of the current delegate, build the combined list, and
            // store it only if the field still holds the snapshot.
            DependencyEventHandler handler = this.m_DependencyFound;
            DependencyEventHandler handler2;

            do
            {
               handler2 = handler;
               DependencyEventHandler value2 = (DependencyEventHandler)System.Delegate.Combine(handler2, value);
               // CompareExchange returns the value it actually found; if another thread changed
               // the field in between, the loop retries from that newer value.
               handler =
                  System.Threading.Interlocked.CompareExchange(
                     ref this.m_DependencyFound,
                     value2,
                     handler2);
            } while (handler != handler2);
         }

         remove
         {
            // Same compare-and-retry loop as add; Delegate.Remove returns the list unchanged when
            // the handler is not present.
            DependencyEventHandler handler = this.m_DependencyFound;
            DependencyEventHandler handler2;

            do
            {
               handler2 = handler;
               DependencyEventHandler value2 = (DependencyEventHandler)System.Delegate.Remove(handler2, value);
               handler =
                  System.Threading.Interlocked.CompareExchange(
                     ref this.m_DependencyFound,
                     value2,
                     handler2);
            } while (handler != handler2);
         }
      }

      /// <summary>
      /// Subscribes to the specified analyzer.
      /// </summary>
      /// <param name="analyzer">The metadata analyzer.</param>
      public abstract void Subscribe(IAssemblyAnalyzer analyzer);

      /// <summary>
      /// Raises the DependencyFound event.
      /// </summary>
      /// <param name="dependency">A Dependency.</param>
      protected void RaiseDependencyFound(MetadataEventArgs args, Dependency dependency)
      {
         ArgumentUtility.CheckNotNull("args", args);
         ArgumentUtility.CheckNotNull("dependency", dependency);

         // Dependencies on assemblies the filter rejects are dropped here, before any lookup.
         if (!AssemblyNameFilter.IsAllowed(dependency.Referenced.assemblyName))
         {
            return;
         }

         var referencedAssembly = args.AssemblyManager[dependency.Referenced.assemblyRef];
         // Dependents[0] must exist, and its dependencyType must be a DependencyType name.
         // Example: a MethodCall into an OwnProject assembly is dropped, while an Inheritance into
         // the same assembly is reported.
         if (referencedAssembly.origin == Xml.Enums.AssemblyOrigin.OwnProject && !IndirectTraversalHelper.IsAnIndirectTraversedDependencyType(dependency.Dependents[0].dependencyType))
         {
            return;
         }

         // With no subscribers the dependency is simply discarded.
         if (m_DependencyFound != null)
         {
            m_DependencyFound(dependency);
         }
      }

      /// <summary>
      /// Each element goes through the same filters one by one, so some of the sequence may be
      /// reported and the rest dropped.
      /// </summary>
      protected void RaiseDependenciesFound(MetadataEventArgs args, IEnumerable<Dependency> dependencies)
      {
         ArgumentUtility.CheckNotNull("args", args);
         ArgumentUtility.CheckNotNull("dependencies", dependencies);

         foreach (var dependency in dependencies)
         {
            RaiseDependencyFound(args, dependency);
         }
      }
   }
}
