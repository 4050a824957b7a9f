using System;
using System.Collections.Generic;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    /// <summary>
    /// What a status effect affects. It is told after each recache of the effects that touch it.
    /// </summary>
    public interface IIsStatusEffectTarget
    {
        AnimationBlock AfterStatusEffectRecache();
    }

    /// <summary>
    /// What a status effect is attached to (its subject); the effect ends with it.
    /// </summary>
    public interface IHasStatusEffects<TSubject> where TSubject : class, IHasStatusEffects<TSubject>
    {
        Singletons Singletons { get; }
        List<StatusEffect<TSubject>> SubjectOfStatusEffects { get; }
        Tuple<bool, AnimationBlock> AddStatusEffect(StatusEffect<TSubject> s);
        AnimationBlock RemoveStatusEffect(StatusEffect<TSubject> s);
    }

    /// <summary>
    /// Changes the damage a captain deals, in percentage points of the input.
    /// </summary>
    public interface IDamageChangeStatusEffect
    {
        int CalculateDamageDifference(int inputDamage);
        int CalculateDamagePercentPointDifference(int inputDamage);
    }

    public interface IMaxHealthChangeStatusEffect
    {
        int CalculateMaxHealthDifference(int inputMaxHealth);
        int CalculateMaxHealthPercentPointDifference(int inputMaxHealth);
    }

    public interface IReceivedHealingChangeStatusEffect
    {
        int CalculateReceivedHealingDifference(int inputHeal);
        int CalculateReceivedHealingPercentPointDifference(int inputHeal);
    }

    /// <summary>
    /// Changes the damage a unit receives. The Ignore flags leave the effect out when its unit
    /// protects another one, or is protected by another one.
    /// </summary>
    public interface IReceivedDamageChangeStatusEffect
    {
        bool IgnoreOnProtector { get; }
        bool IgnoreOnProtected { get; }
        int CalculateReceivedDamageDifference(int inputDamage);
        int CalculateReceivedDamagePercentPointDifference(int inputDamage);
        AnimationBlock VisualEffect(Func<Vector3> position);
    }

    /// <summary>
    /// A unit affected by this takes no damage; VisualEffect shows the blocked hit.
    /// </summary>
    public interface IInvulnerability
    {
        AnimationBlock VisualEffect(Func<Vector3> position);
    }
}
