/*
 * Snapshots Unity touches as a map from fingerId to screen position; ToDictionary throws if two
 * touches share a fingerId.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Belretec.Common.UI.Input.Multi {
	public class TouchStatuses {
		public const int EnabledMouseButtonId = 0;
		private const int MouseFingerId = -1;

		public TouchStatuses( Touch[] touches ) {
			this.Positions = touches.ToDictionary(
				touch => touch.fingerId,
				touch => touch.position
			);
		}


		/// <summary>
		/// Key = fingerId, Value = position.
		/// </summary>
		/// <returns>The positions.</returns>
		public Dictionary<int, Vector2> Positions { get; private set; }
	}
}
