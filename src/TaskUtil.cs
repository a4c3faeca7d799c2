using System;
using System.Collections;
using UnityEngine;

/// <summary>Runs an action after a delay, on a coroutine of the given behaviour.</summary>
public static class TaskUtil
{
    public static void Delay(MonoBehaviour owner, Action action, float seconds)
    {
        owner.StartCoroutine(DelayRoutine(action, seconds));
    }

    private static IEnumerator DelayRoutine(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
