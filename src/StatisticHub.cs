using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DeepL.Models.ABExperimentation;
using DeepL.Models.Statistics;
using DeepL.Utilities.Events;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.Logging;

namespace DeepL.ViewModels.Statistics
{
    public sealed class StatisticHub : IDisposable
    {
        private readonly IObservable<Statistic> events;
        private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
        private readonly IStatisticSender statisticSender;
        private readonly IStatisticEnricher statisticEnricher;
        private bool isDisposed;

        public StatisticHub(IEventObserver eventObserver,
                            IStatisticSender statisticSender,
                            IStatisticEnricher statisticEnricher,
                            ILogger logger,
                            IABManageExperiments abManageExperiments)
        {
            events = eventObserver.Observe<Statistic>();
            this.statisticSender = statisticSender;
            this.statisticEnricher = statisticEnricher;
            // Buffers every statistic from the start so events raised before the experiment
            // service is ready are replayed to OnStatistic once it is.
            var statisticEvents = new ReplaySubject<Statistic>();
            
            // Sending is subscribed only after RpcReady completes; until then nothing leaves the
            // client.
            abManageExperiments.RpcReady
                .ContinueWith(_ =>
                {
                    logger.Info("[{Sender}] Starting to send statistics", nameof(StatisticHub));
                    
                    statisticEvents.Subscribe(OnStatistic)
                        .DisposeLaterBy(compositeDisposable);
                });

            // Hooked up after the continuation is registered, but the replay subject keeps order
            // either way.
            events.Subscribe(statisticEvents)
                .DisposeLaterBy(compositeDisposable);
            
        }

        private void OnStatistic(Statistic statistic)
        {
            // Events not marked for sending are dropped before enrichment, so enrichers never run
            // on them.
            if (statistic.ShouldBeSent)
            {
                statisticEnricher.Enrich(statistic);
                statisticSender.SendStatistic(statistic);
            }
        }

        /// <summary>
        /// Repeated calls are no-ops; disposing ends the event source and every subscription held
        /// here.
        /// </summary>
        public void Dispose()
        {
            if (!isDisposed)
            {
                isDisposed = true;
                using (events as IDisposable)
                using (compositeDisposable)
                {
                }
            }
        }
    }
}
