using UnityEngine;

/// <summary>
/// Sizes a bitmap font text by scaling it, since a bitmap font has one size only.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class BitmapFontScaler : MonoBehaviour
{
	[SerializeField]
	private float fontScale = 1f;

	public float FontScale
	{
		get { return fontScale; }
		set
		{
			fontScale = value;
			transform.localScale = new Vector3(value, value, 1f);
		}
	}
}
