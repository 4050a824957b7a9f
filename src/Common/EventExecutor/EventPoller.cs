/*
 * Fetches batches of events again and again through the subclass's PollEvent and pushes each event
 * into the assigned dispatcher's queue for EventDispatcher.RunCR to handle. Each round waits for
 * the previous future to complete before it polls again, so at most one request is pending at a
 * time. A failed round logs an error and calls the OnAPIError hook, and then the loop starts the
 * next poll straight away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Elrezo.Concurrent;

namespace Belretec.Common.EventExecutor
{
	///
	/// 
	/// （TEventDispatcher型のイベントルーターのQueueに、通信して取ってきたイベントを送るデーモン）
	/// 
	///	使い方：
	///		1、Inspectorで、EventPollerクラスを継承したクラスに、EventDispatcherクラスを継承したクラスのゲームオブジェクトを幾つか渡す。
	///		2、(1)の手順でConcretVollerとConcreteDispatcherができるので、それぞれRun関数を起動する。
	/// 
	/// 実装方法：
	/// 	TEventPoller：
	/// 		 IEnumaretoerでparamを受け取って、eventTypeを出力できるようにする。
	/// 	TEventDispatcher：
	/// 		 IEnumtareterでeventParamを受け取る。
	/// 
	///   ここで言うPoll(ポール)とは、郵便や配送会社に行って荷物などを取る事。
	///   
	public abstract class EventPoller<TDispatcher, TEventType> : MonoBehaviour where TDispatcher: EventDispatcher<TEventType> where TEventType : Belretec.Network.InfoBase
	{
		/// <summary>
		/// Must be assigned before Run, because it is dereferenced for every event received.
		/// </summary>
		public TDispatcher dispatcher;
		private bool running = true;
		
        /// 開始用パブリックメソッド
		public void Run() {
			running = true;
			StartCoroutine(RunCR());
		}
		
		/// 終了用パブリックメソッド
        public void Stop() {
			running = false;
		}
		
		///
		/// ネットワーク通信を行う関数
		/// 実装方法:
		///		関数の返り値(isSuccess)が...
		///		isSuccess == false: 通信の際、何かしらで失敗した時。404エラー等。
		/// 		isSuccess == true : 正常時。内部のResultは、Queueに入れたいEvent Infoを入れる。
		/// の2パターンを返せるよう、実装する。
		/// 
		protected abstract Future<List<TEventType>> PollEvent();
		
		///
		/// イベントを常時取得しにいくために、常時実行が必要なデーモン
		/// 
		///（以下、pooling daemonと呼ぶ）

		public IEnumerator RunCR() 
		{
            while (running)
			{
				var future = PollEvent();
				yield return StartCoroutine(future.CoComplete((result) =>
				{
					// Stop can be called while a request is pending, so a result that arrives
					// after it is dropped.
					if (running) {
						if (result.Success) {
							// 呼んでくる。
							foreach(var eventInfo in result.Result) 
							{
								dispatcher.EventQueue.Enqueue(eventInfo);
							}
						} else {
							Debug.LogError("Cannot get event!");
							OnAPIError(result);
						}
					}
				}));
			}
		}
		
		///
		/// 通信が何かしらの理由で失敗した時に、実行されます。
		///
		protected virtual void OnAPIError(Result<List<TEventType>> result)
		{
		}
	}
}
