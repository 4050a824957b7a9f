/*
 * Derives two-finger pinch and rotation readings from two touch snapshots. For every ordered pair
 * of distinct fingers present in both, it yields the current midpoint, the ratio of current to
 * previous separation and the signed change in angle between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Belretec.Common.UI.Input.Multi {
	public class PinchSwirlSet {
		public PinchSwirlSet( TouchStatuses previous, TouchStatuses current ) {
			// どちらにも含まれているタッチ一覧
			var fingerIds = current.Positions.Keys
				.Where( fingerId => previous.Positions.ContainsKey( fingerId ) )
				.ToList();

			this.PinchSwirls = fingerIds.SelectMany( fingerId => {
				var previousPosition = previous.Positions[ fingerId ];
				var currentPosition = current.Positions[ fingerId ];

				Func<int, PinchSwirl> generatePinchSwirl = ( otherFingerId ) => {
					if ( fingerId == otherFingerId ) {
						return null;
					}

					var previousOtherPosition = previous.Positions[ otherFingerId ];
					var currentOtherPosition = current.Positions[ otherFingerId ];

					var previousDelta = ( previousPosition - previousOtherPosition );
					var currentDelta = ( currentPosition - currentOtherPosition );

					var squarePreviousDelta = previousDelta.sqrMagnitude;
					// Pairs closer than 128 units in either frame are skipped, which keeps tiny
					// separations from producing extreme scales.
					if ( squarePreviousDelta < SquareThreshold ) {
						return null;
					}

					var squareCurrentDelta = currentDelta.sqrMagnitude;
					if ( squareCurrentDelta < SquareThreshold ) {
						return null;
					}


					var center = ( currentPosition + currentOtherPosition ) / 2f;
					// Example: a separation of 200 that becomes 300 gives scale 1.5. A positive
					// cross z means a counterclockwise turn, which is reported as a negative
					// swirl.
					var scale = Mathf.Sqrt( squareCurrentDelta / squarePreviousDelta );
					var swirl = Vector2.Angle( previousDelta, currentDelta );
					var cross = Vector3.Cross( previousDelta, currentDelta );
					if ( cross.z > 0f ) {
						swirl = -swirl;
					}

					return new PinchSwirl( center, scale, swirl );
				};

				// Both orders of a pair are kept and give identical values, so each pair appears
				// twice.
				return fingerIds.Select( generatePinchSwirl );
			} ).Where( pinchSwirl => pinchSwirl != null ).ToList();
		}

		public List<PinchSwirl> PinchSwirls { get; private set; }


		const float SquareThreshold = 16384f; // 128 x 128
	}
}
