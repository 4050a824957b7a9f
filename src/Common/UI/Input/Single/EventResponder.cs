/*
 * Base component that subscribes its protected virtual handlers to a SingleTouchEventTrigger's
 * events once, at Start, so subclasses react to touch input by overriding only the handlers they
 * need. The trigger comes from the serialized field, or failing that from the same GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Belretec.Common.Sounds.CriWare;


namespace Belretec.Common.UI.Input.Single {
	public class EventResponder : MonoBehaviour {
		/// <summary>
		/// Optional in the Inspector; Start falls back to GetComponent when it is left empty.
		/// </summary>
		[SerializeField]
		protected SingleTouchEventTrigger singleTouchEventTrigger;

		public SingleTouchEventTrigger EventTrigger {
			get {
				return this.singleTouchEventTrigger;
			}
		}


		/// <summary>
		/// DoStart runs before the trigger is resolved and subscribed, so a subclass can assign
		/// singleTouchEventTrigger there. When no trigger is found, an error is logged and no
		/// handler is ever subscribed.
		/// </summary>
		protected void Start() {
			this.DoStart();

			if ( this.singleTouchEventTrigger == null ) {
				this.singleTouchEventTrigger = this.GetComponent<SingleTouchEventTrigger>();
			}
			if ( this.singleTouchEventTrigger != null ) {
				this.AddEventListeners();
			} else {
				Debug.LogError( "single touch event trigger is null: " + this.gameObject.name );
			}
		}

		/// <summary>
		/// Binds all ten handlers, including click, double-click and long press, to the trigger's
		/// matching events.
		/// </summary>
		protected void AddEventListeners() {
			this.singleTouchEventTrigger.PointerDown.AddListener( this.OnPointerDown );
			this.singleTouchEventTrigger.BeginDrag.AddListener( this.OnBeginDrag );
			this.singleTouchEventTrigger.Drag.AddListener( this.OnDrag );
			this.singleTouchEventTrigger.EndDrag.AddListener( this.OnEndDrag );
			this.singleTouchEventTrigger.PointerUp.AddListener( this.OnPointerUp );
			this.singleTouchEventTrigger.PointerEnter.AddListener( this.OnPointerEnter );
			this.singleTouchEventTrigger.PointerExit.AddListener( this.OnPointerExit );
			this.singleTouchEventTrigger.PointerClick.AddListener( this.OnPointerClick );
			this.singleTouchEventTrigger.PointerDoubleClick.AddListener( this.OnPointerDoubleClick );
			this.singleTouchEventTrigger.LongPress.AddListener( this.OnLongPress );
		}

		/// <summary>
		/// Overridable so subclasses can route or suppress sound playback.
		/// </summary>
		protected virtual void PlaySE( ISoundPlayable sound ) {
			sound.Play();
		}


		protected virtual void DoStart() { }
		protected virtual void OnPointerDown( PointerEventData eventData ) { }
		protected virtual void OnBeginDrag( PointerEventData eventData ) { }
		protected virtual void OnDrag( PointerEventData eventData ) { }
		protected virtual void OnEndDrag( PointerEventData eventData ) { }
		protected virtual void OnPointerUp( PointerEventData eventData ) { }
		protected virtual void OnPointerEnter( PointerEventData eventData ) { }
		protected virtual void OnPointerExit( PointerEventData eventData ) { }
		protected virtual void OnPointerClick( PointerEventData eventData ) { }
		protected virtual void OnPointerDoubleClick( PointerEventData eventData ) { }
		protected virtual void OnLongPress() { }
	}
}
