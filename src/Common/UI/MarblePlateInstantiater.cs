/*
 * Creates the marble plate prefab under a parent after checking the parent's size against a
 * 30-unit frame width and height. It prefers the ResidentPrefabs copy and otherwise logs a warning
 * and loads the prefab by path.
 */
namespace Belretec.Common.UI
{
  using UnityEngine;

  public class MarblePlateInstantiater : WindowPrefabInstantiater
  {
    private const string PrefabPath = "Prefabs/Common/UI/MarblePlate";

    private const float VerticalFrameWidth = 30;

    private const float HorizontalFrameHeight = 30;

    public static MarblePlate CreatePlate(RectTransform parentTransform)
    {
      WindowPrefabInstantiater.CheckParentSize(parentTransform, VerticalFrameWidth, HorizontalFrameHeight);

      if (ResidentPrefabs.Instance != null && ResidentPrefabs.Instance.MarblePlatePrefab != null)
      {
        return CreateByComponent<MarblePlate>(ResidentPrefabs.Instance.MarblePlatePrefab, parentTransform);
      }
      else
      {
        Debug.LogWarning("load and build {0}. cannot find {1}".Fmt(typeof(MarblePlate).Name, typeof(ResidentPrefabs).Name));
        return Create<MarblePlate>(PrefabPath, parentTransform);
      }
    }
  }
}
