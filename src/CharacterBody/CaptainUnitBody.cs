/*
 * Drives a captain character's Animator through named poses and loads captain prefabs by card id.
 * LoadUnitBodyCR looks up card data, builds an asset path and hands the loaded prefab to a
 * callback, and InstantiateUnitBodyCR clones that prefab. After Init stores the weapon, callers
 * set CurrentPose and call UpdatePose, or use EnterPoseAnim. The base class then writes Pose and
 * Weapon into the animator through SetAnimatorValuesToCurrent. motionDict turns each Pose into the
 * state hashes that the one-time start, finish and final-state listeners wait for, while
 * VanishWeapon and SetStencil edit renderer materials directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.Storage;
using AssetFileLoaders;

namespace Belretec.CharacterBody
{
    public class CaptainUnitBody : UnitBody
    {
        /// <summary>
        /// Prefix of the path built in LoadUnitBodyCR; the hero's file name and the card's file
        /// name follow it.
        /// </summary>
        public const string BodiesPath = "CaptainBodies/";
        public const string BodyWeaponsPath = "CaptainBodies/Weapons/";
        public Transform rightHand, leftHand, face, chest, waist;
        public int bodyMaterialIndex;
        /// <summary>
        /// Slot in the SkinnedMeshRenderer's material array that VanishWeapon replaces; it must be
        /// below the array length or VanishWeapon only logs an error.
        /// </summary>
        public int weaponMaterialIndex = 2;

        /// <summary>
        /// Pose written to the animator on the next deferred update. Until it is assigned it is 0,
        /// which no Pose member uses, so the overloads that read CurrentPose would throw
        /// KeyNotFoundException on motionDict.
        /// </summary>
        public Pose CurrentPose { get; set; }
        /// <summary>
        /// Pose that FinishPoseAndResetToDefault returns to; it is read when that method builds its
        /// sequence, not when the sequence runs.
        /// </summary>
        public Pose DefaultPose { get; set; }

        /// <summary>
        /// Weapon number set by Init and pushed into the animator's Weapon integer each time the
        /// base class applies values.
        /// </summary>
        int weapon;

        /// <summary>
        /// Maps each Pose to the hash of its start state and the set of hashes that count as its
        /// end. A single name, as in Walk, makes start and end the same state. With several names
        /// the first is only the start, so Attack starts at Attack and finishes on whichever bow,
        /// sword or spear variant is reached. Looking up a Pose with no entry throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<CaptainUnitBody.Pose, CaptainUnitBody.Motion> motionDict = new Dictionary<Pose, UnitBody.Motion>()
        {
            { Pose.Idle , new  Motion ( "Idle") }, 
            { Pose.Death , new  Motion( "DeathBegin", "DeathEnd") }, 
            { Pose.PushCharge , new  Motion ( "Push charge") },
            { Pose.PushForward , new  Motion ( "Push forward") }, 
            { Pose.PushBackward ,  new  Motion ("Push backward") },
            { Pose.SkillActivate , new  Motion ( "SkillActivateBegin", "SkillActivateEnd") }, 
            { Pose.SkillCharge , new  Motion("SkillChargeBegin", "SkillChargeEnd") },
            { Pose.Struck , new  Motion ("Struck") }, 
            { Pose.Walk , new  Motion ( "Walk") }, 
            { Pose.Attack , new  Motion ( "Attack", "Attack Bow", "Attack Sword", "Attack Spear") },
            { Pose.Float , new  Motion ( "Float") }, 
            { Pose.Protect , new  Motion ("ProtectStart", "ProtectEnd") }, 
            { Pose.Protected , new  Motion ("ProtectedStart","ProtectedEnd") },
            { Pose.Summon , new  Motion ( "LockedSummonJump","Turned") }, 
            { Pose.SummonTurn , new  Motion ( "Turn","Turned") }, 
            { Pose.SummonTurned , new  Motion ( "Turned") },
            { Pose.SummonTurnedClosedMouse , new  Motion ( "TurnedClosedMouse") }, 

            { Pose.IdleOnIsland, new Motion("Idle on island")},

            { Pose.StandOnOneLeg, new Motion("Stand on one leg")},
            { Pose.WaveHandLeft, new Motion("Wave hand (Left)", "Wave hand (Left) end")},
            { Pose.WaveHandRight, new Motion("Wave hand (Right)", "Wave hand (Right) end")},
            { Pose.WaveHandBig, new Motion("Wave hand big", "Wave hand big end")},
            { Pose.Gaze, new Motion("Gaze", "Gaze end")},
            { Pose.ArmsFolded, new Motion("Arms folded", "Arms folded end")},

            { Pose.LookAround, new Motion("Look around", "Look around end")},

            { Pose.PrayAsStand, new Motion("Pray as stand begin", "Pray as stand end")},
            { Pose.PrayAsStandLoop, new Motion("Pray as stand loop")},
            { Pose.PrayAsStandEnd, new Motion("Pray as stand end")},
            { Pose.PrayAsFallOnOneKnee, new Motion("Pray as fall on one knee begin", "Pray as fall on one knee end")},
            { Pose.PrayAsFallOnOneKneeLoop, new Motion("Pray as fall on one knee loop")},
            { Pose.PrayAsFallOnOneKneeEnd, new Motion("Pray as fall on one knee end")},
            { Pose.PrayAsFallOnBothKnees, new Motion("Pray as fall on both knees begin", "Pray as fall on both knees end")},
            { Pose.PrayAsFallOnBothKneesLoop, new Motion("Pray as fall on both knees loop")},
            { Pose.PrayAsFallOnBothKneesEnd, new Motion("Pray as fall on both knees end")},

            { Pose.WalkOnIsland, new Motion("Walk on island")},
            { Pose.RunOnIsland, new Motion("Run on island")},
            { Pose.JumpOnIsland, new Motion("Jump on island")},
            { Pose.SurpriseLittle, new Motion("Surprise little")},
            { Pose.SurpriseVery, new Motion("Surprise very")},
            { Pose.SurpriseJump, new Motion("Surprise jump")},
            { Pose.Stumble, new Motion("Stumble")},
            { Pose.Stagger, new Motion("Stagger")},

            { Pose.Tumble, new Motion("Tumble begin", "Tumble rise")},
            { Pose.TumbleLying, new Motion("Tumble lying")},
            { Pose.TumbleRise, new Motion("Tumble rise")},
            { Pose.Slip, new Motion("Slip begin", "Slip rise")},
            { Pose.SlipLying, new Motion("Slip lying")},
            { Pose.SlipRise, new Motion("Slip rise")},
            { Pose.FallToBottom, new Motion("Fall to bottom")},
            { Pose.WaitForFalling, new Motion("Wait for falling")},
            { Pose.FallToGround, new Motion("Fall to ground")},

            { Pose.FistBumpBegin, new Motion("FistBumpBegin", "FistBumpEnd")},
            { Pose.BoastBegin, new Motion("BoastBegin", "BoastEnd")},
            { Pose.SpinBegin, new Motion("SpinBegin", "SpinEnd")},
            { Pose.DustBegin, new Motion("DustBegin", "DustEnd")},
            { Pose.BowBegin, new Motion("BowBegin", "BowEnd")},

            { Pose.CryBegin, new Motion("CryBegin", "CryEnd")},
            { Pose.FrustratedBegin, new Motion("FrustratedBegin", "FrustratedEnd")},
            { Pose.SulkBegin, new Motion("SulkBegin", "SulkEnd")},
            { Pose.DepressedBegin, new Motion("DepressedBegin", "DepressedEnd")},

            { Pose.IdleResult, new Motion("IdleResult")},
            { Pose.Banzai1Begin, new Motion("Banzai1Begin")},
            { Pose.Banzai2Begin, new Motion("Banzai2Begin")},
            { Pose.DoubleJump1Begin, new Motion("DoubleJump1Begin")},
            { Pose.DoubleJump2Begin, new Motion("DoubleJump2Begin")},
            { Pose.Applause1, new Motion("Applause1")},
            { Pose.Applause2, new Motion("Applause2")},

            { Pose.IdleOnStageSelectSword, new Motion("Idle on stage select sword begin","Idle on stage select sword loop")},
            { Pose.IdleOnStageSelectSpear, new Motion("Idle on stage select spear begin","Idle on stage select spear loop")},
            { Pose.IdleOnStageSelectBow, new Motion("Idle on stage select bow begin","Idle on stage select bow loop")},


            { Pose.Evolution , new  Motion ( "JumpClosedMouse","TurnedClosedMouse") }, 
            { Pose.EvolutionTurn , new  Motion ( "TurnClosedMouse","TurnedClosedMouse") }, 
            { Pose.EvolutionTurned , new  Motion ( "TurnedClosedMouse") }, 
        };


        /// <summary>
        /// SetPose writes the integer values, not the names, into the animator's Pose parameter, so
        /// renumbering a member changes what the animator receives.
        /// </summary>
        public enum Pose
        {
            Idle = 1, 
            Death = 2, 
            PushCharge = 3, 
            PushForward = 4, 
            PushBackward = 5, 
            SkillActivate = 6, 
            SkillCharge = 7,
            Struck = 8, 
            Walk = 9, 
            Attack = 10, 
            Float = 11, 
            Protect = 12, 
            Protected = 13,
            Summon = 1000, 
            SummonTurn = 1001, 
            SummonTurned = 1002, 
            SummonTurnedClosedMouse = 1003,

            IdleOnIsland = 2100,

            // 1人芸 part 1
            StandOnOneLeg = 2101,
            WaveHandLeft = 2111,
            WaveHandRight = 2112,
            WaveHandBig = 2113,
            Gaze = 2114,
            ArmsFolded = 2115,
            
            // 1人芸 part 2
            LookAround = 2131,
            
            // 1人芸 part 3
            PrayAsStand = 2141,
            PrayAsStandLoop = 2142,
            PrayAsStandEnd = 2143,
            PrayAsFallOnOneKnee = 2144,
            PrayAsFallOnOneKneeLoop = 2145,
            PrayAsFallOnOneKneeEnd = 2146,
            PrayAsFallOnBothKnees = 2147,
            PrayAsFallOnBothKneesLoop = 2148,
            PrayAsFallOnBothKneesEnd = 2149,

            // エピソード14  1人芸 part 4
            WalkOnIsland = 2310,
            RunOnIsland = 2320,
            JumpOnIsland = 2501,
            SurpriseLittle = 2511,
            SurpriseVery = 2512,
            SurpriseJump = 2513,
            Stumble = 2521,
            Stagger = 2522,
            Tumble = 2531,
            TumbleLying = 2532,
            TumbleRise = 2533,
            Slip = 2534,
            SlipLying = 2535,
            SlipRise = 2536,
            FallToBottom = 2541,
            WaitForFalling = 2542,
            FallToGround = 2543,

            // エピソード14  1人芸 part 5
            FistBumpBegin = 3000,
            BoastBegin = 3001,
            SpinBegin = 3002,
            DustBegin = 3003,
            BowBegin = 3004,

            // エピソード14  1人芸 part 6
            CryBegin = 3100,
            FrustratedBegin = 3101,
            SulkBegin = 3102,
            DepressedBegin = 3103,

            // エピソード14  1人芸 part 7
            IdleResult = 3200,
            Banzai1Begin = 3300,
            Banzai2Begin = 3301,
            DoubleJump1Begin = 3302,
            DoubleJump2Begin = 3303,
            Applause1 = 3400,
            Applause2 = 3401,

            // エピソード15 ステージ選択
            IdleOnStageSelectSword = 4001,
            IdleOnStageSelectSpear = 4002,
            IdleOnStageSelectBow = 4003,

            // 神化
            Evolution = 5000, 
            EvolutionTurn = 5001, 
            EvolutionTurned = 5002, 

        }



        public static IEnumerator InstantiateUnitBodyCR(long cardId, Action<CaptainUnitBody> callback)
        {
            // Callback gets a scene copy made with Instantiate rather than the loaded prefab
            // itself; if the load fails the callback never runs.
            return LoadUnitBodyCR(cardId, body =>
            {
                var newBody = Instantiate<CaptainUnitBody>(body);

                callback(newBody);
            });
        }

        /// <summary>
        /// Returns the load's enumerator, or null when the card id is unknown, and in that case
        /// nothing loads and the callback never runs. With hero file hero and card file card, the
        /// path is CaptainBodies/hero/card. The callback also stays silent when the load ends
        /// without a prefab.
        /// </summary>
        public static IEnumerator LoadUnitBodyCR(long cardId, Action<CaptainUnitBody> callback)
        {
            var cardDataOption = CardStorage.Instance.GetDataById(cardId);

            if(cardDataOption.IsEmpty)
            {
                Debug.LogError("not found cardData");
                return null;
            }

            var cardData = cardDataOption.Get();
            var file = BodiesPath + cardData.HeroData.Value.file + "/" + cardData.file;

            return AssetDownloadManager.Instance.LoadAsync<CaptainUnitBody>(file, abPrefabOption =>
            {
                if(abPrefabOption.IsDefined)
                {
                    callback(abPrefabOption.Get());
                }
            });
        }

        /// <summary>
        /// Only stores the weapon; it reaches the animator when the base class next applies values,
        /// which OnEnable or UpdatePose set off.
        /// </summary>
        public void Init(int weapon)
        {
            base.Init();
            this.weapon = weapon;
        }

        /// <summary>
        /// Called by the base class only once layer 0 is in or entering its Empty state, so Pose
        /// and Weapon are written together.
        /// </summary>
        protected override void SetAnimatorValuesToCurrent()
        {
            SetPose((int)CurrentPose);
            SetWeapon(weapon);
        }

        // force
        protected void SetWeapon(int weapon)
        {
            // Writes at once, without the Empty-state wait that UpdatePose goes through.
            bodyAnimator.animator.SetInteger("Weapon", weapon);
        }

        /// <summary>
        /// One-step block that switches CurrentPose, requests the deferred update and completes
        /// when the animator enters the pose's start state. Adding the listener after UpdatePose
        /// cannot miss that entry, because UpdatePose only sets a flag and the animator changes on
        /// a later frame.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock EnterPoseAnim(Pose pose)
        {            
            var sequence = new AnimationBlockLibrary.SequentialAnimationCollection();

            sequence.Add(new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                CurrentPose = pose;
                UpdatePose();
            
                AddPoseStartOneTimeListener(pose, callback);
            }));          

            return sequence;
        }

        /// <summary>
        /// Two steps: wait until the pose that is current when the first step runs reaches one of
        /// its end states, then enter DefaultPose as it stood when this method was called.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock FinishPoseAndResetToDefault()
        {
            var sequence = new AnimationBlockLibrary.SequentialAnimationCollection();

            sequence.Add(new AnimationBlockLibrary.SingleAnimation(callback =>
            {       
                AddPoseFinishOneTimeListener(callback);
            }));

            sequence.Add(EnterPoseAnim(DefaultPose));

            return sequence;
        }
    
        #region start action
        /// <summary>
        /// Uses CurrentPose as it is at call time; a later pose change does not move the listener.
        /// </summary>
        public void AddPoseStartOneTimeListener(Action callback)
        {
            AddPoseStartOneTimeListener(CurrentPose, callback);
        }
    
        public void AddPoseStartOneTimeListener(Pose pose, Action callback)
        {
            base.AddPoseStartOneTimeListener(motionDict[pose].startHash, callback);
        }
        #endregion

        #region end action
        public void AddPoseFinishOneTimeListener(Action callback)
        {
            AddPoseFinishOneTimeListener(CurrentPose, callback);
        }

        public void AddPoseFinishOneTimeListener(Pose pose, Action callback)
        {
            // Completes on the first PoseFinish event that carries one of the pose's end hashes.
            AddPoseFinishOneTimeListener(motionDict[pose].endHashs, callback);
        }
        #endregion

        // 最終Stateがend判定 が完璧に入るわけではない
        #region end action
        public void AddPoseInFinalStateOneTimeListener(Action callback)
        {
            AddPoseInFinalStateOneTimeListener(CurrentPose, callback);
        }
    
        public void AddPoseInFinalStateOneTimeListener(Pose pose, Action callback)
        {
            // Completes as soon as an end state is entered, through the StateEnter event rather
            // than PoseFinish.
            AddPoseInFinalStateOneTimeListener(motionDict[pose].endHashs, callback);
        }
        #endregion

        #region weapon
        public void VanishWeapon()
        {
            // First SkinnedMeshRenderer found on this object or its children.
            var renderer = GetComponentInChildren<SkinnedMeshRenderer>();

            // With the default index 2, a renderer holding two materials has no slot 2, so the
            // method logs and leaves the materials unchanged.
            if (renderer.materials.Length <= weaponMaterialIndex)
            {
                Debug.LogError("cannot find weapon material in captain unit body");
                return;
            }

            var mat = new Material(Shader.Find("Custom/Blank"));

            // 配列への浅いコピー
            var newMaterials = renderer.materials.Clone() as Material[];

            newMaterials[weaponMaterialIndex] = mat;
            // The getter hands out an array, so only assigning the edited array back changes the
            // renderer.
            renderer.materials = newMaterials;
        }
        #endregion



        /// <summary>
        /// Sets _Stencil on each of personRenderer's materials, passing the int id as a float.
        /// Reading materials gives this renderer its own material instances, so objects sharing the
        /// originals are not changed.
        /// </summary>
        public void SetStencil(int id)
        {
            foreach(var material in personRenderer.materials)
            {
                material.SetFloat("_Stencil", id);
            }
        }
    }

}
