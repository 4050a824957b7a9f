using System;
using UnityEngine;

/// <summary>
/// Helpers on game objects and components used across the client.
/// </summary>
public static class GameObjectExtensions
{
    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        var component = gameObject.GetComponent<T>();
        return component != null ? component : gameObject.AddComponent<T>();
    }

    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        return component.gameObject.GetOrAddComponent<T>();
    }

    /// <summary>
    /// Puts the object under a parent, keeping its local position, rotation and scale.
    /// </summary>
    public static void SetParent(this GameObject gameObject, GameObject parent)
    {
        gameObject.transform.SetParent(parent != null ? parent.transform : null, false);
    }

    public static void SetParent(this GameObject gameObject, Transform parent)
    {
        gameObject.transform.SetParent(parent, false);
    }

    public static void SetParent(this Component component, GameObject parent)
    {
        component.gameObject.SetParent(parent);
    }

    public static void SetParent(this Component component, Transform parent)
    {
        component.transform.SetParent(parent, false);
    }

    /// <summary>
    /// Destroys the object the component is on.
    /// </summary>
    public static void RemoveFromOwner(this Component component)
    {
        UnityEngine.Object.Destroy(component.gameObject);
    }

    public static void RemoveFromOwner(this GameObject gameObject)
    {
        UnityEngine.Object.Destroy(gameObject);
    }

    /// <summary>
    /// Destroys every component of type T on the object.
    /// </summary>
    public static void RemoveComponents<T>(this GameObject gameObject) where T : Component
    {
        foreach (var component in gameObject.GetComponents<T>())
        {
            UnityEngine.Object.Destroy(component);
        }
    }

    public static void RemoveComponents<T>(this Component component) where T : Component
    {
        component.gameObject.RemoveComponents<T>();
    }

    /// <summary>
    /// The descendant at a path of names separated by '/', or null.
    /// </summary>
    public static GameObject GetChildByPath(this GameObject gameObject, string path)
    {
        var child = gameObject.transform.Find(path);
        return child != null ? child.gameObject : null;
    }
}

/// <summary>
/// Comparisons and hour boundaries of times.
/// </summary>
public static class DateTimeExtensions
{
    public static bool Before(this DateTime time, DateTime other)
    {
        return time < other;
    }

    public static bool After(this DateTime time, DateTime other)
    {
        return time > other;
    }

    /// <summary>
    /// The start of the hour the time is in: 14:25 gives 14:00.
    /// </summary>
    public static DateTime GetJustOClock(this DateTime time)
    {
        return new DateTime(time.Year, time.Month, time.Day, time.Hour, 0, 0, time.Kind);
    }

    /// <summary>
    /// The start of the next hour: 14:25 and 14:00 both give 15:00.
    /// </summary>
    public static DateTime GetNextOClock(this DateTime time)
    {
        return time.GetJustOClock().AddHours(1);
    }
}
