/*
 * Describes one pinch-and-rotate change as a reference point, a scale ratio and a rotation in
 * degrees, with radians derived on demand. Outside code can only read these values.
 */
using System;
using UnityEngine;

namespace Belretec.Common.UI.Input.Multi
{
	// ピンチ変化
	public class PinchSwirl
	{
		public PinchSwirl(Vector2 reference, float ratio, float degree)
		{
			ReferencePosition = reference;
			PinchRatio = ratio;
			SwirlDegree = degree;
		}

		public Vector2 ReferencePosition { get; protected set; }
		public float PinchRatio { get; protected set; }

		public float SwirlDegree { get; protected set; }
		/// <summary>
		/// Converts degrees to radians: 90 gives π/2, about 1.571.
		/// </summary>
		public float SwirlRadian { get { return this.SwirlDegree * Mathf.PI / 180.0f; } }

		// デバッグ用
		public override string ToString()
		{
			return String.Format(
					"[PinchSwirl: Reference={0}, PinchRatio={1}, SwirlDegree={2}, SwirlRadian={3}]",
					this.ReferencePosition,
					this.PinchRatio,
					this.SwirlDegree,
					this.SwirlRadian
				   );
		}
	}
}
