/*
 * Eases a RectTransform's anchored position, size delta, anchors, pivot, rotation and local scale
 * toward per-property targets, covering a fraction of the remaining gap each frame. Each property
 * has a move-parameter object that holds its destination, per-axis stable flags, ratio and snap
 * threshold. The Set...Destination methods store a target and, by default, clear the flags, and
 * then Update runs each property through CalcVector. When a property comes close enough, it snaps
 * onto its target and all its axes are marked stable, which ends its motion. Awake creates every
 * parameter fully stable, so nothing moves until a destination is set.
 */
using UnityEngine;

namespace Belretec.Common
{
	public class RectTransformAutoMover : MonoBehaviour
	{
		/// <summary>
		/// Per-property state for a three-axis target. An axis flagged stable is left out of the
		/// movement, and the property counts as moving while any axis is not stable.
		/// </summary>
		public class Vector3MoveParameter
		{
			public Vector3 destination;
			public bool isStableX;
			public bool isStableY;
			public bool isStableZ;
			/// <summary>
			/// Fraction of the remaining gap covered per frame at the target frame rate; 0.5 halves
			/// the gap on each such frame.
			/// </summary>
			public float ratio = 0.5f;
			/// <summary>
			/// Squared snap distance; the default 0.0625 equals a distance of 0.25.
			/// </summary>
			public float zeroDistanceSquare = 0.0625f;
			/// <summary>
			/// When true, normalizedRatio raises ratio to the power 1 / (deltaTime ×
			/// normalizeTargetFPS) instead of using ratio directly.
			/// </summary>
			public bool normalizeByDeltaTime = true;
			public int normalizeTargetFPS = 30;
			
			public Vector3MoveParameter(Vector3 destination, bool isStableX = false, bool isStableY = false, bool isStableZ = false)
			{
				this.SetDestination(destination, isStableX, isStableY, isStableZ);
			}
			
			public void SetDestination(Vector3 destination, bool isStableX = false, bool isStableY = false, bool isStableZ = false)
			{
				this.destination = destination;
				this.isStableX = isStableX;
				this.isStableY = isStableY;
				this.isStableZ = isStableZ;
			}
			
			/// <summary>
			/// Takes a plain distance and stores its square so comparisons need no square root; for
			/// example, 0.25 stores 0.0625.
			/// </summary>
			public void SetMoveSettings(float ratio, float zeroDistance) {
				this.ratio = ratio;
				this.zeroDistanceSquare = zeroDistance * zeroDistance;
			}
			
			public void SetNormalizeSettings(bool normalizeByDeltaTime, int normalizeTargetFPS = 30) {
				this.normalizeByDeltaTime = normalizeByDeltaTime;
				this.normalizeTargetFPS = normalizeTargetFPS;
				
				Debug.Assert(normalizeTargetFPS > 0);
			}
			
			/// <summary>
			/// True while any axis is still free; a snap in CalcVector sets all three flags at
			/// once.
			/// </summary>
			public bool IsMoving {
				get {
					return !(this.isStableX && this.isStableY && this.isStableZ);
				}
			}
			
			/// <summary>
			/// Example with ratio 0.5 and target 30: at deltaTime 1/30 the exponent is 1, giving
			/// 0.5; at 1/60 it is 2, giving 0.25; at 1/15 it is 0.5, giving about 0.707. A
			/// zero-length frame returns 0, so nothing moves and no snap can happen.
			/// </summary>
			public float normalizedRatio {
				get {
					if (this.normalizeByDeltaTime) {
						if (UnityEngine.Time.deltaTime < float.Epsilon) {
							return 0f;
						}
						return Mathf.Pow(this.ratio, 1f / (UnityEngine.Time.deltaTime * this.normalizeTargetFPS));
					} else {
						return this.ratio;
					}
				}
			}
		}
		
		/// <summary>
		/// Two-axis version of Vector3MoveParameter with the same defaults and ratio scaling, used
		/// for size delta, anchors and pivot.
		/// </summary>
		public class Vector2MoveParameter
		{
			public Vector2 destination;
			public bool isStableX;
			public bool isStableY;
            public float ratio = 0.5f;
			public float zeroDistanceSquare = 0.0625f;
			public bool normalizeByDeltaTime = true;
			public int normalizeTargetFPS = 30;
			
			public Vector2MoveParameter(Vector2 destination, bool isStableX = false, bool isStableY = false)
			{
				this.SetDestination(destination, isStableX, isStableY);
			}
			
			public void SetDestination(Vector2 destination, bool isStableX = false, bool isStableY = false)
			{
				this.destination = destination;
				this.isStableX = isStableX;
				this.isStableY = isStableY;
			}
			
			public void SetMoveSettings(float ratio, float zeroDistance) {
				this.ratio = ratio;
				this.zeroDistanceSquare = zeroDistance * zeroDistance;
			}
			
			public void SetNormalizeSettings(bool normalizeByDeltaTime, int normalizeTargetFPS = 30) {
				this.normalizeByDeltaTime = normalizeByDeltaTime;
				this.normalizeTargetFPS = normalizeTargetFPS;
				
				Debug.Assert(normalizeTargetFPS > 0);
			}
			
			public bool IsMoving {
				get {
					return !(this.isStableX && this.isStableY);
				}
			}
			
			public float normalizedRatio {
				get {
					if (this.normalizeByDeltaTime) {
						if (UnityEngine.Time.deltaTime < float.Epsilon) {
							return 0f;
						}
						return Mathf.Pow(this.ratio, 1f / (UnityEngine.Time.deltaTime * this.normalizeTargetFPS));
					} else {
						return this.ratio;
					}
				}
			}
		}
		
		/// <summary>
		/// Optional serialized reference; when it is unset, the property below fetches the
		/// component on first access and caches it.
		/// </summary>
		[SerializeField] RectTransform rectTransform;
		public RectTransform RectTransform {
            get {
				if (rectTransform != null) {
					return rectTransform;
				}
				
				rectTransform = this.transform.GetComponent<RectTransform>();
				return rectTransform;
			}
		}
		/// <summary>
		/// Update and IsMoving skip any parameter set to null, which turns off easing for that
		/// property; Init and the setters do not skip null.
		/// </summary>
		[HideInInspector] public Vector3MoveParameter positionParameter;
		[HideInInspector] public Vector2MoveParameter sizeDeltaParameter;
		[HideInInspector] public Vector2MoveParameter anchorMinParameter;
		[HideInInspector] public Vector2MoveParameter anchorMaxParameter;
		[HideInInspector] public Vector2MoveParameter pivotParameter;
		/// <summary>
		/// The destination is in Euler angles. It is applied as an incremental Rotate each frame,
		/// not by assigning the rotation.
		/// </summary>
		[HideInInspector] public Vector3MoveParameter rotationParameter;
		[HideInInspector] public Vector3MoveParameter scaleParameter;
		
		/// <summary>
		/// False only when every parameter that is not null has all its axes stable.
		/// </summary>
		public bool IsMoving {
			get {
				if (this.positionParameter != null && this.positionParameter.IsMoving) {
					return true;
				}
				
				if (this.sizeDeltaParameter != null && this.sizeDeltaParameter.IsMoving) {
					return true;
				}
				
				if (this.anchorMinParameter != null && this.anchorMinParameter.IsMoving) {
					return true;
				}
				
				if (this.anchorMaxParameter != null && this.anchorMaxParameter.IsMoving) {
					return true;
				}
				
				if (this.pivotParameter != null && this.pivotParameter.IsMoving) {
					return true;
				}
				
				if (this.rotationParameter != null && this.rotationParameter.IsMoving) {
					return true;
				}
				
				if (this.scaleParameter != null && this.scaleParameter.IsMoving) {
					return true;
				}
				
				return false;
			}
		}
		
		/// <summary>
		/// Every parameter starts fully stable with a zero destination, so the RectTransform stays
		/// where it is until a destination is set. An override must call this base method, or the
		/// parameters stay null and nothing moves.
		/// </summary>
		protected virtual void Awake()
		{
			this.positionParameter = new Vector3MoveParameter(Vector3.zero, true, true, true);
			this.sizeDeltaParameter = new Vector2MoveParameter(Vector3.zero, true, true);
			this.anchorMinParameter = new Vector2MoveParameter(Vector3.zero, true, true);
			this.anchorMaxParameter = new Vector2MoveParameter(Vector3.zero, true, true);
			this.pivotParameter = new Vector2MoveParameter(Vector3.zero, true, true);
			this.rotationParameter = new Vector3MoveParameter(Vector3.zero, true, true, true);
			this.scaleParameter = new Vector3MoveParameter(Vector3.zero, true, true, true);
		}
		
		/// <summary>
		/// Applies the same ratio and snap distance to all seven properties. It needs Awake to have
		/// run first, because it dereferences every parameter.
		/// </summary>
		public void Init(float ratio, float zeroDistance)
		{
			this.positionParameter.SetMoveSettings(ratio, zeroDistance);
			this.sizeDeltaParameter.SetMoveSettings(ratio, zeroDistance);
			this.anchorMinParameter.SetMoveSettings(ratio, zeroDistance);
			this.anchorMaxParameter.SetMoveSettings(ratio, zeroDistance);
			this.pivotParameter.SetMoveSettings(ratio, zeroDistance);
			this.rotationParameter.SetMoveSettings(ratio, zeroDistance);
			this.scaleParameter.SetMoveSettings(ratio, zeroDistance);
		}
		
		/// <summary>
		/// Leaving out the flags makes every axis move. Passing true for an axis keeps that axis at
		/// its current value.
		/// </summary>
		public void SetPositionDestination(Vector3 destination, bool isStableX = false, bool isStableY = false, bool isStableZ = false)
		{
			this.positionParameter.SetDestination(destination, isStableX, isStableY, isStableZ);
		}
		
		public void SetSizeDeltaDestination(Vector2 destination, bool isStableX = false, bool isStableY = false)
		{
			this.sizeDeltaParameter.SetDestination(destination, isStableX, isStableY);
		}
		
		public void SetAnchorMinDestination(Vector2 destination, bool isStableX = false, bool isStableY = false)
		{
			this.anchorMinParameter.SetDestination(destination, isStableX, isStableY);
		}
		
		public void SetAnchorMaxDestination(Vector2 destination, bool isStableX = false, bool isStableY = false)
		{
			this.anchorMaxParameter.SetDestination(destination, isStableX, isStableY);
		}
		
		public void SetPivotDestination(Vector2 destination, bool isStableX = false, bool isStableY = false)
		{
			this.pivotParameter.SetDestination(destination, isStableX, isStableY);
		}
		
		public void SetRotationDestination(Vector3 destination, bool isStableX = false, bool isStableY = false, bool isStableZ = false)
		{
			this.rotationParameter.SetDestination(destination, isStableX, isStableY, isStableZ);
		}
		
		public void SetScaleDestination(Vector3 destination, bool isStableX = false, bool isStableY = false, bool isStableZ = false)
		{
			this.scaleParameter.SetDestination(destination, isStableX, isStableY, isStableZ);
		}
		
		private void Update()
		{
            // anchoredPosition is widened to a Vector3 with z 0, and the result's z is dropped, so
            // only x and y are applied. A z in the destination other than 0 still counts toward
            // the snap distance.
            if (this.positionParameter != null)
            {
                RectTransform.anchoredPosition = CalcVector(RectTransform.anchoredPosition, this.positionParameter);
            }

            if (this.sizeDeltaParameter != null)
			{
				this.RectTransform.sizeDelta = this.CalcVector(this.RectTransform.sizeDelta, this.sizeDeltaParameter);
			}
			
			if (this.anchorMinParameter != null)
			{
				this.RectTransform.anchorMin = this.CalcVector(this.RectTransform.anchorMin, this.anchorMinParameter);
			}
			
			if (this.anchorMaxParameter != null)
			{
				this.RectTransform.anchorMax = this.CalcVector(this.RectTransform.anchorMax, this.anchorMaxParameter);
			}
			
			if (this.pivotParameter != null)
			{
				this.RectTransform.pivot = this.CalcVector(this.RectTransform.pivot, this.pivotParameter);
			}
			
			if (this.rotationParameter != null)
			{
				// Rotate adds the returned Euler step to the current rotation, in local space by
				// default.
				this.RectTransform.Rotate(this.GetRotateEulerAngle(this.RectTransform.rotation, this.rotationParameter));
			}
			
			if (this.scaleParameter != null)
			{
				this.RectTransform.localScale = this.CalcVector(this.RectTransform.localScale, this.scaleParameter);
			}
		}
		
		/// <summary>
		/// Example with ratio 0.5 at 30 FPS, moving from 0 toward 10: the gap goes 10, 5, 2.5,
		/// 1.25, 0.625, 0.3125. At 0.3125 the squared gap times 0.5 is about 0.049, which is under
		/// 0.0625, so the value snaps to 10.
		/// </summary>
		private Vector3 CalcVector(Vector3 current, Vector3MoveParameter moveParam)
		{
			if (moveParam == null || !moveParam.IsMoving) {
				return current;
			}
			
			Vector3 outVector = current;
			var diff = moveParam.destination - current;
			// Stable axes add no difference, so they keep their current value and do not count
			// toward the snap distance.
			var abs = new Vector3(moveParam.isStableX ? 0f : diff.x, moveParam.isStableY ? 0f : diff.y, moveParam.isStableZ ? 0f : diff.z);
			// On a frame that moves (ratio above 0), snaps when the remaining gap, weighted by this
			// frame's ratio (capped at 1), is under the threshold. It then lands exactly on
			// destination and marks every axis stable.
			if (moveParam.normalizedRatio > 0f && moveParam.zeroDistanceSquare > (abs.sqrMagnitude * Mathf.Min(1f, moveParam.normalizedRatio))) {
				outVector += abs;
				moveParam.isStableX = true;
				moveParam.isStableY = true;
				moveParam.isStableZ = true;
			} else {
				// Otherwise the step is the gap times this frame's ratio; when normalizedRatio is
				// 0, nothing moves this frame.
				outVector += (abs * moveParam.normalizedRatio);
			}
			
			return outVector;
		}
		
		/// <summary>
		/// Two-axis version of the method above, with the same step and snap rule.
		/// </summary>
		private Vector2 CalcVector(Vector2 current, Vector2MoveParameter moveParam)
		{
			if (moveParam == null || !moveParam.IsMoving) {
				return current;
			}
			
			Vector2 outVector = current;
			var diff = moveParam.destination - current;
			var abs = new Vector2(moveParam.isStableX ? 0f : diff.x, moveParam.isStableY ? 0f : diff.y);
			if (moveParam.normalizedRatio > 0f && moveParam.zeroDistanceSquare > (abs.sqrMagnitude * Mathf.Min(1f, moveParam.normalizedRatio))) {
				outVector += abs;
				moveParam.isStableX = true;
				moveParam.isStableY = true;
			} else {
				outVector += (abs * moveParam.normalizedRatio);
			}
			
			return outVector;
		}
		
		/// <summary>
		/// Returns an Euler-angle increment, not a new rotation, computed against the current
		/// rotation's eulerAngles. The difference is taken per component without wrapping; for
		/// example, destination 10 against current 350 gives -340.
		/// </summary>
		private Vector3 GetRotateEulerAngle(Quaternion current, Vector3MoveParameter moveParam)
		{
			Vector3 rotate = new Vector3(0f, 0f, 0f);
			if (moveParam.IsMoving) {
				var diff = moveParam.destination - current.eulerAngles;
				var abs = new Vector3(moveParam.isStableX ? 0f : diff.x, moveParam.isStableY ? 0f : diff.y, moveParam.isStableZ ? 0f : diff.z);
                if (moveParam.normalizedRatio > 0f && moveParam.zeroDistanceSquare > (abs.sqrMagnitude * Mathf.Min(1f, moveParam.normalizedRatio))) {
					rotate += abs;
					moveParam.isStableX = true;
					moveParam.isStableY = true;
					moveParam.isStableZ = true;
				} else {
					rotate += (abs * moveParam.normalizedRatio);
				}
			}
			
			return rotate;
		}
		
		/// <summary>
		/// Freezes the property where it is now. Unlike a snap, it does not move to the
		/// destination. Pass one of this component's own parameter fields.
		/// </summary>
		public void Stop(Vector3MoveParameter moveParam)
		{
			moveParam.isStableX = true;
			moveParam.isStableY = true;
			moveParam.isStableZ = true;
		}
		
		public void Stop(Vector2MoveParameter moveParam)
		{
			moveParam.isStableX = true;
			moveParam.isStableY = true;
		}
	}
}
