/*
 * Runs a single-captain logic on each targeted captain and regroups the results by the captain's
 * unit, so captain skills can reuse the per-unit response and visuals.
 */
using Belretec.Battle.StatusEffects;
using System;
using System.Collections.Generic;
using UnityEngine;
using Belretec;

namespace Belretec.Battle.Skills
{
    /// <summary>
    /// A PerCaptainLogic takes a OneCaptainLogic (i.e., a Logic that works on a single captain)
    /// and applies that to every targeted Unit.
    /// </summary>
    public class PerCaptainLogic : ShapelessLogic<TargetResponse<List<Captain>>, PerUnitLogic.PerUnitLogicResponse>
    {
        public OneCaptainLogic oneCaptainLogic;

        public override PerUnitLogic.PerUnitLogicResponse ApplyLogic(TargetResponse<List<Captain>> target)
        {
            var individualAnims = new Dictionary<Unit, AnimationBlockLibrary.AnimationBlock>();
            var individualSetEndVisuals = new Dictionary<Unit, Action<Func<AnimationBlockLibrary.AnimationBlock>>>();
            for (int i = 0; i < target.target.Count; i++)
            {
                var captain = target.target[i];
                var response = oneCaptainLogic.Logic(captain);
                // A null response skips that captain, leaving it out of both maps and out of the
                // reported units.
                if (response != null)
                {
                    // Keys are units; Add throws if two targeted captains map to the same Unit.
                    individualAnims.Add(captain.Unit, response.animationBlock);
                    individualSetEndVisuals.Add(captain.Unit, response.setEndVisual);
                }
            }

            // The logic has already run, but the visual waits: the processor hands both maps to
            // whichever visual function it is given later.
            return new PerUnitLogic.PerUnitLogicResponse(individualAnims.Keys,
                visualProcessor: individualVisual => individualVisual(individualAnims, individualSetEndVisuals));
        }
    }
}
