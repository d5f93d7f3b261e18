namespace DependDB.Analyzer.Base
{

   /// <summary>
   /// Provides generic support for metadata event handlers.
   /// </summary>
   /// <typeparam name="T">A metadata object.</typeparam>
   /// <param name="metadata">The metadata object.</param>
   /// <param name="args">An instance of the MetadataEventArgs class.</param>
   public delegate void MetadataEventHandler<in T>(T metadata, MetadataEventArgs args);
}
