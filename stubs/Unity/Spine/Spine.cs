// Stand-in for the Spine runtime (namespace Spine): skeleton data, animations, AnimationState and TrackEntry; an animation lasts 1 s of player time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityHost;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name), "name cannot be null.");
            Duration = duration;
        }

        public string Name { get; }
        public float Duration { get; }
    }

    /// <summary>The skeleton's asset data, shared by every copy of a skeleton: the animations it holds (none until set or played).</summary>
    public class SkeletonData
    {
        public List<Animation> Animations { get; } = new List<Animation>();

        /// <summary>
        /// An animation by name. The stand-in skeleton has every animation asked for: a name it doesn't hold yet joins it
        /// as a 1 s animation.
        /// </summary>
        internal Animation Find(string name)
        {
            if (name == null) throw new ArgumentNullException("animationName", "animationName cannot be null.");
            var animation = Animations.Find(a => a.Name == name);
            if (animation == null) Animations.Add(animation = new Animation(name, 1f));
            return animation;
        }
    }

    public class Skeleton
    {
        internal Skeleton(SkeletonData data) { Data = data; }
        public SkeletonData Data { get; }
    }

    public class TrackEntry
    {
        internal TrackEntry(Animation animation, bool loop) { Animation = animation; Loop = loop; }

        public Animation Animation { get; }
        public bool Loop { get; }

        /// <summary>Raised each time the animation reaches its end (every loop, for a looping one).</summary>
        public event AnimationState.TrackEntryDelegate Complete;

        internal readonly int startFrame = Player.frameCount;
        internal float trackTime;
        internal int completions;

        internal void RaiseComplete()
        {
            try { Complete?.Invoke(this); }
            catch (Exception e) { Player.Report(e); }
        }
    }

    /// <summary>
    /// Tracks of entries. Entries advance with Time.deltaTime while the owning component is active and enabled (as Spine's
    /// update runs); a new entry on a track replaces the old one, which then completes no more.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        readonly SkeletonData data;
        readonly Behaviour owner;
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        bool ticking;

        internal AnimationState(SkeletonData data, Behaviour owner)
        {
            this.data = data;
            this.owner = owner;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (trackIndex < 0) throw new ArgumentOutOfRangeException(nameof(trackIndex), "trackIndex must be >= 0.");
            var entry = new TrackEntry(data.Find(animationName), loop);
            tracks[trackIndex] = entry;
            if (!ticking)
            {
                ticking = true;
                EveryFrame(Advance);
            }
            return entry;
        }

        static void EveryFrame(Func<bool> step) => Player.WaitFor(() => true, () => { if (step()) EveryFrame(step); });

        /// <summary>One frame of every track; false once no entry has anything left to complete.</summary>
        bool Advance()
        {
            if (!owner)
            {
                ticking = false;
                return false;
            }
            var completed = new List<TrackEntry>();
            bool running = false;
            foreach (var entry in tracks.Values)
            {
                if (!entry.Loop && entry.completions > 0) continue;
                running = true;
                if (!owner.isActiveAndEnabled || Player.frameCount <= entry.startFrame) continue;
                entry.trackTime += Time.deltaTime;
                float duration = Math.Max(entry.Animation.Duration, 1e-3f);
                if (entry.trackTime >= duration * (entry.completions + 1) - 1e-4f)
                {
                    entry.completions++;
                    completed.Add(entry);
                }
            }
            ticking = running;
            foreach (var entry in completed) entry.RaiseComplete();
            return running;
        }
    }
}
