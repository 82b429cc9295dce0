// Stand-in for DOTween, the part the game calls: tweens and sequences that interpolate on the player
// loop in scaled time (Linear, or DOTween's default OutQuad), with loops, autoplay and autokill,
// callbacks, ids, Kill and the transform shortcuts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset = 0, Linear = 1, OutQuad = 6 }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum AutoPlay { None, AutoPlaySequences, AutoPlayTweeners, All }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public delegate void TweenCallback();

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static bool hooked;

        public static AutoPlay defaultAutoPlay = AutoPlay.All;
        public static bool defaultAutoKill = true;

        /// <summary>
        /// The arguments are ignored and only the update hook is set up, unlike DOTween, whose Init
        /// applies its recycling, safe-mode and log settings.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => Hook();

        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            PlayerLoop.Updated += () =>
            {
                foreach (Tween t in active.ToArray())
                {
                    if (!t.killed && t.playing) t.Advance(Time.deltaTime);
                }
            };
            PlayerLoop.Resetting += () =>
            {
                active.Clear();
                defaultAutoPlay = AutoPlay.All;
                defaultAutoKill = true;
            };
        }

        public static Sequence Sequence() => Tween.Register(new Sequence(), AutoPlay.AutoPlaySequences);

        /// <summary>Kills every tween; the count of those killed comes back.</summary>
        public static int KillAll(bool complete = false)
        {
            Tween[] all = active.ToArray();
            foreach (Tween t in all) t.Kill(complete);
            return all.Length;
        }

        internal static int Kill(object targetOrId, bool complete)
        {
            Tween[] matching = active.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToArray();
            foreach (Tween t in matching) t.Kill(complete);
            return matching.Length;
        }
    }

    public abstract class Tween
    {
        internal object target, id;
        internal bool playing, killed, started, completed, autoKill = DOTween.defaultAutoKill;
        internal float duration, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onKill, onUpdate;
        internal Sequence owner;

        internal static T Register<T>(T tween, AutoPlay kind) where T : Tween
        {
            DOTween.Hook();
            DOTween.active.Add(tween);
            tween.playing = DOTween.defaultAutoPlay == AutoPlay.All || DOTween.defaultAutoPlay == kind;
            return tween;
        }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal void Advance(float deltaTime) => GoTo(position + deltaTime);

        /// <summary>Moves to a time from the tween's start, calling back and ending as it goes.</summary>
        internal void GoTo(float time)
        {
            if (!started)
            {
                started = true;
                Start();
            }
            position = Mathf.Min(time, FullDuration);
            int loop = duration <= 0f ? 0 : Mathf.Min((int)(position / duration), loops < 0 ? int.MaxValue : loops - 1);
            float t = duration <= 0f ? 1f : Mathf.Clamp01((position - loop * duration) / duration);
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            // Every ease except Linear plays as OutQuad here, t·(2−t), so the halfway point gives
            // 0.75. DOTween instead applies the curve of each ease it offers.
            Apply(ease == Ease.Linear ? t : t * (2f - t), loop, position);
            onUpdate?.Invoke();
            if (position < FullDuration || completed) return;
            completed = true;
            playing = false;
            onComplete?.Invoke();
            if (autoKill && owner == null) Kill(false);
        }

        /// <summary>Back to the start values, paused.</summary>
        public void Rewind(bool includeDelay = true)
        {
            // includeDelay is ignored, since these tweens have no delay.
            if (started) GoTo(0f);
            completed = playing = false;
        }

        internal virtual void Start() { }
        internal abstract void Apply(float eased, int loop, float time);

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && position < FullDuration && !float.IsInfinity(FullDuration))
            {
                autoKill = false;
                GoTo(FullDuration);
            }
            killed = true;
            playing = false;
            DOTween.active.Remove(this);
            onKill?.Invoke();
        }
    }

    /// <summary>Goes from the value at its start to the end value (or by a change, when relative).</summary>
    public class Tweener : Tween
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Func<Vector3, Vector3> endFromStart;
        readonly bool blendable;
        Vector3 from, change, applied;

        internal Tweener(object target, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, Vector3> endFromStart, float duration, bool blendable)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endFromStart = endFromStart;
            this.duration = duration;
            this.blendable = blendable;
        }

        internal override void Start()
        {
            from = getter();
            change = endFromStart(from) - from;
        }

        internal override void Apply(float eased, int loop, float time)
        {
            Vector3 amount = change * ((loopType == LoopType.Incremental ? loop : 0) + eased);
            if (blendable)
            {
                setter(getter() + amount - applied);
                applied = amount;
            }
            else
            {
                setter(from + amount);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();
        readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();
        float lastStart, reached = -1f;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.active.Remove(t);
            t.owner = this;
            children.Add(new KeyValuePair<float, Tween>(atPosition, t));
            lastStart = atPosition;
            duration = Mathf.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(lastStart, t);

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            callbacks.Add(new KeyValuePair<float, TweenCallback>(duration, callback));
            return this;
        }

        /// <summary>
        /// The eased value is ignored, so SetEase on a sequence has no effect here, unlike DOTween,
        /// where it shapes the whole timeline. A child that has completed is not played again when
        /// the sequence loops or rewinds, whereas DOTween replays its nested tweens.
        /// </summary>
        internal override void Apply(float eased, int loop, float time)
        {
            float local = time - loop * duration;
            foreach (var child in children)
            {
                if (local >= child.Key && !child.Value.completed) child.Value.GoTo(local - child.Key);
            }
            foreach (var callback in callbacks)
            {
                if (callback.Key > reached && callback.Key <= local) callback.Value();
            }
            reached = local;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween { t.autoKill = autoKill; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (!t.killed) t.playing = true;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Make(Transform target, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, Vector3> end, float duration, bool blendable = false) =>
            Tween.Register(new Tweener(target, getter, setter, end, duration, blendable), AutoPlay.AutoPlayTweeners);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            Make(target, () => target.localScale, v => target.localScale = v, _ => new Vector3(endValue, endValue, endValue), duration);

        /// <summary>
        /// The snapping argument is ignored, unlike DOTween, which rounds the moved value to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) =>
            Make(target, () => target.localPosition, v => target.localPosition = v, p => new Vector3(p.x, p.y, endValue), duration);

        /// <summary>Fast takes the shortest way round on each axis.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v,
                from => mode == RotateMode.Fast
                    ? from + new Vector3(Mathf.DeltaAngle(from.x, endValue.x), Mathf.DeltaAngle(from.y, endValue.y), Mathf.DeltaAngle(from.z, endValue.z))
                    : endValue, duration);

        /// <summary>Turns by the given angles, adding to whatever else turns the transform.</summary>
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, from => from + byValue, duration, true);

        /// <summary>Kills the tweens whose target or id is this component; the count comes back.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
