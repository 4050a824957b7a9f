/*
 * Scales a UI Text uniformly so that the largest glyph of its bitmap font fits the RectTransform's
 * rect. Every frame, including in edit mode, Update calls SetDirty, which skips inactive
 * components and otherwise runs UpdateScale. UpdateScale first asks IsNeedUpdate, which compares
 * the rect size and text with cached copies and refreshes those copies when anything differs, so
 * the scale is recomputed only after a change. Glyph sizes come from the font's CharacterInfo
 * through GetCharacterInfo, and dynamic fonts are rejected with a warning.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// ビットマップフォントのためのScaleFitterプラグイン
/// </summary>
[RequireComponent (typeof (RectTransform))]
[RequireComponent (typeof (Text))]
[ExecuteInEditMode]
public class BitmapFontScaleFitter : UIBehaviour
{
	#region Variables

	/// <summary>
	/// Rect size and text seen at the last check; IsNeedUpdate writes them, and UpdateScale then
	/// reads these copies instead of the live values.
	/// </summary>
	private float rectWidth;
	private float rectHeight;
	private string cachedText;

	[NonSerialized]
	private RectTransform m_rect;
	
	/// <summary>
	/// 親オブジェクトのレクトトランスフォーム
	/// </summary>
	private RectTransform rectTransform
	{
		get
		{
			if (m_rect == null) {
				m_rect = GetComponent<RectTransform>();
			}
			
			return m_rect;
		}
	}

	[NonSerialized]
	private Text m_text;

	/// <summary>
	/// 対象のテキスト
	/// </summary>
	private Text targetText
	{
		get
		{
			if (m_text == null) {
				m_text = GetComponent<Text>();
			}
			
			return m_text;
		}
	}
	#endregion

	#region MonoBehaviourImplementations
	protected void Update()
	{
		base.OnEnable();
		SetDirty();
	}
    #endregion

    #region Method
    protected void SetDirty()
	{
		if (!IsActive()) {
			return;
		}
		
		UpdateScale();
	}

	/// <summary>
	/// 更新が必要か（再編集直後は差がないので不合格）
	/// </summary>
	private bool IsNeedUpdate()
	{
		// The caches are refreshed before UpdateScale checks the font, so a missing or dynamic
		// font logs its warning once per change rather than every frame.
		if (Math.Abs(rectWidth - rectTransform.rect.width) > float.Epsilon ||
		    Math.Abs(rectHeight - rectTransform.rect.height) > float.Epsilon ||
		    cachedText != targetText.text) {
			rectWidth = rectTransform.rect.width;
			rectHeight = rectTransform.rect.height;
			cachedText = targetText.text;
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// スケールを更新
	/// </summary>
	private void UpdateScale()
	{
		if (!IsNeedUpdate()) {
			return;
		}

		if (targetText.font == null ||
		    targetText.font.dynamic) // ダイナミックフォントは利用できない
		{
            Debug.LogWarning("Bitmap font is not found.");
			return;
		}
		
		// Characters the font has no info for are dropped, so a missing glyph does not affect the
		// result.
		var characters =
			cachedText.Select(s => GetCharacterInfo(s))
				.Where(info => info.HasValue)
				.Select(s => s.Value)
				.ToList();
				
		// Width and height maxima are taken separately and may come from different glyphs;
		// DefaultIfEmpty gives 0 for empty text or no known glyphs.
		var max_width = characters.Select(info => Math.Abs(info.maxX - info.minX)).DefaultIfEmpty(0).Max();
		var max_height = characters.Select(info => Math.Abs(info.maxY - info.minY)).DefaultIfEmpty(0).Max();

		float scale;
		// Example: a 200×100 rect with widest glyph 40 and tallest glyph 50 gives min(5, 2) = 2,
		// so height limits the scale.
		if (max_width <= 0 || max_height <= 0) {
			scale = 1.0f;
		} else {
			scale = Mathf.Min(rectWidth / max_width, rectHeight / max_height);
		}

		// A zero scale, as from a zero-sized rect, is not applied, and the previous localScale
		// stays.
		if (Math.Abs(scale) > float.Epsilon) {
			transform.localScale = new Vector3(scale, scale, scale);
		}
	}

	/// <summary>
	/// キャラクタ情報取得
	/// </summary>
	private CharacterInfo? GetCharacterInfo(char c)
	{
		CharacterInfo info;
		if (targetText.font.GetCharacterInfo(c, out info)) {
			return (CharacterInfo?)info;
		}

		return null;
	}
	#endregion
}
