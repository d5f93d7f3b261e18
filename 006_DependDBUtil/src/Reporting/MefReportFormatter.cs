/*
 * Picks a formatter plugin discovered through MEF for each exception or warning object and
 * delegates the text to it. The constructor composes this instance so that both ImportMany lists
 * are filled, then wraps each list in a FormatterContainer. A container picks the plugin whose
 * metadata InputType equals the object's runtime type, or else the one for the nearest base class,
 * and caches that choice per type. The base class routes every exception, and every warning that
 * is not a string, here through the sealed Internal overrides.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;

namespace DependDB.Util.Reporting {
    public abstract class MefReportFormatter : ReportFormatter {
        private class FormatterContainer<TFormatter> where TFormatter : class {
            private readonly IList<System.Lazy<TFormatter, IFormatterMetadata>> _formatters;
            private readonly IDictionary<System.Type, TFormatter> _cache = new Dictionary<System.Type, TFormatter>();

            public FormatterContainer(IList<System.Lazy<TFormatter, IFormatterMetadata>> formatters) {
                _formatters = formatters;
            }

            /// <summary>
            /// Lookup order is the cache, then an exact InputType match, which is returned at once
            /// without caching, then the closest base class. For ArgumentNullException with plugins
            /// for ArgumentException and Exception, the distances are 1 and 3, so the
            /// ArgumentException plugin wins. When distances are equal the earlier plugin in the
            /// list is kept, because the comparison is strict. If nothing matches, null is cached
            /// and returned.
            /// </summary>
            public TFormatter GetFormatterFor(System.Type type) {
                if (_cache.ContainsKey(type))
                    return _cache[type];
                int typeIndex = int.MaxValue;
                TFormatter closestFormatter = null;
                foreach (var f in _formatters) {
                    var inputType = f.Metadata.InputType;
                    if (inputType == type)
                        return f.Value;
                    if (type.IsSubclassOf(inputType)) {
                        // Counts the inheritance steps from type up to inputType, starting at 1
                        // for a direct subclass.
                        int tmpIndex = 1;
                        for (var baseType = type.BaseType; baseType != null && baseType != inputType; baseType = baseType.BaseType)
                            tmpIndex++;
                        if (tmpIndex < typeIndex) {
                            closestFormatter = f.Value;
                            typeIndex = tmpIndex;
                        }
                    }
                }
                _cache.Add(type, closestFormatter);
                return closestFormatter;
            }

            public TFormatter GetFormatterFor(object obj) {
                return GetFormatterFor(obj.GetType());
            }
        }

        private readonly FormatterContainer<IExceptionFormatter> _exceptionsFormatters;
        private readonly FormatterContainer<IObjectFormatter> _objectFormatters;

        [ImportMany(typeof(IExceptionFormatter), AllowRecomposition = true)]
        private readonly IList<System.Lazy<IExceptionFormatter, IFormatterMetadata>> _importedExceptionFormatters =
            new List<System.Lazy<IExceptionFormatter, IFormatterMetadata>>();

        [ImportMany(typeof(IObjectFormatter), AllowRecomposition = true)]
        private readonly IList<System.Lazy<IObjectFormatter, IFormatterMetadata>> _importedObjectFormatters =
            new List<System.Lazy<IObjectFormatter, IFormatterMetadata>>();

        /// <summary>
        /// Composition runs in the constructor, so each derived formatter scans the assemblies and
        /// the directory when it is built; the *.dll search uses the current working directory.
        /// </summary>
        protected MefReportFormatter() {
            var mef = Mef.NewComposition()
                .WithAssemblies(Assembly.GetEntryAssembly(), Assembly.GetCallingAssembly(), Assembly.GetExecutingAssembly())
                .WithDirectory(Directory.GetCurrentDirectory(), "*.dll");
            mef.Compose(this);

            // The containers are built only after Compose so that they wrap the imported lists;
            // each one keeps its own per-type cache for this formatter instance.
            _exceptionsFormatters = new FormatterContainer<IExceptionFormatter>(_importedExceptionFormatters);
            _objectFormatters = new FormatterContainer<IObjectFormatter>(_importedObjectFormatters);
        }

        protected sealed override string FormatErrorInternal(System.Exception exception) {
            return _exceptionsFormatters.GetFormatterFor(exception).Format(exception);
        }

        protected sealed override string FormatWarningInternal(object message) {
            return _objectFormatters.GetFormatterFor(message).Format(message);
        }
    }
}
