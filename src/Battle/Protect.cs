/*
 * Decides whether a captain with the Protect passive steps in front of a weakened ally who is
 * being attacked. Activate collects as candidates the attacked, non-invulnerable allies at or
 * below 30 percent of max health, and as protectors the allies holding Protect, each group keyed
 * by current health. It then pairs the strongest protectors with the weakest candidates and picks
 * one couple at random. GenerateResponse marks the target as protected, builds the move-in
 * animations and returns an endAction that clears the mark and moves both units back.
 */
using System;
using Belretec.Battle.LogicalClone;
using AnimationBlockLibrary;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using Belretec.Common;

namespace Belretec.Battle
{
    public class Protect : PassiveSkill
    {
        /// <summary>
        /// Inclusive cutoff; for example, max health 1000 gives 300, so a captain at exactly 300
        /// health qualifies.
        /// </summary>
        public static readonly int cutoffHealthPercent = 30;

        public class ProtectResponse
        {
            public readonly AnimationBlock anim;
            public readonly Func<AnimationBlock> endAction;
            public readonly CaptainUnit protector;

            public ProtectResponse(AnimationBlock anim, Func<AnimationBlock> endAction, CaptainUnit protector)
            {
                this.anim = anim;
                this.endAction = endAction;
                this.protector = protector;
            }
            
            /// <summary>
            /// Emptiness depends only on the protector, which Empty() leaves null together with
            /// endAction.
            /// </summary>
            public bool IsEmpty 
            { 
                get 
                { 
                    return protector == null;
                }
            }

            public static ProtectResponse Empty()
            {
                return new ProtectResponse(AnimationBlock.EmptyAnimation, null, null);
            }
        }

        public static ProtectResponse Activate(Singletons singletons, Player defender, ICollection<Unit> attackedTargets)
        {
            // Candidates are sorted by ascending health, so the weakest come first, while
            // protectors use a reverse comparer, so the highest health comes first.
            var protectCandidates = new SortedDictionary<int, List<CaptainUnit>>();
            var potentialProtectors = new SortedDictionary<int, List<CaptainUnit>>(new ReverseComparer<int>());

            foreach (var captain in defender.camp.GetAllAliveCaptains())
            {
                if (attackedTargets.Contains(captain.Unit) && !captain.Unit.IsInvulnerable() && captain.Health <= (captain.CalculateMaxHealth() * cutoffHealthPercent / 100))
                {
                    List<CaptainUnit> c;
                    if (!protectCandidates.TryGetValue(captain.Health, out c))
                    {
                        c = new List<CaptainUnit>();
                        protectCandidates.Add(captain.Health, c);
                    }
                    c.Add(captain.Unit);
                }

                // A captain can be both a protector and a candidate; the pairing below skips
                // pairing a unit with itself.
                if (captain.passiveSkill is Protect)
                {
                    List<CaptainUnit> c;
                    if (!potentialProtectors.TryGetValue(captain.Health, out c))
                    {
                        c = new List<CaptainUnit>();
                        potentialProtectors.Add(captain.Health, c);
                    }
                    c.Add(captain.Unit);
                }
            }


            // The first protector group and candidate group that yield any couple decide the
            // result. For example, with protectors at 900 and 500 and candidates at 100 and 250,
            // the 900 group is tried against 100 first. Other groups are only reached if every
            // pair there is the same unit.
            foreach (var myUnitsListing in potentialProtectors)
            {
                foreach (var opponentUnitsListing in protectCandidates)
                {
                    var possibleCouples = new List<Tuple<CaptainUnit, CaptainUnit>>();
                    foreach (var myUnit in myUnitsListing.Value)
                    {
                        foreach (var opponentUnit in opponentUnitsListing.Value)
                        {
                            if (myUnit == opponentUnit)
                                continue;
                            possibleCouples.Add(Tuple.Create(myUnit, opponentUnit));
                        }
                    }

                    if (possibleCouples.Count != 0)
                    {
                        // The couple is picked with the battle's own random source rather than
                        // UnityEngine.Random.
                        var couple = possibleCouples[singletons.random.Range(0, possibleCouples.Count)];

                        return GenerateResponse(couple.Item2, couple.Item1);       
                    }
                }
            }
                
            // Reached when there is no candidate, no protector, or the only pairing would be a
            // unit with itself.
            return ProtectResponse.Empty();
        }

        private static ProtectResponse GenerateResponse(CaptainUnit acceptedTarget, CaptainUnit acceptedProtector)
        {
            //lock the target to not allow another protect
            acceptedTarget.isProtectedBy = acceptedProtector;

            // The protector moves to the target's position while the target plays its protected
            // move, both at the same time.
            var anim = new ParallelAnimationCollection();
            anim.Add(new SingleAnimation((callback) =>
            {
                acceptedProtector.MoveToProtect(acceptedTarget.transform.position).Execute(callback);
            }));
            anim.Add(new SingleAnimation ((callback) =>
            {
                acceptedTarget.MoveToProtected().Execute(callback);
            }));

            // isProtectedBy stays set until the caller invokes endAction, which clears it and
            // moves both units back in parallel.
            return new ProtectResponse(anim, () => 
            {
                acceptedTarget.isProtectedBy = null;

                var response = new ParallelAnimationCollection();
                response.Add(acceptedProtector.MoveBackFromProtect());
                response.Add(acceptedTarget.MoveBackFromProtected());
                return response;
            }, acceptedProtector);
        }


    }
}
