using System;

// The library's extension methods sit in the global namespace, so every file reaches them with or
// without `using Elrezo.Extensions;`.

/// <summary>
/// Calls a delegate only when it is set; a missing Func gives the default value instead.
/// </summary>
public static class DelegateExtensions
{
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

	public static R SafeCall<R>(this Func<R> func, R defaultValue = default(R))
	{
		return func != null ? func() : defaultValue;
	}

	public static R SafeCall<T, R>(this Func<T, R> func, T arg, R defaultValue = default(R))
	{
		return func != null ? func(arg) : defaultValue;
	}

	public static R SafeCall<T1, T2, R>(this Func<T1, T2, R> func, T1 arg1, T2 arg2, R defaultValue = default(R))
	{
		return func != null ? func(arg1, arg2) : defaultValue;
	}
}
