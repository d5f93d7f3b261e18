using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DependDB.Util
{
  /// <summary>
  /// Provides static methods for handling paths
  /// </summary>
  public static class PathUtility
  {
    /// <summary>
    /// Gets a relative source file path for a given root path and the target file path
    /// </summary>
    /// <param name="rootPath">Root path for source file</param>
    /// <param name="filePath">Full path to the target file</param>
    /// <returns>A relative source file path</returns>
    public static string GetRelativeSourceFilePath(string rootPath, string filePath)
    {
      ArgumentUtility.CheckNotNullOrEmpty("rootPath", rootPath);
      ArgumentUtility.CheckNotNullOrEmpty("filePath", filePath);

      if (filePath.IsLower())
      {
        rootPath = rootPath.ToLower();
      }

      string relativeFilePath;

      // The comparison ignores case and treats "/" and "\" alike, and the root must end at a
      // separator, so a sibling folder whose name begins with the root's is outside. The cut
      // then uses only the root's length.
      if (filePath.ToLower().Replace("/", "\\").StartsWith(rootPath.ToLower().Replace("/", "\\").TrimEnd('\\') + "\\"))
      {
        relativeFilePath = filePath.Substring(rootPath.Length, filePath.Length - rootPath.Length);
      }
      else
      {
        // A file outside the root gives an empty string rather than an exception.
        return string.Empty;
      }

      // With "\" as separator, root "C:\Src" and file "C:\Src\Lib\A.cs" give "Lib/A.cs".
      relativeFilePath = relativeFilePath.TrimStart(Path.DirectorySeparatorChar);

      relativeFilePath = relativeFilePath.Replace(Path.DirectorySeparatorChar, '/');

      return relativeFilePath;
    }

    /// <summary>
    /// Expands paths with wildcards into a list of actual paths
    /// </summary>
    /// <param name="paths">Paths which may contain wildcards</param>
    /// <returns>The full paths of the matching files</returns>
    public static IEnumerable<string> ExpandPathWildcardsForPaths(IEnumerable<string> paths)
    {
      ArgumentUtility.CheckNotNull("paths", paths);

      var filesPaths = new List<string>();

      foreach (var pattern in paths)
      {
        var wildcardIndexes = pattern.Split(Path.DirectorySeparatorChar);

        DirectoryInfo baseDir;
        string expandedPath;

        // A first segment with no wildcard is a fixed base. "src\*\*.cs" searches "*\*.cs" under
        // "src\". A single-segment pattern searches the current directory.
        if (wildcardIndexes.Count() > 1)
        {
          if (wildcardIndexes.First().IndexOfAny(new[] { '*', '?' }) != -1)
          {
            baseDir = new DirectoryInfo(".");
            expandedPath = string.Join(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture), wildcardIndexes);
          }
          else
          {
            // The separator is appended so that a drive segment like "C:" means the drive root
            // rather than that drive's current directory.
            baseDir = new DirectoryInfo(wildcardIndexes.First() + Path.DirectorySeparatorChar);
            expandedPath = string.Join(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture), wildcardIndexes.Skip(1));
          }
        }
        else
        {
          baseDir = new DirectoryInfo(".");
          expandedPath = wildcardIndexes.Single();
        }

        // AddRange enumerates the lazy query, so the file system is read here, one pattern at a
        // time.
        filesPaths.AddRange(ExpandPathWildcards(baseDir, expandedPath));
      }

      return filesPaths.AsEnumerable();
    }

    /// <summary>
    /// Each non-final segment picks directories and the last one picks files. The results are full
    /// paths.
    /// </summary>
    private static IEnumerable<string> ExpandPathWildcards(DirectoryInfo currentDir, string pattern)
    {
      var patterns = pattern.Split(Path.DirectorySeparatorChar);

      if (patterns.Count() > 1)
      {
        // ".." moves to the parent directory instead of being used as a search pattern.
        var subDirs = (patterns.First() == "..")
                        ? new[] { currentDir.Parent }
                        : currentDir.GetDirectories(patterns.First());

        var nextPattern = string.Join(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture), patterns.Skip(1));

        var finalPaths = from dir in subDirs
                         select ExpandPathWildcards(dir, nextPattern)
                           into paths
                           from path in paths
                           select path;

        return finalPaths;
      }

      // GetFiles applies "*" and "?" wildcards. No match gives an empty sequence.
      var foundFiles = currentDir.GetFiles(patterns.Single());

      return from f in foundFiles
             select f.FullName;
    }
  }
}
