using System;
using Elrezo;
using Elrezo.Concurrent;

namespace Belretec.Network{

//
// RecoverFuture
//
// AutoRetryFutureにてエラーが発生したときに呼ばれる。Noneならリトライせず、Someならそのfutureの結果を待つ。
//
public delegate Option<Future<T>> RecoverFuture<T>( Exception error, int retryCount, AutoRetryFutureInfo info );

}
