/*
 * Represents a value of one of two kinds, held by a Left or a Right subclass. Callers branch on
 * the kind through IsRight and IsLeft, through the Option-returning LeftOp and RightOp, or through
 * Fold, which calls just one of its two functions. MapLeft and MapRight transform only the
 * matching side and rebuild the other side unchanged under its new type argument, and Swap moves
 * the value to the opposite side. Reading LeftValue on a Right, or RightValue on a Left, throws
 * NoneToGetException.
 */
namespace Elrezo {

public abstract class Either<LeftType,RightType> {
	public abstract bool IsRight { get; }

	public bool IsLeft { get{ return !IsRight; } }

	public abstract LeftType LeftValue { get; }

	public abstract RightType RightValue { get; }

	public abstract Option<LeftType> LeftOp { get; }

	public abstract  Option<RightType> RightOp { get; }

	/// <summary>
	/// RT cannot be inferred from the argument, so both type arguments must be written out, as in
	/// Either&lt;int,string&gt;.Left&lt;int,string&gt;(1).
	/// </summary>
	public static Either<LT,RT> Left<LT,RT>(LT v) {
		return new Left<LT, RT> (v);
	}

	public static Either<LT,RT> Right<LT,RT>(RT v) {
		return new Right<LT, RT> (v);
	}

	public abstract T Fold<T> (MapFunc<LeftType,T> leftFunc, MapFunc<RightType,T> rightFunc);

	public abstract Either<LeftType,R1> MapRight<R1> (MapFunc<RightType,R1> func);

	public abstract Either<L1,RightType> MapLeft<L1> (MapFunc<LeftType,L1> func);

	public abstract Either<RightType,LeftType> Swap ();


}

public class Left<LeftType,RightType> : Either<LeftType,RightType> {
	private LeftType value;
	public Left(LeftType v) {
		this.value = v;
	}

	public override bool IsRight {
		get { return false; }
	}


	public override LeftType LeftValue {
		get { return this.value; }
	}

	public override RightType RightValue {
		get { throw new NoneToGetException (); }
	}

	public override Option<LeftType> LeftOp {
		get { return Option<LeftType>.Some (this.value); }
	}

	public override Option<RightType> RightOp {
		get { return Option<RightType>.None (); }
	}

	public override T Fold<T>(MapFunc<LeftType, T> leftFunc, MapFunc<RightType, T> rightFunc) {
		return leftFunc (value);
	}

	public override Either<L1, RightType> MapLeft<L1>(MapFunc<LeftType,L1> func) {
        return new Left<L1, RightType>(func(value));
    }

    /// <summary>
    /// A Left has no right value to map, so func is never called; only the right type argument
    /// changes.
    /// </summary>
    public override Either<LeftType, R1> MapRight<R1>(MapFunc<RightType,R1> func) {
        return new Left<LeftType,R1>(value);
    }

    public override Either<RightType,LeftType> Swap() {
        return new Right<RightType,LeftType>(value);
    }

    /// <summary>
    /// Equal only to a Left with the same type arguments and an equal value, where null matches
    /// null; a Right holding the same value is never equal.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj is Left<LeftType,RightType>) {
            Left<LeftType,RightType> other = obj as Left<LeftType,RightType>;
            return value == null ? other.value == null : value.Equals(other.value);
        } else {
            return false;
        }
    }

    public override int GetHashCode() {
        // The offsets 2 and 3 keep a Left and a Right that hold the same value from hashing alike;
        // a value hash of 10 gives 12 here and 13 in Right.
        return value == null ? 2: value.GetHashCode() + 2;
    }

    public override string ToString() {
        return string.Format("Left({0})",value);
    }
}

public class Right<LeftType,RightType> : Either<LeftType,RightType> {
	private RightType value;
	public Right(RightType v) {
		this.value = v;
	}

	public override bool IsRight {
		get { return true; }
	}


	public override LeftType LeftValue {
		get { throw new NoneToGetException (); }
	}

	public override RightType RightValue {
		get { return this.value; }
	}

	public override Option<LeftType> LeftOp {
		get { return Option<LeftType>.None (); }
	}

	public override Option<RightType> RightOp {
		get { return Option<RightType>.Some (this.value); }
	}

	public override T Fold<T>(MapFunc<LeftType, T> leftFunc, MapFunc<RightType, T> rightFunc) {
		return rightFunc (value);
	}

	/// <summary>
	/// A Right has no left value, so func is never called; only the left type argument changes.
	/// </summary>
	public override Either<L1, RightType> MapLeft<L1>(MapFunc<LeftType,L1> func) {
        return new Right<L1, RightType>(value);
    }

    public override Either<LeftType, R1> MapRight<R1>(MapFunc<RightType,R1> func) {
        return new Right<LeftType,R1>(func(value));
    }

    public override Either<RightType,LeftType> Swap() {
        return new Left<RightType,LeftType>(value);
    }

    /// <summary>
    /// Follows the same rule as Left.Equals, but only for a Right with the same type arguments.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj is Right<LeftType,RightType>) {
            Right<LeftType,RightType> other = obj as Right<LeftType,RightType>;
            return value == null ? other.value == null : value.Equals(other.value);
        } else {
            return false;
        }
    }

    public override int GetHashCode() {
        return value == null ? 3: value.GetHashCode() + 3;
    }

    public override string ToString() {
        return string.Format("Right({0})",value);
    }
}
}
