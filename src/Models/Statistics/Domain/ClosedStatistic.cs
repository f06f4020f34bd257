/*
 * A statistic for a closed process with its time; Clone makes a shallow copy that shares
 * ClientInformation.
 */
using System;

namespace DeepL.Models.Statistics.Domain
{
    public class ClosedStatistic : Statistic
    {
        public string Process { get; set; }
        public DateTime Time { get; set; }

        public ClosedStatistic Clone() => (ClosedStatistic)MemberwiseClone();
    }
}
