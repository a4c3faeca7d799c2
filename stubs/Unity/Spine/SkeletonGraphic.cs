// Stand-in for spine-unity (namespace Spine.Unity): SkeletonGraphic and the WaitForSpineAnimationComplete yield instruction.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>
    /// A UI skeleton. Its data is shared with its copies, as an asset is; its Skeleton and AnimationState are its own,
    /// so a copy made by Instantiate starts with no animation playing.
    /// </summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        readonly SkeletonData data = new SkeletonData();
        SkeletonGraphic owner;
        Skeleton skeleton;
        AnimationState state;

        public Skeleton Skeleton { get { Own(); return skeleton; } }
        public AnimationState AnimationState { get { Own(); return state; } }

        void Own()
        {
            if (ReferenceEquals(owner, this)) return;
            owner = this;
            skeleton = new Skeleton(data);
            state = new AnimationState(data, this);
        }
    }

    /// <summary>Waits until the entry raises Complete; a null entry doesn't wait (with a warning, as Spine's).</summary>
    public class WaitForSpineAnimationComplete : CustomYieldInstruction
    {
        bool fired;

        public WaitForSpineAnimationComplete(TrackEntry trackEntry)
        {
            if (trackEntry == null)
            {
                Debug.LogWarning("TrackEntry was null. Coroutine will continue immediately.");
                fired = true;
                return;
            }
            trackEntry.Complete += _ => fired = true;
        }

        public override bool keepWaiting => !fired;
    }
}
