/*
 * A link row that ties an assembly to a project version and has no key of its own. Setting either
 * navigation object copies its Id into the matching column, so the entities assigned should
 * already have ids. Identity, hashing and the where clause compare only those two ids.
 */
using System;

namespace DependDB.Database.Entities
{
	public class ProjectVersionAssemblyEntity : EntityBase<ProjectVersionAssemblyEntity>
	{
		public int ProjectVersionId { get; set; }
		public Int64 AssemblyId { get; set; }

		private ProjectVersionEntity _projectVersion;

		[DbIgnore]
		public ProjectVersionEntity ProjectVersion
		{
			get { return _projectVersion; }
			set
			{
				_projectVersion = value;
				ProjectVersionId = value.Id;
			}
		}

		private AssemblyEntity _assembly;

		[DbIgnore]
		public AssemblyEntity Assembly
		{
			get { return _assembly; }
			set
			{
				_assembly = value;
				AssemblyId = value.Id;
			}
		}

		public override Int32 GetHashCodeFromUniqueValues()
		{
			return ProjectVersionId.GetHashCode() ^ AssemblyId.GetHashCode();
		}

		public override bool EqualsByUniqueValues(ProjectVersionAssemblyEntity other)
		{
			return ProjectVersionId == other.ProjectVersionId
			       && AssemblyId == other.AssemblyId;
		}

		public override string GetWhereClause()
		{
			return "AssemblyId = @AssemblyId AND ProjectVersionId = @ProjectVersionId";
		}
	}
}
