/*
 * Groups the database info, the per-table size rows and the row counts into one model.
 */
using System.Collections.Generic;

namespace DependDB.Web.Models
{
    public class StatisticsViewModel
    {
        public DatabaseInfoViewModel DatabaseInfo { get; set; }
        public IEnumerable<SizeStatisticsViewModel> SizeStatistics { get; set; }
        public RowCountInfoViewModel RowCountStatistics { get; set; }
    }
}
