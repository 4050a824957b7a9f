/*
 * Home-scene singleton that hands out the news popup prefab assigned in the inspector.
 */
using UnityEngine;
using Belretec.Operation.UI;

namespace Belretec.Home
{
  public class HomeAssets : HomeSingletonMonoBehaviour<HomeAssets>
  {
    [SerializeField]
    private NewsPopup newsPopupPrefab;

    public NewsPopup NewsPopupPrefab
    {
      get { return this.newsPopupPrefab; }
    }
  }
}
