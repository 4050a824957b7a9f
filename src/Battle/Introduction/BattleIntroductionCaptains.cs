/*
 * Maps each unit colour to one of five serialized portraits and fans captain data out to them.
 * Init rebuilds the map and returns a parallel block that initialises the portrait of each given
 * captain. FlashAllCaptainsAnimation flashes every mapped portrait, whether or not a captain was
 * given for it.
 */
using AnimationBlockLibrary;
using Belretec.Common.Enum;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Introduction
{
    public class BattleIntroductionCaptains : MonoBehaviour
    {
        public BattleIntroductionPortrait redCaptain;
        public BattleIntroductionPortrait blueCaptain;
        public BattleIntroductionPortrait greenCaptain;
        public BattleIntroductionPortrait yellowCaptain;
        public BattleIntroductionPortrait cyanCaptain;

        /// <summary>
        /// Filled by Init and empty until then, so a flash requested earlier adds no portrait
        /// blocks.
        /// </summary>
        Dictionary<UnitColor, BattleIntroductionPortrait> captains = new Dictionary<UnitColor, BattleIntroductionPortrait>();

        public AnimationBlock Init(IEnumerable<BattleCaptainInfo> captainInfos)
        {
            // The indexer overwrites existing keys, so calling Init again replaces the entries
            // instead of throwing.
            captains[UnitColor.Red] = redCaptain;
            captains[UnitColor.Blue] = blueCaptain;
            captains[UnitColor.Green] = greenCaptain;
            captains[UnitColor.Yellow] = yellowCaptain;
            captains[UnitColor.Cyan] = cyanCaptain;

            return InitPortraits(captainInfos);
        }

        private AnimationBlock InitPortraits(IEnumerable<BattleCaptainInfo> captainInfos)
        {
            var anim = new ParallelAnimationCollection();
            foreach (var captainInfo in captainInfos)
            {
                // Two infos with the same colour would both initialise the same portrait in
                // parallel.
                anim.Add(GetPortrait(captainInfo.color).Init(captainInfo.cardId));
            }
            return anim;
        }


        private BattleIntroductionPortrait GetPortrait(UnitColor color)
        {
            BattleIntroductionPortrait ret;
            try
            {
                ret = captains[color];
            }
            catch (KeyNotFoundException)
            {
                // A colour outside the five mapped ones is logged and yields null.
                Debug.LogError("No BattleIntroductionPortrait found of color " + color + "!");
                ret = null;
            }
            return ret;
        }

        public AnimationBlock FlashAllCaptainsAnimation()
        {
            var anim = new ParallelAnimationCollection();
            foreach (var captainInfo in captains)
            {
                anim.Add(captainInfo.Value.FlashAnimation());
            }
            return anim;
        }
    }
}
