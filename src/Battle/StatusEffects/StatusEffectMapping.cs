/*
 * Maps icon sprites to detail sprites from a serialized list of pairs. MapDic rebuilds the lookup
 * from that list whenever the cached dictionary reports null or empty. Duplicate icons in the list
 * make ToDictionary throw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belretec.Battle.StatusEffects {
  public class StatusEffectMapping : ScriptableObject {
    [SerializeField] List<StatusEffetctPair> mapping;

    Dictionary<Sprite, Sprite> mapDic
      = new Dictionary<Sprite, Sprite>();

    public Dictionary<Sprite, Sprite> MapDic {
      get {
        if (mapDic.IsNullOrEmpty()) mapDic = mapping.ToDictionary(m => m.icon, m => m.detail);
        return mapDic;
      }
    }

    void Start() {
      var dic = MapDic;
    }
  }
}
