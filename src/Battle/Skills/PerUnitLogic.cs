/*
 * Runs a single-unit logic on each targeted unit and records the animation block and end-visual
 * setter of each unit that returned a result. The response exposes those units and a processor
 * that hands both dictionaries to a caller-supplied function. The caller therefore decides how the
 * per-unit animations are combined into one AnimationBlock.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using AnimationBlockLibrary;

namespace Belretec.Battle.Skills
{
    public class PerUnitLogic : ShapelessLogic<TargetResponse<List<Unit>>, PerUnitLogic.PerUnitLogicResponse>
    {
        [SerializeField] OneUnitLogic oneUnitLogic;
        public override PerUnitLogicResponse ApplyLogic(TargetResponse<List<Unit>> target)
        {
            Dictionary<Unit, AnimationBlock> individualAnims = new Dictionary<Unit, AnimationBlock>();
            Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals = new Dictionary<Unit, Action<Func<AnimationBlock>>>();
            for(int i = 0; i < target.target.Count; i++)
            {
                Unit unit = target.target[i];
                OneUnitLogic.OneUnitLogicResponse response = oneUnitLogic.Logic(unit);
                // A null response leaves the unit out of both dictionaries and out of the reported
                // units. A unit listed twice in the target makes Dictionary.Add throw.
                if(response != null)
                {
                    individualAnims.Add(unit, response.animationBlock);
                    individualSetEndVisuals.Add(unit, response.setEndVisual);
                }
            }

            return new PerUnitLogicResponse(individualAnims.Keys, (visual) => visual(individualAnims, individualSetEndVisuals));
        }

        public class PerUnitLogicResponse : LogicResponse
        {
            public readonly IEnumerable<Unit> units;
            public readonly Func<Func<Dictionary<Unit, AnimationBlock>, Dictionary<Unit, Action<Func<AnimationBlock>>>, AnimationBlock>, AnimationBlock> visualProcessor;
            public PerUnitLogicResponse(IEnumerable<Unit> units, Func<Func<Dictionary<Unit, AnimationBlock>, Dictionary<Unit, Action<Func<AnimationBlock>>>, AnimationBlock>, AnimationBlock> visualProcessor)
                : base()
            {
                this.units = units;
                this.visualProcessor = visualProcessor;
            }
        }
    }
}
