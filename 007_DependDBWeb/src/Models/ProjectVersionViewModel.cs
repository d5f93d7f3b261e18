/*
 * Version row of a branch, holding the stored binary version, retention settings and status flags,
 * with derived values for a readable version string and the number of days left before deletion.
 */
using System;
using DependDB.Util;
using System.ComponentModel;
using System.Data.Linq;

namespace DependDB.Web.Models
{
    public class ProjectVersionViewModel : IViewModel
    {
        /// <summary>
        /// Once set, this string replaces the one derived from Version; null means the string is
        /// derived from Version.
        /// </summary>
        private string _versionString;

        public int Id { get; set; }
        public Binary Version { get; set; }

        [DisplayName("Insertion date")]
        public DateTime InsertDate { get; set; }
       
        [DisplayName("Ret. time (days)")]
        public int RetentionTimeInDays { get; set; }
       
        public string SourceControlUrl { get; set; }
        public DateTime? RetentionTimeStartDate { get; set; }
        public int ProjectBranchId { get; set; }
        public int AssemblyCount { get; set; }
        public bool CanRequestDeletion { get; set; }
        public bool IsPinned { get; set; }
        public RelevancyStatus RelevancyStatus { get; set; }
        public bool DeleteRequested { get; set; }

        [DisplayName("Version")]
        public string VersionString
        {
            // A value assigned through the setter wins; otherwise VersionSerializer turns the
            // Binary Version into text on each read.
            get { return _versionString ?? VersionSerializer.ToString(Version); }
            set { _versionString = value; }
        }

        [DisplayName("Days to deletion")]
        public int? DaysToDeletion
        {
            get
            {
                // With no start date the retention countdown has not begun, so no day count is
                // shown.
                if (RetentionTimeStartDate == null)
                    return null;

                // TimeSpan.Days counts whole days; for example, 30 retention days started 10 days
                // before today gives 20, and the value goes negative once the period has passed.
                return RetentionTimeInDays - (DateTime.Today - RetentionTimeStartDate.Value).Days;
            }
        }
    }
}
