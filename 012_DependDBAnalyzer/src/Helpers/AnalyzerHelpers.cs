/*
 * Loads an assembly through the metadata host and turns a failed load into a FileNotFoundException
 * that carries the path.
 */
using System.IO;
using Microsoft.Cci;

namespace DependDB.Analyzer.Helpers
{
	public static class AnalyzerHelpers
	{
		public static IAssembly LoadAssembly(IMetadataHost host, string assemblyPath)
		{
			var assembly = host.LoadUnitFrom(assemblyPath) as IAssembly;
			// The Dummy unit marks a failed load, and a unit that is not an assembly fails the
			// cast; both are rejected.
			if (assembly == null || (object)assembly == (object)Dummy.Unit)
			{
				throw new FileNotFoundException("Assembly file could not be loaded.", assemblyPath);
			}
			return assembly;
		}
	}
}
