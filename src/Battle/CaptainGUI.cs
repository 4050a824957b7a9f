/*
 * Drives the battle panel for one Captain: it shows the health and skill gauges, the pinch and
 * death effects, the damage number, the status icons and the skill animations. Init binds the
 * captain and must run first, because later members reach through Captain. LoadAssets then returns
 * a parallel block that fills in the sprites and the frame prefab. Each load step calls its
 * callback on success and on failure, so the block always finishes; failures are only logged. Most
 * visual actions return AnimationBlocks that the caller sequences, but SkillCharged and
 * SkillTapped act at once. The gauge setters map fractions from 0 to 1 into each gauge's
 * configured GaugeMinMax range.
 */
using AnimationBlockLibrary;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using System.Collections;
using System.Collections.Generic;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle {
    public class CaptainGUI : MonoBehaviour {
        /// <summary>
        /// Parameter names passed to SetTrigger, SetBool and SetInteger on the animators held by
        /// the AnimatorHelper fields below.
        /// </summary>
        private static readonly string SkillChargedAnimName = "SkillCharged";
        private static readonly string SKillTappedAnimName = "SkillTapped";
        private static readonly string SkillCastLightBeginAnimName = "SkillCastLightBegin";
        private static readonly string SkillCastLightEndAnimName = "SkillCastLightEnd";
        private static readonly string PassiveSkillAnimName = "PassiveSkill";
        private static readonly string ActionCastAnimName = "CastSkill";
        private static readonly string DamagedAnimName = "Damaged";
        private static readonly string ColorAnimName = "Color";
        private static readonly string ResetColorAnimName = "ResetColor";

        public UnityEngine.UI.Image foreground;

        public UnityEngine.UI.Image weaponIcon;

        public UnityEngine.UI.Image passiveSkillIcon;

        public UnityEngine.UI.Image rarityIcon;

        /// <summary>
        /// Update as Hp is changed.
        /// </summary>
        public UnityEngine.UI.Image hpGauge;

        /// <summary>
        /// Maps a health fraction from 0 to 1 onto hpGauge.fillAmount, so the bar can fill only
        /// part of its image.
        /// </summary>
        public CaptainGUI.GaugeMinMax hpRange;

        /// <summary>
        /// A separate range for the HP dividers, applied both in HealthFraction and in SetDividers.
        /// </summary>
        public CaptainGUI.GaugeMinMax dividerRange;

        public UnityEngine.UI.Image skillGauge;

        public CaptainGUI.GaugeMinMax skillRange;

        public UnityEngine.UI.Text captainName;

        public SmoothFaderCanvas pinchLayer;

        public CaptainUnitStatusIcons captainUnitStatusIcons;

        public AnimatorHelper animatorHelper;

        public AnimatorHelper mainSkillAnimator;

        public AnimatorHelper passiveSkillAnimator;

        public AnimatorHelper deathEffectAnimator;

        public UnityEngine.GameObject passiveEffectPosition;

        public DamageNumber damageNumber;

        public HpDividerManager dividerManager;

        public CaptainEventResponder responder;

        [UnityEngine.SerializeField]
        private UnityEngine.GameObject breakTextPrefab;

        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform breakTextPosition;

        [UnityEngine.SerializeField]
        private UnityEngine.RectTransform skillBalloonPosition;

        [UnityEngine.SerializeField]
        private Sprite swordIcon;

        [UnityEngine.SerializeField]
        private Sprite spearIcon;

        [UnityEngine.SerializeField]
        private Sprite bowIcon;

        /// <summary>
        /// When health is at or below this fraction, HealthFraction turns the pinch layer on.
        /// </summary>
        public float pinchFraction = 0.5f;

        /// <summary>
        /// When health is at or below this fraction, the pinch fade speed rises from 7 to 10.
        /// </summary>
        public float deadlyPinchFraction = 0.1f;

        public Captain Captain {
            get;
            set;
        }

        /// <summary>
        /// Reaches through Captain.Owner, so it works only after Init has set Captain.
        /// </summary>
        protected SkillCutIn CutIn {
            get {
                return this.Captain.Owner.gui.skillCutIn;
            }
        }

        public Sprite WeaponSprite {
            get;
            protected set;
        }

        public Sprite PassiveSprite {
            get;
            protected set;
        }

        public Sprite CardSprite {
            get;
            protected set;
        }

        /// <summary>
        /// The sprite on foreground, which the thumbnail step of LoadAssets fills in.
        /// </summary>
        public Sprite ThumbnailSprite {
            get {
                return this.foreground.sprite;
            }
        }

        public GameObject DetailFramePrefab {
            get;
            protected set;
        }

        /// <summary>
        /// Write-only. Example with hpRange 0.1..0.9 and value 0.3: fill = 0.1 + 0.8 * 0.3 = 0.34.
        /// Because 0.3 &lt;= 0.5, the pinch layer shows at speed 7; at 0.05 the speed would be 10.
        /// While the death effect is visible, the pinch state is left as it is.
        /// </summary>
        public float HealthFraction {
            set {
                this.hpGauge.fillAmount = this.NormalizeGaugeValue(value, this.hpRange);
                this.dividerManager.SetHPFraction(this.NormalizeGaugeValue(value, this.dividerRange));
                if (!this.IsDeadVisible) {
                    this.IsPinchVisible = value <= this.pinchFraction;
                    this.PinchFadeSpeed = (value <= this.deadlyPinchFraction) ? 10 : 7;
                }
            }
        }

        public float SkillGaugeFraction {
            set {
                this.skillGauge.fillAmount = this.NormalizeGaugeValue(value, this.skillRange);
            }
        }

        /// <summary>
        /// Pinch visibility is simply whether the pinch layer's GameObject is active.
        /// </summary>
        public bool IsPinchVisible
        {
            get
            {
                return pinchLayer.gameObject.activeSelf;
            }
            set
            {
                pinchLayer.gameObject.SetActive(value);
            }
        }

        public int PinchFadeSpeed {
            set {
                this.pinchLayer.speed = value;
            }
        }

        /// <summary>
        /// Must run before LoadAssets, the cut-ins and BreakDeadEffect, since they all read
        /// Captain.
        /// </summary>
        public void Init(Captain captain) {
            this.Captain = captain;

            this.ChangeColors(captain.Color);

            this.captainName.text = captain.CardData.HeroData.Value.mainName;

            // The damage number is seeded with the captain's mean attack damage.
            int damage = captain.VisibleCalculateMeanAttackDamage();
            this.damageNumber.Init(damage);

            this.responder.Init();
        }

        /// <summary>
        /// Returns the coroutine without starting it, so the caller must pass it to StartCoroutine.
        /// The loader's result is rewrapped as Some or None for onLoaded.
        /// </summary>
        public IEnumerator LoadFrame(string path, System.Action<Option<GameObject>> onLoaded) {           
            var coro = OneSceneSingletonMonoBehaviour<AssetFileLoaders.AssetDownloadManager>.Instance.LoadAsync<GameObject>(path, (objOption) => {
                if (objOption.IsDefined) {
                    onLoaded.SafeCall(new Some<GameObject>(objOption.Get()));
                }
                else {
                    onLoaded.SafeCall(new None<GameObject>());
                }
            });
            return coro;
        }

        /// <summary>
        /// Every step is added to a parallel collection, so the loads run together and the block
        /// ends when the last callback fires.
        /// </summary>
        public AnimationBlock LoadAssets() {
            var animations = new ParallelAnimationCollection();

            // Load card asset
            //
            animations.Add(new SingleAnimation(callback => {
                Belretec.Common.AssetBundleYard.CardYard.Instance.Use(Captain.CardData.CardDetailImagePath, (objOption) => {
                    if (objOption.IsDefined) {
                        CardSprite = objOption.Get();
                        callback();
                    }
                    else {
                        Debug.LogErrorFormat(this, "{0} fail to load card detail.", this.name);

                        // Do not break animation
                        callback();
                    }
                });
            }));

            // Load frame
            // 
            animations.Add(new SingleAnimation(callback => {
                // Without rarity data, the step logs and completes at once, and DetailFramePrefab
                // stays unset.
                if (this.Captain.CardData.RarityData.IsEmpty == true) {
                    Debug.LogErrorFormat(this.Captain, "{0}'s rarity data is empty.", this.Captain.name);
                    callback();
                    return;
                }

                var path = this.Captain.CardData.RarityData.Get().CardFrameDetailPrefabPath;
                // The coroutine runs on this component, so it stops if this object is disabled or
                // destroyed.
                this.StartCoroutine(LoadFrame(path, (objOption) => {
                    if (objOption.IsDefined) {
                        DetailFramePrefab = objOption.Get();
                        callback();
                    }
                    else {
                        Debug.LogErrorFormat(this, "{0} fail to load frame detail.", this.name);

                        // Do not break animation
                        callback();
                    }
                }));
            }));

            // Load rarity icon
            //
            animations.Add(new SingleAnimation(callback => {
                if (this.Captain.CardData.RarityData.IsEmpty == true) {
                    Debug.LogErrorFormat(this.Captain, "{0}'s rarity data is empty.", this.Captain.name);
                    callback();
                    return;
                }

                // The rarity icon is looked up in the factory by rarity enum, with no asynchronous
                // load.
                this.rarityIcon.sprite = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.rarityIcons.Get(this.Captain.CardData.RarityData.Value.GetEnum());

                callback();
            }));

            // Load CardHeroThumbnailPrefabPath
            // 
            animations.Add(new SingleAnimation(callback => {
                Belretec.Common.AssetBundleYard.CardYard.Instance.Use(Captain.CardData.CardHeroThumbnailImagePath, (objOption) => {
                    if (objOption.IsDefined) {
                        this.foreground.sprite = objOption.Get();
                        callback();
                    }
                    else {
                        Debug.LogErrorFormat(this, "{0} fail to load card thumbnail.", this.name);

                        // Do not break animation
                        callback();
                    }
                });
            }));

            // Weapon Icon
            //
            animations.Add(new SingleAnimation(callback => {
                // The weapon id is cast to WeaponType; any value other than Sword, Spear or Bow
                // leaves WeaponSprite and weaponIcon unchanged.
                var wType = (WeaponType)this.Captain.CardData.weaponId;
                switch (wType) {
                    case WeaponType.Sword: {
                            this.WeaponSprite = swordIcon;
                            this.weaponIcon.sprite = swordIcon;
                            break;
                        }
                    case WeaponType.Spear: {
                            this.WeaponSprite = spearIcon;
                            this.weaponIcon.sprite = spearIcon;
                            break;
                        }
                    case WeaponType.Bow: {
                            this.WeaponSprite = bowIcon;
                            this.weaponIcon.sprite = bowIcon;
                            break;
                        }
                    default: break;
                }
                callback();
            }));

            // Passive Icon
            var passiveIconPath =
                this.Captain.CardData.PassiveSkillData.Value.id == 1
              ? Belretec.Common.Storage.PassiveSkillStorage.Instance.GetDataById(1).Value.IconPath
              : this.Captain.CardData.PassiveSkillData.Value.IconPath;
            // The icon path above is worked out when LoadAssets is called, not when this step
            // runs. When the passive skill id is 1, the path comes from storage entry 1; otherwise
            // it comes from the card's own passive data.
            animations.Add(callback => {
                this.StartCoroutine(OneSceneSingletonMonoBehaviour<AssetFileLoaders.AssetDownloadManager>.Instance.LoadAsync<Sprite>(passiveIconPath, (objOption) => {
                    if (objOption.IsDefined) {
                        this.PassiveSprite = objOption.Get();
                        this.passiveSkillIcon.sprite = objOption.Get();
                        callback();
                    }
                    else {
                        Debug.LogErrorFormat(this, "{0} fail to load passiveSprite.", this.name);

                        // Do not break animation
                        callback();
                    }
                }));
            });

            return animations;
        }

        /// <summary>
        /// A linear map, min + (max - min) * value, with no clamping. With range 0.2..0.8, a value
        /// of 0 gives 0.2 and 0.5 gives 0.5, and values outside 0..1 land outside the range.
        /// </summary>
        private float NormalizeGaugeValue(float value, CaptainGUI.GaugeMinMax range) {
            var scaled = (range.max - range.min) * value;
            return range.min + scaled;
        }

        /// <summary>
        /// Each fraction goes through dividerRange, so the dividers line up with the gauge fill set
        /// by HealthFraction. The range itself is also passed to the manager. An empty list sends
        /// an empty list.
        /// </summary>
        public void SetDividers(List<float> fractions) {
            var normalized = new List<float>();
            foreach (var fraction in fractions) {
                normalized.Add(this.NormalizeGaugeValue(fraction, dividerRange));
            }

            this.dividerManager.SetDividerFractions(normalized, dividerRange);
        }

        /// <summary>
        /// Showing the death effect hides the skill gauge and the main skill animator and forces
        /// the pinch layer off. Hiding it turns those two back on but leaves the pinch layer as it
        /// is, and HealthFraction then resumes pinch updates.
        /// </summary>
        public bool IsDeadVisible
        {
            get
            {
                return this.deathEffectAnimator.gameObject.activeSelf;
            }
            set
            {
                this.deathEffectAnimator.gameObject.SetActive(value);

                this.skillGauge.gameObject.SetActive(!value);
                this.mainSkillAnimator.gameObject.SetActive(!value);
                IsPinchVisible &= !value;
            }
        }

        /// <summary>
        /// Does nothing unless IsDeadVisible was set true before the block runs. The one-shot
        /// listener is registered before the Death trigger fires, so the animation's event is
        /// caught. For a non-self captain, the break text is placed at breakTextPosition and then
        /// moved under the battle GUI's over-effect canvas, keeping its world position. Both
        /// branches hide the damage number.
        /// </summary>
        public AnimationBlock BreakDeadEffect() {
            return new SingleAnimation(() => {
                if (this.deathEffectAnimator.gameObject.activeSelf) {
                    if (Captain.IsSelf == false) {
                        // anim add event
                        deathEffectAnimator.AddAnimationEventOneTimeListener(() => {
                            // show damage
                            GameObject createdBreakText = GameObject.Instantiate(this.breakTextPrefab);
                            createdBreakText.transform.SetParentOrigin(this.breakTextPosition);
                            createdBreakText.transform.localScale = Vector3.one;

                            var transform = Captain.Singletons.battleGUI.overEffectCanvas.transform;
                            createdBreakText.transform.SetParent(transform, true);

                            HideDamage(0);
                        });
                    }
                    else {
                        // anim add event
                        deathEffectAnimator.AddAnimationEventOneTimeListener(() => {
                            HideDamage(0);
                        });
                    }
                    deathEffectAnimator.animator.SetTrigger("Death");
                }
            });
        }

        /// <summary>
        /// Only effects with GuiVisible get an icon. The removal callback given to CreateIcon takes
        /// the icon out of captainUnitStatusIcons.
        /// </summary>
        public AnimationBlock AddStatusIcon(Belretec.Battle.StatusEffects.StatusEffectGeneric s) {
            return new SingleAnimation(() => {
                if (s.GuiVisible) {
                    var icon = s.CreateIcon(true, icon_ => {
                        // Remove on death
                        this.captainUnitStatusIcons.RemoveStatusIcon(icon_);
                    });

                    this.captainUnitStatusIcons.AddStatusIcon(s.SortingOrder, s.IsPermanent, icon);
                }
            });
        }

        /// <summary>
        /// When casting starts, the panel becomes the last sibling, so it draws above the other
        /// panels under the same parent.
        /// </summary>
        public AnimationBlock ChangeActionState(bool cast) {
            return new SingleAnimation(() => {
                this.animatorHelper.animator.SetBool(ActionCastAnimName, cast);
                if (cast) {
                    transform.SetAsLastSibling();
                }
            });
        }

        /// <summary>
        /// Wraps the card cut-in for the bound captain in a sequential collection.
        /// </summary>
        public AnimationBlock SkillCardCutIn() {
            var animations = new SequentialAnimationCollection();

            animations.Add(CutIn.ShowSkillCardCutIn(this.Captain));
            return animations;
        }

        /// <summary>
        /// Same as SkillCardCutIn, but for the model cut-in.
        /// </summary>
        public AnimationBlock SkillModelCutIn() {
            var animations = new SequentialAnimationCollection();

            animations.Add(CutIn.ShowSkillModelCutIn(this.Captain));
            return animations;
        }

        /// <summary>
        /// Temporaly, instead of gauge bar
        /// </summary>
        public AnimationBlock SkillCharged() {
            // Runs when the method is called, not when the returned empty block runs.
            this.mainSkillAnimator.gameObject.SetActive(true);
            this.mainSkillAnimator.animator.SetTrigger(SkillChargedAnimName);

            return AnimationBlock.EmptyAnimation;
        }

        public AnimationBlock SkillTapped() {
            // Fires immediately; the returned block is empty.
            this.mainSkillAnimator.animator.SetTrigger(SKillTappedAnimName);

            return AnimationBlock.EmptyAnimation;
        }

        /// <summary>
        /// The self or enemy balloon cache is chosen when this method is called, but the balloon is
        /// taken only when the block runs. The block completes, and the balloon goes back to its
        /// cache, only after the open sequence finishes.
        /// </summary>
        public AnimationBlock PreSkillStart(bool isNormalSkill) {
            CachedFactory.BalloonCache cache = null;
            if (Captain.Owner == Captain.Singletons.players.SelfPlayer) {
                cache = OneSceneSingletonMonoBehaviour<Factories>.Instance.cached.selfBalloon;
            }
            else {
                cache = OneSceneSingletonMonoBehaviour<Factories>.Instance.cached.enemyBalloon;
            }

            var animation = new SingleAnimation(callback => {
                var balloon = cache.Get();
                balloon.transform.SetParentOrigin(this.skillBalloonPosition);
                balloon.transform.localScale = Vector3.one;

                // Open balloon and return back to cache after closed
                balloon.OpenBallon(isNormalSkill).Execute(() => { callback(); cache.Release(balloon); });
            });
            return animation;
        }

        public AnimationBlock MainSkillLightStart() {
            // Activated at call time, before the returned block plays; IsDeadVisible set to true
            // deactivates this object.
            this.mainSkillAnimator.gameObject.SetActive(true);

            return this.mainSkillAnimator.PlayAnimationWithTrigger(CaptainGUI.SkillCastLightBeginAnimName);
        }

        public AnimationBlock MainSkillLightEnd() {
            // Activated at call time, as in MainSkillLightStart.
            this.mainSkillAnimator.gameObject.SetActive(true);

            return this.mainSkillAnimator.PlayAnimationWithTrigger(CaptainGUI.SkillCastLightEndAnimName);
        }

        /// <summary>
        /// Runs in order: the cast state and the passive trigger together, then a wait of waitTime
        /// seconds (0 by default), then the cast state cleared.
        /// </summary>
        public AnimationBlock ShowPassiveSkillActivationLight(float waitTime = 0.0f) {
            var animations = new SequentialAnimationCollection();
            var castAnimation = new ParallelAnimationCollection();

            // Cast light
            animations.Add(castAnimation);
            castAnimation.Add(this.ChangeActionState(true));
            castAnimation.Add(this.passiveSkillAnimator.PlayAnimationWithTrigger(CaptainGUI.PassiveSkillAnimName));

            animations.Add(this.WaitForSeconds(waitTime));

            animations.Add(this.ChangeActionState(false));
            // End light

            return animations;
        }

        /// <summary>
        /// The block completes on the next animation event reported by animatorHelper after the
        /// Damaged trigger.
        /// </summary>
        public AnimationBlock Damaged() {
            var anim = new SingleAnimation(callback => {
                animatorHelper.animator.SetTrigger(DamagedAnimName);
                animatorHelper.AddAnimationEventOneTimeListener(callback);
            });

            return anim;
        }

        public bool IsShowingDamageNumber
        {
            get
            {
                // True while the inner damage number element is active.
                return this.damageNumber.damageNumber.IsActive();
            }
        }

        public void ShowDamage(int damage) {
            this.damageNumber.ShowDamage(damage);

        }

        /// <summary>
        /// BreakDeadEffect calls this with 0.
        /// </summary>
        public void HideDamage(int damage) {
            this.damageNumber.HideDamage(damage);
        }

        /// <summary>
        /// Applies one UnitColor to the main skill animator, the passive skill animator and the
        /// damage number.
        /// </summary>
        private void ChangeColors(UnitColor color) {
            ChangeMainSkillColor(color);
            ChangePassiveSkillColor(color);
            ChangeDamageNumberColor(color);
        }

        private void ChangeMainSkillColor(UnitColor color) {
            // The reset trigger is fired before the integer Color parameter is written to the
            // animator.
            this.mainSkillAnimator.animator.SetTrigger(ResetColorAnimName);
            this.mainSkillAnimator.animator.SetInteger(ColorAnimName, (int)color);
        }

        private void ChangePassiveSkillColor(UnitColor color) {
            this.passiveSkillAnimator.animator.SetTrigger(ResetColorAnimName);
            this.passiveSkillAnimator.animator.SetInteger(ColorAnimName, (int)color);
        }

        private void ChangeDamageNumberColor(UnitColor color) {
            this.damageNumber.ChangeColor(color);
        }

        [System.Serializable]
        public class GaugeMinMax {
            public float min;
            public float max = 1f;
        }
    }
}
