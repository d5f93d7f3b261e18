using System.Data.Linq;
using DependDB.Util;

namespace DependDB.Database.Entities
{
	/// <summary>
	/// This is a view that represents information on all projects in all versions.
	/// Any change to this table would be lost if using the view.
	/// </summary>
	public class ProjectInfoEntity : KeyedEntity<ProjectInfoEntity, int>
	{
		/// <summary>
		/// Gets or sets the name of the project.
		/// </summary>
		public string Project { get; set; }

		/// <summary>
		/// Gets or sets the branch of the project.
		/// </summary>
		public string Branch { get; set; }

		/// <summary>
		/// Gets or sets the version of the project.
		/// </summary>
		public Binary Version { get; set; }

		/// <summary>
		/// Gets the version string in dot notation of the project.
		/// </summary>
		public string VersionString
		{
			get { return VersionSerializer.ToString(Version); }
		}

		/// <summary>
		/// Gets or sets the source control url of the project.
		/// </summary>
		public string SourceControlUrl { get; set; }

		/// <summary>
		/// Read-only results of a view; changes written here are lost.
		/// </summary>
		public RelevancyStatus RelevancyStatus { get; set; }
		public string RelevancyStatusSource { get; set; }

		public bool IsLatestInBranch
		{
			// Latest only when relevant for queries and no other source set the status.
			get { return RelevancyStatus == RelevancyStatus.RelevantForQueries && RelevancyStatusSource == null; }
		}

		public override int GetHashCodeFromUniqueValues()
		{
			// Binary compares and hashes by content, so equal version bytes match.
			return Project.GetHashCode() ^ Branch.GetHashCode() ^ Version.GetHashCode();
		}

		public override bool EqualsByUniqueValues(ProjectInfoEntity other)
		{
			return Project.Equals(other.Project) && Branch.Equals(other.Branch) && Version.Equals(other.Version);
		}

		public override string GetWhereClause()
		{
			return "Project = @Project AND Branch = @Branch AND Version = @Version";
		}
	}
}
