// Host is a stand-in for the host program that loads the library: it hands in the event bus,
// sender, logger, experiment service, resolution and theme that the library's classes take.
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using DeepL.Models.ABExperimentation;
using DeepL.Models.Statistics;
using DeepL.Models.Statistics.Domain;
using DeepL.Models.Statistics.Enricher;
using DeepL.Utilities;
using DeepL.Utilities.Events;
using DeepL.Utilities.Geometry;
using DeepL.Utilities.Logging;
using DeepL.ViewModels.Statistics;

namespace Example
{
    internal static class Program
    {
        private static int Main()
        {
            var host = new Host();
            var builder = new ContainerBuilder();
            // Each type in the hub's namespace is registered as itself and as its interfaces, with
            // one shared instance, so every resolve returns the same object.
            builder.RegisterAssemblyTypes(typeof(StatisticHub).Assembly)
                .InNamespaceOf<StatisticHub>()
                .AsImplementedInterfaces().AsSelf().SingleInstance();
            builder.RegisterInstance(host).AsImplementedInterfaces();

            using (var container = builder.Build())
            {
                // Resolving creates the hub and the observer so they subscribe before anything is
                // published, because a Subject drops events that arrive with no subscriber.
                container.Resolve<StatisticHub>();
                container.Resolve<StatisticObserver>();

                var time = DateTime.Now;
                // These are published before Ready is set, so they reach the hub while it is still
                // waiting.
                host.Publish(new OpenedStatistic { ShouldBeSent = true, Process = "editor", Time = time });
                host.Publish(new ClosedStatistic { ShouldBeSent = true, Time = time.AddSeconds(2) });
                // This one is unmarked, so it is never sent and not counted below.
                host.Publish(new Statistic());
                host.Ready.SetResult();

                // Three sends are expected: the open, the close, and the copy the observer
                // publishes for a close without a process two seconds after its open. A timeout
                // exits with code 1.
                if (!SpinWait.SpinUntil(() => host.Sent == 3, TimeSpan.FromSeconds(5)))
                {
                    return 1;
                }
                Console.WriteLine($"Theme: {container.Resolve<IUserThemeProvider>().UserUiTheme}");
            }
            return 0;
        }
    }

    internal sealed record Readable<T>(T Value) : IReadable<T>;

    internal sealed class Host : IEventObserver, IEventSubjectFactory, IStatisticSender, ILogger,
                                 IABManageExperiments, IResolutionOwner, IUiThemeProvider
    {
        /// <summary>
        /// One stream lies behind Publish, Observe and CreateSubject; OnNext calls subscribers
        /// synchronously on the publishing thread.
        /// </summary>
        private readonly Subject<object> events = new Subject<object>();
        /// <summary>
        /// It is incremented with Interlocked because sends may run on a thread other than the one
        /// running Main's spin loop.
        /// </summary>
        private int sent;

        public TaskCompletionSource Ready { get; } = new TaskCompletionSource();
        public int Sent => sent;
        public Task RpcReady => Ready.Task;
        public IReadable<Size> ScreenSize { get; } = new Readable<Size>(new Size(1920.4, 1080.6));
        public IReadable<Size> WindowSize { get; } = new Readable<Size>(new Size(1280.6, 720.4));
        public UiTheme UiTheme => UiTheme.Dark;

        public void Publish(object e) => events.OnNext(e);

        public IObservable<T> Observe<T>() => events.OfType<T>();

        /// <summary>
        /// Values pushed into the subject are republished on the shared stream, so every
        /// Observe&lt;T&gt; subscriber sees them.
        /// </summary>
        public ISubject<T> CreateSubject<T>() => Subject.Create<T>(Observer.Create<T>(e => Publish(e)), Observe<T>());

        public void SendStatistic(Statistic statistic)
        {
            var process = (statistic as OpenedStatistic)?.Process ?? (statistic as ClosedStatistic)?.Process;
            // ResolutionInformation is null until an enricher sets it, so an unenriched statistic
            // would throw on the next line.
            var resolution = statistic.ClientInformation.ResolutionInformation;
            Console.WriteLine($"Sent {statistic.GetType().Name} process={process ?? "-"}"
                              + $" screen={Format(resolution.ScreenInfo)} window={Format(resolution.WindowInfo)}");
            Interlocked.Increment(ref sent);
        }

        public void Info(string messageTemplate, params object[] propertyValues)
        {
            var index = 0;
            // Each {word} placeholder is replaced in order by the next value, so "Sent {Count} of
            // {Total}" with 3 and 5 gives "Sent 3 of 5"; more placeholders than values throws.
            Console.WriteLine(Regex.Replace(messageTemplate, @"\{\w+\}", _ => $"{propertyValues[index++]}"));
        }

        private static string Format(Size size) => $"{size.Width}x{size.Height}";
    }
}
