using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image helpers used across the client.
/// </summary>
public static class ImageExtensions
{
    /// <summary>
    /// Puts the sprite at a Resources path on the image; a missing sprite leaves it blank.
    /// Returns whether the sprite was found.
    /// </summary>
    public static bool LoadOrBlankFromResources(this Image image, string path)
    {
        var sprite = string.IsNullOrEmpty(path) ? null : Resources.Load<Sprite>(path);
        image.sprite = sprite;
        return sprite != null;
    }
}
