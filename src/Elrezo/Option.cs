/*
 * An optional value with two cases: Some carries a value, which may itself be null, and None
 * carries nothing. Option<T> holds the combinators, and each checks IsDefined before calling Get,
 * so NoneToGetException comes only from a direct Get or Value on None. The static Option class
 * lets callers write Some(x) with T inferred. Enumerating an option yields zero or one item, so it
 * works with foreach and LINQ.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Elrezo {

/// <summary>
/// Holds a value (Some) or nothing (None). Get on None throws NoneToGetException.
/// </summary>
public abstract class Option<T> : IEnumerable<T> {

	public static Option<T> Some(T v) {
		// Some(null) is a defined option that holds null; it is not turned into None.
		return new Some<T>(v);
	}

	public static Option<T> None() {
		// All None options for a given T share this one instance.
		return Elrezo.None<T>.Instance;
	}

	public abstract bool IsDefined { get; }

	public bool IsEmpty { get { return !IsDefined; } }

	public abstract T Get();

	public T GetOrElse(T defaultValue) {
		return IsDefined ? Get() : defaultValue;
	}

	public T Value {
		get { return Get(); }
	}

	public Option<T> OrElse(Option<T> other) {
		return IsDefined ? this : other;
	}

	public Option<T> OrElse(Func<Option<T>> other) {
		return IsDefined ? this : other();
	}

	public Option<R> Map<R>(MapFunc<T, R> func) {
		// If func returns null the result is Some(null), not None.
		return IsDefined ? Option<R>.Some(func(Get())) : Option<R>.None();
	}

	public Option<R> FlatMap<R>(MapFunc<T, Option<R>> func) {
		return IsDefined ? func(Get()) : Option<R>.None();
	}

	public Option<T> Filter(MapFunc<T, bool> pred) {
		return IsDefined && pred(Get()) ? this : None();
	}

	public Option<T> Where(Func<T, bool> pred) {
		// Does the same as Filter but takes a Func instead of a MapFunc.
		return IsDefined && pred(Get()) ? this : None();
	}

	public bool Exists(MapFunc<T, bool> pred) {
		return IsDefined && pred(Get());
	}

	public void Foreach(Action<T> action) {
		if (IsDefined) {
			action(Get());
		}
	}

	/// <summary>
	/// ifEmpty runs only for None, and func runs only for Some.
	/// </summary>
	public R Fold<R>(Func0<R> ifEmpty, MapFunc<T, R> func) {
		return IsDefined ? func(Get()) : ifEmpty();
	}

	/// <summary>
	/// As an iterator, this runs nothing until the first MoveNext.
	/// </summary>
	public IEnumerator<T> GetEnumerator() {
		if (IsDefined) {
			yield return Get();
		}
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}
}

/// <summary>
/// Generic methods here let the compiler infer T from the argument, which Option&lt;T&gt;'s own
/// static members cannot.
/// </summary>
public static class Option {
	public static Option<T> Some<T>(T v) {
		return Option<T>.Some(v);
	}

	public static Option<T> None<T>() {
		return Option<T>.None();
	}

	/// <summary>
	/// The value, or what ifEmpty makes when there is none; ifEmpty runs only for None. An
	/// extension, so that GetOrElse(null) still means the value overload.
	/// </summary>
	public static T GetOrElse<T>(this Option<T> option, Func<T> ifEmpty) {
		return option.IsDefined ? option.Get() : ifEmpty();
	}
}

public class Some<T> : Option<T> {
	private readonly T value;

	public Some(T v) {
		this.value = v;
	}

	public override bool IsDefined {
		get { return true; }
	}

	public override T Get() {
		return value;
	}

	public override bool Equals(object obj) {
		var other = obj as Some<T>;
		// Equal only to another Some<T> with the same T whose value matches by the default
		// comparer, so Some(null) equals Some(null).
		return other != null && EqualityComparer<T>.Default.Equals(value, other.value);
	}

	public override int GetHashCode() {
		return value == null ? 0 : value.GetHashCode();
	}

	public override string ToString() {
		return string.Format("Some({0})", value);
	}
}

public class None<T> : Option<T> {
	/// <summary>
	/// Internal, so None&lt;T&gt;() and Option.None&lt;T&gt;() are the way to get it from outside.
	/// </summary>
	internal static readonly None<T> Instance = new None<T>();

	public override bool IsDefined {
		get { return false; }
	}

	public override T Get() {
		throw new NoneToGetException();
	}

	public override bool Equals(object obj) {
		// Any None<T> equals any other with the same T, and all of them share the hash code 1.
		return obj is None<T>;
	}

	public override int GetHashCode() {
		return 1;
	}

	public override string ToString() {
		return "None";
	}
}

public class NoneToGetException : Exception {
	public NoneToGetException() : base("No value to get from None") {
	}
}
}
