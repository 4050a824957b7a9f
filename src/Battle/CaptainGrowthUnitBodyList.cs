/*
 * Builds and animates the captain figures on the battle-result growth screen. SetBody runs once
 * per captain. It places a colored base, the captain's unit body posed for the win, loss or draw
 * outcome, its voice and a level-up effect under the given node, and stores them by captain color.
 * OnLvUp later gives the leveled captain a level-up pose, effect and voice, and makes the others
 * whose effect has not been shown clap. All poses come from the captain's DemeanorSet through
 * GetMotion, which yields nothing when the set names an action outside the motion enum or absent
 * from the pose table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Card;
using static Belretec.Card.DemeanorUtility;
using Belretec.CharacterBody;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Elrezo;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Battle
{
    /// <summary>
    /// Guarantees a CaptainGrowthReport on the same GameObject; GrowthReort fetches it, and the
    /// base and effect copy its Canvas sorting.
    /// </summary>
    [RequireComponent(typeof(CaptainGrowthReport))]

    public class CaptainGrowthUnitBodyList : MonoBehaviour
    {
        [SerializeField] LvUpEffect lvUpEffectPrefab;

        /// <summary>
        /// Holds everything SetBody creates for one captain, so OnLvUp can later change its pose,
        /// effect and voice.
        /// </summary>
        struct GrowthUnitInfo
        {
            public DemeanorSet demeanorSet;
            public CaptainUnitBody unitBody;
            public CaptainVoice unitVoice;
            public LvUpEffect lvUpEffect;
        }

        CaptainGrowthReport growthReort;
        /// <summary>
        /// Fetches the component lazily, so the property also works before Awake has run.
        /// </summary>
        public CaptainGrowthReport GrowthReort
        {
            get
            {
                InitGrowthReport();
                return growthReort;
            }
        }

        /// <summary>
        /// True while a level-up voice plays; at most one such voice runs at a time across all
        /// captains.
        /// </summary>
        bool isPlayingVoice;

        /// <summary>
        /// Keyed by captain color, so each color can be set only once; Dictionary.Add throws on a
        /// repeat.
        /// </summary>
        Dictionary<UnitColor, GrowthUnitInfo> growthUnitInfoDic = new Dictionary<UnitColor, GrowthUnitInfo>();

        protected void Awake()
        {
            InitGrowthReport();
        }

        void InitGrowthReport()
        {
            if(growthReort == null)
            {
                growthReort = GetComponent<CaptainGrowthReport>();
            }
        }

        public void SetBody(Transform captainNode, Captain captain, TalkSearchResult talkSearchResult, DemeanorSet demeanorSet)
        {
            // The callbacks below assign into this captured local, and the dictionary stores a
            // copy of it at the end, so a field assigned after that Add would not reach the stored
            // entry.
            var info = new GrowthUnitInfo {
                demeanorSet = demeanorSet
            };

            //UnitBaseMaterialColor
            CreateUnitBase(captainNode, captain.Color);

            //ユニット演出
            SetCaptainUnitBody(captainNode, captain.Unit.GetUnitBodyForResult(), demeanorSet, (unitBody) => {
                info.unitBody = unitBody;
            });

            //ボイス
            SetCaptainVoice(captainNode,
                            captain.Unit.GetVoiceForResult(),
                            talkSearchResult,
                            (unitVoice)=>{
                                info.unitVoice = unitVoice;
                            });

            //レベルアップ演出
            CreateLvUpEffect(captainNode, (effect) => {
                info.lvUpEffect = effect;
            });

            growthUnitInfoDic.Add(captain.Color, info);
        }

        void CreateUnitBase(Transform captainNode, UnitColor color)
        {
            // The base sits at the node's origin, scaled by 30 and tilted 340 degrees about X. Its
            // sprite takes the report canvas's sorting layer and order and the built-in default
            // sprite material.
            SimpleUnitBase unitBase = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.SimpleBase();
            unitBase.SetParent(captainNode);
            unitBase.transform.localPosition = new Vector3(0,0,0);
            unitBase.transform.localScale = new Vector3(30,30,30);
            unitBase.transform.localRotation = Quaternion.Euler(340,0,0);
            unitBase.SetColorMaterial(color);
            SpriteRenderer baseSpriteRenderer = unitBase.GetComponentInChildren<SpriteRenderer>();
            baseSpriteRenderer.sortingLayerID = GrowthReort.Canvas.sortingLayerID;
            baseSpriteRenderer.sortingOrder = GrowthReort.Canvas.sortingOrder;
            baseSpriteRenderer.material = Resources.GetBuiltinResource<Material>("Sprites-Default.mat");
        }

        void SetCaptainUnitBody(Transform captainNode, CaptainUnitBody unitBody, DemeanorSet demeanorSet, Action<CaptainUnitBody> callbackUnitBody)
        {
            // Parented keeping its world position, then moved to 4096 on each axis and set back to
            // the node origin only on the next frame, so it stays away from the origin during the
            // frame its pose is applied.
            unitBody.transform.SetParent(captainNode, true);
            unitBody.transform.localPosition = new Vector3(4096, 4096, 4096);
            unitBody.transform.localScale = new Vector3(45,45,45);
            unitBody.transform.localRotation = Quaternion.Euler(0,180,0);
            unitBody.VanishWeapon();
            InitMotion(unitBody, demeanorSet);

            Action loadedSceneAction = () => {
                unitBody.transform.localPosition = Vector3.zero;
            };

            CoroutineRunner.Instance.SafeDoOnNextFrame(loadedSceneAction);
            callbackUnitBody(unitBody);
        }

        void CreateLvUpEffect(Transform captainNode, Action<LvUpEffect> callbackEffect)
        {
            var effect = Instantiate(lvUpEffectPrefab);
            // The effect's canvas copies the report's sorting layer and order, so it draws at the
            // same level as the report.
            effect.Canvas.sortingLayerID = GrowthReort.Canvas.sortingLayerID;
            effect.Canvas.sortingOrder = GrowthReort.Canvas.sortingOrder;
            effect.SetParent(captainNode);

            callbackEffect(effect);
        }

        void SetCaptainVoice(Transform captainNode, CaptainVoice captainVoice, TalkSearchResult talkSearchResult, Action<CaptainVoice> callbackUnitVoice)
        {
            captainVoice.SetParent(captainNode);
            callbackUnitVoice.SafeCall(captainVoice);
        }

        protected void InitMotion(CaptainUnitBody unitBody, DemeanorSet demeanorSet)
        {
            //現在の戦闘結果をアニメーション込みで再現(遅延炸裂)
            bool isWin = BattleResult.Win((int)OneSceneSingletonMonoBehaviour<BattleResultRepository>.Instance.ResultModel.result);
            // A result that is neither a win nor a loss takes the draw motion.
            bool isLose = BattleResult.Lose((int)OneSceneSingletonMonoBehaviour<BattleResultRepository>.Instance.ResultModel.result);

            var gotMotion = isWin  ? GetWinMotion(demeanorSet) :
                            isLose ? GetLoseMotion(demeanorSet) :
                                     GetDrawMotion(demeanorSet);
            
            // A pose is applied only when one was found; otherwise the body keeps its current
            // pose.
            gotMotion.Foreach(motion => {
                unitBody.CurrentPose = motion;
                unitBody.ResetPose();
                unitBody.UpdatePose();
            });
        }

        protected Option<CaptainUnitBody.Pose> GetMotion<T>(DemeanorSet demeanorSet, Demeanor demeanor
                                  , Dictionary<T, CaptainUnitBody.Pose> poseDict, Func<int, T> converter)
        {
            // GetAction yields an int, and Enum.IsDefined rejects values with no member in T
            // before the cast, so a value like 7 gives None for an enum without a member 7. A
            // defined value missing from poseDict also gives None through the lookup.
            var action = demeanorSet.GetAction(demeanor);

            if(Enum.IsDefined(typeof(T), action))
            {
                return poseDict.GetValueOpt(converter(action));
            }
            
            return new None<CaptainUnitBody.Pose>();
        }

        protected Option<CaptainUnitBody.Pose> GetWinMotion(DemeanorSet demeanorSet)
        {
            return GetMotion<WinMotion>(demeanorSet, Demeanor.Win, BattleResultMotionSetting.winPoseDict, m => (WinMotion)m);
        }

        protected Option<CaptainUnitBody.Pose> GetLoseMotion(DemeanorSet demeanorSet)
        {
            return GetMotion<LoseMotion>(demeanorSet, Demeanor.Lose, BattleResultMotionSetting.losePoseDict, m => (LoseMotion)m);
        }

        protected Option<CaptainUnitBody.Pose> GetDrawMotion(DemeanorSet demeanorSet)
        {
            return GetMotion<DrawMotion>(demeanorSet, Demeanor.Draw, BattleResultMotionSetting.drawPoseDict, m => (DrawMotion)m);
        }

        protected Option<CaptainUnitBody.Pose> GetLevelUpMotion(DemeanorSet demeanorSet)
        {
            return GetMotion<LevelUpMotion>(demeanorSet, Demeanor.LevelUp, BattleResultMotionSetting.levelUpPoseDict, m => (LevelUpMotion)m);
        }

        protected Option<CaptainUnitBody.Pose> GetClapMotion(DemeanorSet demeanorSet)
        {
            return GetMotion<ClapMotion>(demeanorSet, Demeanor.Clap, BattleResultMotionSetting.clapPoseDict, m => (ClapMotion)m);
        }

        public void OnLvUp(UnitColor color, bool isSkillUp)
        {
            // An unknown color does nothing.
            growthUnitInfoDic.GetValueOpt(color).Foreach(info => {
                // The pose, the shown flag and the voice change only when a level-up pose is
                // found; the LvUp and SkillUp triggers below fire either way.
                GetLevelUpMotion(info.demeanorSet).Foreach(motion => {
                    info.unitBody.CurrentPose = motion;
                    info.unitBody.UpdatePose();

                    info.lvUpEffect.shown = true;
                    if(!isPlayingVoice)
                    {
                        // Cleared by the voice's completion callback, so a level-up while a voice
                        // is still playing gets no voice of its own.
                        isPlayingVoice = true;
                        info.unitVoice.Play(Situation.BattleLevelUp, () => {
                            isPlayingVoice = false;
                        }, null);
                    }
                });

                info.lvUpEffect.LvUp();
                if(isSkillUp)
                {
                    info.lvUpEffect.SkillUp();
                }
            });

            // Captains whose effect is already marked shown keep their pose instead of clapping.
            // For example, after red levels up with a pose found, a later blue level-up makes
            // green clap but leaves red as it is.
            growthUnitInfoDic.Where(elem => elem.Key != color).ToList().ForEach(elem => {
                var info = elem.Value;

                if(!info.lvUpEffect.shown)
                {
                    GetClapMotion(info.demeanorSet).Foreach(motion => {
                        info.unitBody.CurrentPose = motion;
                        info.unitBody.UpdatePose();
                    });
                }
            });
        }
    }
}
