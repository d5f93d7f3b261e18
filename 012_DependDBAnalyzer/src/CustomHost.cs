using System.Collections.Generic;
using System.IO;
using Microsoft.Cci;
using Microsoft.Cci.PeReader;

namespace DependDB.Analyzer
{
	/// <summary>
	/// Host that also unifies strong-named assemblies by probing next to the core library, caching
	/// the result.
	/// </summary>
	public class CustomHost : DefaultHost
	{
		readonly Dictionary<AssemblyIdentity, AssemblyIdentity> _unifiedIdentities = new Dictionary<AssemblyIdentity, AssemblyIdentity>();

		public override AssemblyIdentity UnifyAssembly(AssemblyIdentity assemblyIdentity)
		{
			AssemblyIdentity unifiedIdentity = base.UnifyAssembly(assemblyIdentity);
			// The core library needs no further mapping.
			if (unifiedIdentity == this.CoreAssemblySymbolicIdentity) return unifiedIdentity;

			// Avoid frequent calls to Location which is expensive
			AssemblyIdentity cachedIdentity;
			lock (GlobalLock.LockingObject)
				if (_unifiedIdentities.TryGetValue(assemblyIdentity, out cachedIdentity))
					return cachedIdentity;   // Found a unified assembly

			// There are some assemblies that don't reference the core assembly and yet need to be unified.
			if (this.CoreAssemblySymbolicIdentity.Location.Length > 0 && IteratorHelper.EnumerableIsNotEmpty(assemblyIdentity.PublicKeyToken))
			{
				var probeDirectory = Path.GetDirectoryName(this.CoreAssemblySymbolicIdentity.Location);
				var probePath = Probe(probeDirectory, assemblyIdentity.Name.Value);
				if (probePath != null)
				{
					var unified = LoadUnitFrom(probePath) as IAssembly;
					if (unified != null && !(unified is Dummy))
					{
						// Another thread may have probed the same identity meanwhile; both store the same result.
						lock (GlobalLock.LockingObject)
							_unifiedIdentities[assemblyIdentity] = unified.AssemblyIdentity;
						return unified.AssemblyIdentity;
					}
				}
			}
			return unifiedIdentity;
		}

		private static string Probe(string probeDirectory, string name)
		{
			// Tries .dll before .exe; null when neither exists.
			var assemblyPath = Path.Combine(probeDirectory, name + ".dll");
			if (File.Exists(assemblyPath)) return assemblyPath;
			assemblyPath = Path.Combine(probeDirectory, name + ".exe");
			if (File.Exists(assemblyPath)) return assemblyPath;
			return null;
		}
	}
}
