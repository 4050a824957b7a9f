/*
 * Serializes single-pointer input from every button. Generators hand raw events to the Action
 * fields built in Start, which queue each event and drain the queue at once; Update drains it
 * again every frame. Each queued event goes to the consume function for its state, and a false
 * result leaves it at the head of the queue, blocking all later events until a later pass. At most
 * one press and one release are accepted per frame, tracked by pointeredGeneratorOnThisFrame,
 * which Update clears last. A press on a different generator in a frame that already had one goes
 * on an ignore list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Belretec.Common.Sounds.CriWare;


namespace Belretec.Common.UI.Input.Single {
	public class SingleTouchCollector : IndependentSingletonMonoBehaviour<SingleTouchCollector>, IAutoCreate {
		/// <summary>
		/// Assigned in Start; generators invoke them to queue an event of the matching state.
		/// </summary>
		public Action<PointerEventData, IPointerEventGenerator> PointerDownByGenerator;
		public Action<PointerEventData, IPointerEventGenerator> DragByGenerator;
		public Action<PointerEventData, IPointerEventGenerator> PointerUpByGenerator;
		public Action<PointerEventData, IPointerEventGenerator> PointerEnterByGenerator;
		public Action<PointerEventData, IPointerEventGenerator> PointerExitByGenerator;
		public Dictionary<PointerEventState, Func<PointerEventData, IPointerEventGenerator, bool>> ConsumePointerEventFuncs;

		Queue<PointerEvent> pointerEventQueue = new Queue<PointerEvent>();
		IPointerEventGenerator pointeredDownGenerator; // 前回タッチされていたもの（リリースされるまで保持）
		/// <summary>
		/// The generator whose press or release was accepted during the current frame; null
		/// otherwise.
		/// </summary>
		IPointerEventGenerator pointeredGeneratorOnThisFrame;
		SingleTouchProccessor processor = new SingleTouchProccessor(); // ロングプッシュ判定など担当
		List<IPointerEventGenerator> ignoringGeneratorList = new List<IPointerEventGenerator>(); // タッチダウン時に既にタッチ中なら、待機リストに追加する。


		#region Initialize
		void Start() {
			this.PointerDownByGenerator = this.DoPointerEventByGenerator( PointerEventState.PointerDown );
			this.DragByGenerator = this.DoPointerEventByGenerator( PointerEventState.Drag );
			this.PointerUpByGenerator = this.DoPointerEventByGenerator( PointerEventState.PointerUp );
			this.PointerEnterByGenerator = this.DoPointerEventByGenerator( PointerEventState.PointerEnter );
			this.PointerExitByGenerator = this.DoPointerEventByGenerator( PointerEventState.PointerExit );

			this.ConsumePointerEventFuncs = new Dictionary<PointerEventState, Func<PointerEventData, IPointerEventGenerator, bool>> {
				{ PointerEventState.PointerDown, this.ConsumePointerDown },
				{ PointerEventState.Drag, this.ConsumeDrag },
				{ PointerEventState.PointerUp, this.ConsumePointerUp },
				{ PointerEventState.PointerEnter, this.ConsumePointerEnter },
				{ PointerEventState.PointerExit, this.ConsumePointerExit },
			};
		}
		#endregion


		#region Update
		/// <summary>
		/// The held generator gets its per-frame processor update before queued events are handled,
		/// and the per-frame marker is cleared last, so events deferred this frame can pass on the
		/// next one.
		/// </summary>
		void Update() {
			if ( this.pointeredDownGenerator != null ) {
				this.processor.Update( this.pointeredDownGenerator );
			}

			this.ProcessPointerEvents();

			this.pointeredGeneratorOnThisFrame = null; // この変数を使う判定はFrameを跨げないので一フレーム一（複数の処理に波及しない）
		}

		private void ProcessPointerEvents() {
			while ( this.pointerEventQueue.Count > 0 ) {
				var pointerEvent = this.pointerEventQueue.Peek();

				if ( this.IsInactivePointerEvent( pointerEvent ) ) {
					this.pointerEventQueue.Dequeue();
					continue;
				}
				var isConsumed = false;
				try {

					isConsumed = this.ConsumePointerEventFuncs[ pointerEvent.State ].SafeCall( pointerEvent.Data, pointerEvent.Generator, false );

				} catch ( Exception e ) {
					Debug.LogError( e.ToString() );
					if ( this.pointerEventQueue.Count > 0 ) {
						this.pointerEventQueue.Dequeue();
					}
					break;
				}

				if ( isConsumed ) {
					if ( this.pointerEventQueue.Count > 0 ) {
						this.pointerEventQueue.Dequeue();
					}
				} else {
					break;
				}
			}
		}

		/// <summary>
		/// True when the generator or the data is null, or the pressed raycast object is missing or
		/// inactive in the hierarchy; such events are discarded.
		/// </summary>
		private bool IsInactivePointerEvent( PointerEvent pointerEvent ) {
			var isInactiveEvent =
				   pointerEvent.Generator == null
				|| pointerEvent.Data == null
				|| pointerEvent.Data.pointerPressRaycast.gameObject == null
				|| !pointerEvent.Data.pointerPressRaycast.gameObject.activeInHierarchy;
			return isInactiveEvent;
		}
		#endregion


		#region Actions
		public Action<PointerEventData, IPointerEventGenerator> DoPointerEventByGenerator( PointerEventState state ) {
			return ( eventData, generator ) => {
				// Only the first touch or the left mouse button is accepted; other
				// fingers are ignored entirely.
				if ( !this.IsFirstPointer( eventData ) ) {
					return;
				}

				this.pointerEventQueue.Enqueue( new PointerEvent( state, eventData, generator ) );
				this.ProcessPointerEvents();
			};
		}

		/// <summary>
		/// Example: button A is pressed and released this frame, then B is pressed in the same
		/// frame. B goes on the ignore list, so its drags and its release are swallowed.
		/// </summary>
		bool ConsumePointerDown( PointerEventData eventData, IPointerEventGenerator generator ) {
			// 押さえられているか？
			if ( this.pointeredGeneratorOnThisFrame != null ) {
				this.LogLowFPS( generator, "pointer down" );

				// 同じものなら次のフレームに持ち越す
				if ( this.pointeredGeneratorOnThisFrame == generator ) {
					return false;
				}
				// 別のものなら無視リストに追加する
				this.ignoringGeneratorList.Add( generator );
				return true;
			}

			// A fresh accepted press forgets earlier ignored generators and hands the press to the
			// processor.
			this.ignoringGeneratorList.Clear();
			this.pointeredDownGenerator = generator;
			this.pointeredGeneratorOnThisFrame = generator;
			this.processor.PointerDown( eventData, generator );

			return true;
		}

		/// <summary>
		/// Drags are forwarded only for the generator currently held; all others are consumed
		/// without effect.
		/// </summary>
		bool ConsumeDrag( PointerEventData eventData, IPointerEventGenerator generator ) {
			if ( this.CheckIgnoringGeneratorList( generator, "drag" ) ) {
				return true;
			}
			if ( this.pointeredDownGenerator != generator ) {
				return true;
			}

			this.processor.Drag( eventData, generator );

			return true;
		}

		/// <summary>
		/// Order of checks: an ignored generator is removed from the list. A second release in the
		/// same frame is deferred if it comes from the same generator and dropped otherwise. A
		/// release from a generator that is not held is dropped.
		/// </summary>
		bool ConsumePointerUp( PointerEventData eventData, IPointerEventGenerator generator ) {
			if ( this.CheckIgnoringGeneratorList( generator, "pointer up" ) ) {
				this.ignoringGeneratorList.Remove( generator );
				return true; // 押されていないのでIgnore処理で問題ない
			}
			if ( this.pointeredGeneratorOnThisFrame != null ) {
				// 既に前にタッチしたのと同じ判定が入ったならignore
				if ( this.pointeredGeneratorOnThisFrame == generator ) {
					this.LogSameFrame( generator, "pointer up" ); // 流石に複数処理は行われない事を確認
					return false;
				} else {
					this.LogLowFPS( generator, "pointer up" ); // このフレーム別の入力がない事を確認する為
					return true;
				}
			}
			if ( this.pointeredDownGenerator != generator ) {
				return true;
			}

			// ここから一回だけ通る様にする
			this.pointeredGeneratorOnThisFrame = generator;

			// After the processor handles the release, the held generator is cleared and any
			// queued events, including ones from other generators, are discarded.
			this.processor.PointerUp( eventData, generator );

			this.pointeredDownGenerator = null;

			// 処理が溜まっているようであれば溜まっている情報を破棄する
			// （このフレームでは不要になる）
			this.pointerEventQueue.Clear();

			return true;
		}

		bool ConsumePointerEnter( PointerEventData eventData, IPointerEventGenerator generator ) {
			// Enter and exit reach the generator before filtering, so every button's own enter and
			// exit handling runs; only the held generator's enter and exit reach the processor.
			generator.PointerEnterByCollector( eventData );

			if ( this.CheckIgnoringGeneratorList( generator, "pointer enter" ) ) {
				return true;
			}
			if ( this.pointeredDownGenerator != generator ) {
				return true;
			}

			this.processor.PointerEnter( eventData, generator );
			return true;
		}

		bool ConsumePointerExit( PointerEventData eventData, IPointerEventGenerator generator ) {
			generator.PointerExitByCollector( eventData );

			if ( this.CheckIgnoringGeneratorList( generator, "pointer exit" ) ) {
				return true;
			}
			if ( this.pointeredDownGenerator != generator ) {
				return true;
			}

			this.processor.PointerExit( eventData, generator );
			return true;
		}
		#endregion


		#region Utility, Extensions
		public static int FirstPointerId {
			get {
				return 0;
			}
		}

		/// <summary>
		/// 最初のポインタ（左クリック・最初のタッチ）のイベントだけを受け付ける。
		/// </summary>
		/// <returns>The pointer.</returns>
		/// <param name="eventData">Event data.</param>
		bool IsFirstPointer( PointerEventData eventData ) {
			return eventData.pointerId == FirstPointerId || eventData.pointerId == PointerInputModule.kMouseLeftId;
		}

		/// <summary>
		/// Also logs a low-FPS warning whenever it finds the generator, since that means events
		/// from several generators overlapped in one frame.
		/// </summary>
		bool CheckIgnoringGeneratorList( IPointerEventGenerator generator, string eventName ) {
			if ( this.ignoringGeneratorList.Contains( generator ) ) {
				this.LogLowFPS( generator, eventName );
				return true;
			}
			return false;
		}

		void LogSameFrame( IPointerEventGenerator generator, string eventName ) {
			Debug.Log( "plural pointer events on same frame - " + eventName + " " + generator.ObjectName );
		}
		void LogLowFPS( IPointerEventGenerator generator, string eventName ) {
			Debug.LogWarning( "#Low FPS#: plural pointer events - " + eventName + " " + generator.ObjectName );
		}
		#endregion
	}

	/// <summary>
	/// Immutable record of one queued event: its state, the Unity event data and the generator that
	/// reported it.
	/// </summary>
	public class PointerEvent {
		public PointerEvent( PointerEventState state, PointerEventData data, IPointerEventGenerator generator ) {
			this.State = state;
			this.Data = data;
			this.Generator = generator;
		}

		public PointerEventState State { get; private set; }
		public PointerEventData Data { get; private set; }
		public IPointerEventGenerator Generator { get; private set; }
	}
}
