/*
 * Extension helpers; Shuffle performs an in-place Fisher–Yates shuffle with Unity's random
 * generator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public static class NumberUtility
{
    /// <summary>
    /// Shuffles the element order of the specified list.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // The int overload of Random.Range excludes its maximum, so k runs from 0 to n and an
            // element may stay in place.
            int k = Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

}
