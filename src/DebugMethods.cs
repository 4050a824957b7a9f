using UnityEngine;

public static class DebugMethods
{
	public static void DrawArrow(Vector3 start, Vector3 end, float duration = 0f, float portion = 0.2f)
	{
		// With portion 0.2 the split point sits 80% of the way along, so the last fifth is drawn
		// red as the head.
		Vector3 tmp = Vector3.Lerp(start, end, 1f - portion);
		Debug.DrawLine(start, tmp, Color.white, duration);
		Debug.DrawLine(tmp, end, Color.red, duration);
	}
}
