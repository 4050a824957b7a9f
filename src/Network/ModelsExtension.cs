/*
 * Wraps a Future so that a failed attempt can be replaced by a new one instead of failing the
 * caller. AutoRetryFuture listens to the current attempt. On success it completes with the result.
 * On failure it asks a RecoverFuture delegate for a replacement future, passing the error, the
 * number of retries so far and an AutoRetryFutureInfo describing the call. It keeps chaining until
 * an attempt succeeds or recovery declines. An attempt failing with CancelAutoRetryException ends
 * retrying at once.
 */
using UnityEngine;
using System;
using Elrezo;
using Elrezo.Json;
using Elrezo.Http;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Calls;
using Elrezo.Concurrent.Factory;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Impl;

namespace Belretec.Network{


//
// CancelAutoRetryException
//
// オートリトライを中断する
//
public class CancelAutoRetryException : Exception {
	public CancelAutoRetryException( string message ) : base( message ){
	}
}

//
// AutoRetryFutureInfo
//
// AutoRetryFutureにて発生したエラー時に、どのような通信により発生したか検知するための情報。
//
public struct AutoRetryFutureInfo{
	public HttpMethod method;
	public string path;
	public object bodyObject;
	public bool isSilent;
	
	//
	// コンストラクタ
	//
	public AutoRetryFutureInfo( HttpMethod method, string path, object bodyObject, bool isSilent ){
		this.method = method;
		this.path = path;
		this.bodyObject = bodyObject;
		this.isSilent = isSilent;
	}
}

//
// AutoRetryFuture
//
// 自動リトライする場合に使用するFuture。
//
public class AutoRetryFuture<T> : FutureImpl<T> {
	/// <summary>
	/// Starts at 0 and grows by one per accepted replacement. The first failure passes 0 to
	/// recoverFuture; if that supplies a new future, the next failure passes 1.
	/// </summary>
	private int retryCount;
	private RecoverFuture<T> recoverFuture;
	private AutoRetryFutureInfo info;
	
	//
	// コンストラクタ
	//
	public AutoRetryFuture( Future<T> baseFuture, RecoverFuture<T> recoverFuture, HttpMethod method, string path, object bodyObject, bool isSilent = false, Func<Exception,bool> errorCheck = null ){
		this.recoverFuture = recoverFuture;
		info = new AutoRetryFutureInfo( method, path, bodyObject, isSilent );
		// The first attempt is registered with errorCheck, and each retry is registered with the
		// same errorCheck.
		SetFuture( baseFuture, errorCheck );
	}
	/// <summary>
	/// With no recovery delegate, every failure becomes the final error.
	/// </summary>
	public AutoRetryFuture( Future<T> baseFuture, HttpMethod method, string path, object bodyObject, bool isSilent = false, Func<Exception,bool> errorCheck = null ) : this( baseFuture, null, method, path, bodyObject, isSilent, errorCheck ){
	}

	//
	// SetFuture
	//
	// リトライするFutureをセットする。
	//
	private void SetFuture( Future<T> future, Func<Exception,bool> errorCheck = null ){
		// The Done check drops completions of attempts that finish after this future has already
		// been settled.
		future.OnComplete( (r) => {
			// すでに完了していれば以後の処理は不要。
			if( Done ){
			}else{
				if( r.Success ){
					SetResult( r.Result );
				}else{
					SetRecoverableError( r.Error, errorCheck );
				}
			}
		} );
	}

	//
	// SetRecoverableError
	//
	// リトライ可能なエラーとして設定する。リトライ不可能なエラーであればそのままセットする。
	//
	private void SetRecoverableError( Exception error, Func<Exception,bool> errorCheck = null ){
		var invalidError = error as CancelAutoRetryException;
		// Any one of these ends retrying: a cancel exception, no recovery delegate, or a false
		// result from errorCheck through SafeCall. The error then becomes final unless the future
		// is already done.
		if( invalidError != null || recoverFuture == null || !errorCheck.SafeCall( error, false ) ){
			if( !Done ) SetError( error );
		}else if( recoverFuture != null ){
			var newFuture = recoverFuture( error, retryCount, info );
			// An empty Option from the delegate means recovery declined, so the error just
			// received is kept.
			if( newFuture.IsDefined ){
				++retryCount;
				SetFuture( newFuture.Get(), errorCheck );
			}else{
				if( !Done ) SetError( error );
			}
		}
	}
}

}
