/*
 * Shows a fill level by sliding a mask and its gauge. Progress is clamped to 0..1. Each frame the
 * mask moves along the chosen axis by the unfilled share of size, and the gauge moves by the same
 * amount in the opposite direction.
 */
using UnityEngine;

namespace Belretec.Common.UI
{
	public class ProgressBar : MonoBehaviour
	{
		private float progress = 0;

		// 進捗度の設定、取得プロパティ
		public float Progress
		{
			get
			{
				return this.progress;
			}

			set
			{
				this.progress = Mathf.Max(0, Mathf.Min(value, 1));
			}
		}

		// Gaugeをくっつけるマスク
		[SerializeField]
		private Transform gaugeMask;
		// Gauge本体
		[SerializeField]
		private Transform gauge;

		// Gaugeが伸びる方向を指定するenum
		private enum Direction
		{
			LeftToRight,
			RightToLeft,
			TopToBottom,
			BottomToTop
		};

		[SerializeField]
		private Direction direction;

		// 座標の初期値保存変数
		private Vector2 originPosition;

		[SerializeField]
		private float size;

		void Start()
		{
			if (gaugeMask == null)
			{
				// Serialized references win; the children are looked up by name only when left
				// empty.
				this.gaugeMask = this.gameObject.transform.Find("GaugeMask");
			}

			if (gauge == null)
			{
				this.gauge = gaugeMask.Find("Gauge");
			}

			this.originPosition = this.gaugeMask.localPosition;
		}

		void Update()
		{
			// For example, a size of 200 and progress of 0.25 give sub = 150.
			float sub = size * (1 - this.progress);

			Vector3 maskTmp = new Vector3(this.originPosition.x, this.originPosition.y);
			Vector3 gaugeTmp = new Vector3(this.originPosition.x, this.originPosition.y);

			switch (direction)
			{
				case Direction.LeftToRight:
					// The moving axis is set to the offset directly, while the other axis keeps
					// the stored origin. With sub = 150 the mask x becomes -150 and the gauge x
					// becomes 150.
					maskTmp.x = -sub;
					gaugeTmp.x = sub;
					break;
				case Direction.RightToLeft:
					maskTmp.x = sub;
					gaugeTmp.x = -sub;
					break;
				case Direction.TopToBottom:
					maskTmp.y = sub;
					gaugeTmp.y = -sub;
					break;
				case Direction.BottomToTop:
					maskTmp.y = -sub;
					gaugeTmp.y = sub;
					break;
			}

			// ローカル座標を代入する
			this.gaugeMask.localPosition = maskTmp;
			this.gauge.localPosition = gaugeTmp;
		}
	}
}
