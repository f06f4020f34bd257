/*
 * Forwards Statistic events to an enricher and then a sender, but only after the A/B experiment
 * service signals readiness. Until then events are queued under a lock; the readiness continuation
 * drains that queue and flips a flag, after which events go straight through. Statistics whose
 * ShouldBeSent is false are dropped. Dispose ends the event subscription.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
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
            // Holds every statistic raised before the experiment service is ready; they are sent in
            // order once it is, and none is kept after that.
            var heldStatistics = new Queue<Statistic>();
            // Read and written only inside the lock on heldStatistics, so no event can slip in
            // between the drain and the switch.
            var isReady = false;
            
            // Sending starts only after RpcReady completes; until then nothing leaves the
            // client.
            abManageExperiments.RpcReady
                .ContinueWith(_ =>
                {
                    logger.Info("[{Sender}] Starting to send statistics", nameof(StatisticHub));
                    
                    lock (heldStatistics)
                    {
                        while (heldStatistics.Count > 0)
                        {
                            OnStatistic(heldStatistics.Dequeue());
                        }
                        // Set only once the queue is empty and while the lock is still held; an
                        // event arriving during the drain waits on the lock and then goes out
                        // directly, after the held ones.
                        isReady = true;
                    }
                });

            // Hooked up after the continuation is registered, but the lock keeps order either way.
            events.Subscribe(statistic =>
                {
                    lock (heldStatistics)
                    {
                        // Sending also happens under the lock, so live statistics are enriched and
                        // sent one at a time.
                        if (isReady) OnStatistic(statistic);
                        else heldStatistics.Enqueue(statistic);
                    }
                })
                .DisposeLaterBy(compositeDisposable);
            
        }

        private void OnStatistic(Statistic statistic)
        {
            // Filtered statistics are neither enriched nor sent.
            if (statistic.ShouldBeSent)
            {
                statisticEnricher.Enrich(statistic);
                statisticSender.SendStatistic(statistic);
            }
        }

        public void Dispose()
        {
            if (!isDisposed)
            {
                isDisposed = true;
                // The as casts give null when an object isn't disposable, and using skips null; a
                // second Dispose call does nothing.
                using (events as IDisposable)
                using (compositeDisposable)
                {
                }
            }
        }
    }
}
