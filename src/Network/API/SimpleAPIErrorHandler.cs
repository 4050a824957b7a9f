/*
 * Implements IAPIErrorHandler with a fixed policy: every handler that returns an optional retry
 * future returns None, so no failed call is retried. IsSkipResourceCheck reports true, OnAPIError
 * only runs its callback, and OnAssetDownloadError does nothing. Retry resends a request and
 * resolves a new future with that request's response.
 */
using UnityEngine;
using System;
using Belretec;
using Belretec.Network.API;
using Elrezo;
using Elrezo.Http;
using Elrezo.Json;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;

namespace Belretec.Network.API{
	//
	// SimpleAPIErrorHandler
	//
	// エラーハンドリングの方針を簡易的に記述したエラーハンドラ。
	// 主にテストプレイ時において利用する。
	//
	public class SimpleAPIErrorHandler : IAPIErrorHandler{

		//
		// Retry
		//
		// 通信をリトライする。
		//
		private Option<Future<Response>> Retry( Request request ){
			
			// The future is created before sending so it can be returned at once and filled in
			// later by the request's completion handler.
			var ret = FutureFactory.NewFuture<Response>();
			// OnFinish is assigned before Send so the resend's completion reaches ret; any handler
			// previously set on the request is replaced.
			request.OnFinish = (r) => {
				ret.SetResult( r.response );
			};
			request.Send();
			return Option<Future<Response>>.Some( ret );
		}
		
		//
		// DontRetry
		//
		// 通信をリトライしない。
		//
		private Option<Future<Response>> DontRetry(){
			return Option<Future<Response>>.None();
		}
		
		
		//
		// IAPIErrorHandlerの実装
		//
		public void OnAPIError( ErrorCode errorCode, System.Action callback = null ){
			// The error code is not examined; the only effect is invoking callback through
			// SafeCall.
			callback.SafeCall();
		}
		public Option<Future<Response>> OnAPIProcessError( Response res ){
			return DontRetry();
		}
		public Option<Future<Response>> OnTimeOutError( HttpClient client, Jsonizer jsonizer, HttpMethod method, string path, object bodyObject, Action<Future> callback ){
			return DontRetry();
		}
		public Option<Future<Response>> OnNewerClientAvailable( Response res ){
			return DontRetry();
		}
		public Option<Future<Response>> OnNewerResourceAvailable( Response res ){
			return DontRetry();
		}
		public bool IsSkipResourceCheck(){
			// Reports that the resource check is to be skipped while this handler is in use.
			return true;
		}
		public Option<Future<Response>> OnMaintenanceMode( Response res, string url, string message ){
			return DontRetry();
		}
		public Option<Future<Response>> OnNetworkError( Response res ){
			return DontRetry();
		}
		public Option<Future<Response>> OnServerError( Response res ){
			return DontRetry();
		}
		public Option<Future<Response>> OnBadRequest( Response res, int resultCode, string message ){
			return DontRetry();
		}
        public Option<Future<Response>> OnBanned( Response res ) {
            return DontRetry();
        }
		public Option<Future<Response>> OnNetworkingFailure( HttpClient client, Jsonizer jsonizer, HttpMethod method, string path, object bodyObject, Action<Future> callback ){
			return DontRetry();
		}
		/// <summary>
		/// Asset download errors have no effect under this handler.
		/// </summary>
		public void OnAssetDownloadError(){
            
        }
	}
}
