using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DependDB.Util
{
    /// <summary>
    /// Builds a MEF composition from assemblies and directories, the way the receiver's managers
    /// build their catalogs, and satisfies the imports of an attributed part with it.
    /// </summary>
    public class Mef
    {
        private readonly AggregateCatalog _catalog = new AggregateCatalog();

        public static Mef NewComposition()
        {
            return new Mef();
        }

        public Mef WithAssemblies(params Assembly[] assemblies)
        {
            // Null entries (no entry assembly in a hosted process) and repeats are skipped.
            foreach (var assembly in assemblies.Where(a => a != null).Distinct())
                _catalog.Catalogs.Add(new AssemblyCatalog(assembly));
            return this;
        }

        /// <summary>
        /// A relative path is resolved against the working directory; a missing directory is skipped.
        /// </summary>
        public Mef WithDirectory(string directory, string searchPattern)
        {
            if (Directory.Exists(directory))
                _catalog.Catalogs.Add(new DirectoryCatalog(Path.GetFullPath(directory), searchPattern));
            return this;
        }

        public Mef WithDirectories(params string[] directories)
        {
            foreach (var directory in directories)
                WithDirectory(directory, "*.dll");
            return this;
        }

        /// <summary>
        /// The part's own exports take part in the composition, so its imports and those of the
        /// catalog's parts can be satisfied by them.
        /// </summary>
        public void Compose(object part)
        {
            var container = new CompositionContainer(_catalog);
            container.ComposeParts(part);
        }
    }
}
