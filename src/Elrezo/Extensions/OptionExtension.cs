using System;
using Elrezo;


/// <summary>
/// Match runs the some function on a value and the none function otherwise.
/// </summary>
public static class OptionExtension {
	public static R Match<T, R>(this Option<T> option, Func<T, R> some, Func<R> none) {
		return option.IsDefined ? some(option.Get()) : none();
	}

	public static void Match<T>(this Option<T> option, Action<T> some, Action none) {
		if (option.IsDefined) {
			some(option.Get());
		} else {
			none();
		}
	}

	/// <summary>
	/// The value of a value-type option as a nullable, or defaultValue (which may be null).
	/// </summary>
	public static T? GetOrElse<T>(this Option<T> option, T? defaultValue) where T : struct {
		return option.IsDefined ? option.Get() : defaultValue;
	}
}
