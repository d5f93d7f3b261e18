using System;
using System.Data.Linq;
using DependDB.Util;
using DependDB.Xml;

namespace DependDB.Database.Entities
{
	public class ProjectVersionEntity : KeyedEntity<ProjectVersionEntity, int>
	{
		public ProjectVersionEntity()
		{
			// Stored in UTC so times compare across servers.
			InsertDate = DateTime.Now.ToUniversalTime();
		}

		public ProjectVersionEntity(Project xmlProject) : this()
		{
			Version = VersionSerializer.ToBinary(xmlProject.version);
			// Retention defaults to 30 days when the XML does not specify it.
			RetentionTimeInDays = xmlProject.retentionTimeInDaysSpecified ? xmlProject.retentionTimeInDays : 30;
			SourceControlUrl = xmlProject.sourceControlUrl;
		}

		/// <summary>
		/// Gets or sets the database version of this project version. 
		/// This is not the marketed product version, but the version stamp.
		/// </summary>
		public Binary Version { get; set; }
		public DateTime InsertDate { get; set; }
		public int RetentionTimeInDays { get; set; }
		public string SourceControlUrl { get; set; }	// Just store it per version, since we will use it primarily as supplemental info for the project
		public DateTime? RetentionTimeStartDate { get; set; }
		public int ProjectBranchId { get; set; }
		public bool IsPinned { get; set; }
		public RelevancyStatus RelevancyStatus { get; set; }
		public bool DeleteRequested { get; set; }

		private ProjectBranchEntity _projectBranch;

		[DbIgnore]
		public ProjectBranchEntity ProjectBranch
		{
			get { return _projectBranch; }
			set
				{
					_projectBranch = value;
					// A null branch keeps the earlier ProjectBranchId.
					if (value != null)
						ProjectBranchId = value.Id;
				}
			}

		public override int GetHashCodeFromUniqueValues()
		{
			// ProjectBranch must be set, and through it Project, or matching throws.
			return ProjectBranch.GetHashCodeFromUniqueValues() ^ Version.GetHashCode();
		}

		public override bool EqualsByUniqueValues(ProjectVersionEntity other)
		{
			return ProjectBranch.EqualsByUniqueValues(other.ProjectBranch)
				   && Version.Equals(other.Version);
		}

		public override string GetWhereClause()
		{
			return "Version = @Version AND ProjectBranchId = @ProjectBranchId";
		}

		public override void CopyNonDbProperties(ProjectVersionEntity entity)
		{
			ProjectBranch = entity.ProjectBranch;
		}
	}
}
