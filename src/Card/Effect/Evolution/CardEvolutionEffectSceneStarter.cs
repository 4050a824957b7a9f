/*
 * Supplies EffectSceneStarterBase with the resource path of the evolution effect prefab; the rest
 * of the starting logic is inherited.
 */
using Belretec.Common;
using Belretec.Common.Effect;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Card.Effect.Evolution
{
    public class CardEvolutionEffectSceneStarter : EffectSceneStarterBase
    {
        protected override string GetPrefabPath()
        {

            return "Card/EvolutionEffect/EvolutionEffect";
        }
    }
}
