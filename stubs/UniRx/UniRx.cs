// Stand-in for UniRx, the part the game calls: Unit, Subject, ReplaySubject, ReactiveProperty
// (publishes its value on Subscribe and then only on change), CompositeDisposable, the Observable
// factories (Timer, Interval, EveryUpdate, EveryFixedUpdate, Return), the operators used, AddTo and
// the destroy trigger. Timers and per-frame streams tick on the player loop, in scaled time, as
// UniRx's do on Unity's main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public struct Unit
    {
        public static Unit Default => default;
    }

    internal sealed class ActionDisposable : IDisposable
    {
        Action dispose;
        public ActionDisposable(Action dispose) { this.dispose = dispose; }
        public void Dispose()
        {
            Action d = dispose;
            dispose = null;
            d?.Invoke();
        }
    }

    internal sealed class ActionObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;

        public ActionObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError ?? (e => throw e);
            this.onCompleted = onCompleted ?? (() => { });
        }

        public void OnNext(T value) => onNext(value);
        public void OnError(Exception error) => onError(error);
        public void OnCompleted() => onCompleted();
    }

    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    public class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        bool stopped;
        Exception error;

        public virtual void OnNext(T value)
        {
            if (stopped) return;
            foreach (IObserver<T> o in observers.ToArray()) o.OnNext(value);
        }

        public virtual void OnError(Exception e)
        {
            if (stopped) return;
            stopped = true;
            error = e;
            foreach (IObserver<T> o in observers.ToArray()) o.OnError(e);
            observers.Clear();
        }

        public virtual void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            foreach (IObserver<T> o in observers.ToArray()) o.OnCompleted();
            observers.Clear();
        }

        public virtual IDisposable Subscribe(IObserver<T> observer)
        {
            if (stopped)
            {
                if (error != null) observer.OnError(error);
                else observer.OnCompleted();
                return new ActionDisposable(null);
            }
            observers.Add(observer);
            return new ActionDisposable(() => observers.Remove(observer));
        }

        /// <summary>
        /// Here disposing only drops the current observers, and the subject stays usable. UniRx's
        /// Subject instead marks itself disposed, and later calls then throw
        /// ObjectDisposedException.
        /// </summary>
        public void Dispose() => observers.Clear();
    }

    /// <summary>A subject that replays every value and its end to each new subscriber.</summary>
    public sealed class ReplaySubject<T> : Subject<T>
    {
        readonly List<T> values = new List<T>();
        readonly Subject<T> ended = new Subject<T>();
        bool isEnded;

        public override void OnNext(T value)
        {
            if (isEnded) return;
            values.Add(value);
            base.OnNext(value);
        }

        public override void OnError(Exception e)
        {
            isEnded = true;
            ended.OnError(e);
            base.OnError(e);
        }

        public override void OnCompleted()
        {
            isEnded = true;
            ended.OnCompleted();
            base.OnCompleted();
        }

        public override IDisposable Subscribe(IObserver<T> observer)
        {
            foreach (T value in values.ToArray()) observer.OnNext(value);
            return isEnded ? ended.Subscribe(observer) : base.Subscribe(observer);
        }
    }

    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        T value;
        readonly Subject<T> changed = new Subject<T>();

        public ReactiveProperty() : this(default) { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return changed.Subscribe(observer);
        }

        public void Dispose() => changed.OnCompleted();
        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly List<IDisposable> items = new List<IDisposable>();

        public bool IsDisposed { get; private set; }
        public int Count => items.Count;
        public bool IsReadOnly => false;

        public void Add(IDisposable item)
        {
            if (IsDisposed) item.Dispose();
            else items.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            bool removed = items.Remove(item);
            if (removed) item.Dispose();
            return removed;
        }

        /// <summary>Disposes every item and stays usable.</summary>
        public void Clear()
        {
            IDisposable[] all = items.ToArray();
            items.Clear();
            foreach (IDisposable d in all) d.Dispose();
        }

        public void Dispose()
        {
            IsDisposed = true;
            Clear();
        }

        public bool Contains(IDisposable item) => items.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<IDisposable> GetEnumerator() => items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Runs the per-frame callbacks of the timers and frame streams on the player loop.</summary>
    internal static class Ticker
    {
        static readonly List<Func<bool>> updates = new List<Func<bool>>();
        static readonly List<Func<bool>> fixedUpdates = new List<Func<bool>>();
        static bool hooked;

        /// <summary>Calls tick every frame until it returns false or the subscription is disposed.</summary>
        internal static IDisposable Every(bool fixedStep, Func<bool> tick)
        {
            if (!hooked)
            {
                hooked = true;
                PlayerLoop.Updated += () => Run(updates);
                PlayerLoop.FixedStepped += () => Run(fixedUpdates);
                PlayerLoop.Resetting += () => { updates.Clear(); fixedUpdates.Clear(); };
            }
            List<Func<bool>> list = fixedStep ? fixedUpdates : updates;
            list.Add(tick);
            return new ActionDisposable(() => list.Remove(tick));
        }

        static void Run(List<Func<bool>> list)
        {
            foreach (Func<bool> tick in list.ToArray())
            {
                if (!list.Contains(tick)) continue;
                bool goOn;
                try { goOn = tick(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    goOn = false;
                }
                if (!goOn) list.Remove(tick);
            }
        }
    }

    public static class Observable
    {
        internal static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => new AnonymousObservable<T>(subscribe);

        public static IObservable<T> Return<T>(T value) => Create<T>(o =>
        {
            o.OnNext(value);
            o.OnCompleted();
            return new ActionDisposable(null);
        });

        public static IObservable<long> EveryUpdate() => Frames(false);
        public static IObservable<long> EveryFixedUpdate() => Frames(true);

        static IObservable<long> Frames(bool fixedStep) => Create<long>(o =>
        {
            long count = 0;
            return Ticker.Every(fixedStep, () =>
            {
                o.OnNext(count++);
                return true;
            });
        });

        /// <summary>One 0 after dueTime of game time.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => Create<long>(o =>
        {
            float due = Time.time + (float)dueTime.TotalSeconds;
            return Ticker.Every(false, () =>
            {
                if (Time.time < due) return true;
                o.OnNext(0);
                o.OnCompleted();
                return false;
            });
        });

        /// <summary>0, 1, 2... every period of game time.</summary>
        public static IObservable<long> Interval(TimeSpan period) => Create<long>(o =>
        {
            float step = (float)period.TotalSeconds, due = Time.time + step;
            long count = 0;
            return Ticker.Every(false, () =>
            {
                while (Time.time >= due)
                {
                    o.OnNext(count++);
                    due += step;
                }
                return true;
            });
        });

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new ActionObserver<T>(onNext, null, null));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => source.Subscribe(new ActionObserver<T>(onNext, onError, null));

        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Create<T>(source.Subscribe);

        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) =>
            Create<R>(o => source.Subscribe(new ActionObserver<T>(x => o.OnNext(selector(x)), o.OnError, o.OnCompleted)));

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            Create<T>(o => source.Subscribe(new ActionObserver<T>(x => { if (predicate(x)) o.OnNext(x); }, o.OnError, o.OnCompleted)));

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Create<T>(o =>
        {
            bool hasLast = false;
            T last = default;
            return source.Subscribe(new ActionObserver<T>(x =>
            {
                if (hasLast && EqualityComparer<T>.Default.Equals(last, x)) return;
                hasLast = true;
                last = x;
                o.OnNext(x);
            }, o.OnError, o.OnCompleted));
        });

        /// <summary>Each value starts an inner stream whose values all pass on; it ends when the source ends.</summary>
        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IObservable<R>> selector) => Create<R>(o =>
        {
            var inner = new CompositeDisposable();
            // This stub completes as soon as the source completes, while inner streams already
            // started keep passing values on. UniRx's SelectMany completes only once the source
            // and every inner stream have completed.
            inner.Add(source.Subscribe(new ActionObserver<T>(x => inner.Add(selector(x).Subscribe(new ActionObserver<R>(o.OnNext, o.OnError, null))), o.OnError, o.OnCompleted)));
            return inner;
        });

        /// <summary>Passes each value and the end on after dueTime of game time.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Create<T>(o =>
        {
            var pending = new CompositeDisposable();
            void Later(Action action) => pending.Add(Timer(dueTime).Subscribe(_ => action()));
            pending.Add(source.Subscribe(new ActionObserver<T>(x => Later(() => o.OnNext(x)), o.OnError, () => Later(o.OnCompleted))));
            return pending;
        });

        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposed when the GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            Triggers.ObservableDestroyTrigger trigger = gameObject.GetComponent<Triggers.ObservableDestroyTrigger>() ?? gameObject.AddComponent<Triggers.ObservableDestroyTrigger>();
            trigger.OnDestroyAsObservable().Subscribe(_ => disposable.Dispose());
            return disposable;
        }
    }
}

namespace UniRx.Triggers
{
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        readonly ReplaySubject<Unit> destroyed = new ReplaySubject<Unit>();

        void OnDestroy()
        {
            destroyed.OnNext(Unit.Default);
            destroyed.OnCompleted();
        }

        public IObservable<Unit> OnDestroyAsObservable() => destroyed;
    }
}
