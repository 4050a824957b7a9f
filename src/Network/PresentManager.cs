/*
 * Wraps PresentCall to list, receive and redeem presents through the shared BelretecClient,
 * returning Futures. The box state and list requests go out with CallSilently, while Receive and
 * SerialCode use Call. ReceiveEnumerator is the path that writes the receive response into the
 * cache before handing the result on.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Calls;
using Elrezo.Concurrent;

namespace Belretec.Network
{
	public class PresentManager
	{
		BelretecClient client;
		PresentCall presentCall;

		public PresentManager (BelretecClient client)
		{
			this.client = client;
			presentCall = new PresentCall (this.client);
		}

		// プレゼントボックスの出し入れ除去
		public Future<UpdateBoxStateResponseInfo> UpdateBoxState ()
		{
			var future = presentCall.UpdateBoxState ().CallSilently ();
			return future;
		}

		//開封済みプレゼント一覧
		public Future<OpenBoxListResponseInfo> OpenBoxList (int start = 0, int count = 10)
		{
			// start and count are passed through unchanged; with the defaults the request carries
			// start 0 and count 10.
			var future = presentCall.OpenBoxList (start, count).CallSilently ();
			return future;
		}

		public OpenBoxListRequestInfo makeOpenBoxListRequestInfo (int start = 0, int count = 10)
		{
			return presentCall.makeOpenBoxListRequestInfo (start, count);
		}

		// 未開封プレゼント一覧
		public Future<UnopenBoxListResponseInfo> UnopenBoxList (int start = 0, int count = 10)
		{
			var future = presentCall.UnopenBoxList (start, count).CallSilently ();
			return future;
		}

		public UnopenBoxListRequestInfo makeUnopenBoxListRequestInfo (int start = 0, int count = 10)
		{
			return presentCall.makeUnopenBoxListRequestInfo (start, count);
		}

		// プレゼント受け取り
		public Future<ReceiveResponseInfo> Receive (List<long> presentBoxIds)
		{
			var future = presentCall.Receive (presentBoxIds).Call ();
			return future;
		}

		public Future<SerialCodeResponseInfo> SerialCode (string serialCode)
		{
			var future = presentCall.SerialCode (serialCode).Call ();
			return future;
		}

		/// <summary>
		/// Turns Receive into a coroutine enumerator. On success the response's cache data is
		/// written first. onComplete then gets the result through SafeCall in both the success and
		/// failure cases, so callers learn of failures too.
		/// </summary>
		public IEnumerator ReceiveEnumerator (List<long> presentBoxIds, Action<Result<ReceiveResponseInfo>> onComplete)
		{
			return Receive (presentBoxIds).CoComplete ((Result<ReceiveResponseInfo> res) => {
				if (res.Success) {					
					//プレゼント受取のResponseに含まれるキャッシュデータを書き込み
					res.Result.UpdateCache ();
				}
				onComplete.SafeCall (res);
			});
		}
	}
}
