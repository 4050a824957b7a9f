/*
 * Extension method that creates a CornerDecoration under a parent. It prefers the prefab held by
 * ResidentPrefabs and otherwise logs a warning and loads the prefab from its path.
 */
namespace Belretec.Common.UI
{
  using UnityEngine;
  using static Belretec.Common.PrefabInstantiater;

  public static class CornerDecorationInstantiater
  {
    private const string PrefabPath = "Prefabs/Common/UI/CornerDecoration";

    public static CornerDecoration CreateDecoration(this RectTransform parentTransform)
    {
      if (ResidentPrefabs.Instance != null && ResidentPrefabs.Instance.CornerDecorationPrefab != null)
      {
        return CreateByComponent<CornerDecoration>(ResidentPrefabs.Instance.CornerDecorationPrefab, parentTransform);
      }
      else
      {
        Debug.LogWarning("load and build {0}. cannot find {1}".Fmt(typeof(CornerDecoration).Name, typeof(ResidentPrefabs).Name));
        return Create<CornerDecoration>(PrefabPath, parentTransform);
      }
    }
  }
}
