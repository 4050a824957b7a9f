/*
 * Each frame, snapshots all current touches into a TouchStatuses and compares it with the previous
 * frame's snapshot. From this it builds a SwipeSet and a PinchSwirlSet, raising the matching event
 * only when a set is non-empty. Start takes the first snapshot, so the first Update already has a
 * previous one. Subscribers attach through OnMultiSwipe and OnPinchSwirl, which forward to the
 * private backing events.
 */
using Belretec.Common.UI.Input.Single;
using Belretec.Island;
using UnityEngine;

namespace Belretec.Common.UI.Input.Multi
{
	public class MultiTouchProcessor : IslandSingletonMonoBehaviour<MultiTouchProcessor>
	{
		public	delegate void	OnMultiSwipeEventHandler( SwipeSet collection );
		public	delegate void	OnPinchSwirlEventHandler( PinchSwirlSet collection );
		private event OnMultiSwipeEventHandler	OnMultiSwipeEvent;
		private event OnPinchSwirlEventHandler	OnPinchSwirlEvent;
		public event OnMultiSwipeEventHandler	OnMultiSwipe
		{
			add     { OnMultiSwipeEvent += value; }
			remove  { OnMultiSwipeEvent -= value; }
		}
		public event OnPinchSwirlEventHandler	OnPinchSwirl
		{
			add     { OnPinchSwirlEvent += value; }
			remove  { OnPinchSwirlEvent -= value; }
		}

		public TouchStatuses CurrentTouchStatuses { get; private set; }

		public bool IsInputing { get { return !CurrentTouchStatuses.Positions.IsNullOrEmpty(); } }

		/// <summary>
		/// Returns null both before any snapshot exists and when the first pointer's id is not
		/// among the current touches.
		/// </summary>
		public Vector2? FirstPointerPosition
		{
			get
			{
				if (CurrentTouchStatuses == null)
				{
					return null;
				}

				Vector2 position;
				return CurrentTouchStatuses.Positions.TryGetValue(FirstFingerId, out position) ? position : (Vector2?)null;
			}
		}

		private static int FirstFingerId { get { return SingleTouchCollector.FirstPointerId; } }

		private void Start()
		{
			UpdateTouchStatuses();
		}

		private void Update()
		{
			// The old snapshot must be saved before it is replaced, because both detectors compare
			// the previous frame with the current one.
			var previousTouchStatus = CurrentTouchStatuses;
			UpdateTouchStatuses();

			ProcessMultiSwipe(previousTouchStatus, CurrentTouchStatuses);
			ProcessPinchSwirl(previousTouchStatus, CurrentTouchStatuses);
		}

		private void UpdateTouchStatuses() {
			CurrentTouchStatuses = new TouchStatuses(UnityEngine.Input.touches);
		}

		private void ProcessMultiSwipe(TouchStatuses previous, TouchStatuses current) {
			var swipes = new SwipeSet(previous, current);
			var swipeCount = swipes.Swipes.Count;
			if ( swipeCount <= 0 ) {
				return;
			}

			if ( OnMultiSwipeEvent != null ) {
				OnMultiSwipeEvent( swipes );
			}
		}

		private void ProcessPinchSwirl(TouchStatuses previous, TouchStatuses current) {
			var pinchSwirls = new PinchSwirlSet(previous, current);
			var pinchSwirlCount = pinchSwirls.PinchSwirls.Count;
			if ( pinchSwirlCount <= 0 ) {
				return;
			}

			if ( OnPinchSwirlEvent != null ) {
				OnPinchSwirlEvent( pinchSwirls );
			}
		}
	}
}
