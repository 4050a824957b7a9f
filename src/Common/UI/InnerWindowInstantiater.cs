/*
 * Creates the inner window prefab under a parent after checking the parent's size against a
 * 100-unit frame width and height. It prefers the ResidentPrefabs copy and otherwise logs a
 * warning and loads the prefab by path.
 */
namespace Belretec.Common.UI
{
  using UnityEngine;

  public class InnerWindowInstantiater : WindowPrefabInstantiater
  {
    private const string PrefabPath = "Prefabs/Common/UI/InnerWindow";

    private const float VerticalFrameWidth = 100;

    private const float HorizontalFrameHeight = 100;

    public static RectTransform CreateWindow(RectTransform parentTransform)
    {
      // The size check runs before either way of creating the window.
      WindowPrefabInstantiater.CheckParentSize(parentTransform, VerticalFrameWidth, HorizontalFrameHeight);

      if (ResidentPrefabs.Instance != null && ResidentPrefabs.Instance.InnerWindowPrefab != null)
      {
        return CreateByComponent<RectTransform>(ResidentPrefabs.Instance.InnerWindowPrefab, parentTransform);
      }
      else
      {
        Debug.LogWarning("load and build {0}. cannot find {1}".Fmt("InnerWindow", typeof(ResidentPrefabs).Name));
        return Create<RectTransform>(PrefabPath, parentTransform);
      }
    }
  }
}
