/*
 * Fills in the process on close statistics that lack one, taking it from the most recent open
 * statistic. Opened events only update that remembered open, while closed events come from a
 * subject this class also publishes to, so a close that qualifies is re-emitted as a clone
 * carrying the process.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using DeepL.Models.Statistics.Domain;
using DeepL.Utilities.Events;
using DeepL.Utilities.Extensions;

namespace DeepL.ViewModels.Statistics
{
    public sealed class StatisticObserver : IDisposable
    {
        /// <summary>
        /// A close counts as fast when it comes at most three seconds after the last open: an open
        /// at 10s with a close at 12s qualifies, a close at 14s does not.
        /// </summary>
        private static readonly TimeSpan fastCloseInterval = TimeSpan.FromSeconds(3);
        
        private readonly IObservable<OpenedStatistic> opened;
        private readonly ISubject<ClosedStatistic> closed;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private bool isDisposed;
        private OpenedStatistic lastOpened;

        public StatisticObserver(IEventObserver eventObserver,
                                 IEventSubjectFactory eventSubjectFactory)
        {
            opened = eventObserver.Observe<OpenedStatistic>();
            closed = eventSubjectFactory.CreateSubject<ClosedStatistic>();
            
            opened.Subscribe(OnOpened)
                .DisposeLaterBy(disposables);
            
            closed.Subscribe(OnClosed)
                .DisposeLaterBy(disposables);
        }

        private void OnClosed(ClosedStatistic e)
        {
            if (lastOpened?.Process == null) return;
            if (e.Process != null) return;
            
            // old ClosedStatistic doesn't know about Process -> create new one
            if (e.Time - lastOpened.Time > fastCloseInterval)
            {
                return;
            }
            // Cloning leaves the original event untouched for other subscribers.
            var timeToClose = e.Clone();
            timeToClose.Process = lastOpened.Process;

            // This re-enters OnClosed, which returns early because the clone's Process is now set,
            // so no loop follows.
            closed.OnNext(timeToClose);
        }

        private void OnOpened(OpenedStatistic e)
        {
            lastOpened = e;
        }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            using (opened as IDisposable)
            using (closed as IDisposable)
            using (disposables)
            {
            }
        }
    }
}
