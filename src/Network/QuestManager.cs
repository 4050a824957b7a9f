/*
 * Wraps QuestCall to fetch stage records and to start, cancel and finish stages through the shared
 * BelretecClient. Stage start, cancel and finish use CallSilently, while StageRecords uses Call.
 * StageFinishEnumerator is the finish path that writes the response into the cache; the plain
 * StageFinish only sends it. The two-argument StageStart builds the request body and client time
 * itself.
 */
using System;
using Belretec.Common;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Calls;
using Elrezo.Concurrent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Network
{
	public class QuestManager
	{
		BelretecClient client;
		QuestCall questCall;

		public QuestManager (BelretecClient client)
		{
			this.client = client;
			questCall = new QuestCall (this.client);
		}

		public Future<StageRecordsResponseInfo> StageRecords ()
		{
			var future = questCall.StageRecords ().Call ();
			return future;
		}

		public StageRecordsRequestInfo makeStageRecordsRequestInfo ()
		{
			return questCall.makeStageRecordsRequestInfo ();
		}

		public Future<StageStartResponseInfo> StageStart (long stageId, StageStartRequestSelfInfo stageStartRequestSelfInfo, DateTime clientDate)
		{
			var future = questCall.StageStart (stageId, stageStartRequestSelfInfo, clientDate).CallSilently ();
			return future;
		}

		public Future<StageCancelResponseInfo> StageCancel (long statusId)
		{
			var future = questCall.StageCancel (statusId).CallSilently ();
			return future;
		}

		// ステージの結果を送信
		public Future<StageFinishResponseInfo> StageFinish (long statusId, int result, int kill)
		{
			// Logs this on every call because the returned future never has UpdateCache attached.
			Debug.LogError ("this function will not update cache! use StageFinishEnumerator");
			var future = questCall.StageFinish (statusId, result, kill).CallSilently ();
			return future;
		}
		
		public IEnumerator StageFinishEnumerator (long statusId, int result, int kill, Action<Result<StageFinishResponseInfo>> onComplete)
		{
			// The cache is written before onComplete runs, so the callback sees the updated data;
			// onComplete is called on failure as well.
			return questCall.StageFinish (statusId, result, kill).CallSilently ().CoComplete ((Result<StageFinishResponseInfo> responseResult) => {
				
				// レスポンスキャッシュを書き込む
				if (responseResult.Success) {					
					responseResult.Result.UpdateCache ();
				}
				
				// 完了時の処理をコール
				onComplete.SafeCall (responseResult);
			});
		}

		/**
		 * Requestの構成がStageStartRequestSelfInfoより楽なラッパ
		 */
		public Future<StageStartResponseInfo> StageStart (long stageId, List<CaptainColorSelfInfo> captains)
		{
			// clientDate comes from TimeUtility.GetNowWithoutMillseconds, so the caller supplies
			// no DateTime.
			var stageStartRequest = new StageStartRequestSelfInfo (captains);
			return StageStart (stageId, stageStartRequest, TimeUtility.GetNowWithoutMillseconds ());
		}
	}
}
