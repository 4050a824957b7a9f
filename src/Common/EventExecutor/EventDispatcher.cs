/*
 * Handles queued events in order on Unity's main thread. Other code, such as EventPoller, adds
 * events to the shared EventQueue. RunCR takes one event at a time and waits for the subclass's
 * DispatchEvent coroutine to finish before it takes the next, and it yields one frame whenever the
 * queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Common.EventExecutor
{
	///
	/// 使い方：
	///   EventPoller.csを参照してください。
	/// 
	///   ここで言うDispatch(ディスパッチ)とは、手紙や小包の振り分けを行う事。
	///   
	public abstract class EventDispatcher<TEventType> : MonoBehaviour where TEventType : Belretec.Network.InfoBase
	{
		private SimpleSynchronizedQueue<TEventType> eventQueue = new SimpleSynchronizedQueue<TEventType>();
		private bool running = true;
		
		/// 開始用パブリックメソッド
        public void Run() {
			running = true;
			StartCoroutine(RunCR());
		}
		
		/// 終了用パブリックメソッド
        public void Stop() {
			// The loop notices this only at its next check, after any dispatch in progress has
			// finished.
			running = false;
		}
		
		///
		/// イベントパッチ　INTERFACE
		/// 
		/// Queueからイベントを随時取り出して、実行する関数。
		/// 派生系のクラス毎にイベントを定義したので、イベント一つごとに実行関数を設定する。
		/// return StartCoroutine(eventを選別する関数名称(…, ...)); を入れる事を推奨
		///
		protected abstract IEnumerator DispatchEvent(TEventType e);
		
		///
		/// イベントが溜まってきているかを__常時監視__するデーモン
		///（以下、working daemonと呼ぶ）
		/// 
		public IEnumerator RunCR()
		{
			while (running)
			{
				// イベントが溜まってきているかを監視し...
				if (!eventQueue.IsEmpty()) {
					// 溜まってきていれば、Dispatch(振り分け)処理を行う。
					yield return StartCoroutine(DispatchEvent(eventQueue.Dequeue()));
				} else {
					// なければ、次のフレームに併走する。
					yield return null;
				}
			}
		}
		
		public SimpleSynchronizedQueue<TEventType> EventQueue { get { return eventQueue; } }
	}
}
