/*
 * Supplies the evolution effect's prefab path to the shared effect-scene starter base.
 */
using Belretec.Common.Effect;

namespace Belretec.Island.Effect.Evolution
{
    public class IslandEvolutionEffectStarter : EffectSceneStarterBase
    {
        protected override string GetPrefabPath()
        {
            return "Island/Evolution/EvolutionEffect";
        }
    }
}
