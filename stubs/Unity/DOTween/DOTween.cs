// Stand-in for DOTween: tweens and sequences run on player time over the durations given (easing linear),
// then call their callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityHost;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, InOutQuad, InQuart, OutBack }
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal object target, id;
        internal float duration, elapsed;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal bool playing = true, killed, ticking, inSequence, independent;
        internal TweenCallback onComplete, onUpdate;

        /// <summary>Applies progress t (0..1) of the current loop.</summary>
        internal abstract void Apply(float t);

        internal void Start()
        {
            if (ticking || inSequence) return;
            ticking = true;
            Player.WaitFor(() => killed || inSequence || Advance(independent ? Time.unscaledDeltaTime : Time.deltaTime), () => ticking = false);
            All.Add(this);
        }

        /// <summary>Moves on by dt; true when every loop has finished (and the callback has run).</summary>
        internal bool Advance(float dt)
        {
            if (!playing) return false;
            elapsed += dt;
            while (true)
            {
                float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
                Apply(loopType == LoopType.Yoyo && loopsDone % 2 == 1 ? 1 - t : t);
                onUpdate?.Invoke();
                if (t < 1) return false;
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops) break;
                elapsed -= Math.Max(duration, Player.FrameTime);
            }
            killed = true;
            All.Remove(this);
            onComplete?.Invoke();
            return true;
        }

        internal static readonly List<Tween> All = new List<Tween>();

        public void Play() { playing = true; }
        public void Pause() { playing = false; }
        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) { Apply(1); onComplete?.Invoke(); }
            killed = true;
            All.Remove(this);
        }
        public bool IsPlaying() => playing && !killed;
        public bool IsActive() => !killed;
    }

    public class Tweener : Tween
    {
        readonly Action<float> apply;
        internal Tweener(object target, float duration, Action<float> apply)
        {
            this.target = target; this.duration = duration; this.apply = apply;
            Start();
        }
        internal override void Apply(float t) => apply(t);
    }

    public class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();
        internal Sequence() { Start(); }

        public Sequence Append(Tween t)
        {
            t.inSequence = true;
            items.Add((duration, t));
            duration += t.duration * Math.Max(1, t.loops);
            return this;
        }

        internal override void Apply(float t)
        {
            float at = t * duration;
            foreach (var (start, tween) in items)
            {
                float span = tween.duration * Math.Max(1, tween.loops);
                if (at < start || tween.elapsed >= span) continue;
                tween.Advance(Math.Min(at - start, span) - tween.elapsed);
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
        public static int Kill(object targetOrId, bool complete = false)
        {
            var found = Tween.All.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToList();
            found.ForEach(t => t.Kill(complete));
            return found.Count;
        }
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float from = getter();
            return new Tweener(setter.Target, duration, t => setter(from + (endValue - from) * t));
        }
        internal static Tweener To(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float from = getter();
            return new Tweener(target, duration, t => setter(from + (endValue - from) * t));
        }
        internal static Tweener To(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 from = getter();
            return new Tweener(target, duration, t => setter(from + (endValue - from) * t));
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Unlike DOTween, this stub ignores the ease, so every tween runs linearly; DOTween's
        /// default ease is OutQuad.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independent = isIndependentUpdate; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>For a coroutine: waits until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitUntil(() => !t.IsActive());
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored here; in DOTween, true rounds the tweened values to
        /// whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            DOTween.To(t, () => t.position, v => t.position = v, end, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            DOTween.To(t, () => t.localPosition, v => t.localPosition = v, end, duration);
        /// <summary>
        /// This stub tweens the whole local position toward the y and z read at call time, so
        /// changes to y or z during the tween are overwritten; DOTween's DOLocalMoveX changes only
        /// x.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform t, float end, float duration, bool snapping = false) =>
            DOTween.To(t, () => t.localPosition, v => t.localPosition = v, new Vector3(end, t.localPosition.y, t.localPosition.z), duration);
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            DOTween.To(t, () => t.localScale, v => t.localScale = v, end, duration);
        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);
        /// <summary>
        /// Euler angles are interpolated linearly here, while DOTween's default rotate mode takes
        /// the shortest path.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration) =>
            DOTween.To(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, duration);
        /// <summary>Shakes around the start position and ends where it began.</summary>
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            // Randomness is ignored and the fade-out always applies here, and strength.z is never
            // used, unlike DOTween's shake.
            Vector3 start = t.localPosition;
            return new Tweener(t, duration, p => t.localPosition = p >= 1 ? start
                : start + new Vector3(strength.x * (float)Math.Sin(p * vibrato * Math.PI * 2), strength.y * (float)Math.Cos(p * vibrato * Math.PI * 2), 0) * (1 - p));
        }
        public static int DOKill(this Component c, bool complete = false) => DOTween.Kill(c, complete);
    }
}
