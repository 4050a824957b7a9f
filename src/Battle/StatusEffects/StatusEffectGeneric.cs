using System;
using System.Collections.Generic;
using AnimationBlockLibrary;
using Belretec.Battle.LogicalClone;
using Belretec.Battle.Skills;
using Belretec.Common;
using Belretec.Common.Collections;
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    /// <summary>
    /// A status effect, whatever its subject. It lives as a child of the StatusEffectContainer
    /// while attached, lasts a number of turns (Tick counts them down) unless it is permanent, and
    /// affects the targets that its marker skill selects (RecacheTarget).
    /// </summary>
    public abstract class StatusEffectGeneric : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<StatusEffectGeneric>
    {
        /// <summary>
        /// Effects of one SortingOrder tick together, and a subject holds at most one
        /// non-permanent effect of each.
        /// </summary>
        [SerializeField] private int sortingOrder;
        [SerializeField] private bool isPermanent;
        /// <summary>
        /// Between two effects of the same SortingOrder the higher importance is superior.
        /// </summary>
        [SerializeField] private int importance;
        [SerializeField] private bool guiVisible = true;
        [SerializeField] private bool fieldVisible = true;
        [SerializeField] private Sprite statusSprite;
        /// <summary>
        /// Selects the targets. Without one, the subject is its own target.
        /// </summary>
        [SerializeField] protected Skill marker;

        public Player owner;
        public ISkillCaster caster;
        protected int turnsLeft;

        private Func<AnimationBlock> endVisual;
        private readonly List<StatusIcon> icons = new List<StatusIcon>();

        public int SortingOrder => sortingOrder;
        public bool IsPermanent => isPermanent;
        public int Importance => importance;
        public bool GuiVisible => guiVisible;
        public bool FieldVisible => fieldVisible;
        public Sprite StatusSprite => statusSprite;
        public int TurnsLeft => turnsLeft;

        public Singletons Singletons => owner.Singletons;

        public abstract bool IsAttached { get; }

        public virtual void Init(Player owner, ISkillCaster caster, int time)
        {
            this.owner = owner;
            this.caster = caster;
            this.turnsLeft = time;
            if (marker != null)
                marker.Init(caster);
        }

        /// <summary>
        /// The animation played when the effect ends, for example the end of a skill visual.
        /// </summary>
        public void SetEndVisual(Func<AnimationBlock> endVisual)
        {
            this.endVisual = endVisual;
        }

        /// <summary>
        /// The superior of two effects: the higher importance, then the more turns left. Null when
        /// they are equal.
        /// </summary>
        public static StatusEffectGeneric DetermineSuperior(StatusEffectGeneric a, StatusEffectGeneric b)
        {
            if (a.importance != b.importance)
                return a.importance > b.importance ? a : b;
            if (a.turnsLeft != b.turnsLeft)
                return a.turnsLeft > b.turnsLeft ? a : b;
            return null;
        }

        /// <summary>
        /// One turn of the effect: its work for the turn, then the count down. An effect whose
        /// turns run out is destroyed.
        /// </summary>
        public AnimationBlock Tick()
        {
            var anim = new SequentialAnimationCollection();
            anim.Add(TickEffect());
            if (!IsPermanent)
            {
                turnsLeft--;
                var left = turnsLeft;
                anim.Add(() =>
                {
                    foreach (var icon in icons)
                        icon.SetDuration(true, left);
                });
                if (turnsLeft <= 0)
                    anim.Add(DestroyThis());
            }
            return anim;
        }

        /// <summary>
        /// The work of one turn; a plain effect does nothing.
        /// </summary>
        protected virtual AnimationBlock TickEffect()
        {
            return AnimationBlock.EmptyAnimation;
        }

        /// <summary>
        /// Finds the targets now and stores them in the container; the animation shows the change.
        /// </summary>
        public AnimationBlock RecacheTarget()
        {
            return Singletons.statusEffectContainer.RecacheTarget(this, FindTargets());
        }

        public abstract LinkedHashSet<IIsStatusEffectTarget> FindTargets();

        /// <summary>
        /// The targets of type TTarget that the marker skill selects. Without a marker, the
        /// subject alone (a captain stands for its unit when units are targeted).
        /// </summary>
        protected LinkedHashSet<IIsStatusEffectTarget> MarkTargets<TTarget>(object subject) where TTarget : class, IIsStatusEffectTarget
        {
            var ret = new LinkedHashSet<IIsStatusEffectTarget>();
            if (marker == null)
            {
                if (subject is TTarget self)
                    ret.Add(self);
                else if (subject is Captain captain && captain.Unit is TTarget unit)
                    ret.Add(unit);
                return ret;
            }

            var hasTarget = marker as IHasTarget<TargetResponse<List<TTarget>>>;
            if (hasTarget == null)
            {
                Debug.LogError("The marker of " + name + " does not target " + typeof(TTarget).Name + "!");
                return ret;
            }

            var response = hasTarget.GetTargetResponse();
            if (response != null && response.target != null)
            {
                foreach (var target in response.target)
                    ret.Add(target);
            }
            return ret;
        }

        public abstract AnimationBlock DestroyThis();

        /// <summary>
        /// The end visual, then the icons are taken away.
        /// </summary>
        protected AnimationBlock EndAnimation()
        {
            var anim = new SequentialAnimationCollection();
            if (endVisual != null)
                anim.Add(endVisual());
            var shown = new List<StatusIcon>(icons);
            icons.Clear();
            anim.Add(() =>
            {
                foreach (var icon in shown)
                {
                    if (icon != null)
                        icon.DestroyThis();
                }
            });
            return anim;
        }

        /// <summary>
        /// An icon for the captain GUI (forGui) or the unit on the field. The GUI icon shows the
        /// turns left. removeAction is called when the icon goes away.
        /// </summary>
        public StatusIcon CreateIcon(bool forGui, Action<StatusIcon> removeAction)
        {
            var icon = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.StatusIcon(statusSprite);
            icon.RemoveAction = removed =>
            {
                icons.Remove(removed);
                removeAction(removed);
            };
            icon.SetShowDuration(forGui && !IsPermanent);
            icon.SetDuration(!IsPermanent, turnsLeft);
            icons.Add(icon);
            return icon;
        }

        public virtual void LogicalCloneInit(StatusEffectGeneric source, LogicalCloneManager cm)
        {
            cm.RegisterObject(source, this);
            owner = source.owner;
            caster = source.caster;
            turnsLeft = source.turnsLeft;
            if (marker != null && source.marker != null)
                marker.LogicalCloneInit(source.marker, cm);
        }

        public virtual void UpdateLogicalCloneReferences(LogicalCloneManager cm)
        {
            cm.UpdateThis(ref owner);
            cm.UpdateThis(ref caster);
        }
    }

    /// <summary>
    /// A status effect attached to a subject of type TSubject (a Captain or a Unit).
    /// </summary>
    public abstract class StatusEffect<TSubject> : StatusEffectGeneric
        where TSubject : class, IHasStatusEffects<TSubject>
    {
        private TSubject subject;

        public TSubject Subject => subject;

        public override bool IsAttached => subject != null;

        public bool IsSubjectOf(TSubject subject)
        {
            return subject != null && this.subject == subject;
        }

        /// <summary>
        /// Attaches the effect to subject under the StatusEffectContainer. An effect that the
        /// subject rejects (it holds a superior one) is destroyed and adds nothing.
        /// </summary>
        public AnimationBlock AddStatus(TSubject subject)
        {
            transform.SetParent(subject.Singletons.statusEffectContainer.transform, false);
            this.subject = subject;
            var added = subject.AddStatusEffect(this);
            if (!added.Item1)
            {
                this.subject = null;
                Destroy(gameObject);
                return AnimationBlock.EmptyAnimation;
            }
            return added.Item2;
        }

        /// <summary>
        /// Detaches the effect now; the animation removes it from view and destroys it.
        /// </summary>
        public override AnimationBlock DestroyThis()
        {
            if (subject == null)
                return AnimationBlock.EmptyAnimation;

            var anim = new SequentialAnimationCollection();
            anim.Add(subject.RemoveStatusEffect(this));
            subject = null;
            anim.Add(EndAnimation());
            anim.Add(() => Destroy(gameObject));
            return anim;
        }

        public override void LogicalCloneInit(StatusEffectGeneric source, LogicalCloneManager cm)
        {
            base.LogicalCloneInit(source, cm);
            subject = (source as StatusEffect<TSubject>)?.subject;
        }

        public override void UpdateLogicalCloneReferences(LogicalCloneManager cm)
        {
            base.UpdateLogicalCloneReferences(cm);
            cm.UpdateThis(ref subject);
        }
    }
}
