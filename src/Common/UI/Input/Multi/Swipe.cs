/*
 * Turns two touch snapshots into per-finger movement: each finger present in both yields its
 * current position and its displacement since the previous snapshot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Belretec.Common.UI.Input.Multi {
	public class Swipe {
		/// <summary>
		/// The private parameterless constructor prevents creating a Swipe without values.
		/// </summary>
		private Swipe() {
		}

		public Swipe( Vector2 current, Vector2 delta ) {
			this.Current = current;
			this.Delta = delta;
		}

		/// <summary>
		/// このフレームでのタッチPos.
		/// </summary>
		/// <value>The current.</value>
		public Vector2 Current { get; protected set; }

		/// <summary>
		/// 移動量。
		/// </summary>
		/// <value>The delta.</value>
		public Vector2 Delta { get; protected set; }

		public override string ToString() {
			return string.Format( "[Swipe: Current={0}, Delta={1}]", this.Current, this.Delta );
		}
	}

	public class SwipeSet {
		public SwipeSet( TouchStatuses previous, TouchStatuses current ) {
			this.Swipes = current.Positions.Select( currentPair => {
				Vector2 previousPosition;
				// Fingers that were not down in the previous snapshot produce no swipe. Example:
				// (100,50) then (130,40) gives a Delta of (30,-10).
				if ( !previous.Positions.TryGetValue( currentPair.Key, out previousPosition ) ) {
					return null;
				}
				var currentPosition = currentPair.Value;
				return new Swipe( currentPosition, currentPosition - previousPosition );
			} ).Where( swipe => swipe != null ).ToList();
		}

		public List<Swipe> Swipes { get; private set; }
	}
}
