/*
 * A statistic for an opened process, carrying its name and time.
 */
using System;

namespace DeepL.Models.Statistics.Domain
{
    public class OpenedStatistic : Statistic
    {
        public string Process { get; set; }
        public DateTime Time { get; set; }
    }
}
