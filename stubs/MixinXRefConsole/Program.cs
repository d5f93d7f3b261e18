// Stand-in for the external mixin cross-reference tool (MixinXRefConsole.exe) that the XReferencer report generator
// (017) runs once per folder of project assemblies; the real tool can't be had. This plain replacement takes the
// arguments 017 passes and writes the XML file that 017's xref2depxml.xslt turns into a DepXML report:
//   -i=<folder>   the folder whose assemblies (*.dll, *.exe) are read with Mono.Cecil; files that are no .NET
//                 assembly are skipped. A missing folder, or one with no assembly left to read, is rejected.
//   -x=<file>     the XML output: the assemblies read (and those the relations point into), the types in the
//                 relations, and one Mixin per relation found. A mixin relation is a custom attribute named
//                 UsesAttribute on a target class, naming its mixin type, or ExtendsAttribute on a mixin, naming
//                 its target type (first constructor argument, any namespace).
//   -f            overwrite the -x file if it exists (else it is an error)
//   -w=<a;b>      names of assemblies not to read (simple names, case ignored)
//   -r=<path>     the reflector the real tool loads; the stand-in reads the attributes itself and only records it
//   --app-config-file=<path>  must exist if given; recorded
//   -o=<folder>, -s           the real tool's browsable report and the switch that skips it; the stand-in writes none
// Exit code 0 on success, 1 with a message on standard error otherwise.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Mono.Cecil;
using Mono.Options;

namespace MixinXRefConsole
{
    internal class Program
    {
        private string _inputDirectory, _xmlFile, _reflector, _appConfigFile;
        private bool _force;
        private HashSet<string> _ignored = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<string, AssemblyNameReference> _assemblies = new Dictionary<string, AssemblyNameReference>();
        private readonly Dictionary<string, string> _paths = new Dictionary<string, string>();
        private readonly Dictionary<string, Tuple<string, TypeDefinition>> _types = new Dictionary<string, Tuple<string, TypeDefinition>>();
        private readonly List<Tuple<string, string, string>> _mixins = new List<Tuple<string, string, string>>();

        private static int Main(string[] args)
        {
            try
            {
                new Program().Run(args);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("MixinXRefConsole: " + e.Message);
                return 1;
            }
        }

        private void Run(string[] args)
        {
            var options = new OptionSet
            {
                { "i=", "input folder", v => _inputDirectory = v },
                { "o=", "output folder of the browsable report (not written by the stand-in)", v => { } },
                { "x=", "XML output file", v => _xmlFile = v },
                { "r=", "reflector", v => _reflector = v },
                { "w=", "ignored assemblies, separated by ';'", v => _ignored = new HashSet<string>(v.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries), StringComparer.OrdinalIgnoreCase) },
                { "f", "overwrite the XML output file", v => _force = v != null },
                { "s", "skip the browsable report", v => { } },
                { "app-config-file=", "application configuration file", v => _appConfigFile = v }
            };
            List<string> extra = options.Parse(args);
            if (extra.Any())
                throw new ArgumentException("Unknown arguments: " + string.Join(" ", extra));
            if (string.IsNullOrEmpty(_inputDirectory) || string.IsNullOrEmpty(_xmlFile))
                throw new ArgumentException("-i=<input folder> and -x=<XML output file> are required");
            if (!Directory.Exists(_inputDirectory))
                throw new DirectoryNotFoundException(string.Format("The input folder '{0}' does not exist", _inputDirectory));
            if (_appConfigFile != null && !File.Exists(_appConfigFile))
                throw new FileNotFoundException(string.Format("The application configuration file '{0}' does not exist", _appConfigFile));
            if (File.Exists(_xmlFile) && !_force)
                throw new IOException(string.Format("The output file '{0}' exists; -f overwrites it", _xmlFile));

            var resolver = new DefaultAssemblyResolver();
            resolver.AddSearchDirectory(_inputDirectory);
            var read = new List<AssemblyDefinition>();
            try
            {
                foreach (string file in Directory.GetFiles(_inputDirectory, "*.dll").Concat(Directory.GetFiles(_inputDirectory, "*.exe")).OrderBy(f => f, StringComparer.Ordinal))
                {
                    AssemblyDefinition assembly;
                    try
                    {
                        assembly = AssemblyDefinition.ReadAssembly(file, new ReaderParameters { AssemblyResolver = resolver });
                    }
                    catch (BadImageFormatException)
                    {
                        Console.WriteLine("Skipping '{0}': not a .NET assembly", file);
                        continue;
                    }
                    read.Add(assembly);
                    if (_ignored.Contains(assembly.Name.Name))
                        continue;
                    Console.WriteLine("Reading '{0}'", file);
                    _paths[AddAssembly(assembly.Name)] = Path.GetFullPath(file);
                    foreach (TypeDefinition type in assembly.Modules.SelectMany(m => m.GetTypes()))
                        AddMixins(type);
                }
                if (!_paths.Any())
                    throw new InvalidOperationException(string.Format("The input folder '{0}' holds no assembly to cross-reference", _inputDirectory));
                Write();
            }
            finally
            {
                read.ForEach(a => a.Dispose());
                resolver.Dispose();
            }
            Console.WriteLine("Wrote {0} mixin relation(s) of {1} assembly(ies) to '{2}'", _mixins.Count, _paths.Count, _xmlFile);
        }

        private void AddMixins(TypeDefinition type)
        {
            foreach (CustomAttribute attribute in type.CustomAttributes)
            {
                string declaredBy = attribute.AttributeType.Name == "UsesAttribute" ? "Uses" : attribute.AttributeType.Name == "ExtendsAttribute" ? "Extends" : null;
                TypeReference named = declaredBy != null && attribute.ConstructorArguments.Count > 0 ? attribute.ConstructorArguments[0].Value as TypeReference : null;
                if (named == null)
                    continue;
                string declaring = AddType(type, type), other = AddType(named.GetElementType(), Resolve(named.GetElementType()));
                _mixins.Add(declaredBy == "Uses" ? Tuple.Create(declaredBy, declaring, other) : Tuple.Create(declaredBy, other, declaring));
            }
        }

        private static TypeDefinition Resolve(TypeReference type)
        {
            try
            {
                return type.Resolve();
            }
            catch (AssemblyResolutionException)
            {
                return null;
            }
        }

        /// <summary>Keys an assembly by its full name.</summary>
        private string AddAssembly(AssemblyNameReference name)
        {
            if (!_assemblies.ContainsKey(name.FullName))
                _assemblies.Add(name.FullName, name);
            return name.FullName;
        }

        /// <summary>Keys a type by its assembly and reflection-style name; the definition is null where it can't be read.</summary>
        private string AddType(TypeReference type, TypeDefinition definition)
        {
            AssemblyNameReference assembly = definition != null ? definition.Module.Assembly.Name
                : type.Scope as AssemblyNameReference ?? ((ModuleDefinition)type.Scope).Assembly.Name;
            string key = AddAssembly(assembly) + "|" + type.FullName.Replace('/', '+');
            if (!_types.ContainsKey(key))
                _types.Add(key, Tuple.Create(assembly.FullName, definition));
            return key;
        }

        private void Write()
        {
            var assemblyIds = _assemblies.Keys.Select((k, i) => new { k, i }).ToDictionary(x => x.k, x => x.i + 1);
            var typeIds = _types.Keys.Select((k, i) => new { k, i }).ToDictionary(x => x.k, x => x.i + 1);
            using (var writer = XmlWriter.Create(_xmlFile, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("MixinXRef");
                writer.WriteAttributeString("inputDirectory", Path.GetFullPath(_inputDirectory));
                writer.WriteAttributeString("reflector", _reflector ?? "");
                if (_appConfigFile != null)
                    writer.WriteAttributeString("appConfigFile", Path.GetFullPath(_appConfigFile));

                writer.WriteStartElement("Assemblies");
                foreach (var assembly in _assemblies)
                {
                    writer.WriteStartElement("Assembly");
                    writer.WriteAttributeString("id", assemblyIds[assembly.Key].ToString());
                    writer.WriteAttributeString("name", assembly.Value.Name);
                    writer.WriteAttributeString("version", assembly.Value.Version.ToString());
                    writer.WriteAttributeString("culture", assembly.Value.Culture);
                    // Base64, as DependDB writes tokens; empty for an assembly without a strong name.
                    writer.WriteAttributeString("publicKeyToken", Convert.ToBase64String(assembly.Value.PublicKeyToken ?? new byte[0]));
                    if (_paths.ContainsKey(assembly.Key))
                        writer.WriteAttributeString("path", _paths[assembly.Key]);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement("Types");
                foreach (var type in _types)
                {
                    TypeDefinition definition = type.Value.Item2;
                    writer.WriteStartElement("Type");
                    writer.WriteAttributeString("id", typeIds[type.Key].ToString());
                    writer.WriteAttributeString("assemblyRef", assemblyIds[type.Value.Item1].ToString());
                    writer.WriteAttributeString("name", type.Key.Substring(type.Key.IndexOf('|') + 1));
                    writer.WriteAttributeString("kind", definition == null ? "unknown" : definition.IsInterface ? "interface" : definition.IsEnum ? "enum" : definition.IsValueType ? "struct" : "class");
                    writer.WriteAttributeString("metadataToken", definition == null ? "0" : definition.MetadataToken.ToInt32().ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement("Mixins");
                foreach (var mixin in _mixins)
                {
                    writer.WriteStartElement("Mixin");
                    writer.WriteAttributeString("declaredBy", mixin.Item1);
                    writer.WriteAttributeString("targetRef", typeIds[mixin.Item2].ToString());
                    writer.WriteAttributeString("mixinRef", typeIds[mixin.Item3].ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
