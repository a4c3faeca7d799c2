// Stand-in for Unity's job system and Burst (Unity.Jobs, UnityEngine.Jobs, Unity.Burst, Unity.Collections): a scheduled job runs at once, on the player loop.
using System;

namespace Unity.Jobs
{
    /// <summary>A job that has already run: there is nothing to wait for.</summary>
    public struct JobHandle
    {
        public void Complete() { }
    }
}

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public class BurstCompileAttribute : Attribute { }
}

namespace Unity.Collections { static class Imported { } }

namespace UnityEngine.Jobs
{
    public interface IJobParallelForTransform
    {
        void Execute(int index, TransformAccess transform);
    }

    /// <summary>The job's view of one transform: reads and writes go straight to it.</summary>
    public struct TransformAccess
    {
        readonly Transform transform;
        internal TransformAccess(Transform transform) { this.transform = transform; }

        public Quaternion localRotation
        {
            get => transform.localRotation;
            set => transform.localRotation = value;
        }
    }

    public struct TransformAccessArray : IDisposable
    {
        Transform[] transforms;

        public TransformAccessArray(Transform[] transforms) { this.transforms = (Transform[])(transforms ?? Array.Empty<Transform>()).Clone(); }

        public bool isCreated => transforms != null;
        internal int length => transforms?.Length ?? 0;
        internal Transform this[int index] => transforms[index];

        public void Dispose()
        {
            if (transforms == null) throw new ObjectDisposedException(nameof(TransformAccessArray), "The TransformAccessArray has been deallocated.");
            transforms = null;
        }
    }

    public static class IJobParallelForTransformExtensions
    {
        /// <summary>Runs Execute for each transform now (destroyed ones are skipped, as invalid ones are in Unity).</summary>
        public static Unity.Jobs.JobHandle Schedule<T>(this T jobData, TransformAccessArray transforms, Unity.Jobs.JobHandle dependsOn = default)
            where T : struct, IJobParallelForTransform
        {
            if (!transforms.isCreated) throw new ObjectDisposedException(nameof(TransformAccessArray), "The TransformAccessArray has been deallocated.");
            for (int i = 0; i < transforms.length; i++)
                if (transforms[i]) jobData.Execute(i, new TransformAccess(transforms[i]));
            return default;
        }
    }
}
