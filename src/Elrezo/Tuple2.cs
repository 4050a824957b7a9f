/*
 * An immutable pair whose equality and hash come from both values.
 */
using System.Collections.Generic;

namespace Elrezo {

/// <summary>
/// A pair of values, V1 and V2.
/// </summary>
public class Tuple2<T1, T2> {
	public readonly T1 V1;
	public readonly T2 V2;

	public Tuple2(T1 v1, T2 v2) {
		this.V1 = v1;
		this.V2 = v2;
	}

	public override bool Equals(object obj) {
		var other = obj as Tuple2<T1, T2>;
		return other != null && EqualityComparer<T1>.Default.Equals(V1, other.V1) && EqualityComparer<T2>.Default.Equals(V2, other.V2);
	}

	public override int GetHashCode() {
		// Null counts as 0; for ints (1, 2) the hash is 1 * 31 + 2 = 33, and the arithmetic wraps
		// on overflow in the default unchecked context.
		return (V1 == null ? 0 : V1.GetHashCode()) * 31 + (V2 == null ? 0 : V2.GetHashCode());
	}

	public override string ToString() {
		return string.Format("({0},{1})", V1, V2);
	}
}

public static class Tuples {
	public static Tuple2<T1, T2> Tuple<T1, T2>(T1 v1, T2 v2) {
		return new Tuple2<T1, T2>(v1, v2);
	}
}
}
