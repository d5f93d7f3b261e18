/*
 * Hands out integer ids for assemblies, keeping one entry per assembly record built from name,
 * public key token, version and culture. Project assemblies are registered up front with origin
 * OwnProject. Any other assembly gets its entry the first time an id is requested for it, either
 * directly or through the defining unit of a type.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Cci;
using DependDB.Analyzer.Base;
using DependDB.Util;
using Assembly = DependDB.Xml.Assembly;
using DependDB.Xml.Enums;

namespace DependDB.Analyzer
{
	public class AssemblyManager : IAssemblyManager
	{
		/// <summary>
		/// Maps each assembly record to its id; an id is Count + 1 at insertion and nothing is
		/// removed, so ids run 1, 2, 3 without gaps or repeats.
		/// </summary>
		private readonly IDictionary<Assembly, int> _assemblies;

		public AssemblyManager()
		{
			_assemblies = new Dictionary<Assembly, int>();
		}

		public void AddProjectAssembly(IAssembly assembly)
		{
			var assemblyDef = CreateAssembly(assembly);

			// We set the origin explicitly to OwnProject here.
			assemblyDef.origin = AssemblyOrigin.OwnProject;

			FindOrInsertAssembly(assemblyDef);
		}

		private Assembly CreateAssembly(IAssembly assembly)
		{
			return new Assembly()
			{
				name = assembly.Name.Value,
				publicKeyToken = System.Convert.ToBase64String(assembly.PublicKeyToken.ToArray()),
				version = assembly.Version.ToString(),
				culture = assembly.Culture
			};
		}

		private Assembly FindOrInsertAssembly(Assembly assemblyDef)
		{
			lock (_assemblies)
			{
				if (!_assemblies.ContainsKey(assemblyDef))
				{
					_assemblies.Add(assemblyDef, _assemblies.Count + 1);
				}

				// The id is copied onto the caller's record, so a record built again for a known
				// assembly leaves with the id from its first insertion; a second lookup of the
				// first registered assembly returns 1.
				assemblyDef.id = _assemblies[assemblyDef];

				return assemblyDef;
			}
		}

		public int GetAssemblyId(ITypeDefinition type)
		{
		    ArgumentUtility.CheckNotNull("type", type);
        
            // A type defined in a module maps to that module's containing assembly; any other kind
            // of unit throws NotSupportedException.
            IUnit definingUnit = TypeHelper.GetDefiningUnit(type);
			if (definingUnit is IAssembly)
			{
				IAssembly definingAssembly = (IAssembly) definingUnit;
				return GetAssemblyId(definingAssembly);
			}

			if (definingUnit is IModule)
			{
				IModule definingModule = (IModule) definingUnit;
				IAssembly definingAssembly = definingModule.ContainingAssembly;
				return GetAssemblyId(definingAssembly);
			}

			throw new System.NotSupportedException(@"Definining unit is neither an assembly nor a module, there has to be something else...");
		}

		public int GetAssemblyId(IAssembly assembly)
		{
		    ArgumentUtility.CheckNotNull("assembly", assembly);
        
            var assemblyDef = CreateAssembly(assembly);
            return FindOrInsertAssembly(assemblyDef).id;
        }

        public IEnumerable<Assembly> Assemblies
        {
            get
            {
                return _assemblies.Keys;
            }
        }

        public Assembly this[int key]
        {
            get
            {
                lock (_assemblies)
                {
                    // Ids are unique, so Single never finds two matches; an id that was never
                    // handed out yields the default key.
                    return _assemblies.SingleOrDefault(a => a.Value == key).Key;
                }
            }
        }
	}
}
