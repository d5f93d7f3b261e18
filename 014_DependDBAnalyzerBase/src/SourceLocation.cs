namespace DependDB.Analyzer.Base
{

   /// <summary>
   /// Represents a source location.
   /// </summary>
   public class SourceLocation
   {
      /// <summary>
      /// Shared instance for operations without a known location; callers must not change its
      /// properties.
      /// </summary>
      public static readonly SourceLocation Dummy = new SourceLocation { File = null, Line = 0 };

      /// <summary>
      /// Gets or sets the path of the source file.
      /// </summary>
      public string File { get; set; }

      /// <summary>
      /// Gets or sets the line in the source file returned by File.
      /// </summary>
      public int Line { get; set; }
   }
}
