/*
 * Two hooks: one fills in fields on a statistic, one sends it.
 */
namespace DeepL.Models.Statistics
{
    public interface IStatisticEnricher
    {
        void Enrich(Statistic statistic);
    }

    public interface IStatisticSender
    {
        void SendStatistic(Statistic statistic);
    }
}
