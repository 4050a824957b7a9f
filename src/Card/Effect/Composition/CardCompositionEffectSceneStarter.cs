/*
 * Supplies EffectSceneStarterBase with the resource path of the composition effect prefab; the
 * rest of the starting logic is inherited.
 */
using Belretec.Common;
using Belretec.Common.Effect;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Card.Effect.Composition
{
    public class CardCompositionEffectSceneStarter : EffectSceneStarterBase
    {
        protected override string GetPrefabPath()
        {
            return "Card/CompositionEffect/CompositionEffect";
        }
    }
}
