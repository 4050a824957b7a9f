/*
 * Wraps a Queue<T> so that every operation runs under a lock on the wrapper instance.
 */
using System.Collections.Generic;

namespace Belretec.Common.EventExecutor
{
	///
	/// 説明:
	///   Queueクラスは別スレッドからの呼びだしでの実行時にコレクション初期化の整合性が取れない
	///   ので、SimpleSyncronicedQueueでは簡易的に同期コレクションを提供します。
	///   
	/// 使い方：
	///   ・別スレッドから呼ぶ時
	///   　Enqueue -> 値渡し
	///   　Dequeue -> 値取得
	///   ・メインスレッドから呼ぶ時
	///   　Peek -> 次に呼び出される引数を取得、ただし取り除かない
	/// 
	public class SimpleSynchronizedQueue<T>
	{
		private Queue<T> queue;
		
		public SimpleSynchronizedQueue()
		{
			queue = new Queue<T>();
		}
		
		public void Enqueue(T t)
		{
			lock (this) {
				queue.Enqueue(t);
			}
		}
		
		public T Dequeue()
		{
			lock (this) {
				// Queue<T>.Dequeue throws when the queue is empty. IsEmpty and Dequeue take
				// separate locks, so checking IsEmpty first guarantees a value only while there is
				// a single consumer.
				return queue.Dequeue();
			}
		}
		
		public T Peek()
		{
			lock (this) {
				return queue.Peek();
			}
		}
		
		public bool IsEmpty()
		{
			lock (this) {
				return queue.Count == 0;
			}
		}
	}
}
