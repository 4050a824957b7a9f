using System;
using System.Collections;

using Elrezo;
using Elrezo.Concurrent;

namespace SWorker {

/// <summary>
/// Members take the implicit values 0, 1 and 2. Success is 0, so a default or unassigned
/// SocialWorkerResult reads as Success. Reordering these members changes the number each one
/// stores.
/// </summary>
public enum SocialWorkerResult
{
	Success,
	NotAvailable,
	Error
}

}// namespace SWorker

namespace System {


/// <summary>
/// A tuple interface
/// </summary>
internal interface ITuple {
    /// <summary>
    /// Returns a string representation of this tuple by appending successive toString() calls
    /// to the StringBuilder object supplied as input.
    /// Please refer to Tuple<..>.toString() for format.
    /// </summary>
    string ToString(System.Text.StringBuilder sb);

    /// <summary>
    /// This is an overload taking a caller-supplied comparer, so it doesn't replace
    /// Object.GetHashCode(). Implementers provide both.
    /// </summary>
    int GetHashCode(System.Collections.IEqualityComparer comparer);

    int Size {
        get;
    }
}


}// namespace System

namespace Elrezo {
/// <summary>
/// This delegate takes no arguments and only produces a value.
/// </summary>
public delegate V Func0<V>();	//delegate V Func(void)
/// <summary>
/// This delegate is shared by Map, FlatMap, CoFlatMap and Recover. Recover uses it with From bound
/// to System.Exception and To bound to T.
/// </summary>
public delegate To MapFunc<From, To>(From v);	//delegate To MapFunc(From v)

} // namespace Elrezo

namespace Elrezo.Concurrent {
/// <summary>
/// 値の抽出を非同期で行う Future です。値に対するアクセス手段を提供します。
/// </summary>
public interface Future
		:Result
{
	/// <summary>
	/// Future&lt;T&gt; redeclares Done, Get and Wait with new. An implementation of Future&lt;T&gt;
	/// must supply the untyped and the typed members separately, and a caller holding a plain
	/// Future reference gets the untyped ones.
	/// </summary>
	bool Done{get;}

	/// <summary>
	/// 抽出された値を取得します(ブロッキング)
	/// </summary>
	object Get();

	/// <summary>
	/// 抽出された値を取得します(ブロッキング)
	/// </summary>
	/// <param name="timeoutSec">取得に許す最大秒数</param>
	object Get(float timeoutSec);

	/// <summary>
	/// 値の取得が可能になるまで待機します
	/// </summary>
	Future Wait();

	/// <summary>
	/// 値の取得が可能になるまで待機します
	/// </summary>
	Future Wait(float timeoutSec);

	/// <summary>
	/// この Future の完了時に実行されるコールバックを登録します。
	/// 値の抽出に成功しているかどうかは Result に内包されています。
	/// </summary>
	void OnComplete(Action<Result> callback);

	/// <summary>
	/// この Future の値の抽出が成功した場合に実行されるコールバックを登録します。
	/// 値の型が未知のため、引数は object 型で渡されます。
	/// </summary>
	void OnSuccess(Action<object> callback);

	/// <summary>
	/// この Future の値の抽出が失敗した場合に実行されるコールバックを登録します。
	/// </summary>
	void OnError(Action<System.Exception> callback);

	/// <summary>
	/// 値の抽出が実施された場合に実施される非同期コルーチンを生成します。
	/// 抽出が未実施の場合は呼び出しの不実施、抽出が実施されたがすでにスレッドの時間切れの場合は、
	/// すぐにコールバックが実施されます。
	/// </summary>
	IEnumerator CoComplete(Action<Result> callback);

	/// <summary>
	/// 値の抽出が実施された場合に実施される非同期コルーチンを生成します。
	/// 抽出が未実施の場合は呼び出しの不実施、抽出が実施されたがすでにスレッドの時間切れの場合は、
	/// すぐにコールバックが実施されます。
	/// </summary>
	/// <param name="timeoutSec">未完了の延長待機時間</param>
	IEnumerator CoComplete(float timeoutSec,Action<Result> callback);
}

/// <summary>
/// 値の抽出や値のセットを非同期で行う Future の IF です
/// </summary>
public interface FutureCall<T>
		:Future, Result, Future<T>, Result<T>
{
	/// <summary>
	/// 値の抽出に成功した場合の値をセットして終了します
	/// </summary>
	void SetResult(T v);

	/// <summary>
	/// 値の抽出時のエラーが発生した場合のエラーをセットして終了します。
	/// </summary>
	void SetError(System.Exception e);
}

/// <summary>
/// 値の抽出を非同期で行う Future です。値に対するアクセス手段を提供します。
/// </summary>
public interface Future<T>
		:Future, Result, Result<T>
{
	/// <summary>
	/// この Future の Result が確定しているかどうかを判定します
	/// </summary>
	new bool Done{get;}

	/// <summary>
	/// T を取得します(ブロッキング)
	/// </summary>
	new T Get();

	/// <summary>
	/// T を取得します(ブロッキング)
	/// </summary>
	/// <param name="timeoutSec">秒指定</param>
	new T Get(float timeoutSec);

	/// <summary>
	/// 値の取得が可能になるまで待機します
	/// </summary>
	new Future<T> Wait();

	/// <summary>
	/// 値の取得が可能になるまで待機します
	/// </summary>
	new Future<T> Wait(float timeoutSec);

	/// <summary>
	/// この Future の完了時に実行されるコールバックを登録します。
	/// 値の抽出に成功しているかどうかは Result に内包されています。
	/// </summary>
	void OnComplete(System.Action<Result<T>> callback);

	/// <summary>
	/// この Future の値の取得に成功した場合に実行されるコールバックを登録します。
	/// </summary>
	void OnSuccess(System.Action<T> callback);

	/// <summary>
	/// この Future の値の取得に失敗した場合に実行されるコールバックを登録します。
	/// </summary>
	void OnError(System.Action<System.Exception> callback);

	/// <summary>
	/// Map メソッドは、この Future の Result が確定した時点で
	/// 別の値に変換し、その値を検査する手続きを持ちます。
	/// 値の変換には、変換元の引数Tと変換先To型のデリゲートである MapFunc&lt;T,To&gt;型のデリゲートで行います。
	/// 変換元の Future に Error があれば、変換先の Future にも Error は引き継がれ、mapFunc は実施されません。
	/// 
	/// もし、mapFunc 実行時に独自の Error を投げた場合は、それを変換後の Future に紐づけ、メソッドはその Future を戻します。
	/// 
	/// 各メソッドそのものはスレッドをブロックせず、直後に Future を戻します。
	/// </summary>
	/// <returns>
	/// 新たな T 値型を To に変換する Future
	/// </returns>
	/// <param name="mapFunc">T を To に変換する関数デリゲート。呼出時に引数T型に代入された 値を参照し、戻り値としてTo型値を戻す手続きを与える。</param>
	/// <typeparam name="To">変換先の型</typeparam>
	Future<To> Map<To>(MapFunc<T, To> mapFunc);

	/// <summary>
	/// FlatMap は、この Future の Result が確定した時点で この Future の値を使用して、
	/// 変換したい値を持つ新しい Future を生成する手続きを与えます。
	/// 変換元の Future に Error があれば、変換先の Future にも Error は引き継がれ、mapFunc は実施されません。
	/// もし、mapFunc 実行時に独自の Error を投げた場合は、それを変換後の Future に紐づけ、メソッドはその Future を戻します。
	/// 各メソッドそのものはスレッドをブロックせず、直後に Future を戻します。
	/// </summary>
	/// <returns>
	/// 変換先の型Toの値を持った Future を生成する非同期コルーチンを戻します
	/// </returns>
	/// <param name="flatMapFunc">Future の Result が確定した時点で実施する手続きの代入先であるデリゲートの型を与えます。呼出時に変換元Tの値のsetで実施されます。T を Future に変換する関数デリゲート。呼出時に引数T型に代入された 値を参照し、戻り値としてTo型値の変換手続きを持つ Future を戻す手続きを与える。</param>
	/// <typeparam name="To">変換先の型</typeparam>
	RestrictedFuture<To> CoFlatMap<To>(MapFunc<T, Future<To>> flatMapFunc);

	/// <summary>
	/// 指定したデリゲートの設定された Future でラップします。
	/// ブロッキングはされない設計です。
	/// </summary>
	/// <returns>To型の値を持つ Future を直後に戻します</returns>
	/// <param name="flatMapFunc">呼出時に有効な手続きを格納時に与えます</param>
	/// <typeparam name="To">変換先の型</typeparam>
	Future<To> FlatMap<To>(MapFunc<T, Future<To>> flatMapFunc);

	/// <summary>
	/// この Future が error を持つ場合に、それを引数として与えてメソッドを実施し、
	/// 代替の値を生成するデリゲートを Future でラップして戻します
	/// とりあえず途中では実施されず直後に戻る
	/// </summary>
	Future<T> Recover(MapFunc<System.Exception, T> recoverFunc);

	/// <summary>
	/// 異なる T の型 を持つ Future を、2つ含んだのタプル型の Future を生成します。
	/// </summary>
	/// <param name="future">カップルさせる値の型を持つ Future を与える。</param>
	/// <typeparam name="T2">2組目の型データ</typeparam>
	Future<Tuple2<T, T2>> Join<T2>(Future<T2> future);

	/// <summary>
	/// The argument and the returned future carry the same T as this one. Futures of another value
	/// type are combined through Join instead, which yields a Tuple2.
	/// </summary>
	Future<T> Select(Future<T> future);


	/// <summary>
	/// 新たな T 値を生成する非同期コルーチンを与える。
	/// 値の抽出が実施された場合に、実施される非同期コルーチンを生成します。
	/// 抽出が未実施の場合は呼出の不実施、抽出が実施されたがすでにスレッドの時間切れの場合は、
	/// すぐにコールバックが実施されます。
	/// </summary>
	/// <returns>Wait か Boolean が擬装された脱出の値を与えます</returns>
	/// <param name="callback">非同期処理の中に与える Future&lt;T&gt; 実施要求のコールバックを与えます。</param>
	IEnumerator CoComplete(System.Action<Result<T>> callback);

	/// <summary>
	/// 値の抽出が実施された場合に実施される非同期コルーチンを生成します。
	/// 抽出が未実施の場合は呼出の不実施、抽出が実施されたがすでにスレッドの時間切れの場合は、
	/// すぐにコールバックが実施されます。
	/// </summary>
	/// <param name="timeoutSec">未完了の時の延長待機時間</param>
	/// <param name="callback">非同期処理の中に与える Future&lt;T&gt; 実施要求のコールバックを与えます。</param>
	/// <returns>Wait か Boolean が擬装された脱出の値を与えます</returns>
	IEnumerator CoComplete(float timeoutSec,System.Action<Result<T>> callback);
}


/// <summary>
/// 値の抽出を非同期で行う Future です。値に対するアクセス手段を提供します。
/// </summary>
public interface RestrictedFuture<T>
{
	/// <summary>
	/// 新たな T 値を生成する非同期コルーチンを与える。
	/// 値の抽出が実施された場合に、実施される非同期コルーチンを生成します。
	/// 抽出が未実施の場合は呼出の不実施、抽出が実施されたがすでにスレッドの時間切れの場合は、
	/// すぐにコールバックが実施されます。
	/// </summary>
	/// <returns>Wait か Boolean が擬装された脱出の値を与えます</returns>
	/// <param name="callback">非同期処理の中に与える Future&lt;T&gt; 実施要求のコールバックを与えます。</param>
	IEnumerator CoComplete(Action<Result<T>> callback);
}

/// <summary>
/// Future の結果の値を扱います。Error が発生した場合は、Error に値が入り、Result の値は未定義になります。
/// </summary>
public interface Result
{

	/// <summary>
	/// 非同期コルーチンの結果で得られたデータを返します
	/// </summary>
	/// <value>The result.</value>
	object Result
	{
		// Result<T> hides this with a T-typed Result of the same name. The two differ only in
		// return type, so a class implementing both must implement at least one of them
		// explicitly.
		get;
	}

	/// <summary>
	/// 非同期処理の結果で発生した例外を返します Futureの場合は代入元であるFutureの例外を返します。
	/// </summary>
	/// <value>The error.</value>
	System.Exception Error{ get; }

	/// <summary>
	/// 成功したかどうかを検査します
	/// </summary>
	/// <value>成功すれば true</value>
	bool Success { get; }


	/// <summary>
	/// 失敗したかどうかを検査します
	/// </summary>
	/// <value>失敗すれば true</value>
	bool HasError{ get; }     
}

/// <summary>
/// Future の結果の値を扱います。Error が発生した場合は、Error に値が入り、Result の値は未定義になります。
/// </summary>
public interface Result<T>
	:Result
{
	/// <summary>
	/// 結果の値を返します。
	/// </summary>
	/// <value>値があった場合の値。エラーが発生した場合、デフォルト値である未定義になります。</value>
	new T Result
	{
		get;
	}
}
} // namespace Elrezo.Concurrent


namespace Elrezo.Concurrent.Factory {
/// <summary>
/// This has the same shape as Elrezo.Func0&lt;V&gt;, but the two delegate types don't convert to
/// each other. Passing one where the other is expected needs a wrapping lambda or method group.
/// </summary>
public delegate T Function0<T>();

}; // namespace Elrezo.Concurrent.Factory
