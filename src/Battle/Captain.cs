/*
 * Binds one captain card to its battle unit, GUI, active skill and passive skill, and tracks its
 * health, skill charge, combo bonus and status effects. Most state changes update the logical
 * value at once and return an AnimationBlock that, when played, applies the same change to a
 * separate visible value and the GUI, so logic can run ahead of presentation. Init chains
 * asynchronous loading and hands the built presentation animation to its caller instead of playing
 * it. The logical clone methods copy state between instances and remap references through a
 * LogicalCloneManager. Singletons comes from Owner, so Owner must be set first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Battle.Skills;
using Belretec.Battle.StatusEffects;
using Belretec.Battle.LogicalClone;
using AnimationBlockLibrary;
using Elrezo;

namespace Belretec.Battle
{
    /// <summary>
    /// Implements the skill caster, status effect target and logical clone interfaces, so the same
    /// instance can be copied into a logical clone and later remapped.
    /// </summary>
    public class Captain: MonoBehaviour, ILogicalCloneInitableGeneric,
        ISkillCaster, IIsStatusEffectTarget, ILogicalCloneInitable<Captain>, IHasStatusEffects<Captain>
    {
        //Params
        [SerializeField]
        protected CaptainUnit unit;
        /// <summary>
        /// Set by InitSkill once SkillHandler.Load completes; Level-based explanation and the skill
        /// name object are read through it.
        /// </summary>
        public SkillHandler skillHandler;
        /// <summary>
        /// Null means the captain has no usable active skill; MaxSkillCharge, SkillCharged and
        /// ChargeSkill all test for that.
        /// </summary>
        public Skill skill;
        /// <summary>
        /// Null when no passive skill was loaded; DoDamage checks whether it is a Drain to decide
        /// how damage is dealt.
        /// </summary>
        public PassiveSkill passiveSkill;

        /// <summary>
        /// Stays null when the owning player has no GUI or no panel exists for this color, so most
        /// GUI-touching members check it first.
        /// </summary>
        private CaptainGUI gui;

        //Health-related
        public int healthDividerStep;

        /// <summary>
        /// Holds two counters whose percent bonus is added to damage in
        /// CalculateDamageComboPercentBonus.
        /// </summary>
        private class ComboBonus
        {
            public int comboCount;
            public int overflowCount;
        }
        /// <summary>
        /// Logical combo state, used by CalculateDamage; changes as soon as SetComboBonus is
        /// called.
        /// </summary>
        private ComboBonus comboBonus = new ComboBonus();
        /// <summary>
        /// Presentation copy of the combo state, updated only when the SetComboBonus animation
        /// plays, and used by VisibleCalculateDamage.
        /// </summary>
        private ComboBonus visibleComboBonus = new ComboBonus();

        #region Utility properties
        /// <summary>
        /// Reads through Owner, so it throws until InitReferences or LogicalCloneInit has set
        /// Owner.
        /// </summary>
        public Singletons Singletons { get { return Owner.Singletons; } }
        public CardData CardData { get; set; }
        /// <summary>
        /// CardData must have been assigned by Init or LogicalCloneInit before this or the other
        /// card-backed properties are read.
        /// </summary>
        public long Id { get { return CardData.id; } }
        public long Exp { get; protected set; }
        /// <summary>
        /// Recomputed from Exp through ExperienceStorage on every read; nothing is cached.
        /// </summary>
        public long Level
        {
            get
            {
                return ExperienceStorage.Instance.GetLevel(Exp);
            }
        }
        public int Speed { get { return CardData.speed; } }
        public string Filename { get { return CardData.file; } }
        public CaptainUnit Unit { get { return unit; } }
        /// <summary>
        /// Forwards to the unit, so it requires SetUnit to have run.
        /// </summary>
        public Square Square
        {
            get
            {
                return this.Unit.Square;
            }
        }
        public Transform TransformForSkill
        {
            get
            {
                return this.unit.transform;
            }
        }
        public Player Owner
        {
            get;
            protected set;
        }
        public UnitColor Color
        {
            get;
            protected set;
        }
        /// <summary>
        /// True only when this captain belongs to the local player held in Singletons.players.
        /// </summary>
        public bool IsSelf
        {
            get
            {
                return this.Owner == this.Singletons.players.SelfPlayer;
            }
        }
        public GameObject skillNameObject
        {
            get
            {
                return this.skillHandler.SkillNameObject;
            }
        }
        public string SkillExplanation
        {
            get
            {
                // Depends on Level, so the text follows the current Exp.
                return this.skillHandler.GetExplanation(this.Level);
            }
        }
        public GameObject PassiveEffectPosition
        {
            get
            {
                return this.gui.passiveEffectPosition;
            }
        }
        /// <summary>
        /// The setter passes true to SetParent, so the GUI keeps its world position while changing
        /// parent; neither accessor checks gui for null.
        /// </summary>
        public Transform GuiParent
        {
            get
            {
                return this.gui.transform.parent;
            }
            set
            {
                this.gui.transform.SetParent(value, true);
            }
        }
        /// <summary>
        /// Returns null rather than failing when this captain has no GUI; WeaponSprite below
        /// follows the same rule.
        /// </summary>
        public Sprite ThumbnailSprite
        {
            get
            {
                if (this.gui != null)
                {
                    return this.gui.ThumbnailSprite;
                }
                else
                {
                    return null;
                }
            }
        }
        public Sprite WeaponSprite
        {
            get
            {
                if (this.gui != null)
                {
                    return this.gui.WeaponSprite;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion

        #region Initialization/Cloning
        /// <summary>
        /// Fills anim with presentation steps while animGroup does the loading; animGroup runs at
        /// once and, when it finishes, passes anim to executionCallback unplayed. InitReferences
        /// runs first and synchronously because everything reading Singletons needs Owner.
        /// </summary>
        public void Init(Player player, long cardId, UnitColor color, long exp, Action<AnimationBlock> executionCallback)
        {
            SequentialAnimationCollection anim = new SequentialAnimationCollection();
            SequentialAnimationCollection animGroup = new SequentialAnimationCollection();
            CardData = CardStorage.Instance.GetDataById(cardId).Value;
            Exp = exp;
            this.name = this.Filename;

            InitReferences(player, color);
            // These steps only queue work in anim: ResetComboBonus and InitGUI run when the caller
            // later plays anim, not during loading.
            animGroup.Add(() =>
            {
                anim.Add(ResetComboBonus());
                anim.Add(() => InitGUI(player, color));
            });

            // Asset loading, skill creation and passive skill creation run in parallel inside this
            // group.
            var animGroupGroup = new ParallelAnimationCollection();
            animGroup.Add(animGroupGroup);

            // Filled during loading but played inside anim after InitGUI, so gui is already
            // assigned when LoadAssets is chosen over the plain callback.
            ParallelAnimationCollection assetLoadAnim = new ParallelAnimationCollection();
            animGroup.Add(() =>
            {
                anim.Add(assetLoadAnim);
            });
            // Only adds a step to assetLoadAnim; no asset is loaded here.
            animGroupGroup.Add(() =>
            {
                assetLoadAnim.Add(callback =>
                {
                    if(gui != null)
                        gui.LoadAssets().Execute(callback);
                    else
                        callback();
                });
            });
            animGroupGroup.Add(callback => InitSkill(CardData.MainSkillData.Value, callback));
            animGroupGroup.Add(callback => InitPassiveSkill(CardData.PassiveSkillData.Value, callback));
            // The unit's own presentation animation is appended to anim, after the GUI and asset
            // steps, before the callback lets the chain continue.
            animGroup.Add(callback => InitUnit(CardData.weaponId, ab =>
            {
                anim.Add(ab);
                callback();
            }));                       
            
            animGroup.Add(() =>
            {
                // Runs after the skill has been created; stats come from card data at the current
                // Level.
                InitStats(CardData.GetHP(Level), CardData.GetAttack(Level), CardData.WeaponData.Value.GetWeaponDamageCalculator(), CardData.MainSkillData.Value.initCharge);

                // The values are captured now, so the later visible update shows the state at this
                // point even if logic changes Health or SkillCharge before anim is played.
                int health = Health;
                int skillCharge = SkillCharge;
                anim.Add(callback =>
                {
                    this.IsDeadVisible = false;

                    // Visible health is set before the dividers are laid out, and the visible
                    // charge step completes this entry of anim.
                    UpdateVisibleHealthRaw(health);
                    InitHealthDividers(health);

                    UpdateVisibleSkillChargeRaw(skillCharge).Execute(callback);
                });
            });

            animGroup.Execute(() => executionCallback(anim));
        }
        /// <summary>
        /// Owner must be assigned before Singletons, IsSelf or the status effect properties are
        /// used.
        /// </summary>
        public void InitReferences(Player player, UnitColor color)
        {
            Owner = player;
            Color = color;
        }

        /// <summary>
        /// Leaves gui null when the player has no GUI or GetCaptainGUI returns null; gui.Init then
        /// links the panel back to this captain.
        /// </summary>
        public void InitGUI(Player player, UnitColor color)
        {
            if (player.gui != null)
            {
                gui = player.gui.GetCaptainGUI(color);

                if (gui != null)
                    gui.Init(this);
            }
        }

        /// <summary>
        /// BaseHealth is set before Health because CalculateMaxHealth reads it; starting health is
        /// the max after current max-health status effects, e.g. base 1000 with a +20 effect gives
        /// 1200.
        /// </summary>
        public void InitStats(int baseHealth, int baseMeanAttackDamage, WeaponDamageCalculator wdc, int initSkillCharge)
        {
            this.BaseMeanAttackDamage = baseMeanAttackDamage;
            this.WeaponDamageCalculator = wdc;

            BaseHealth = baseHealth;
            this.Health = CalculateMaxHealth();
            IsDead = false;

            SkillCharge = initSkillCharge;
        }

        /// <summary>
        /// Three sequential steps: load the handler, then create the name image and the skill in
        /// parallel, then attach the skill. The second step uses skillHandler, so it must follow
        /// the load.
        /// </summary>
        public void InitSkill(MainSkillData data, Action executionCallback)
        {
            SequentialAnimationCollection anim = new SequentialAnimationCollection();

            skillHandler = null;

            anim.Add(new SingleAnimation(callback =>
            {
                SkillHandler.Load(this, data, obj =>
                {
                    skillHandler = obj;

                    callback();
                });
            }));

            anim.Add(new SingleAnimation(callback =>
            {
                ParallelAnimationCollection parallelGroup = new ParallelAnimationCollection();
                parallelGroup.Add(skillHandler.LoadAndCreateNameImage(this));

                parallelGroup.Add(new SingleAnimation(cb =>
                {
                    skillHandler.CreateSkill(Level, this, skill =>
                    {
                        this.skill = skill;

                        cb();
                    });
                }));

                parallelGroup.Execute(callback);
            }));

            // When the skill handler reports no skill, or the skill could not be created, the
            // skill object is dropped. Every skill check relies on skill being null in that case.
            anim.Add(new SingleAnimation(() =>
            {
                if (skillHandler.IsNoSkill || skill == null)
                {
                    skill = null;
                }
                else
                {
                    // The skill is parented to this captain at its local origin before Init and
                    // InitHighlight are called on it.
                    skill.transform.parent = this.transform;
                    skill.transform.localPosition = Vector3.zero;

                    skill.Init(this);

                    skill.InitHighlight();
                }
            }));

            anim.Execute(executionCallback);
        }

        /// <summary>
        /// When data.id equals 1 no prefab is loaded, passiveSkill is cleared and executionCallback
        /// runs synchronously.
        /// </summary>
        public void InitPassiveSkill(PassiveSkillData data, Action executionCallback)
        {
            if (data.id == 1)
            {
                this.passiveSkill = null;

                executionCallback();
                return;
            }

            SequentialAnimationCollection anim = new SequentialAnimationCollection();

            PassiveSkill prefab = null;
            anim.Add(new SingleAnimation(callback =>
            {
                // callback runs whether or not the asset is found. A missing prefab is reported
                // in the next step.
                this.StartCoroutine(AssetFileLoaders.AssetDownloadManager.Instance.LoadAsync<GameObject>(data.PrefabPath, objOption =>
                {
                    // objOption holds nothing when the asset is not found; prefab then stays null.
                    if (objOption.IsDefined)
                    {
                        prefab = objOption.Get().GetComponent<PassiveSkill>();
                    }
                    callback();
                }));
            }));

            // Reports a missing prefab or a prefab without a PassiveSkill component the same way,
            // leaving passiveSkill null.
            anim.Add(new SingleAnimation(() =>
            {
                if (prefab == null)
                {
                    Debug.LogError("Cannot find PassiveSkill prefab: " + data.PrefabPath);
                    this.passiveSkill = null;
                }
                else
                {
                    // Instantiates a copy of the prefab, parents it to this captain at its local
                    // origin and initializes it with this captain.
                    passiveSkill = Instantiate<PassiveSkill>(prefab);
                    passiveSkill.transform.parent = this.transform;
                    passiveSkill.transform.localPosition = Vector3.zero;

                    passiveSkill.Init(this);
                }
            }));

            anim.Execute(executionCallback);
        }

        /// <summary>
        /// initAnim creates and initializes the unit; anim collects the unit's presentation, which
        /// is handed to executionCallback rather than played here.
        /// </summary>
        public void InitUnit(long weaponId, Action<AnimationBlock> executionCallback)
        {
            SequentialAnimationCollection initAnim = new SequentialAnimationCollection();
            SequentialAnimationCollection anim = new SequentialAnimationCollection();

            initAnim.Add(() =>
            {
                // The unit is created and named immediately so later steps and InitStats can reach
                // it.
                SetUnit(Factories.Instance.factory.CaptainUnit());
                this.unit.name = this.Filename;
            });

            initAnim.Add(callback =>
            {
                // weaponId is cast straight to WeaponType before being passed to the unit.
                unit.Init(Singletons, null, this, (WeaponType)weaponId, ab =>
                {
                    anim.Add(ab);
                    callback();
                });
            });

            // The unit is hidden one frame after its initial presentation; it becomes visible
            // again only in Deploy.
            initAnim.Add(() =>
            {
                anim.Add(this.WaitForNextFrame());
                anim.Add(()=>this.unit.Visible = false);
            });

            initAnim.Execute(() => executionCallback(anim));
        }

        /// <summary>
        /// Places a divider at every multiple of healthDividerStep strictly below health, as a
        /// fraction of health. With a step of 300 and health 1000 the dividers are 0.3, 0.6 and
        /// 0.9. A positive step is expected.
        /// </summary>
        public void InitHealthDividers(int health)
        {
            List<float> dividers = new List<float>();
            for (int i = healthDividerStep; i < health; i += healthDividerStep)
            {
                dividers.Add((float)i / health);
            }

            // The same list goes to the unit's status display and, when present, the GUI.
            this.Unit.Status.SetDividers(dividers);

            if (gui != null)
                gui.SetDividers(dividers);
        }

        public void SetUnit(CaptainUnit cu)
        {
            unit = cu;
        }

        public void SetIsDeadVisible(bool b)
        {
            IsDeadVisible = b;
        }

        /// <summary>
        /// Registers source against this first so the manager can map references later. Card,
        /// health, charge and damage state, including visible values, are copied; skillHandler and
        /// gui are shared with the source, and skill and passiveSkill are cloned only if this
        /// instance already holds one.
        /// </summary>
        public virtual void LogicalCloneInit(Captain source, LogicalCloneManager cm)
        {
            cm.RegisterObject(source, this);
            this.CardData = source.CardData;
            this.Exp = source.Exp;

            this.skillHandler = source.skillHandler;
            if (this.skill != null)
                this.skill.LogicalCloneInit(source.skill, cm);
            if (this.passiveSkill != null)
                this.passiveSkill.LogicalCloneInit(source.passiveSkill, cm);

            this.Owner = source.Owner;
            this.Color = source.Color;
            this.gui = source.gui;

            BaseHealth = source.BaseHealth;
            Health = source.Health;
            visibleHealth = source.visibleHealth;
            IsDead = source.IsDead;
            IsDeadVisible = source.IsDeadVisible;

            SkillCharge = source.SkillCharge;
            visibleSkillCharge = source.visibleSkillCharge;
            SkillPrimed = source.SkillPrimed;

            BaseMeanAttackDamage = source.BaseMeanAttackDamage;
            WeaponDamageCalculator = source.WeaponDamageCalculator;
        }

        /// <summary>
        /// Called after LogicalCloneInit; the unit and Owner are swapped for their counterparts
        /// known to the manager.
        /// </summary>
        public virtual void UpdateLogicalCloneReferences(LogicalCloneManager cm)
        {
            cm.UpdateThis(ref unit);
            this.Owner = cm.GetNew<Player>(this.Owner);
        }

        /// <summary>
        /// The cloned captain shares its gui with the source, so this points the panel at this
        /// instance; gui must be set.
        /// </summary>
        public void UpdateGUIAfterClone()
        {
            this.gui.Captain = this;
        }
        #endregion

        #region Health
        public int BaseHealth { get; protected set; }
        public int Health { get; protected set; }
        /// <summary>
        /// True between health reaching zero and Killed setting IsDead, i.e. a captain whose death
        /// has not yet been processed.
        /// </summary>
        public bool IsDying
        {
            get
            {
                return !IsDead && Health <= 0;
            }
        }

        /// <summary>
        /// Clamped on read to the range 0 to the visible max health; with max 1200, a raw value of
        /// 1300 reads as 1200 and -50 reads as 0.
        /// </summary>
        public int VisibleHealth
        {
            get
            {
                return Mathf.Max(0, Mathf.Min(visibleHealth, VisibleCalculateMaxHealth()));
            }
        }
        /// <summary>
        /// Presentation counterpart of IsDying; UpdateGuiVisibleHealth uses it to start the
        /// captain's removal from the ordering.
        /// </summary>
        public bool IsDyingVisible
        {
            get
            {
                return !IsDeadVisible && VisibleHealth <= 0;
            }
        }

        /// <summary>
        /// Raw visible health; it may leave the valid range, which is why VisibleHealth clamps it.
        /// </summary>
        private int visibleHealth;

        /// <summary>
        /// Set by Killed when the death is decided, while IsDeadVisible below changes only when the
        /// death animation reaches that step.
        /// </summary>
        public bool IsDead { get; protected set; }

        public bool IsDeadVisible { get; protected set; }

        /// <summary>
        /// Uses the logical effect list; VisibleCalculateMaxHealth below uses the visible one, so
        /// the two can differ while animations are pending.
        /// </summary>
        public int CalculateMaxHealth()
        {
            return CalculateMaxHealthByStatusEffect(BaseHealth, AffectedByStatusEffects);
        }

        public int VisibleCalculateMaxHealth()
        {
            return CalculateMaxHealthByStatusEffect(BaseHealth, VisibleAffectedByStatusEffects);
        }
        /// <summary>
        /// Integer percent scaling that truncates: base 1000 with effects of +20 and -5 gives 1000
        /// * 115 / 100 = 1150; base 999 gives 1148.
        /// </summary>
        private int CalculateMaxHealthByStatusEffect(int baseHealth, IEnumerable<StatusEffectGeneric> statusEffectsSource)
        {
            int totalPercentDifference = CalculateMaxHealthPercentBonus(baseHealth, statusEffectsSource);
            return (baseHealth) * (100 + totalPercentDifference) / 100;
        }
        /// <summary>
        /// Only effects implementing IMaxHealthChangeStatusEffect contribute; each gets the base
        /// health and returns percent points.
        /// </summary>
        private int CalculateMaxHealthPercentBonus(int baseHealth, IEnumerable<StatusEffectGeneric> statusEffectsSource)
        {
            int percentDifference = 0;
            foreach (var statusEffect in statusEffectsSource)
            {
                IMaxHealthChangeStatusEffect maxHealthChangeStatusEffect = statusEffect as IMaxHealthChangeStatusEffect;
                if (maxHealthChangeStatusEffect != null)
                {
                    percentDifference += maxHealthChangeStatusEffect.CalculateMaxHealthPercentPointDifference(baseHealth);
                }
            }

            return percentDifference;
        }

        /// <summary>
        /// Every effect is given the unmodified heal amount, and the sum is applied once after the
        /// loop: 200 with a +50 point effect becomes 300.
        /// </summary>
        private void CalculateReceivedHealingChange(ref int healDone)
        {
            int totalPercentDifference = 0;
            foreach (var statusEffect in AffectedByStatusEffects)
            {
                IReceivedHealingChangeStatusEffect receivedHealingChangeStatusEffect = statusEffect as IReceivedHealingChangeStatusEffect;
                if (receivedHealingChangeStatusEffect != null)
                {
                    totalPercentDifference +=
                        receivedHealingChangeStatusEffect.CalculateReceivedHealingPercentPointDifference(healDone);
                }
            }
            healDone = healDone * (totalPercentDifference + 100) / 100;
        }

        /// <summary>
        /// Health changes now, clamped between 0 and the current max; Health 500 with damage 800
        /// ends at 0 with actualDamage 500. With no real change and forceText false the empty
        /// animation is returned and nothing is shown.
        /// </summary>
        public AnimationBlock Attacked(int damage, Func<Vector3> textDisplayPosition, FloatingText.FloatingTextColor textColor = FloatingText.FloatingTextColor.Red,
            bool forceText = false)
        {
            int oldHealth = Health;
            int maxHealth = CalculateMaxHealth();
            int newHealth = Mathf.Max(0, Mathf.Min(oldHealth - damage, maxHealth));

            int actualDamage = oldHealth - newHealth;
            if (actualDamage == 0 && !forceText)
            {
                return AnimationBlock.EmptyAnimation;
            }
            else
            {
                Health = newHealth;

                // The health and text step and the GUI damaged effect play in parallel.
                ParallelAnimationCollection ac = new ParallelAnimationCollection();

                ac.Add(new SingleAnimation(callback =>
                {
                    // Visible health drops by the damage actually applied, while the floating text
                    // shows the damage value passed in.
                    visibleHealth -= actualDamage;
                    UpdateGuiVisibleHealth();

                    if (unit != null)
                    {
                        unit.UpdateVisibleHealth();

                        // The floating text receives callback, so this step ends when the text
                        // finishes; without a unit it ends at once.
                        FloatingText.ShowFloatingText(textDisplayPosition(),
                            damage.ToString(), textColor, callback, false);
                    }
                    else callback();
                }));

                ac.Add(new SingleAnimation(callback =>
                {
                    if (gui != null)
                        gui.Damaged().Execute(callback);
                    else
                        callback();
                }));

                return ac;
            }
        }

        /// <summary>
        /// The heal amount is first adjusted by received-healing effects unless
        /// ignoreReceivedHealingChange is set. Health 900, max 1000 and an adjusted heal of 300
        /// give Health 1000 and actualHealDone 100, while the text shows 300.
        /// </summary>
        public AnimationBlock Healed(int healDone, Func<Vector3> textDisplayPosition, FloatingText.FloatingTextColor textColor = FloatingText.FloatingTextColor.Green,
            bool forceText = false, bool ignoreReceivedHealingChange = false)
        {
            if (!ignoreReceivedHealingChange)
                CalculateReceivedHealingChange(ref healDone);

            int oldHealth = Health;
            int maxHealth = CalculateMaxHealth();
            int newHealth = Mathf.Max(0, Mathf.Min(oldHealth + healDone, maxHealth));

            int actualHealDone = newHealth - oldHealth;
            if (actualHealDone == 0 && !forceText)
            {
                return AnimationBlock.EmptyAnimation;
            }
            else
            {
                Health = newHealth;

                return new SingleAnimation(callback =>
                {
                    // Visible health grows by the amount actually applied, keeping it in step with
                    // the logical change.
                    visibleHealth += actualHealDone;
                    UpdateGuiVisibleHealth();

                    if (unit != null)
                    {
                        unit.UpdateVisibleHealth();

                        FloatingText.ShowFloatingText(textDisplayPosition(),
                            healDone.ToString(), textColor, callback, isHeal: true);
                    }
                    else callback();
                });
            }
        }

        /// <summary>
        /// Records the death, sets IsDead at once and returns the full death presentation. The
        /// sequence removes status effects, shows the death visibly, plays voice, highlight and
        /// popin work together, then runs captain-death passive skills and ends the highlight.
        /// </summary>
        public AnimationBlock Killed()
        {
            if (this.Singletons.battleAnalyzer != null)
            {
                this.Singletons.battleAnalyzer.RegisterCaptainDeath(this, this.Unit.Square);
            }

            // Collects this owner's living soldiers of the same color, other than this captain's
            // own unit; they are highlighted and later receive OnCaptainKilled.
            List<Soldier> blights = new List<Soldier>();
            List<GameObject> highlighted = new List<GameObject>();
            foreach (Square sq in this.Singletons.field.AllNormalSquares)
            {
                Soldier blunt = sq.unit as Soldier;
                if (blunt != null && !blunt.HasBeenKilled && blunt.Color == this.Color)
                {
                    if (blunt.Owner == this.Owner && blunt != this.Unit)
                    {
                        blights.Add(blunt);
                        highlighted.Add(blunt.gameObject);
                    }
                }
            }

            // The units of every captain listed as alive when Killed is called are highlighted as
            // well.
            foreach (Captain cap in this.Singletons.players.AllAliveCaptains)
            {
                highlighted.Add(cap.Unit.gameObject);
            }

            SequentialAnimationCollection mainAnim = new SequentialAnimationCollection();

            // RemoveAllStatusEffects reads the effect list before IsDead is set on the next line.
            mainAnim.Add(RemoveAllStatusEffects());
            IsDead = true;

            mainAnim.Add(() => IsDeadVisible = true);

            ParallelAnimationCollection spacAnim = new ParallelAnimationCollection();
            mainAnim.Add(spacAnim);
            spacAnim.Add(this.Unit.PlayVoice(Situation.BattleDeath, true));
            spacAnim.Add(callback => this.Singletons.battleLights.SkillHighlightStart(highlighted, callback));
            // The danger check runs only when the local player loses a captain.
            if (Owner == this.Singletons.players.SelfPlayer)
            {
                spacAnim.Add(this.Singletons.controller.CheckDanger());
            }

            SequentialAnimationCollection sAnim = new SequentialAnimationCollection();
            spacAnim.Add(sAnim);

            // Popin, captain ordering break, GUI break effect and the unit's kill animation end
            // play together before the unit and soldier changes.
            ParallelAnimationCollection sInnerAnim = new ParallelAnimationCollection();
            sAnim.Add(sInnerAnim);
            sInnerAnim.Add(KilledPopin());
            sInnerAnim.Add(this.Singletons.players.captainOrdering.BreakCaptain(this));
            sInnerAnim.Add(KilledGui());
            sInnerAnim.Add(this.Unit.KillAnimEnd());

            //Disappear self unit, and then call on all soldiers plus this one.

            StaggeredAnimationCollection unitChangeAnim = new StaggeredAnimationCollection(this, this.Singletons.mainLoop.unitChargePushInterval);

            // Runs after the inner parallel group; the staggered collection takes
            // mainLoop.unitChargePushInterval as its interval and starts with this captain's own
            // unit disappearing.
            sAnim.Add(unitChangeAnim);

            unitChangeAnim.Add(this.Unit.DisappearAndAddPush());

            foreach (Soldier blight in blights)
            {
                unitChangeAnim.Add(blight.OnCaptainKilled());
            }

            mainAnim.Add(OnCaptainDeathTriggeredPassiveSkill.TriggerAll(Singletons, this));

            mainAnim.Add(callback => this.Singletons.battleLights.SkillHighlightEnd(callback));

            return mainAnim;
        }

        /// <summary>
        /// Sets logical health directly, clamped to 0 and the current max, without any animation or
        /// visible change.
        /// </summary>
        public void UpdateHealthRaw(int health)
        {
            Health = Mathf.Max(0, Mathf.Min(health, CalculateMaxHealth()));
        }
        public void UpdateVisibleHealthRaw()
        {
            UpdateVisibleHealthRaw(Health);
        }

        /// <summary>
        /// Overwrites visible health without a delta, then refreshes the GUI and the unit display.
        /// </summary>
        public void UpdateVisibleHealthRaw(int health)
        {
            visibleHealth = health;
            UpdateGuiVisibleHealth();
            if (unit != null)
                unit.UpdateVisibleHealth();
        }

        /// <summary>
        /// Pushes the visible fraction and dying flag to the GUI. When visible health is at zero it
        /// also executes captainOrdering.KillCaptain immediately, with no completion callback, so
        /// the ordering reacts as soon as damage is shown.
        /// </summary>
        public void UpdateGuiVisibleHealth()
        {
            if (gui != null)
            {
                gui.HealthFraction = (float)VisibleHealth / VisibleCalculateMaxHealth();
                gui.IsDeadVisible = IsDyingVisible;
            }
            if (IsDyingVisible)
            {
                this.Singletons.players.captainOrdering.KillCaptain(this).Execute(null);
            }
        }

        /// <summary>
        /// Without a GUI the empty animation is executed so callback is still reached.
        /// </summary>
        public AnimationBlock KilledGui()
        {
            return new SingleAnimation(callback =>
            {
                if (gui != null)
                {
                    gui.BreakDeadEffect().Execute(callback);
                }
                else
                {
                    AnimationBlock.EmptyAnimation.Execute(callback);
                }
            });
        }

        /// <summary>
        /// numberLeft is computed when Killed builds its animation and clamped to zero or more:
        /// deadCaptainsForLose 3 with CaptainsDeadCount 1 gives 2. The popin is skipped when
        /// battleGUI has none.
        /// </summary>
        public AnimationBlock KilledPopin()
        {
            var numberLeft = Mathf.Clamp(this.Singletons.battleParameters.deadCaptainsForLose - Owner.camp.CaptainsDeadCount, 0, int.MaxValue);
            return new SingleAnimation(callback =>
            {
                if (this.Singletons.battleGUI.captainKilledPopin != null)
                {
                    this.Singletons.battleGUI.captainKilledPopin.Play(Owner == this.Singletons.players.SelfPlayer,
                        this, numberLeft, callback);
                }
                else
                {
                    callback();
                }
            });
        }
        #endregion

        #region SkillCharge
        /// <summary>
        /// int.MaxValue without a skill, so charge comparisons cannot report a full gauge.
        /// </summary>
        private int MaxSkillCharge
        {
            get
            {
                if (skill == null)
                    return int.MaxValue;
                else
                    return skill.MaxCharge;
            }
        }
        public int SkillCharge { get; protected set; }
        public int VisibleSkillCharge
        {
            get
            {
                return Mathf.Max(0, Mathf.Min(visibleSkillCharge, MaxSkillCharge));
            }
        }
        /// <summary>
        /// Requires a skill as well as a full logical charge; VisibleSkillCharged applies the same
        /// rule to the visible charge.
        /// </summary>
        public bool SkillCharged
        {
            get
            {
                return skill != null && SkillCharge >= MaxSkillCharge;
            }
        }
        public bool VisibleSkillCharged
        {
            get
            {
                return skill != null && VisibleSkillCharge >= MaxSkillCharge;
            }
        }
        /// <summary>
        /// Returns 0 without a skill and 1 when the max charge is 0, which avoids dividing by zero;
        /// otherwise e.g. 30 of 120 gives 0.25.
        /// </summary>
        public float VisibleSkillChargeFraction
        {
            get
            {
                if (skill == null)
                {
                    return 0;
                }
                else if (MaxSkillCharge == 0)
                {
                    return 1;
                }
                else
                {
                    return (float)VisibleSkillCharge / MaxSkillCharge;
                }
            }
        }

        /// <summary>
        /// Raw visible charge; VisibleSkillCharge clamps it on read.
        /// </summary>
        private int visibleSkillCharge;

        /// <summary>
        /// Charge is clamped to 0 and the max, and the analyzer hears the applied part as a success
        /// and the rest as a failure. At 90 of 100, adding 30 stores 100 and registers 10
        /// successful and 20 failed. Without a skill or with no change the whole amount is
        /// registered as failed.
        /// </summary>
        public AnimationBlock ChargeSkill(int amount)
        {
            if (skill == null)
            {
                if (this.Singletons.battleAnalyzer != null)
                {
                    this.Singletons.battleAnalyzer.RegisterChargeAttempt(this, amount, false);
                }
                return AnimationBlock.EmptyAnimation;
            }

            int oldCharge = SkillCharge;
            int maxCharge = MaxSkillCharge;
            int newCharge = Mathf.Max(0, Mathf.Min(oldCharge + amount, maxCharge));

            int actualChange = newCharge - oldCharge;
            if (actualChange == 0)
            {
                if (this.Singletons.battleAnalyzer != null)
                {
                    this.Singletons.battleAnalyzer.RegisterChargeAttempt(this, amount, false);
                }
                return AnimationBlock.EmptyAnimation;
            }
            else
            {
                if (this.Singletons.battleAnalyzer != null)
                {
                    this.Singletons.battleAnalyzer.RegisterChargeAttempt(this, actualChange, true);
                    this.Singletons.battleAnalyzer.RegisterChargeAttempt(this, amount - actualChange, false);
                }
                SkillCharge = newCharge;

                return new SingleAnimation(cb =>
                {
                    // Adds the delta rather than assigning newCharge, so several queued charge
                    // animations each apply their own change when played.
                    visibleSkillCharge += actualChange;

                    UpdateGuiVisibleSkillCharge();
                    if (unit != null)
                        unit.UpdateVisibleSkillCharge();

                    // The GUI charged effect plays only when the visible gauge is full; otherwise
                    // the step ends at once.
                    if (gui != null && VisibleSkillCharged)
                        gui.SkillCharged().Execute(cb);
                    else
                        cb();
                });
            }
        }

        public AnimationBlock UpdateVisibleSkillChargeRaw()
        {
            return UpdateVisibleSkillChargeRaw(SkillCharge);
        }

        /// <summary>
        /// Sets visible charge to an exact value; used when initializing and when PrimeSkill
        /// empties the gauge.
        /// </summary>
        public AnimationBlock UpdateVisibleSkillChargeRaw(int skillCharge)
        {
            return new SingleAnimation(cb =>
            {
                visibleSkillCharge = skillCharge;

                UpdateGuiVisibleSkillCharge();
                if (unit != null)
                    unit.UpdateVisibleSkillCharge();

                if (gui != null && VisibleSkillCharged)
                    gui.SkillCharged().Execute(cb);
                else
                    cb();
            });
        }

        public void UpdateGuiVisibleSkillCharge()
        {
            if (gui != null)
            {
                gui.SkillGaugeFraction = VisibleSkillChargeFraction;
            }
        }
        #endregion

        #region Skill
        public bool SkillPrimed { get; protected set; }
        
        /// <summary>
        /// Marks the skill primed and empties logical charge immediately. The animation reserves
        /// the unit for the skill, shows the gauge at zero and plays the GUI tap effect, in that
        /// order.
        /// </summary>
        public AnimationBlock PrimeSkill()
        {
            if (skill == null)
            {
                Debug.LogError("Cannot Prime null Skill!");
                return AnimationBlock.EmptyAnimation;
            }

            SequentialAnimationCollection anim = new SequentialAnimationCollection();

            SkillPrimed = true;

            SkillCharge = 0;

            anim.Add(callback => unit.ReserveToUseSkill(callback));
            anim.Add(UpdateVisibleSkillChargeRaw(0));
            anim.Add(callback =>
            {
                if (gui != null)
                    gui.SkillTapped().Execute(callback);
                else
                    callback();
            });

            return anim;
        }

        /// <summary>
        /// Builds every presentation block the skill needs up front; skill.UnleashNormal decides
        /// when each one plays.
        /// </summary>
        protected Skill.SkillUnleashNormalPackage SkillUnleashPackage()
        {
            Skill.SkillUnleashNormalPackage p = new Skill.SkillUnleashNormalPackage();
            p.preSkillStart = PreSkillStart(true);

            p.poseStart = this.Unit.UnleashSkillPoseStart();
            p.poseEnd = this.Unit.UnleashSkillPoseEnd();

            p.voice = this.Unit.PlayVoice(Situation.BattleActiveSkill, true);

            p.skillCardCutin = SkillCardCutIn();

            p.skillModelCutin = SkillModelCutIn();

            p.guiLightStart = MainSkillLightStart();
            p.guiLightEnd = MainSkillLightEnd();

            p.guiCastStart = ChangeIconActionState(true);
            p.guiCastEnd = ChangeIconActionState(false);

            return p;
        }

        /// <summary>
        /// Clears SkillPrimed and builds the unleash animation. targets is filled by UnleashNormal
        /// while the animation is built, so the analyzer records them before anything plays.
        /// </summary>
        public AnimationBlock UnleashSkill()
        {
            SkillPrimed = false;

            SequentialAnimationCollection anim = new SequentialAnimationCollection();

            // The reservation is checked when this step plays, and the touch effect is hidden only
            // if the unit is still reserved.
            anim.Add(new SingleAnimation(() =>
            {
                if (this.unit.ReservedToUseSkill)
                    this.unit.HideSkillTouchEffect();
            }));

            List<Unit> targets;
            anim.Add(skill.UnleashNormal(SkillUnleashPackage(), out targets));

            if (this.Singletons.battleAnalyzer != null)
            {
                this.Singletons.battleAnalyzer.RegisterSkillActivation(this, this.Unit.Square, targets);
            }

            return anim;
        }

        /// <summary>
        /// Without a GUI it waits a fixed 0.8333 seconds instead of playing the cut-in.
        /// </summary>
        public AnimationBlock SkillCardCutIn()
        {
            return new SingleAnimation(callback =>
            {
                if (gui != null)
                    gui.SkillCardCutIn().Execute(callback);
                else
                    this.WaitForSeconds(0.8333f).Execute(callback);
            });
        }

        /// <summary>
        /// The cut-in camera is switched on and run before the GUI cut-in or the fixed wait, and
        /// switched off again when either finishes, just before callback.
        /// </summary>
        public AnimationBlock SkillModelCutIn()
        {
            return new SingleAnimation(callback =>
            {
                if (this.Singletons.cutInCamera != null)
                {
                    this.Singletons.cutInCamera.gameObject.SetActive(true);
                    bool isSelf = (this.Owner == this.Singletons.players.SelfPlayer);
                    this.Singletons.cutInCamera.RunCamera(this.Unit, isSelf);
                }

                if (gui != null)
                    gui.SkillModelCutIn().Execute(() =>
                    {
                        if (this.Singletons.cutInCamera != null)
                            this.Singletons.cutInCamera.gameObject.SetActive(false);
                        callback();
                    });
                else
                    this.WaitForSeconds(0.8333f).Execute(() =>
                    {
                        if (this.Singletons.cutInCamera != null)
                            this.Singletons.cutInCamera.gameObject.SetActive(false);
                        callback();
                    });
            });
        }

        /// <summary>
        /// Defers to the GUI and completes at once without one; MainSkillLightEnd, PreSkillStart
        /// and ChangeIconActionState below work the same way.
        /// </summary>
        public AnimationBlock MainSkillLightStart()
        {
            return new SingleAnimation(callback =>
            {
                if (gui != null)
                    gui.MainSkillLightStart().Execute(callback);
                else
                    callback();
            });
        }

        public AnimationBlock MainSkillLightEnd()
        {
            return new SingleAnimation(callback =>
            {
                if (gui != null)
                    gui.MainSkillLightEnd().Execute(callback);
                else
                    callback();
            });
        }

        public AnimationBlock PreSkillStart(bool isNormalSkill)
        {
            return new SingleAnimation(callback =>
            {
                if (gui != null)
                    gui.PreSkillStart(isNormalSkill).Execute(callback);
                else
                    callback();
            });
        }

        /// <summary>
        /// cast true switches the icon to its casting state and false back; SkillUnleashPackage
        /// uses both as start and end blocks.
        /// </summary>
        public AnimationBlock ChangeIconActionState(bool cast)
        {
            return new SingleAnimation(callback =>
            {
                if (gui != null)
                    gui.ChangeActionState(cast).Execute(callback);
                else
                    callback();
            });
        }
        #endregion

        #region Combo Damage
        /// <summary>
        /// The logical combo changes now and attackPrimed is read now; the visible combo changes on
        /// playback, when the damage number is shown only if the attack was primed at build time
        /// and dontShowGuiNumber is false.
        /// </summary>
        public AnimationBlock SetComboBonus(int comboCount, int overflowCount, bool dontShowGuiNumber = false)
        {
            comboBonus.comboCount = comboCount;
            comboBonus.overflowCount = overflowCount;

            bool attackPrimed = (this.Unit != null && this.Unit.AttackPrimed);

            return new SingleAnimation(() =>
            {
                visibleComboBonus.comboCount = comboCount;
                visibleComboBonus.overflowCount = overflowCount;

                if (!dontShowGuiNumber)
                {
                    if (attackPrimed)
                    {
                        ShowGuiDamageNumber();
                    }
                }
            });
        }

        /// <summary>
        /// Zeroes both counters without showing a damage number; Init queues this before the GUI is
        /// created.
        /// </summary>
        public AnimationBlock ResetComboBonus()
        {
            ParallelAnimationCollection anim = new ParallelAnimationCollection();

            anim.Add(SetComboBonus(0, 0, dontShowGuiNumber: true));

            return anim;
        }
        #endregion

        #region Basic Damage
        public int BaseMeanAttackDamage { get; protected set; }
        /// <summary>
        /// Set in InitStats and used only by DoAttackDamage to scale base damage randomly.
        /// </summary>
        private WeaponDamageCalculator WeaponDamageCalculator { get; set; }

        public int CalculateMeanAttackDamage(bool ignoreComboBonus = false)
        {
            return CalculateDamage(BaseMeanAttackDamage, ignoreComboBonus);
        }

        /// <summary>
        /// Passing null for the combo when ignoreComboBonus is set removes that bonus while keeping
        /// status effects.
        /// </summary>
        public int CalculateDamage(int baseDamage, bool ignoreComboBonus = false)
        {
            return CalculateDamageByParameters(baseDamage, AffectedByStatusEffects, ignoreComboBonus ? null : comboBonus);
        }

        public int VisibleCalculateMeanAttackDamage(bool ignoreComboBonus = false)
        {
            return VisibleCalculateDamage(BaseMeanAttackDamage, ignoreComboBonus);
        }

        public int VisibleCalculateDamage(int baseDamage, bool ignoreComboBonus = false)
        {
            return CalculateDamageByParameters(baseDamage, VisibleAffectedByStatusEffects, ignoreComboBonus ? null : visibleComboBonus);
        }

        /// <summary>
        /// Status effect and combo percents add up before scaling, and the result never goes below
        /// 0. If comboCountDamageBonusPercent were 5, base 100 with a +30 effect and a combo of 3
        /// would give 100 * 145 / 100 = 145.
        /// </summary>
        private int CalculateDamageByParameters(int baseDamage, IEnumerable<StatusEffectGeneric> statusEffectsSource, ComboBonus comboBonus)
        {
            int statusEffectPercentBonus = 0;
            if (statusEffectsSource != null)
            {
                statusEffectPercentBonus = CalculateDamageStatusEffectPercentBonus(baseDamage, statusEffectsSource);
            }
            int comboPercentBonus = 0;
            if (comboBonus != null)
            {
                comboPercentBonus = CalculateDamageComboPercentBonus(comboBonus);
            }

            return Mathf.Max(0, ((baseDamage) * (100 + statusEffectPercentBonus + comboPercentBonus) / 100));
        }

        private int CalculateDamageStatusEffectPercentBonus(int baseDamage, IEnumerable<StatusEffectGeneric> statusEffectsSource)
        {
            int percentDifference = 0;
            foreach (var statusEffect in statusEffectsSource)
            {
                IDamageChangeStatusEffect damageChangeStatusEffect = statusEffect as IDamageChangeStatusEffect;
                if (damageChangeStatusEffect != null)
                {
                    percentDifference += damageChangeStatusEffect.CalculateDamagePercentPointDifference(baseDamage);
                }
            }

            return percentDifference;
        }

        /// <summary>
        /// Both counters are multiplied by their percent values from battleParameters and the
        /// products are summed.
        /// </summary>
        private int CalculateDamageComboPercentBonus(ComboBonus comboBonus)
        {
            return comboBonus.comboCount * Singletons.battleParameters.comboCountDamageBonusPercent
                 + comboBonus.overflowCount * Singletons.battleParameters.comboOverflowDamageBonusPercent;
        }

        /// <summary>
        /// Scales the logical base damage by a percent the weapon calculator returns for a seed
        /// from Singletons.random, e.g. 200 at 90 percent gives 180, then applies status effect and
        /// combo bonuses in DoDamage.
        /// </summary>
        public Unit.AttackedResponse DoAttackDamage(Unit target, bool ignoreComboBonus = false)
        {
            int baseDamage = BaseMeanAttackDamage;
            WeaponDamageCalculator wdc = WeaponDamageCalculator;
            int randomSeed = Singletons.random.Range(0, 100);
            int actualDamage = baseDamage * wdc.GetRandomPercent(randomSeed) / 100;

            return DoDamage(actualDamage, target, ignoreComboBonus: ignoreComboBonus);
        }

        /// <summary>
        /// With a Drain passive and noDrain false, the target receives a callback that triggers
        /// Drain with the damage it reports dealing.
        /// </summary>
        public Unit.AttackedResponse DoDamage(int baseDamage, Unit target, bool noDrain = false, bool ignoreComboBonus = false)
        {
            int actualDamage = CalculateDamage(baseDamage, ignoreComboBonus);
            if (!noDrain && passiveSkill is Drain)
            {
                return target.Attacked(actualDamage, dealtDamage => (passiveSkill as Drain).Trigger(dealtDamage));
            }
            else
            {
                return target.Attacked(actualDamage);
            }
        }

        /// <summary>
        /// Uses visible damage so the shown number matches the presented state rather than the
        /// logical one.
        /// </summary>
        public void ShowGuiDamageNumber()
        {
            ShowGuiDamageNumber(VisibleCalculateMeanAttackDamage());
        }

        public void ShowGuiDamageNumber(int number)
        {
            if (gui != null)
                gui.ShowDamage(number);
        }

        public void HideGuiDamageNumber()
        {
            HideGuiDamageNumber(VisibleCalculateMeanAttackDamage());
        }

        public void HideGuiDamageNumber(int number)
        {
            if (gui != null)
                gui.HideDamage(number);
        }
        #endregion

        #region Status effect
        /// <summary>
        /// Refuses squares owned by another player with an error log. The logical square is set
        /// now; the unit is moved and made visible only when the animation plays, since InitUnit
        /// left it hidden.
        /// </summary>
        public AnimationBlock Deploy(Square sq)
        {
            if (sq.Owner != Owner)
            {
                Debug.LogError("Captain cannot be deployed on a square owned by the enemy!");
                return AnimationBlock.EmptyAnimation;
            }

            this.Unit.Square = sq;

            return new SingleAnimation(() =>
            {
                this.Unit.UpdateVisiblePosition(sq);
                this.Unit.Visible = true;
            });
        }

        /// <summary>
        /// Each of these four properties queries the shared statusEffectContainer on every read;
        /// nothing is cached on the captain.
        /// </summary>
        public List<StatusEffect<Captain>> SubjectOfStatusEffects
        {
            get
            {
                return Singletons.statusEffectContainer.GetAllSubjectOf(this);
            }
        }
        public List<StatusEffect<Captain>> VisibleSubjectOfStatusEffects
        {
            get
            {
                return Singletons.statusEffectContainer.VisibleGetAllSubjectOf(this);
            }
        }
        public List<StatusEffectGeneric> AffectedByStatusEffects
        {
            get
            {
                return Singletons.statusEffectContainer.GetAllAffectedBy(this);
            }
        }
        public List<StatusEffectGeneric> VisibleAffectedByStatusEffects
        {
            get
            {
                return Singletons.statusEffectContainer.VisibleGetAllAffectedBy(this);
            }
        }

        /// <summary>
        /// The returned bool tells whether the effect was added. Permanent effects are always
        /// added.
        /// </summary>
        public Tuple<bool, AnimationBlock> AddStatusEffect(StatusEffect<Captain> s)
        {
            if (s.IsPermanent)
            {
                return Tuple.Create(true, AddStatusEffectCore(s));
            }
            else
            {
                // Non-permanent status effects will be replaced with a stronger version
                // or won't be added at all
                SequentialAnimationCollection comp = new SequentialAnimationCollection();

                // Find returns the first non-permanent effect sharing the new effect's
                // SortingOrder; false is returned with no animation when that existing effect is
                // judged superior.
                StatusEffect<Captain> existingEffect = SubjectOfStatusEffects.Find((obj) => !obj.IsPermanent && obj.SortingOrder == s.SortingOrder);
                if (existingEffect != null)
                {
                    if (StatusEffectGeneric.DetermineSuperior(existingEffect, s) == s)
                    {
                        // In the sequence the weaker effect is destroyed before the new one is
                        // added.
                        comp.Add(existingEffect.DestroyThis());
                        comp.Add(AddStatusEffectCore(s));
                    }
                    else
                    {
                        return Tuple.Create(false, AnimationBlock.EmptyAnimation);
                    }
                }
                else
                {
                    comp.Add(AddStatusEffectCore(s));
                }
                return Tuple.Create(true, comp as AnimationBlock);
            }
        }
        /// <summary>
        /// Registers the effect with the container and adds its icons in parallel.
        /// </summary>
        private AnimationBlock AddStatusEffectCore(StatusEffect<Captain> s)
        {
            ParallelAnimationCollection anim = new ParallelAnimationCollection();
            anim.Add(Singletons.statusEffectContainer.Add(s));
            anim.Add(AddStatusIcons(s));
            return anim;
        }
        /// <summary>
        /// Icons go on both the unit and, when present, the captain's GUI.
        /// </summary>
        public AnimationBlock AddStatusIcons(StatusEffectGeneric s)
        {
            ParallelAnimationCollection anim = new ParallelAnimationCollection();
            anim.Add(this.Unit.AddStatusIconThis(s));
            anim.Add(AddStatusIconThis(s));
            return anim;
        }
        public AnimationBlock AddStatusIconThis(StatusEffectGeneric s)
        {
            if (gui != null)
                return gui.AddStatusIcon(s);
            return AnimationBlock.EmptyAnimation;
        }

        public AnimationBlock RemoveStatusEffect(StatusEffect<Captain> s)
        {
            return Singletons.statusEffectContainer.Remove(s);
        }
        /// <summary>
        /// Destroys only the effects this captain is the subject of, as listed when the method is
        /// called.
        /// </summary>
        public AnimationBlock RemoveAllStatusEffects()
        {
            ParallelAnimationCollection anim = new ParallelAnimationCollection();

            foreach (var se in SubjectOfStatusEffects)
            {
                anim.Add(se.DestroyThis());
            }

            return anim;
        }

        /// <summary>
        /// Lists the captain's own visible effects first, then those on its unit.
        /// </summary>
        public List<StatusEffectGeneric> GetAllVisibleStatusEffects()
        {
            List<StatusEffectGeneric> result = new List<StatusEffectGeneric>();
            result.AddRange(VisibleSubjectOfStatusEffects.Cast<StatusEffectGeneric>());
            result.AddRange(this.Unit.VisibleSubjectOfStatusEffects.Cast<StatusEffectGeneric>());
            return result;
        }

        /// <summary>
        /// Refreshes the damage number only when the GUI is already showing one and the captain is
        /// not visibly dead or dying.
        /// </summary>
        public AnimationBlock AfterStatusEffectRecache()
        {
            return new SingleAnimation(() =>
            {
                if (gui != null && gui.IsShowingDamageNumber &&
                    !IsDeadVisible && !IsDyingVisible)
                {
                    ShowGuiDamageNumber();
                }
            });
        }

        /// <summary>
        /// Returns the GUI's activation light, which uses waitTime, or the empty animation when
        /// there is no GUI.
        /// </summary>
        public AnimationBlock ShowPassiveSkillActivationLight(float waitTime = 0f)
        {
            if (gui != null)
                return gui.ShowPassiveSkillActivationLight(waitTime);

            return AnimationBlock.EmptyAnimation;
        }
        #endregion
    }
}
