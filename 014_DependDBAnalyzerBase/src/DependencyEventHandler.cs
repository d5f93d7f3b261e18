namespace DependDB.Analyzer.Base
{
   using DependDB.Xml;

   /// <summary>
   /// Provides support for a dependency event handler.
   /// </summary>
   /// <param name="dependency">A Dependency.</param>
   public delegate void DependencyEventHandler(Dependency dependency);
}
