/*
 * Size statistics for one table: its name, row count and the reserved, data, index and unused
 * sizes.
 */
using System.ComponentModel;

namespace DependDB.Web.Models
{
    public class SizeStatisticsViewModel : IViewModel
    {
        [DisplayName("Table name")]
        public string Name { get; set; }

        public long Rows { get; set; }

        /// <summary>
        /// Reserved is shown under the label Total.
        /// </summary>
        [DisplayName("Total")]
        public long Reserved { get; set; }

        public long Data { get; set; }

        [DisplayName("Index")]
        public long IndexSize { get; set; }

        public long Unused { get; set; }
    }
}
