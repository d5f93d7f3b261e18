// Stand-in for the CCI metadata and code model (no registry serves it): the host that loads assemblies with
// Mono.Cecil and resolves the assemblies they reference, routing each reference through UnifyAssembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Cci.CecilModel;
using Mono.Cecil;

namespace Microsoft.Cci.PeReader
{
    public class DefaultHost : IMetadataHost
    {
        private readonly object _lock = new object();
        private readonly List<string> _libPaths = new List<string>();
        private readonly Dictionary<string, IUnit> _unitsByPath = new Dictionary<string, IUnit>();
        private readonly List<CecilAssembly> _assemblies = new List<CecilAssembly>();
        private readonly Dictionary<string, AssemblyDefinition> _references = new Dictionary<string, AssemblyDefinition>();
        private readonly AssemblyIdentity _coreIdentity;

        public DefaultHost()
        {
            Model = new Model(this);
            var core = typeof(object).Assembly;
            var coreName = core.GetName();
            _coreIdentity = new AssemblyIdentity(new Name(coreName.Name), "", coreName.Version, coreName.GetPublicKeyToken(), core.Location);
        }

        internal Model Model { get; private set; }

        /// <summary>The core library of the running framework; references to any core library version unify to it.</summary>
        public AssemblyIdentity CoreAssemblySymbolicIdentity
        {
            get { return _coreIdentity; }
        }

        /// <summary>A folder searched for referenced assemblies (name.dll, then name.exe).</summary>
        public void AddLibPath(string path)
        {
            lock (_lock)
                _libPaths.Add(path);
        }

        /// <summary>Maps a referenced identity to the one to load; a non-empty Location names the file.</summary>
        public virtual AssemblyIdentity UnifyAssembly(AssemblyIdentity assemblyIdentity)
        {
            return string.Equals(assemblyIdentity.Name.Value, _coreIdentity.Name.Value, StringComparison.OrdinalIgnoreCase)
                ? _coreIdentity
                : assemblyIdentity;
        }

        /// <summary>The same object for the same file or identity; Dummy.Unit for a missing file or no assembly.</summary>
        public IUnit LoadUnitFrom(string location)
        {
            var path = Path.GetFullPath(location);
            lock (_lock)
            {
                IUnit unit;
                if (_unitsByPath.TryGetValue(path, out unit))
                    return unit;
                if (!File.Exists(path))
                    return Dummy.Unit;
                AssemblyDefinition definition;
                try
                {
                    definition = AssemblyDefinition.ReadAssembly(path, new ReaderParameters
                    {
                        AssemblyResolver = new HostAssemblyResolver(this, Path.GetDirectoryName(path)),
                        InMemory = true
                    });
                }
                catch (BadImageFormatException)
                {
                    return Dummy.Unit;
                }
                var assembly = Model.Assembly(definition, path);
                var loaded = _assemblies.FirstOrDefault(a => a.AssemblyIdentity.Equals(assembly.AssemblyIdentity));
                if (loaded == null)
                    _assemblies.Add(loaded = assembly);
                _unitsByPath.Add(path, loaded);
                return loaded;
            }
        }

        /// <summary>
        /// A referenced assembly: the unified identity's file, else one already loaded by that name, else the
        /// first name.dll or name.exe in the lib paths, the referencing assembly's folder or the core library's.
        /// </summary>
        internal AssemblyDefinition Resolve(AssemblyNameReference name, string referencingDirectory)
        {
            lock (_lock)
            {
                AssemblyDefinition resolved;
                if (_references.TryGetValue(name.FullName, out resolved))
                    return resolved;
                var unified = UnifyAssembly(new AssemblyIdentity(new Name(name.Name), name.Culture, name.Version, name.PublicKeyToken, ""));
                IUnit unit = Dummy.Unit;
                if (unified.Location.Length > 0)
                    unit = LoadUnitFrom(unified.Location);
                else
                    unit = _assemblies.FirstOrDefault(a => string.Equals(a.Name.Value, name.Name, StringComparison.OrdinalIgnoreCase)) ?? Probe(name.Name, referencingDirectory);
                resolved = unit is CecilAssembly ? ((CecilAssembly)unit).Def : null;
                _references[name.FullName] = resolved;
                return resolved;
            }
        }

        private IUnit Probe(string name, string referencingDirectory)
        {
            var coreDirectory = Path.GetDirectoryName(_coreIdentity.Location);
            var directories = _libPaths.Concat(new[] { referencingDirectory, coreDirectory, Path.Combine(coreDirectory, "Facades") });
            var file = directories.SelectMany(d => new[] { Path.Combine(d, name + ".dll"), Path.Combine(d, name + ".exe") }).FirstOrDefault(File.Exists);
            return file == null ? Dummy.Unit : LoadUnitFrom(file);
        }

        private sealed class HostAssemblyResolver : IAssemblyResolver
        {
            private readonly DefaultHost _host;
            private readonly string _directory;

            public HostAssemblyResolver(DefaultHost host, string directory)
            {
                _host = host;
                _directory = directory;
            }

            public AssemblyDefinition Resolve(AssemblyNameReference name)
            {
                return _host.Resolve(name, _directory);
            }

            public AssemblyDefinition Resolve(AssemblyNameReference name, ReaderParameters parameters)
            {
                return Resolve(name);
            }

            public void Dispose()
            {
            }
        }
    }
}
