using System.Collections.Generic;
using System.Linq;
using Elrezo;
using UnityEngine;

namespace Belretec.Home.Tutorial
{
    /// <summary>
    /// Finds the active tutorial targets of a type in the loaded scenes.
    /// </summary>
    public static class TutorialTargetFinder
    {
        public static List<T> FindTargets<T>(TutorialEmphasizeTargetType targetType) where T : TutorialEmphasizeTarget
        {
            return Object.FindObjectsOfType<T>().Where(a => a.targetType == targetType).ToList();
        }

        /// <summary>
        /// The target with the highest priority, when several share the type.
        /// </summary>
        public static Option<T> FindTarget<T>(TutorialEmphasizeTargetType targetType) where T : TutorialEmphasizeTarget
        {
            var target = FindTargets<T>(targetType).OrderByDescending(a => a.priority).FirstOrDefault();
            return target == null ? Option<T>.None() : Option<T>.Some(target);
        }
    }
}
