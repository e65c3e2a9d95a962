using System;
using System.Collections;
using UnityEngine;

public static class Timer
{
    /// <summary>
    /// A coroutine that calls action once the seconds have passed, and again each time if repeat.
    /// </summary>
    public static IEnumerator Start(float seconds, bool repeat, Action action)
    {
        do
        {
            yield return new WaitForSeconds(seconds);
            action();
        }
        while (repeat);
    }
}
