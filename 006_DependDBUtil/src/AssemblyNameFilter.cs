using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DependDB.Util
{
    public class AssemblyNameFilter : IAssemblyNameFilter
    {
        readonly IEnumerable<Regex> _includes, _excludes;

        /// <param name="includes">A collection of filters to include. * wildcard is supported as well as + (subdomain)</param>
        /// <param name="excludes">A collection of filters to exclude. * wildcard is supported as well as + (subdomain)</param>
        public AssemblyNameFilter(IEnumerable<string> includes, IEnumerable<string> excludes)
        {
            _includes = includes.Select(BuildEntryRegex).ToArray();
            _excludes = excludes.Select(BuildEntryRegex).ToArray();
        }

        /// <summary>
        /// The entry is escaped first, so only * and + act as wildcards; "Foo.+" matches "Foo.Bar"
        /// but not "Foo.Bar.Baz", while "Foo.*" matches both.
        /// </summary>
        static Regex BuildEntryRegex(string entry)
        {
            string pattern = string.Format("^{0}$", Regex.Escape(entry));
            pattern = pattern.Replace(Regex.Escape("*"), ".*?"); // replaces \* with .*? (wildcard support)
            pattern = pattern.Replace(Regex.Escape("+"), "[^.]+"); // replaces \+ with [^.]+ (subdomain support)
            // Matching ignores case and must cover the whole name.
            return new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        public bool IsAllowed(string assemblyName)
        {
            bool isIncluded = _includes.Any(regex => regex.IsMatch(assemblyName));
            bool isExcluded = _excludes.Any(regex => regex.IsMatch(assemblyName));
            // An empty include list allows nothing; excludes win over includes.
            return isIncluded && !isExcluded;
        }        
    }
}
