/*
 * Lists the files of a directory lazily, keeping those that pass a predicate or whose
 * caller-chosen projection of the full path matches a regex.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Linq;

namespace DependDB.Util
{
    public static class DirectoryEnumerator
    {
        public static IEnumerable<string> EnumerateRegex(string path, string regexPattern, Func<string,string> matchSelector, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            var regex = new Regex(regexPattern);
            return EnumerateWhere(path, file => regex.IsMatch(matchSelector(file)), searchOption);
        }

        public static IEnumerable<GroupCollection> EnumerateRegexAndIncludeGroups(string path, string regexPattern, Func<string, string> matchSelector, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            // Groups come from matching the pattern against the full path, not against
            // matchSelector's result; the two agree when matchSelector returns the path unchanged.
            return EnumerateRegex(path, regexPattern, matchSelector, searchOption).Select(x => Regex.Match(x, regexPattern).Groups);
        }

        public static IEnumerable<string> EnumerateWhere(string path, Predicate<string> where, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            // Nothing is read from disk until the result is enumerated.
            return Directory.EnumerateFiles(path, "*", searchOption).Where(file => where(file));
        }
    }
}
