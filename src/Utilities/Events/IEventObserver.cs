/*
 * Event bus contracts: observe events of one type, or create a subject whose values are published
 * onto the bus.
 */
using System;
using System.Reactive.Subjects;

namespace DeepL.Utilities.Events
{
    public interface IEventObserver
    {
        IObservable<T> Observe<T>();
    }

    public interface IEventSubjectFactory
    {
        ISubject<T> CreateSubject<T>();
    }
}
