/*
 * A uGUI Button that does not act on pointer events itself but hands them to the scene's
 * SingleTouchCollector, which later calls back through the IPointerEventGenerator methods. Each
 * callback first lets Button/Selectable run its own handling where it has one. Then, only while
 * interactable, it fires the matching public UnityEvent and afterwards the protected virtual hook,
 * so Inspector listeners run before subclass code. A click instead plays the enabled or the
 * disabled sound list, then runs either Button's click handling or OnPointerClickWhenDisabled.
 * Subclasses change the behaviour by overriding the hooks, the default enabled state, the sound
 * lists and the timing properties reported to the collector.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.Sounds.CriWare;


namespace Belretec.Common.UI.Input {
	public class ButtonEventTrigger
	: Button
	, IDragHandler
	, IPointerEventGenerator {
		/// <summary>
		/// Concrete serializable event type, so the fields below can be edited as listener lists in
		/// the Inspector.
		/// </summary>
		[System.Serializable]
		public class UnityPointerEvents : UnityEvent<PointerEventData> { }

		public UnityPointerEvents onPointerDown = new UnityPointerEvents();
		public UnityPointerEvents onBeginDrag = new UnityPointerEvents();
		public UnityPointerEvents onDrag = new UnityPointerEvents();
		public UnityPointerEvents onEndDrag = new UnityPointerEvents();
		public UnityPointerEvents onPointerUp = new UnityPointerEvents();
		public UnityPointerEvents onPointerEnter = new UnityPointerEvents();
		public UnityPointerEvents onPointerExit = new UnityPointerEvents();
		/// <summary>
		/// True once SetEnabledState or SetDisabledState has run; Start then leaves interactable
		/// alone instead of applying DefaultEnabledState.
		/// </summary>
		protected bool isStateSet = false;


		#region IPointerEventGenerator
		/// <summary>
		/// Base handling runs before the interactable check, so Selectable's own pressed-state
		/// handling still receives the event; the public event and the PointerDown hook fire only
		/// when interactable.
		/// </summary>
		void IPointerEventGenerator.PointerDownByCollector( PointerEventData eventData ) {
			base.OnPointerDown( eventData );
			if ( base.interactable ) {
				onPointerDown.Invoke( eventData );
				this.PointerDown( eventData );
			}
		}

		void IPointerEventGenerator.BeginDragByCollector( PointerEventData eventData ) {
			if ( base.interactable ) {
				onBeginDrag.Invoke( eventData );
				this.BeginDrag( eventData );
			}
		}

		void IPointerEventGenerator.DragByCollector( PointerEventData eventData ) {
			if ( base.interactable ) {
				onDrag.Invoke( eventData );
				this.Drag( eventData );
			}
		}

		void IPointerEventGenerator.EndDragByCollector( PointerEventData eventData ) {
			if ( base.interactable ) {
				onEndDrag.Invoke( eventData );
				this.EndDrag( eventData );
			}
		}

		void IPointerEventGenerator.PointerUpByCollector( PointerEventData eventData ) {
			base.OnPointerUp( eventData );
			if ( base.interactable ) {
				onPointerUp.Invoke( eventData );
				this.PointerUp( eventData );
			}
		}

		void IPointerEventGenerator.PointerEnterByCollector( PointerEventData eventData ) {
			base.OnPointerEnter( eventData );
			if ( base.interactable ) {
				onPointerEnter.Invoke( eventData );
				this.PointerEnter( eventData );
			}
		}

		void IPointerEventGenerator.PointerExitByCollector( PointerEventData eventData ) {
			base.OnPointerExit( eventData );
			if ( base.interactable ) {
				onPointerExit.Invoke( eventData );
				this.PointerExit( eventData );
			}
		}

		/// <summary>
		/// When enabled, plays every sound in EnabledButtonSEPaths and then Button's click
		/// handling, which raises onClick. When disabled, plays DisabledButtonSEPaths, which is
		/// empty by default, then runs the disabled hook; onClick is not raised.
		/// </summary>
		void IPointerEventGenerator.PointerClickByCollector( PointerEventData eventData ) {
			if ( base.interactable ) {
				foreach ( var sound in this.EnabledButtonSEPaths ) {
					this.PlayButtonSE( sound );
				}
				base.OnPointerClick( eventData );
			} else {
				foreach ( var sound in this.DisabledButtonSEPaths ) {
					this.PlayButtonSE( sound );
				}
				this.OnPointerClickWhenDisabled( eventData );
			}
		}

		/// <summary>
		/// Double-click and long press do nothing here; CanDoubleClick and CanLongPress both report
		/// false by default.
		/// </summary>
		void IPointerEventGenerator.PointerDoubleClickByCollector( PointerEventData eventData ) {
		}

		void IPointerEventGenerator.LongPressByCollector() {
		}

		/// <summary>
		/// Settings read through the interface; all but DoubleClickThresholdSeconds are virtual so
		/// subclasses can change them.
		/// </summary>
		public virtual ClickRegulation ClickRegulation {
			get {
				return ClickRegulation.EnterExit;
			}
		}

		public virtual bool CanLongPress {
			get {
				return false;
			}
		}

		public virtual bool CanDoubleClick {
			get {
				return false;
			}
		}

		public virtual float NotDragAllowance {
			get {
				return 10f;
			}
		}

		public virtual float LongPressThresholdSeconds {
			get {
				return 0.3f;
			}
		}

		public float DoubleClickThresholdSeconds {
			get {
				return 0.5f;
			}
		}

		public virtual string ObjectName {
			get {
				return this.gameObject.name;
			}
		}
		#endregion


		#region Button override, IBeginDrag, IDrag, IEndDrag implementation
		/// <summary>
		/// Unity's pointer callbacks only queue the event with the collector, passing this button
		/// as the generator. Without a collector instance in the scene they have no effect, and
		/// Button's own handling waits for the collector's callback.
		/// </summary>
		public sealed override void OnPointerDown( PointerEventData eventData ) {
			if ( OneSceneSingletonMonoBehaviour<SingleTouchCollector>.Instance != null ) {
				OneSceneSingletonMonoBehaviour<SingleTouchCollector>.Instance.PointerDownByGenerator.SafeCall( eventData, this );
			}
		}

		public void OnDrag( PointerEventData eventData ) {
			if ( OneSceneSingletonMonoBehaviour<SingleTouchCollector>.Instance != null ) {
				OneSceneSingletonMonoBehaviour<SingleTouchCollector>.Instance.DragByGenerator.SafeCall( eventData, this );
			}
		}

		public sealed override void OnPointerUp( PointerEventData eventData ) {
			if ( OneSceneSingletonMonoBehaviour<SingleTouchCollector>.Instance != null ) {
				OneSceneSingletonMonoBehaviour<SingleTouchCollector>.Instance.PointerUpByGenerator.SafeCall( eventData, this );
			}
		}

		public sealed override void OnPointerClick( PointerEventData eventData ) {
			/// <see cref="IPointerEventGenerator.PointerClickByCollector(PointerEventData)"/>
			//この関数生成だけはManagerの関数で遅延処理せず生成時の対象オブジェクトで直接行う
			/// <see cref="PointerClickByCollector(PointerEventData)"/>
		}

		public sealed override void OnPointerEnter( PointerEventData eventData ) {
			if ( OneSceneSingletonMonoBehaviour<SingleTouchCollector>.Instance != null ) {
				OneSceneSingletonMonoBehaviour<SingleTouchCollector>.Instance.PointerEnterByGenerator.SafeCall( eventData, this );
			}
		}

		public sealed override void OnPointerExit( PointerEventData eventData ) {
			if ( OneSceneSingletonMonoBehaviour<SingleTouchCollector>.Instance != null ) {
				OneSceneSingletonMonoBehaviour<SingleTouchCollector>.Instance.PointerExitByGenerator.SafeCall( eventData, this );
			}
		}
		#endregion

		/// <summary>
		/// ColorBlock is a struct, so it is copied, edited and assigned back; a disabledColor of
		/// exactly white is kept, and any other becomes gray.
		/// </summary>
		protected override void Start() {
			if ( this.colors.disabledColor != Color.white ) {
				var changeColors = this.colors;
				changeColors.disabledColor = Color.gray; // 色の初期化（disabledColorでは、非インタラクティブ状態で）
				this.colors = changeColors;
			}

			// Example: a caller that invokes SetDisabledState before Start keeps the button
			// disabled; otherwise DefaultEnabledState (true) is applied.
			if ( !this.isStateSet ) {
				this.SetEnabledState( this.DefaultEnabledState );
			}

			base.Start();
		}

		protected virtual void PointerDown( PointerEventData eventData ) { }
		protected virtual void BeginDrag( PointerEventData eventData ) { }
		protected virtual void Drag( PointerEventData eventData ) { }
		protected virtual void EndDrag( PointerEventData eventData ) { }
		protected virtual void PointerUp( PointerEventData eventData ) { }
		protected virtual void PointerEnter( PointerEventData eventData ) { }
		protected virtual void PointerExit( PointerEventData eventData ) { }

		/// <summary>
		/// Called once for each entry of the chosen sound list; overriding it can replace or
		/// suppress playback.
		/// </summary>
		protected virtual void PlayButtonSE( ISoundPlayable sound ) {
			sound.Play();
		}

		protected virtual bool DefaultEnabledState {
			get {
				return true;
			}
		}

		public void SetEnabledState() {
			base.interactable = true;
			this.isStateSet = true;
		}

		public void SetEnabledState( bool isEnabled ) {
			if ( isEnabled ) {
				this.SetEnabledState();
			} else {
				this.SetDisabledState();
			}
		}

		public void SetDisabledState() {
			base.interactable = false;
			this.isStateSet = true;
		}

		/// <summary>
		/// Returns a new array on each call; CancelButtonEventTrigger and OKButtonEventTrigger
		/// override it to swap in their own sound.
		/// </summary>
		protected virtual ISoundPlayable[] EnabledButtonSEPaths {
			get {
				return new[] { Constants.SoundConst.TapEnabledButtonSEPath };
			}
		}

		protected virtual ISoundPlayable[] DisabledButtonSEPaths {
			get {
				return new ISoundPlayable[ 0 ];
			}
		}

		/// <summary>
		/// Runs after the disabled sounds when a click arrives while the button is not
		/// interactable.
		/// </summary>
		protected virtual void OnPointerClickWhenDisabled( PointerEventData eventData ) { }
	}

	public class CancelButtonEventTrigger : ButtonEventTrigger {
		protected override ISoundPlayable[] EnabledButtonSEPaths {
			get {
				return new[] { Constants.SoundConst.CancelSEPath };
			}
		}
	}

	public class OKButtonEventTrigger : ButtonEventTrigger {
		protected override ISoundPlayable[] EnabledButtonSEPaths {
			get {
				return new[] { Constants.SoundConst.OKSEPath };
			}
		}
	}
}
