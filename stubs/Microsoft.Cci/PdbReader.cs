// Stand-in for the CCI metadata and code model (no registry serves it): reads the sequence points of a symbol
// file (portable or Windows .pdb) with Mono.Cecil's symbol readers and maps IL locations to source lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Cci.CecilModel;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace Microsoft.Cci
{
    public class PdbReader : IDisposable
    {
        private readonly Stream _pdbStream;
        private readonly ModuleDefinition _module;

        /// <summary>
        /// The symbols belong to the assembly beside the .pdb file (same name, .dll or .exe), which is read on
        /// its own; the host is not needed for that.
        /// </summary>
        public PdbReader(Stream pdbStream, IMetadataHost host)
        {
            _pdbStream = pdbStream;
            var file = pdbStream as FileStream;
            var assemblyPath = file == null ? null : new[] { ".dll", ".exe" }.Select(e => Path.ChangeExtension(file.Name, e)).FirstOrDefault(File.Exists);
            if (assemblyPath != null)
                _module = ModuleDefinition.ReadModule(assemblyPath, new ReaderParameters { ReadSymbols = true, SymbolStream = pdbStream, InMemory = true });
        }

        /// <summary>The last visible sequence point at or before the location's IL offset, else the method's first.</summary>
        public IEnumerable<IPrimarySourceLocation> GetClosestPrimarySourceLocationsFor(ILocation location)
        {
            var il = location as IlLocation;
            if (il == null)
                return Enumerable.Empty<IPrimarySourceLocation>();
            var points = SequencePoints(il.ModuleId, il.MethodToken).Where(p => !p.IsHidden).ToList();
            var point = points.LastOrDefault(p => p.Offset <= il.Offset) ?? points.FirstOrDefault();
            return point == null ? Enumerable.Empty<IPrimarySourceLocation>() : new[] { new PrimarySourceLocation(point) };
        }

        public IEnumerable<IPrimarySourceLocation> GetClosestPrimarySourceLocationsFor(IEnumerable<ILocation> locations)
        {
            return locations.SelectMany(GetClosestPrimarySourceLocationsFor);
        }

        /// <summary>Every sequence point of the method by IL offset, ascending; empty for other tokens.</summary>
        public IDictionary<uint, IPrimarySourceLocation> GetPrimarySourceLocationsForMethodToken(uint methodToken)
        {
            var result = new SortedDictionary<uint, IPrimarySourceLocation>();
            foreach (var point in SequencePoints(null, methodToken))
                if (!result.ContainsKey((uint)point.Offset))
                    result.Add((uint)point.Offset, new PrimarySourceLocation(point));
            return result;
        }

        private IEnumerable<SequencePoint> SequencePoints(Guid? moduleId, uint methodToken)
        {
            if (_module == null || (moduleId.HasValue && moduleId.Value != _module.Mvid))
                return Enumerable.Empty<SequencePoint>();
            var method = _module.LookupToken((int)methodToken) as MethodDefinition;
            return method == null ? Enumerable.Empty<SequencePoint>() : method.DebugInformation.SequencePoints.OrderBy(p => p.Offset);
        }

        public void Dispose()
        {
            if (_module != null)
                _module.Dispose();
            _pdbStream.Dispose();
        }

        private sealed class PrimarySourceLocation : IPrimarySourceLocation
        {
            public PrimarySourceLocation(SequencePoint point)
            {
                StartLine = point.StartLine;
                StartColumn = point.StartColumn;
                Document = new Document(point.Document.Url);
            }

            public int StartLine { get; private set; }
            public int StartColumn { get; private set; }
            public IDocument Document { get; private set; }
            public ISourceDocument PrimarySourceDocument { get { return (ISourceDocument)Document; } }

            public override bool Equals(object obj)
            {
                var other = obj as PrimarySourceLocation;
                return other != null && other.Document.Location == Document.Location && other.StartLine == StartLine && other.StartColumn == StartColumn;
            }

            public override int GetHashCode()
            {
                return (Document.Location ?? "").GetHashCode() ^ StartLine ^ (StartColumn << 16);
            }
        }

        private sealed class Document : ISourceDocument, ISourceLocation
        {
            public Document(string location)
            {
                Location = location;
            }

            public string Location { get; private set; }
            public ISourceLocation SourceLocation { get { return this; } }
            public ISourceDocument SourceDocument { get { return this; } }
        }
    }
}
