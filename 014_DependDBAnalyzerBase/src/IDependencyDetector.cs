namespace DependDB.Analyzer.Base
{
   using DependDB.Util;
   using DependDB.Xml;

   /// <summary>
   /// Defines the interface for dependency detectors.
   /// </summary>
   public interface IDependencyDetector
   {
      /// <summary>
      /// Subscribes to the specified analyzer.
      /// </summary>
      /// <param name="analyzer">The metadata analyzer.</param>
      void Subscribe(IAssemblyAnalyzer analyzer);

      /// <summary>
      /// Raised only for dependencies that pass the name filter and the project-origin rule.
      /// </summary>
      event DependencyEventHandler DependencyFound;

      IAssemblyNameFilter AssemblyNameFilter { get; set; }
   }
}
