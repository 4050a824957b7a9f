/*
 * Builds the ordered list of animation states that plays a gacha summon result: an opening omen
 * and touch wait, one block per reward, then a cleanup. Init supplies the encyclopedia lookup,
 * PreloadAssets loads captain and card assets for the draw, and BuildSequence returns states that
 * are played later, so the lambdas inside run at play time, not at build time. Each reward takes
 * one of three paths (item, card-only, or full unit entrance), chosen from IsItem, rank,
 * encyclopedia state and the abbreviation setting. currentRewardInfo carries the reward being
 * shown from InitLoop to the card disappearance step that closes its block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Effect;
using Belretec.Common.Enum;
using UnityEngine;

using Belretec.Common;
using Belretec.Common.LegacyAnimation;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Settings;

namespace Belretec.Summon.Effect
{
    public class SummonEffectSequenceBuilder : MonoBehaviour
    {
        [SerializeField] private LegacyAnimationSequencer sequencer;
        [SerializeField] private FlameColorChanger flameColorChanger;
        [SerializeField] private HallColorChanger hallColorChanger;
        [SerializeField] public SummonCaptainController captainController;
        [SerializeField] private SummonCardController cardController;
        [SerializeField] private TimeScaleChanger timeScaleChanger;

        /// <summary>
        /// Indexed by the drawn omen type cast to int; element 0 is the fallback whenever the draw
        /// yields nothing or throws.
        /// </summary>
        [SerializeField, Header("Clip")] private List<SkippableAnimationModel> omens;

        /// <summary>
        /// This list and the other untooltipped lists are indexed by the clamped rank from
        /// SelectRank, so each needs an element at every rank a draw can reach, up to index 4.
        /// </summary>
        [SerializeField] private List<SkippableAnimationModel> preAppearUnit;

        /// <summary>
        /// Read at rank - 2 and only when rank is at least 2; e.g. a reward with Rank 5 clamps to 4
        /// and reads element 2.
        /// </summary>
        [SerializeField,Tooltip("他と違ってSR=0,UR=1,L=2に対応している")]
        private List<SkippableAnimationModel> secondPreAppearHighRareUnit;
        /// <summary>
        /// Read at rank - 3 and only when rank is at least 3, so clamped rank 4 reads element 1.
        /// </summary>
        [SerializeField,Tooltip("他と違ってUR=0,L=1に対応している")]
        private List<SkippableAnimationModel> thirdPreAppearHighRareUnit;
        [SerializeField] private List<SkippableAnimationModel> appearUnits;
        [SerializeField] private List<SkippableAnimationModel> turnUnits;
        [SerializeField] private List<SkippableAnimationModel> disappearUnits;

        [SerializeField] private List<SkippableAnimationModel> appearCards;
        [SerializeField] private List<SkippableAnimationModel> disappearCards;
        [SerializeField] private List<SkippableAnimationModel> onlyCards;
        [SerializeField] private SkippableAnimationModel appearItem;
        [SerializeField] private SkippableAnimationModel disappearItem;

        [SerializeField] private SkippableAnimationModel finalization;

        [SerializeField] private SoundInfo touchSound;
        [SerializeField] private SoundInfo flameSound;

        /// <summary>
        /// Seconds waited after the last reward block before the flame sound stops and the scene is
        /// reset.
        /// </summary>
        [SerializeField] private float resultWaitTime = 1.0f;

        /// <summary>
        /// Seconds skipping stays blocked on a flame change for clamped ranks below 3; the next
        /// field is used for ranks 3 and 4, and lockTimeTurnUnit while a unit turns.
        /// </summary>
        [SerializeField, Header("Control")] private float lockTimeChangeFlame = .7f;
        [SerializeField] private float lockTimeChangeFlameURandL = 1f;
        [SerializeField] private float lockTimeTurnUnit = 1f;

        /// <summary>
        /// Reward whose block is playing; set by InitLoop at play time and read by the
        /// DisappearCard step that ends the same block.
        /// </summary>
        private RewardTreasureInfo currentRewardInfo;

        /// <summary>
        /// Takes a card id and tells whether it is already in the encyclopedia; it must be set by
        /// Init before PreloadAssets or BuildSequence, since both can reach
        /// IsAlreadyRegisteredInEncyclopedia.
        /// </summary>
        private Func<long, bool> existInEncyclopedia;

        /// <summary>
        /// Captured by the first state of a sequence and written back by the cleanup state, so the
        /// camera ends where it was when the sequence started.
        /// </summary>
        private Vector3 cameraDefaultPosition;
        private Quaternion cameraDefaultRotation;

        public void Init(Func<long, bool> existInEncyclopedia)
        { this.existInEncyclopedia = existInEncyclopedia; }

        /// <summary>
        /// Reflects only the captain controller's loading; the card preload is not part of this
        /// check.
        /// </summary>
        public bool IsCompletePreloadings => captainController.IsCompleteLoading;

        /// <summary>
        /// Captain assets are requested only for rewards that will play the full unit entrance,
        /// deduplicated by card id so a card drawn twice loads once, while card assets cover every
        /// reward; all coroutines go to SafeStartCoroutinesParallel together and its Coroutine is
        /// returned.
        /// </summary>
        public Coroutine PreloadAssets(DrawGachaResponseInfo gacharResponseInfo)
        {
            List<IEnumerator> coroutineList = new List<IEnumerator>();

            coroutineList = captainController
                .PreloadCaptainAssets(gacharResponseInfo.rewardInfo.treasureInfos
                    .Where(reward =>!ShouldOnlyCardEffect(reward,gacharResponseInfo))
                    .Select(reward => SummonEffectRoot.GetGachaRewardCardId(reward))
                    .Distinct())
                .ToList();
            coroutineList.Add(cardController.PreloadCardAssets(gacharResponseInfo.rewardInfo.treasureInfos));

            return CoroutineRunner.Instance.SafeStartCoroutinesParallel(coroutineList);
        }

        /// <summary>
        /// Uses a voice wait state bound to the captain controller; the overload below lets a
        /// caller put its own state at that step.
        /// </summary>
        public List<ILegacyAnimationState> BuildSequence(DrawGachaResponseInfo gachaResponseInfo){
            return BuildSequence(gachaResponseInfo, new WaitFinishVoiceState(captainController));
        }

        /// <summary>
        /// States such as blockSkipState, resetHallColorState and showCardNew are single instances
        /// added at many points, so each runs several times per sequence. The opening saves the
        /// camera pose, starts the flame sound, plays an omen picked for the best reward and waits
        /// for a touch, with blockSkipState on both sides of the wait.
        /// </summary>
        public List<ILegacyAnimationState> BuildSequence(DrawGachaResponseInfo gachaResponseInfo, ILegacyAnimationState waitFinishVoiceState)
        {
            var resetHallColorState = new ActionAnimationState(hallColorChanger.ResetHallColor, hallColorChanger.ForceResetHallColor);
            var blockSkipState = new BlockSkippingAnimationState();
            // These three states block skipping for their configured seconds through
            // SummonEffectRoot; each reward block picks one flame state by rank, and only the unit
            // path uses turnUnitState.
            var changeFlameState = new ActionAnimationState(() =>
            {
                SummonEffectRoot.Instance.BlockSkippingFor(lockTimeChangeFlame);
            });
            var changeFlameStateURandL = new ActionAnimationState(() =>
            {
                SummonEffectRoot.Instance.BlockSkippingFor(lockTimeChangeFlameURandL);
            });
            var turnUnitState = new ActionAnimationState(() =>
            {
                SummonEffectRoot.Instance.BlockSkippingFor(lockTimeTurnUnit);
            });
            
            var updateTalkState = new ActionAnimationState(captainController.UpdateTalkWords);
            var playFlameSoundState = new ActionAnimationState(PlayFlameSound);
            var stopFlameSoundState = new ActionAnimationState(StopFlameSound);
            var showCardNew = new ActionAnimationState(cardController.ShowCardNew);
            var hideCardNew = new ActionAnimationState(cardController.HideCardNew);
            
            var resetTimeScaleState = new ActionAnimationState(timeScaleChanger.ResetTimeScale);
            var appearUnitState = new ActionAnimationState(captainController.AppearUnit);
            var startTurnState = new ActionAnimationState(onComplete: captainController.StartTurnAnim);
            var startTurnedState = new ActionAnimationState(onComplete: captainController.StartTurnedAnim);
            var disappearUnitState = new ActionAnimationState(captainController.DisappearUnit);

            var newSequenceList = new List<ILegacyAnimationState>
            {
                new ActionAnimationState(() =>
                {
                    cameraDefaultPosition = Camera.main.transform.localPosition;
                    cameraDefaultRotation = Camera.main.transform.localRotation;
                }),
                playFlameSoundState,
                new SingleAnimationState(SelectOmenModel(gachaResponseInfo.rewardInfo.treasureInfos)),
                blockSkipState,
                new WaitTouchState(touchSound),
                blockSkipState,
                resetHallColorState,  
            };
            foreach (var reward in gachaResponseInfo.rewardInfo.treasureInfos)
            {
                // Per-reward copy captured by the lambdas below, which run only when the sequence
                // plays.
                var rewardForDelegate = reward;
                // Rank and flame color are fixed at build time; e.g. Rank 4 gives rank 3, flame
                // color 3 and the longer flame lock.
                var rank = SelectRank(rewardForDelegate, gachaResponseInfo);
                var flameColorId = SelectFlameColorId(rank);
                // Runs first in each block so the card, the captain's card id and the New flag
                // match this reward before any of its clips play.
                newSequenceList.Add(new ActionAnimationState(() => InitLoop(rewardForDelegate, gachaResponseInfo)));
                newSequenceList.Add(hideCardNew);
                newSequenceList.Add(blockSkipState);
                if (rank >= 3)
                {
                    newSequenceList.Add(changeFlameStateURandL);
                }
                else
                {
                    newSequenceList.Add(changeFlameState);
                }
                
                // Items always take this branch; ShouldOnlyCardEffect also returns true for them,
                // so this check has to come first.
                if (ShouldItemEffect(reward))
                {
                    // The flame changes without a ripple, and the color is set again after the
                    // hall reset.
                    newSequenceList.Add(new ActionAnimationState(() => flameColorChanger.ChangeColorWithoutRipple(flameColorId)));
                
                    newSequenceList.Add(new SingleAnimationState(appearItem));
                    newSequenceList.Add(resetHallColorState);
                    newSequenceList.Add(new ActionAnimationState(() => flameColorChanger.SetColor(flameColorId)));
                    newSequenceList.Add(blockSkipState);
                    newSequenceList.Add(new SingleAnimationState(disappearItem));
                }else if (ShouldOnlyCardEffect(reward,gachaResponseInfo))
                {
                    newSequenceList.Add(new ActionAnimationState(() => flameColorChanger.ChangeColorWithoutRipple(flameColorId)));
                
                    newSequenceList.Add(showCardNew);
                    newSequenceList.Add(new SingleAnimationState(onlyCards[rank]));
                    newSequenceList.Add(resetHallColorState);
                    newSequenceList.Add(new ActionAnimationState(() => flameColorChanger.SetColor(flameColorId)));
                    newSequenceList.Add(blockSkipState);
                    newSequenceList.Add(new SingleAnimationState(disappearCards[rank]));
                }
                else
                {
                    // Full entrance: talk words, a flame change with ripple, then pre-appear clips
                    // whose count grows with rank.
                    newSequenceList.Add(updateTalkState);
                    newSequenceList.Add(new ActionAnimationState(() => flameColorChanger.ChangeColor(flameColorId)));
                    newSequenceList.Add(new SingleAnimationState(preAppearUnit[rank]));
                    // Once the pre-appear clip completes, the ripple is skipped and the flame is
                    // set to its final color.
                    newSequenceList.Add(new ActionAnimationState(onComplete: () => {flameColorChanger.SkipRipple(flameColorId);
                        flameColorChanger.SetColor(flameColorId);
                    }));

                    // Rank 2 darkens the hall and adds one extra clip, ranks 3 and 4 add a third;
                    // clamped rank 4 plays preAppearUnit[4], secondPreAppearHighRareUnit[2] and
                    // thirdPreAppearHighRareUnit[1].
                    if (rank >= 2)
                    {
                        newSequenceList.Add(new ActionAnimationState(onComplete: () => hallColorChanger.DarkenHallColor()));
                        newSequenceList.Add(blockSkipState);
                        newSequenceList.Add(new SingleAnimationState(secondPreAppearHighRareUnit[rank-2]));
                        if (rank >= 3)
                        {
                            newSequenceList.Add(blockSkipState);
                            newSequenceList.Add(new SingleAnimationState(thirdPreAppearHighRareUnit[rank-3]));
                        }
                    }
                    
                    newSequenceList.Add(blockSkipState);
                    newSequenceList.Add(new SingleAnimationState(appearUnits[rank]));
                    // Turn order: start turn, block skipping for lockTimeTurnUnit, turn clip,
                    // turned state, then waitFinishVoiceState sits before the unit's disappear
                    // clip.
                    newSequenceList.Add(startTurnState);
                    newSequenceList.Add(blockSkipState);
                    newSequenceList.Add(turnUnitState);
                    newSequenceList.Add(new SingleAnimationState(turnUnits[rank]));
                    newSequenceList.Add(startTurnedState);
                    newSequenceList.Add(blockSkipState);
                    newSequenceList.Add(waitFinishVoiceState);
                    newSequenceList.Add(new SingleAnimationState(disappearUnits[rank]));
                    // The New mark, time scale reset and unit removal come after the unit's exit
                    // clip and before the card clips.
                    newSequenceList.Add(showCardNew);
                    newSequenceList.Add(resetTimeScaleState);
                    newSequenceList.Add(disappearUnitState);
                    newSequenceList.Add(blockSkipState);
                    newSequenceList.Add(new SingleAnimationState(appearCards[rank]));
                    newSequenceList.Add(new SingleAnimationState(disappearCards[rank]));
                    newSequenceList.Add(resetHallColorState);
                }
                // Reads currentRewardInfo when it runs, which is the reward set by this block's
                // InitLoop.
                newSequenceList.Add(new ActionAnimationState(() => cardController.DisappearCard(currentRewardInfo)));
            }
            
            // Closing: wait, stop the flame sound, restore the default flame, clear units, voices
            // and cards, reset the hall, put the camera back, then play the finalization clip.
            newSequenceList.Add(new WaitTimeState(resultWaitTime));
            newSequenceList.Add(stopFlameSoundState);

            newSequenceList.Add(new ActionAnimationState(() =>
            {
                flameColorChanger.SetColor(flameColorChanger.DefaultColorId);
                captainController.ClearUnitBodies();
                captainController.ClearVoices();
                cardController.ClearCards();
                hallColorChanger.ResetHallColor();
                Camera.main.transform.localPosition = cameraDefaultPosition;
                Camera.main.transform.localRotation = cameraDefaultRotation;
                Debug.Log("Finish Summon Animation");
            }));

            newSequenceList.Add(new SingleAnimationState(finalization));
            newSequenceList.Add(blockSkipState);
            return newSequenceList;
        }

        /// <summary>
        /// Picks the reward with the highest Rank, scoring items as 1, then passes that reward's
        /// own Rank to the omen weights; e.g. ranks 2 and 4 plus an item select the Rank 4 card.
        /// </summary>
        SkippableAnimationModel SelectOmenModel(List<RewardTreasureInfo> rewardInfos)
        {
            var maxRarityReward =
                rewardInfos.MaxBy(reward => reward.IsItem ? 1 : reward.Rank);

            // The chain goes from the scene's SummonResult to its gacha data, omen set id, weights
            // and a weighted draw; GetOrElse gives omens[0] when a step yields no value, and an
            // exception is logged as a warning and also falls back to omens[0].
            try
            {
                return SceneTransitionManager.Instance.GetCurrentSceneArg<SummonResult>()
                    .FlatMap(summonResult => BaseStorage<GachaStorage, GachaData>.Instance.GetDataById(summonResult.gachaId))
                    .Map(gachaData => gachaData.summonOmenSetId)
                    .Map(omenSetId => 
                    BaseStorage<SummonOmenRatioStorage,SummonOmenRatioData>.Instance.GetOmenTypeWeightsForDraw(omenSetId, maxRarityReward.Rank))
                    .Map(dicForDraw => WeightedRandomDrawerInt<SummonEffectOmenType>.Draw(dicForDraw))
                    .Map(omenType =>  omens[(int)omenType])
                    .GetOrElse(omens[0]);
            }
            catch(Exception e)
            {
                Debug.LogWarningFormat("cannot draw omen at random {0}",e);
                return omens[0];
            }
        }
        
        /// <summary>
        /// Flame color ids match the clamped rank one to one, 0 to 4.
        /// </summary>
        int SelectFlameColorId(int rank)
        {
            return rank;
        }

        /// <summary>
        /// Rank 1 gives 0, Rank 5 gives 4, Rank 7 still gives 4 and Rank 0 or below gives 0.
        /// </summary>
        int SelectRank(RewardTreasureInfo rewardInfo, DrawGachaResponseInfo responseInfo)
        {
            return Mathf.Clamp(rewardInfo.Rank - 1, 0, 4);
        }

        /// <summary>
        /// CurrentCardId changes only for rewards on the full entrance path; item and card-only
        /// rewards leave the previous value in place.
        /// </summary>
        void InitLoop(RewardTreasureInfo rewardInfo, DrawGachaResponseInfo responseInfo)
        {
            currentRewardInfo = rewardInfo;
            cardController.AppearCard(currentRewardInfo);
            if (!ShouldOnlyCardEffect(currentRewardInfo, responseInfo))
                captainController.CurrentCardId = SummonEffectRoot.GetGachaRewardCardId(rewardInfo);
            cardController.isNew = !IsAlreadyRegisteredInEncyclopedia(rewardInfo, responseInfo);
        }

        bool ShouldItemEffect(RewardTreasureInfo rewardInfo)
        {
            return rewardInfo.IsItem;
        }


        /// <summary>
        /// Checks in order: items always abbreviate, Rank above 2 never does, a card not yet
        /// registered never does, otherwise the LocalSetting flag decides; e.g. a known Rank 2 card
        /// abbreviates only when AbbreviateSummonEffect is on.
        /// </summary>
        bool ShouldOnlyCardEffect(RewardTreasureInfo rewardInfo, DrawGachaResponseInfo responseInfo)
        {
            if (rewardInfo.IsItem) return true;
            if (rewardInfo.Rank > 2) return false;
            if (!IsAlreadyRegisteredInEncyclopedia(rewardInfo, responseInfo))
                return false;
            return LocalSetting.AbbreviateSummonEffect;
        }

        /// <summary>
        /// A card counts as registered if the lookup knows its id or a card with the same id
        /// appears earlier in this draw, so with the same card drawn twice the first copy is new
        /// and the second is not.
        /// </summary>
        bool IsAlreadyRegisteredInEncyclopedia(RewardTreasureInfo rewardInfo, DrawGachaResponseInfo responseInfo)
        {
            if (rewardInfo.IsItem)
                return false;

            if (rewardInfo.IsCard)
            {
                var cardId = rewardInfo.TreasureCardId;
                var isSameCardInDrewRewards = false;
                foreach (var rewardInfoWork in responseInfo.rewardInfo.treasureInfos)
                {
                    if (!rewardInfoWork.IsCard)
                        continue;

                    // Stops on reaching this reward, compared with ==, so only rewards before it
                    // are checked.
                    if (rewardInfo == rewardInfoWork)
                        break;

                    if (cardId == rewardInfoWork.TreasureCardId)
                    {
                        isSameCardInDrewRewards = true;
                        break;
                    }
                }

                return existInEncyclopedia(cardId) || isSameCardInDrewRewards;
            }

            // Reached by rewards that are neither item nor card; they count as not registered.
            Debug.LogErrorFormat("unexpected rewardInfo {0}", rewardInfo);
            
            return false;
        }

        void PlayFlameSound()
        {
            // With no SoundInfo assigned, both play and stop do nothing.
            if (flameSound == null)
                return;
            
             flameSound.Play();
        }

        void StopFlameSound()
        {
            if (flameSound == null)
                return;

            flameSound.Stop();
        }

        /// <summary>
        /// Stops the flame sound whenever the object is disabled, including partway through a
        /// sequence.
        /// </summary>
        void OnDisable()
        {
            StopFlameSound();
        }
    }
}
