/*
 * Extension helpers for Unity transforms: per-axis setters and adders for world position, local
 * position, local scale and world or local Euler angles, anchored-position setters for
 * RectTransform, a search by name, a runtime button builder, re-parenting helpers, an active-child
 * counter and a LookAt variant with custom axes. Transform properties return struct copies, so
 * every helper reads the current value, changes the requested components and assigns the whole
 * vector back. Position, scale and angle helpers share one static scratch Vector3 that each call
 * fills and assigns at once, so no value is carried between calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public static class TransformExtensions {
	/// <summary>
	/// Scratch value overwritten by every setter and read only right after Set, so its contents
	/// between calls mean nothing.
	/// </summary>
	static Vector3 vector3;

	/// <summary>
	/// Depth-first preorder search returning the first transform named name in child order, or null
	/// if none matches; the starting transform is skipped unless excludeParent is false.
	/// </summary>
	public static Transform FindDescendant(this Transform parent, string name, bool excludeParent = true) {
		if (!excludeParent && parent.name == name) return parent;
		if (parent.childCount == 0) return null;

		foreach (Transform child in parent) {
			// Recursing with excludeParent false makes each child test its own name first.
			// Example: root R has children A (whose child is C) and B, also named C; searching for
			// C checks A, then A's child, and returns that before reaching B.
			var descendant = child.FindDescendant(name, false);
			if (descendant != null) return descendant;
		}

		return null;
	}

	#region position
	public static void SetPos(this Transform me, float x, float y, float z) {
		vector3.Set(x, y, z);
		me.position = vector3;
	}

	/// <summary>
	/// Sets all three world coordinates to the same value.
	/// </summary>
	public static void SetPos(this Transform me, float v) {
		me.SetPos(v, v, v);
	}

	/// <summary>
	/// The 2 variants set x and y and keep the current z.
	/// </summary>
	public static void SetPos2(this Transform me, float x, float y) {
		vector3.Set(x, y, me.position.z);
		me.position = vector3;
	}

	public static void SetPos2(this Transform me, Vector2 xy) {
		vector3.Set(xy.x, xy.y, me.position.z);
		me.position = vector3;
	}

	public static void SetPosX(this Transform me, float x) {
		vector3.Set(x, me.position.y, me.position.z);
		me.position = vector3;
	}

	public static void SetPosY(this Transform me, float y) {
		vector3.Set(me.position.x, y, me.position.z);
		me.position = vector3;
	}

	public static void SetPosZ(this Transform me, float z) {
		vector3.Set(me.position.x, me.position.y, z);
		me.position = vector3;
	}

	/// <summary>
	/// Offsets are in world space, unlike AddLocalPos, whose offsets are in the parent's space.
	/// </summary>
	public static void AddPos(this Transform me, float x, float y, float z) {
		vector3.Set(me.position.x + x, me.position.y + y, me.position.z + z);
		me.position = vector3;
	}

	public static void AddPosX(this Transform me, float x) {
		vector3.Set(me.position.x + x, me.position.y, me.position.z);
		me.position = vector3;
	}

	public static void AddPosY(this Transform me, float y) {
		vector3.Set(me.position.x, me.position.y + y, me.position.z);
		me.position = vector3;
	}

	public static void AddPosZ(this Transform me, float z) {
		vector3.Set(me.position.x, me.position.y, me.position.z + z);
		me.position = vector3;
	}
	#endregion position

	#region localPosition
	public static void SetLocalPos(this Transform me, float x, float y, float z) {
		vector3.Set(x, y, z);
		me.localPosition = vector3;
	}

	public static void SetLocalPos(this Transform me, float v) {
		me.SetLocalPos(v, v, v);
	}

	public static void SetLocalPos2(this Transform me, float x, float y) {
		vector3.Set(x, y, me.localPosition.z);
		me.localPosition = vector3;
	}

	public static void SetLocalPos2(this Transform me, Vector2 xy) {
		vector3.Set(xy.x, xy.y, me.localPosition.z);
		me.localPosition = vector3;
	}

	public static void SetLocalPosX(this Transform me, float x) {
		vector3.Set(x, me.localPosition.y, me.localPosition.z);
		me.localPosition = vector3;
	}

	public static void SetLocalPosY(this Transform me, float y) {
		vector3.Set(me.localPosition.x, y, me.localPosition.z);
		me.localPosition = vector3;
	}

	public static void SetLocalPosZ(this Transform me, float z) {
		vector3.Set(me.localPosition.x, me.localPosition.y, z);
		me.localPosition = vector3;
	}

	/// <summary>
	/// Because localPosition is in the parent's space, a scaled or rotated parent changes how far
	/// the object moves in the world.
	/// </summary>
	public static void AddLocalPos(this Transform me, float x, float y, float z) {
		vector3.Set(me.localPosition.x + x, me.localPosition.y + y, me.localPosition.z + z);
		me.localPosition = vector3;
	}


	public static void AddLocalPosX(this Transform me, float x) {
		vector3.Set(me.localPosition.x + x, me.localPosition.y, me.localPosition.z);
		me.localPosition = vector3;
	}

	public static void AddLocalPosY(this Transform me, float y) {
		vector3.Set(me.localPosition.x, me.localPosition.y + y, me.localPosition.z);
		me.localPosition = vector3;
	}

	public static void AddLocalPosZ(this Transform me, float z) {
		vector3.Set(me.localPosition.x, me.localPosition.y, me.localPosition.z + z);
		me.localPosition = vector3;
	}
	#endregion localPosition

	#region localScale
	public static void SetLocalScale(this Transform me, float x, float y, float z) {
		vector3.Set(x, y, z);
		me.localScale = vector3;
	}

	public static void SetLocalScale(this Transform me, float v) {
		me.SetLocalScale(v, v, v);
	}

	public static void SetLocalScale2(this Transform me, float x, float y) {
		vector3.Set(x, y, me.localScale.z);
		me.localScale = vector3;
	}

	public static void SetLocalScale2(this Transform me, Vector2 xy) {
		vector3.Set(xy.x, xy.y, me.localScale.z);
		me.localScale = vector3;
	}

	public static void SetLocalScaleX(this Transform me, float x) {
		vector3.Set(x, me.localScale.y, me.localScale.z);
		me.localScale = vector3;
	}

	public static void SetLocalScaleY(this Transform me, float y) {
		vector3.Set(me.localScale.x, y, me.localScale.z);
		me.localScale = vector3;
	}

	public static void SetLocalScaleZ(this Transform me, float z) {
		vector3.Set(me.localScale.x, me.localScale.y, z);
		me.localScale = vector3;
	}

	/// <summary>
	/// Adds to each scale component rather than multiplying it; adding 1 to a scale of 2 gives 3.
	/// </summary>
	public static void AddLocalScale(this Transform me, float x, float y, float z) {
		vector3.Set(me.localScale.x + x, me.localScale.y + y, me.localScale.z + z);
		me.localScale = vector3;
	}

	public static void AddLocalScaleX(this Transform me, float x) {
		vector3.Set(me.localScale.x + x, me.localScale.y, me.localScale.z);
		me.localScale = vector3;
	}

	public static void AddLocalScaleY(this Transform me, float y) {
		vector3.Set(me.localScale.x, me.localScale.y + y, me.localScale.z);
		me.localScale = vector3;
	}

	public static void AddLocalScaleZ(this Transform me, float z) {
		vector3.Set(me.localScale.x, me.localScale.y, me.localScale.z + z);
		me.localScale = vector3;
	}
	#endregion localScale

	#region eulearAngles
	/// <summary>
	/// Unity derives eulerAngles from the stored quaternion, so the values read back may be an
	/// equivalent triple in the 0 to 360 range rather than what was set; the per-axis helpers below
	/// read that derived triple for the axes they leave alone.
	/// </summary>
	public static void SetEulerAngles(this Transform me, float x, float y, float z) {
		vector3.Set(x, y, z);
		me.eulerAngles = vector3;
	}

	public static void SetEulerAngles(this Transform me, float v) {
		me.SetEulerAngles(v, v, v);
	}

	public static void SetEulerAnglesX(this Transform me, float x) {
		vector3.Set(x, me.eulerAngles.y, me.eulerAngles.z);
		me.eulerAngles = vector3;
	}

	public static void SetEulerAnglesY(this Transform me, float y) {
		vector3.Set(me.eulerAngles.x, y, me.eulerAngles.z);
		me.eulerAngles = vector3;
	}

	public static void SetEulerAnglesZ(this Transform me, float z) {
		vector3.Set(me.eulerAngles.x, me.eulerAngles.y, z);
		me.eulerAngles = vector3;
	}

	public static void AddEulerAngles(this Transform me, float x, float y, float z) {
		vector3.Set(me.eulerAngles.x + x, me.eulerAngles.y + y, me.eulerAngles.z + z);
		me.eulerAngles = vector3;
	}

	/// <summary>
	/// Example: with eulerAngles.x reading 350, adding 20 assigns 370, which is stored as the same
	/// rotation as 10.
	/// </summary>
	public static void AddEulerAnglesX(this Transform me, float x) {
		vector3.Set(me.eulerAngles.x + x, me.eulerAngles.y, me.eulerAngles.z);
		me.eulerAngles = vector3;
	}

	public static void AddEulerAnglesY(this Transform me, float y) {
		vector3.Set(me.eulerAngles.x, me.eulerAngles.y + y, me.eulerAngles.z);
		me.eulerAngles = vector3;
	}

	public static void AddEulerAnglesZ(this Transform me, float z) {
		vector3.Set(me.eulerAngles.x, me.eulerAngles.y, me.eulerAngles.z + z);
		me.eulerAngles = vector3;
	}
	#endregion eulearAngles

	#region localEulerAngles
	/// <summary>
	/// Same helpers as the world versions, but relative to the parent's rotation.
	/// </summary>
	public static void SetLocalEulerAngles(this Transform me, float x, float y, float z) {
		vector3.Set(x, y, z);
		me.localEulerAngles = vector3;
	}

	public static void SetLocalEulerAngles(this Transform me, float v) {
		me.SetLocalEulerAngles(v, v, v);
	}

	public static void SetLocalEulerAnglesX(this Transform me, float x) {
		vector3.Set(x, me.localEulerAngles.y, me.localEulerAngles.z);
		me.localEulerAngles = vector3;
	}

	public static void SetLocalEulerAnglesY(this Transform me, float y) {
		vector3.Set(me.localEulerAngles.x, y, me.localEulerAngles.z);
		me.localEulerAngles = vector3;
	}

	public static void SetLocalEulerAnglesZ(this Transform me, float z) {
		vector3.Set(me.localEulerAngles.x, me.localEulerAngles.y, z);
		me.localEulerAngles = vector3;
	}

	public static void AddLocalEulerAngles(this Transform me, float x, float y, float z) {
		vector3.Set(me.localEulerAngles.x + x, me.localEulerAngles.y + y, me.localEulerAngles.z + z);
		me.localEulerAngles = vector3;
	}

	public static void AddLocalEulerAnglesX(this Transform me, float x) {
		vector3.Set(me.localEulerAngles.x + x, me.localEulerAngles.y, me.localEulerAngles.z);
		me.localEulerAngles = vector3;
	}

	public static void AddLocalEulerAnglesY(this Transform me, float y) {
		vector3.Set(me.localEulerAngles.x, me.localEulerAngles.y + y, me.localEulerAngles.z);
		me.localEulerAngles = vector3;
	}

	public static void AddLocalEulerAnglesZ(this Transform me, float z) {
		vector3.Set(me.localEulerAngles.x, me.localEulerAngles.y, me.localEulerAngles.z + z);
		me.localEulerAngles = vector3;
	}
	#endregion localEulerAngles

	#region RectTransform
	/// <summary>
	/// anchoredPosition is a Vector2 property, so it is copied, edited and assigned back, because a
	/// field of a returned struct cannot be set directly.
	/// </summary>
	public static void SetAnchoredPosX(this RectTransform me, float val) {
		var pos = me.anchoredPosition;
		pos.x = val;
		me.anchoredPosition = pos;
	}

	public static void SetAnchoredPosY(this RectTransform me, float val) {
		var pos = me.anchoredPosition;
		pos.y = val;
		me.anchoredPosition = pos;
	}

	public static void SetAnchoredPos(this RectTransform me, float x, float y) {
		var pos = me.anchoredPosition;
		pos.x = x;
		pos.y = y;
		me.anchoredPosition = pos;
	}

	public static void SetAnchoredPos(this RectTransform me, float v) {
		me.SetAnchoredPos(v, v);
	}

	public static void SetAnchoredPos(this RectTransform me, Vector2 pos) {
		me.SetAnchoredPos(pos.x, pos.y);
	}
	#endregion RectTransform

	/// <summary>
	/// Both shorter overloads pass a size of (-1, -1), which the full overload treats as fit to the
	/// label; this one also uses a gray button and white text.
	/// </summary>
	public static Button AddButton(this Transform me, String name, Vector3 position, int fontSize, Action action) {
		return me.AddButton(name, position, new Vector2(-1, -1), Color.gray, Color.white, fontSize, action);
	}

	public static Button AddButton(this Transform me, String name, Vector3 position, Color buttonColor, Color textColor, int fontSize, Action action) {
		return me.AddButton(name, position, new Vector2(-1, -1), buttonColor, textColor, fontSize, action);
	}

	public static Button AddButton(this Transform me, String name, Vector3 position, Vector2 sizeDelta, Color buttonColor, Color textColor, int fontSize, Action action) {
		// Builds a GameObject whose Image is the button's target graphic and whose child Text is
		// the label; action is wrapped as the onClick listener.
		GameObject buttonObj = new GameObject("Button");
		var buttonImage = buttonObj.AddComponent<Image>();
		Button button = buttonObj.AddComponent<Button>();
		// Assigning parent this way keeps the world transform, so localScale is reset to one
		// afterwards to drop any scaling inherited from the parent.
		buttonImage.transform.parent = me;
		button.transform.localScale = Vector3.one;
		button.targetGraphic = buttonImage;
		button.onClick.AddListener(new UnityEngine.Events.UnityAction(action));

		GameObject textObj = new GameObject("Text");
		textObj.transform.parent = buttonObj.transform;
		var text = textObj.AddComponent<Text>();
		text.rectTransform.localScale = Vector3.one;
		// Anchors from zero to one with a zero sizeDelta make the label stretch over the whole
		// button.
		text.rectTransform.sizeDelta = Vector2.zero;
		text.rectTransform.anchorMin = Vector2.zero;
		text.rectTransform.anchorMax = Vector2.one;
		text.rectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
		text.text = name;
		// Takes the first Font among the loaded resources, so at least one must be loaded, and
		// which font is picked is not fixed.
		text.font = Resources.FindObjectsOfTypeAll<Font>()[0];
		text.fontSize = fontSize;
		text.color = textColor;
		text.alignment = TextAnchor.MiddleCenter;
		// Overflow in both directions keeps the label unwrapped, so preferredWidth measures it on
		// a single line.
		text.horizontalOverflow = HorizontalWrapMode.Overflow;
		text.verticalOverflow = VerticalWrapMode.Overflow;

		// A non-positive size component means fit to the text, measured after font and fontSize
		// are set. Example: a preferredWidth of 100 and a preferredHeight of 20 give a 140 by 40
		// button.
		float width = sizeDelta.x > 0 ? sizeDelta.x : (text.preferredWidth + text.preferredHeight * 2);
		float height = sizeDelta.y > 0 ? sizeDelta.y : (text.preferredHeight * 2);
		buttonImage.rectTransform.sizeDelta = new Vector2(width, height);
		buttonImage.rectTransform.anchoredPosition = Vector3.zero;
		// localPosition is assigned after anchoredPosition, so position is the placement the
		// button finally keeps.
		buttonImage.rectTransform.localPosition = position;
		buttonImage.color = buttonColor;

		return button;
	}

	/// <summary>
	/// Resets position and rotation only; localScale is left unchanged.
	/// </summary>
	public static void ResetLocalOrigin(this Transform me) {
		me.localPosition = Vector3.zero;
		me.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Re-parents keeping the world transform, then snaps to the parent's origin and orientation;
	/// the scale adjusted by the re-parent stays.
	/// </summary>
	public static void SetParentOrigin(this Transform me, Transform parent) {
		me.SetParent(parent, true);
		me.ResetLocalOrigin();
	}

	/// <summary>
	/// Re-parents under the transform of a component, keeping the world position.
	/// </summary>
	public static void SetParent(this Transform me, Component parent) {
		me.SetParent(parent.transform);
	}

	/// <summary>
	/// Counts direct children whose own active flag is set, even when the hierarchy above is
	/// inactive; grandchildren are not counted.
	/// </summary>
	public static int ChildCountActive(this Transform me) {
		int count = 0;
		foreach (Transform child in me) if (child.gameObject.activeSelf) ++count;
		return count;
	}

	/// <summary>
	/// Builds the world rotation in two steps: a swing that turns selfForward onto direction, then
	/// a twist about selfForward that brings the swung selfUp as close as possible to worldUp
	/// projected onto the plane perpendicular to direction. Unlike Transform.LookAt, the object's
	/// own forward and up axes are supplied as selfForward and selfUp.
	/// </summary>
	public static void LookAt(this Transform me, Vector3 direction, Vector3 worldUp, Vector3 selfForward, Vector3 selfUp) {
		// 自分の正面をdirection方向に向かせるために必要な回転を計算
		var interCross = Vector3.Cross(selfForward, direction);
		var angle = Vector3.Angle(selfForward, direction);
		var diff = Quaternion.AngleAxis(angle, interCross);
		// worldUpをdirectionに垂直な平面へ射影したベクトルを求める
		var rotWorldUp = Vector3.ProjectOnPlane(worldUp, direction);
		// 仮にselfUpをdiff分回転させておく
		var resUp = diff * selfUp;
		// resUpをworldUpベクトルにできるだけ近づけるために、rotWorldUpベクトルまで回してみる
		var resUpCross = Vector3.Cross(resUp, rotWorldUp);
		// 回したベクトルrotWorldUpの方がresUpより回転が大きかったら逆回転になるので、プラスマイナス判定しておく
		var sign = Mathf.Sign(Vector3.Dot(resUpCross, diff * selfForward));
		// resUpベクトルをrotWorldUpベクトルに最短で近づけるために回す角度を求める
		var angle2 = Vector3.Angle(resUp, rotWorldUp);
		// sign * angle2度だけdiffをselfForward周りで回転
		var rotSelfForward = Quaternion.AngleAxis(sign * angle2, selfForward);
		// Multiplying on the right applies the twist about selfForward before the swing, which
		// equals turning about direction after it, so the forward alignment from diff is kept.
		diff = diff * rotSelfForward;

		// The result replaces the world rotation outright; the previous rotation plays no part.
		me.rotation = diff;
	}
}
