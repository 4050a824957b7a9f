/*
 * Each overload checks the delegate it was given for null and either invokes it with the arguments
 * or, for the Func overloads, returns a fallback: default(TResult) or the supplied defaultValue,
 * so a null Func<int> gives 0, or 5 when 5 is passed.
 */
using System;

/// <summary>
/// Calls a delegate only when it is set; a missing Func gives the default value.
/// </summary>
public static class DelegateExtensions
{
    /// <summary>
    /// The delegate arrives as a parameter, so an event field passed in is read once, and an
    /// unsubscribe between the check and the call cannot make it null here.
    /// </summary>
    public static void SafeCall(this Action action)
    {
        if (action != null)
        {
            action();
        }
    }

    public static void SafeCall<T>(this Action<T> action, T arg)
    {
        if (action != null)
        {
            action(arg);
        }
    }

    public static void SafeCall<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        if (action != null)
        {
            action(arg1, arg2);
        }
    }

    public static void SafeCall<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
    {
        if (action != null)
        {
            action(arg1, arg2, arg3);
        }
    }

    public static TResult SafeCall<TResult>(this Func<TResult> func)
    {
        return func != null ? func() : default(TResult);
    }

    public static TResult SafeCall<TResult>(this Func<TResult> func, TResult defaultValue)
    {
        return func != null ? func() : defaultValue;
    }

    public static TResult SafeCall<T, TResult>(this Func<T, TResult> func, T arg)
    {
        return func != null ? func(arg) : default(TResult);
    }

    public static TResult SafeCall<T, TResult>(this Func<T, TResult> func, T arg, TResult defaultValue)
    {
        return func != null ? func(arg) : defaultValue;
    }

    public static TResult SafeCall<T1, T2, TResult>(this Func<T1, T2, TResult> func, T1 arg1, T2 arg2)
    {
        return func != null ? func(arg1, arg2) : default(TResult);
    }

    public static TResult SafeCall<T1, T2, TResult>(this Func<T1, T2, TResult> func, T1 arg1, T2 arg2, TResult defaultValue)
    {
        return func != null ? func(arg1, arg2) : defaultValue;
    }
}
