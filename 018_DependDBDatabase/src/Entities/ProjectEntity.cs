/*
 * A project identified by its Name; one built from XML starts with AutoClaimAssemblies set to
 * true, while the parameterless constructor leaves it false.
 */
using System;
using DependDB.Xml;

namespace DependDB.Database.Entities
{
	public class ProjectEntity : KeyedEntity<ProjectEntity, int>
	{
		public ProjectEntity() { }

		public ProjectEntity(Project xmlProject)
		{
			Name = xmlProject.name;
			AutoClaimAssemblies = true;
		}

		public string Name { get; set; }
		public bool AutoClaimAssemblies { get; set; }

		public override int GetHashCodeFromUniqueValues()
		{
			return Name.GetHashCode();
		}

		public override bool EqualsByUniqueValues(ProjectEntity other)
		{
			return Name.Equals(other.Name);
		}

		public override string GetWhereClause()
		{
			return "Name = @Name";
		}
	}
}
