/*
 * Base for captain passives: it holds the caster set by Init and reaches the battle's singletons
 * through that caster. In logical cloning, a clone registers itself under its source and first
 * copies the source's caster reference. On the reference-update pass it swaps that caster for the
 * caster's clone, if one was registered.
 */
using UnityEngine;

using AnimationBlockLibrary;

using Belretec.Battle.LogicalClone;
using Belretec.Common;

namespace Belretec.Battle
{
    public abstract class PassiveSkill : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<PassiveSkill>
    {
        [SerializeField]
        private Captain caster;

        /// <summary>
        /// Reads through Caster, so Init or LogicalCloneInit must have set the caster first.
        /// </summary>
        public Singletons Singletons
        {
            get
            {
                return Caster.Singletons;
            }
        }

        public Captain Caster
        {
            get
            {
                return caster;
            }
        }
        
        public virtual void Init(Captain caster)
        {
            this.caster = caster;
        } 

        public virtual void LogicalCloneInit(PassiveSkill source, LogicalCloneManager cm)
        {
            cm.RegisterObject(source, this);

            // This still points at the source's captain until UpdateLogicalCloneReferences
            // replaces it.
            caster = source.caster;
        }

        public virtual void UpdateLogicalCloneReferences(LogicalCloneManager cm)
        {
            cm.UpdateThis(ref caster);
        }
    }
}
