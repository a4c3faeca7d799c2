/*
 * Spins each registered wheel about Z according to the horizontal position of the MyScrollRect on
 * the same object. Each non-zero scroll change schedules a Burst-compiled parallel transform job,
 * after completing the previous one.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;
using UnityEngine.UI;
using Unity.Burst;

[BurstCompile]
public struct WheelRotateJob : IJobParallelForTransform
{
    public float angle;

    public void Execute(int index, TransformAccess transform)
    {
        transform.localRotation = Quaternion.Euler(0f, 0f, angle);
    }
}

public class WheelRotatingManager : MonoBehaviour
{
    MyScrollRect scroll;

    [SerializeField]
    List<Transform> wheels;

    TransformAccessArray wheelsArray;
    WheelRotateJob rotateJob;
    JobHandle rotateHandle;

    private void Awake()
    {
        scroll = GetComponent<MyScrollRect>();
        scroll.onValueChanged.AddListener(OnScroll);
        // Replaces the serialized list with an empty one, so wheels come only from AddWheel.
        wheels = new List<Transform>();
        rotateJob = new WheelRotateJob();
    }

    public void AddWheel(Transform wheel)
    {
        // The transform array is built on the first scroll, so wheels added after that are not
        // rotated.
        wheels.Add(wheel);
    }

    public void OnScroll(Vector2 valueChange)
    {
        if (valueChange.sqrMagnitude > Mathf.Epsilon)
        {
            if (!wheelsArray.isCreated)
            {
                wheelsArray = new TransformAccessArray(wheels.ToArray());
            }
            // The previous job finishes before the next one on the same transforms is scheduled.
            rotateHandle.Complete();
            // 15000 degrees per full scroll: position 0.5 gives 7500, which Euler treats as 300.
            rotateJob.angle = scroll.horizontalNormalizedPosition * 15000; 
            rotateHandle = rotateJob.Schedule(wheelsArray);
        }
    }

    void OnDisable()
    {
        if (wheelsArray.isCreated)
        {
            rotateHandle.Complete();
            // After disposal isCreated is false, so the next scroll rebuilds the array.
            wheelsArray.Dispose();
        }
    }
}
