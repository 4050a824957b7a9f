/*
 * Vector3 helpers that drop one axis to produce a Vector2 and split a straight line into evenly
 * spaced points.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Vector3Extensions
{
    /// <summary>
    /// x, y, zをx,z としてVector2に変換します
    /// </summary>
    public static Vector2 ToXZVector2(this Vector3 self) { return new Vector2(self.x, self.z); }

    /// <summary>
    /// x, y, zをx, y としてVector2に変換します
    /// </summary>
    public static Vector2 ToXYVector2(this Vector3 self) { return new Vector2(self.x, self.y); }

    /// <summary>
    /// Returns points spaced segmentLength apart along the line, excluding from and ending with to.
    /// Example: 2.5 units with a length of 1 gives points at 1, 2 and 2.5; with exactly 2 units,
    /// the last two points coincide at 2.
    /// </summary>
    public static List<Vector3> GetSegmentsTo(this Vector3 from, Vector3 to, float segmentLength) {
        var points = new List<Vector3>();
        var diff = to - from;
        var length = Mathf.FloorToInt(diff.magnitude / segmentLength);
        for (int i = 0; i < length; i++) {
            points.Add(from + diff.normalized * (i + 1) * segmentLength);
        }
        points.Add(to);
        return points;
    }
}
