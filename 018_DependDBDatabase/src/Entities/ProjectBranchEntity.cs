/*
 * A named branch of a project, built from an XML project's branch attribute; setting Project
 * copies its Id into ProjectId.
 */
using System;
using DependDB.Xml;

namespace DependDB.Database.Entities
{
	public class ProjectBranchEntity : KeyedEntity<ProjectBranchEntity, int>
	{
		public ProjectBranchEntity() { }

		public ProjectBranchEntity(Project xmlProject)
		{
			Name = xmlProject.branch;
		}

		public String Name { get; set; }
		public int ProjectId { get; set; }

		private ProjectEntity _project;
		[DbIgnore]
		public ProjectEntity Project
		{
			get { return _project; }
			set
				{
					_project = value;
					ProjectId = value.Id;
				}
		}

		public override int GetHashCodeFromUniqueValues()
		{
			// Identity combines the parent project's unique values with the branch name, so the
			// Project object must be attached, not just ProjectId, or this throws.
			return Project.GetHashCodeFromUniqueValues() ^ Name.GetHashCode();
		}

		public override bool EqualsByUniqueValues(ProjectBranchEntity other)
		{
			return Project.EqualsByUniqueValues(other.Project)
				   && Name.Equals(other.Name);
		}

		public override string GetWhereClause()
		{
			return "Name = @Name AND ProjectId = @ProjectId";
		}

		public override void CopyNonDbProperties(ProjectBranchEntity entity)
		{
			Project = entity.Project;
		}
	}
}
