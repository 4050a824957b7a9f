using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Layer, child and canvas-size helpers for engine objects, used by the island and the battle.
/// </summary>
public static class EngineObjectExtensions
{
    /// <summary>
    /// Puts the object and every descendant on the layer.
    /// </summary>
    public static void SetLayerRecursively(this GameObject gameObject, int layer)
    {
        gameObject.layer = layer;
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetLayerRecursively(layer);
        }
    }

    public static void SetLayerRecursively(this GameObject gameObject, string layerName)
    {
        gameObject.SetLayerRecursively(LayerMask.NameToLayer(layerName));
    }

    public static void SetLayerRecursively(this Component component, int layer)
    {
        component.gameObject.SetLayerRecursively(layer);
    }

    public static GameObject GetChild(this GameObject gameObject, int index)
    {
        return gameObject.transform.GetChild(index).gameObject;
    }

    /// <summary>
    /// The size of the canvas in its own units: the screen divided by the scale that the scaler
    /// applies when it matches the reference resolution by width, height or a blend of both.
    /// </summary>
    public static Vector2 GetCanvasSize(this CanvasScaler canvasScaler)
    {
        var screen = new Vector2(Screen.width, Screen.height);
        var reference = canvasScaler.referenceResolution;
        var logWidth = (float)System.Math.Log(screen.x / reference.x, 2);
        var logHeight = (float)System.Math.Log(screen.y / reference.y, 2);
        var scale = Mathf.Pow(2, Mathf.Lerp(logWidth, logHeight, canvasScaler.matchWidthOrHeight));
        return screen / scale;
    }
}
