// Replacement for UniRx: streams handed to System.Reactive, timed by the engine stand-in's player loop.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;
using UnityEngine.Events;
using Rx = System.Reactive.Linq.Observable;
using RxDisposables = System.Reactive.Disposables;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default;
    }

    /// <summary>
    /// Empty here, unlike UniRx's IScheduler, which exposes Now and Schedule; the timed operators
    /// below cast it to this stub's own clock, so only its ThreadPool and main-thread clocks can be
    /// passed, where UniRx accepts any scheduler.
    /// </summary>
    public interface IScheduler
    {
    }

    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }

    public sealed class Subject<T> : IObservable<T>, IObserver<T>
    {
        readonly RxSubjects.Subject<T> _subject = new RxSubjects.Subject<T>();

        public void OnNext(T value) => _subject.OnNext(value);

        public void OnError(Exception error) => _subject.OnError(error);

        public void OnCompleted() => _subject.OnCompleted();

        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
    }

    public class ReactiveProperty<T> : IObservable<T>
    {
        readonly RxSubjects.BehaviorSubject<T> _subject;

        public ReactiveProperty(T initialValue = default)
        {
            _subject = new RxSubjects.BehaviorSubject<T>(initialValue);
        }

        public T Value
        {
            get => _subject.Value;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(_subject.Value, value))
                {
                    _subject.OnNext(value);
                }
            }
        }

        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
    }

    public sealed class CompositeDisposable : IDisposable
    {
        readonly RxDisposables.CompositeDisposable _disposables = new RxDisposables.CompositeDisposable();

        public void Add(IDisposable item) => _disposables.Add(item);

        public void Clear() => _disposables.Clear();

        public void Dispose() => _disposables.Dispose();
    }

    public static class Scheduler
    {
        static Clock _threadPool, _mainThread;
        static RxSubjects.Subject<Unit> _update, _lateUpdate;

        static Scheduler()
        {
            Reset();
            PlayerLoop.OnUpdate += () =>
            {
                Advance(_threadPool, Time.unscaledDeltaTime);
                Advance(_mainThread, Time.deltaTime);
                _update.OnNext(Unit.Default);
            };
            PlayerLoop.OnLateUpdate += () => _lateUpdate.OnNext(Unit.Default);
            Application.quitting += Reset;
        }

        /// <summary>
        /// UniRx runs this scheduler's work on pool threads in real time; here it is a virtual
        /// clock moved each frame by unscaled frame time, so its timers fire during the player
        /// loop's update.
        /// </summary>
        public static IScheduler ThreadPool => _threadPool;

        internal static Clock MainThread => _mainThread;

        internal static IObservable<long> Frames(bool late) => Rx.Select(late ? _lateUpdate : _update, (_, i) => (long)i);

        static void Reset()
        {
            _threadPool = new Clock();
            _mainThread = new Clock();
            _update = new RxSubjects.Subject<Unit>();
            _lateUpdate = new RxSubjects.Subject<Unit>();
        }

        static void Advance(Clock clock, float deltaTime)
        {
            DateTimeOffset to = clock.Clock + TimeSpan.FromTicks((long)Math.Round(deltaTime * 1e7));
            while (true)
            {
                try
                {
                    clock.AdvanceTo(to);
                    return;
                }
                catch (Exception e)
                {
                    clock.Stop();
                    Console.Error.WriteLine(e);
                }
            }
        }

        internal sealed class Clock : HistoricalScheduler, IScheduler
        {
        }
    }

    public static class Observable
    {
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, Scheduler.MainThread);

        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler) => Rx.Timer(dueTime, (Scheduler.Clock)scheduler);

        public static IObservable<long> Interval(TimeSpan period, IScheduler scheduler) => Rx.Interval(period, (Scheduler.Clock)scheduler);

        public static IObservable<long> EveryUpdate() => Scheduler.Frames(false);

        public static IObservable<long> EveryLateUpdate() => Scheduler.Frames(true);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => Rx.Select(source, selector);

        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector) => Rx.SelectMany(source, selector);

        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, value);

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);

        public static IObservable<TResult> Zip<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) =>
            Rx.Zip(left, right, selector);

        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source) => new Connectable<T>(Rx.Publish(source));

        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);

        /// <summary>
        /// Returns the source unchanged, while UniRx moves delivery onto Unity's main thread;
        /// values arrive on whatever thread emitted them.
        /// </summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => source;

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) =>
            System.ObservableExtensions.Subscribe(source, onNext, onCompleted);

        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) => Rx.Create<Unit>(observer =>
        {
            UnityAction action = () => observer.OnNext(Unit.Default);
            unityEvent.AddListener(action);
            return () => unityEvent.RemoveListener(action);
        });

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null)
            {
                disposable.Dispose();
                return disposable;
            }
            DestroyTrigger trigger = component.GetComponent<DestroyTrigger>();
            if (trigger == null)
            {
                trigger = component.gameObject.AddComponent<DestroyTrigger>();
                if (!component.gameObject.activeInHierarchy)
                {
                    EveryUpdate().First(_ => trigger == null).Subscribe(_ => trigger.Disposables.Dispose());
                }
            }
            trigger.Disposables.Add(disposable);
            return disposable;
        }

        sealed class Connectable<T> : IConnectableObservable<T>
        {
            readonly RxSubjects.IConnectableObservable<T> _source;

            public Connectable(RxSubjects.IConnectableObservable<T> source)
            {
                _source = source;
            }

            public IDisposable Connect() => _source.Connect();

            public IDisposable Subscribe(IObserver<T> observer) => _source.Subscribe(observer);
        }
    }

    internal sealed class DestroyTrigger : MonoBehaviour
    {
        internal readonly CompositeDisposable Disposables = new CompositeDisposable();

        void OnDestroy() => Disposables.Dispose();
    }
}
