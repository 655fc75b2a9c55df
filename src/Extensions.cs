using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Extensions
{
    /// <summary>
    /// A coroutine that waits the given scaled seconds, then calls the action.
    /// </summary>
    public static IEnumerator DelayedAction(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        var component = go.GetComponent<T>();
        return component ? component : go.AddComponent<T>();
    }

    public static T InstantiateAsChild<T>(this Component parent, T prefab) where T : Object
    {
        return Object.Instantiate(prefab, parent.transform);
    }

    public static void Log(this string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// The item, then each next item until next returns null.
    /// </summary>
    public static IEnumerable<T> Traverse<T>(this T item, Func<T, T> next) where T : class
    {
        for (var current = item; current != null; current = next(current))
        {
            yield return current;
        }
    }

    /// <summary>
    /// The item, then all of its descendants, depth first.
    /// </summary>
    public static IEnumerable<T> Traverse<T>(this T item, Func<T, IEnumerable<T>> children)
    {
        yield return item;
        foreach (var descendant in children(item).SelectMany(c => c.Traverse(children)))
        {
            yield return descendant;
        }
    }

    /// <summary>
    /// A multiply-by-31 fold, distinct for distinct small values.
    /// </summary>
    public static int GenerateHashCode(this int[] values)
    {
        unchecked
        {
            return values.Aggregate(17, (hash, v) => hash * 31 + v);
        }
    }
}
