/*
 * Draws a debug line from start to end, white at first and then red over the final portion
 * fraction.
 */
using UnityEngine;

public static class DebugMethods
{
	public static void DrawArrow(Vector3 start, Vector3 end, float duration = 0f, float portion = 0.2f)
	{
		Vector3 splitPoint = Vector3.Lerp(start, end, 1f - portion);
		Debug.DrawLine(start, splitPoint, Color.white, duration);
		Debug.DrawLine(splitPoint, end, Color.red, duration);
	}
}
