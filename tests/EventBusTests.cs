/*
 * Tests the statistic hub and the close observer over an in-memory bus. The test class plays
 * sender, enricher, logger and experiment service itself and records each call in a concurrent
 * queue, so the assertions can read what the hub did from other threads. The ready task stays
 * pending until a test completes it, which decides whether the hub holds statistics or sends them.
 * Sends may arrive asynchronously, so the tests spin with a timeout rather than checking at once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DeepL.Models.ABExperimentation;
using DeepL.Models.Statistics;
using DeepL.Models.Statistics.Domain;
using DeepL.Utilities.Events;
using DeepL.Utilities.Logging;
using DeepL.ViewModels.Statistics;
using Xunit;

namespace DeepL.Tests.Windows.ViewModels.Statistics
{
    public class EventBusTests : IStatisticSender, IStatisticEnricher, ILogger, IABManageExperiments
    {
        private sealed class Bus : IEventObserver, IEventSubjectFactory
        {
            private readonly Subject<object> events = new Subject<object>();

            public void Publish(object e) => events.OnNext(e);

            public IObservable<T> Observe<T>() => events.OfType<T>();

            /// <summary>
            /// A value pushed through the subject goes back onto the same stream, so it reaches the
            /// hub like any other published event.
            /// </summary>
            public ISubject<T> CreateSubject<T>()
                => Subject.Create<T>(Observer.Create<T>(e => events.OnNext(e)), Observe<T>());
        }

        private readonly Bus bus = new Bus();
        private readonly TaskCompletionSource ready = new TaskCompletionSource();
        private readonly ConcurrentQueue<Statistic> sent = new ConcurrentQueue<Statistic>();
        private readonly ConcurrentQueue<Statistic> enriched = new ConcurrentQueue<Statistic>();
        private readonly ConcurrentQueue<string> logged = new ConcurrentQueue<string>();

        public Task RpcReady => ready.Task;
        void IStatisticSender.SendStatistic(Statistic statistic) => sent.Enqueue(statistic);
        void IStatisticEnricher.Enrich(Statistic statistic) => enriched.Enqueue(statistic);
        void ILogger.Info(string messageTemplate, params object[] propertyValues) => logged.Enqueue(messageTemplate);

        /// <summary>
        /// The test instance fills four roles, so the hub's sends, enrichments, logs and readiness
        /// all go through the members above.
        /// </summary>
        private StatisticHub CreateHub() => new StatisticHub(bus, this, this, this, this);

        /// <summary>
        /// Asserts inside the wait, so a hub that never sends fails after five seconds instead of
        /// hanging.
        /// </summary>
        private void WaitUntilSent(int count)
            => Assert.True(SpinWait.SpinUntil(() => sent.Count >= count, TimeSpan.FromSeconds(5)));

        [Fact]
        public void HubHoldsUntilReadyThenSendsMarkedInOrder()
        {
            using var hub = CreateHub();
            var first = new Statistic { ShouldBeSent = true };
            var unmarked = new Statistic();
            var last = new Statistic { ShouldBeSent = true };
            bus.Publish(first);
            bus.Publish(unmarked);
            bus.Publish(last);
            // Nothing may go out while RpcReady is pending.
            Assert.Empty(sent);

            ready.SetResult();
            WaitUntilSent(2);

            // Only the marked statistics are sent, in publish order, and each one is enriched as
            // well, in the same order.
            Assert.Equal(new[] { first, last }, sent);
            Assert.Equal(new[] { first, last }, enriched);
            // Exactly one log entry is expected across the hold and the release.
            Assert.Single(logged);
        }

        [Fact]
        public void HubKeepsNoStatisticOnceReady()
        {
            using var hub = CreateHub();
            // One unmarked statistic is published while the hub is holding and one after it is
            // ready; after a full collection, neither may still be reachable.
            var held = PublishUnmarked();
            ready.SetResult();
            bus.Publish(new Statistic { ShouldBeSent = true });
            WaitUntilSent(1);
            var live = PublishUnmarked();

            GC.Collect();
            GC.WaitForPendingFinalizers();

            Assert.False(held.IsAlive);
            Assert.False(live.IsAlive);
        }

        /// <summary>
        /// NoInlining keeps the only strong reference in this method's frame, so it is gone once
        /// the method returns and the collection can reclaim the statistic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private WeakReference PublishUnmarked()
        {
            var statistic = new Statistic();
            bus.Publish(statistic);
            return new WeakReference(statistic);
        }

        [Fact]
        public void HubSendsNothingAfterDispose()
        {
            var hub = CreateHub();
            ready.SetResult();
            bus.Publish(new Statistic { ShouldBeSent = true });
            WaitUntilSent(1);

            // After Dispose, a further marked statistic must not reach the sender; the count stays
            // at one.
            hub.Dispose();
            bus.Publish(new Statistic { ShouldBeSent = true });

            Assert.Single(sent);
        }

        [Fact]
        public void FastCloseIsSentWithCopyCarryingTheOpensProcess()
        {
            using var hub = CreateHub();
            using var observer = new StatisticObserver(bus, bus);
            var time = DateTime.Now;
            // The close has no Process and follows the open by three seconds. The open is
            // unmarked, so the two sends are this close and the copy.
            var close = new ClosedStatistic { ShouldBeSent = true, Time = time.AddSeconds(3) };
            bus.Publish(new OpenedStatistic { Process = "editor", Time = time });
            bus.Publish(close);

            ready.SetResult();
            WaitUntilSent(2);

            // The original close is left unchanged; only the copy carries "editor".
            Assert.Null(close.Process);
            Assert.Contains(close, sent);
            Assert.Equal("editor", sent.OfType<ClosedStatistic>().Single(c => c != close).Process);
        }

        /// <summary>
        /// Each case breaks one condition for a copy: the close comes four seconds after its open,
        /// there is no open, the close already has a process, or the observer is disposed.
        /// </summary>
        [Theory]
        [InlineData(true, 4, null, false)]
        [InlineData(false, 1, null, false)]
        [InlineData(true, 1, "viewer", false)]
        [InlineData(true, 1, null, true)]
        public void OtherClosesGetNoCopy(bool opened, int seconds, string process, bool disposed)
        {
            var observer = new StatisticObserver(bus, bus);
            var closes = new List<ClosedStatistic>();
            // It records every ClosedStatistic on the bus, so a copy would make the count two.
            using var recording = bus.Observe<ClosedStatistic>().Subscribe(closes.Add);
            var time = DateTime.Now;
            if (opened)
            {
                bus.Publish(new OpenedStatistic { Process = "editor", Time = time });
            }
            if (disposed)
            {
                observer.Dispose();
            }

            bus.Publish(new ClosedStatistic { Process = process, Time = time.AddSeconds(seconds) });

            Assert.Single(closes);
        }
    }
}
