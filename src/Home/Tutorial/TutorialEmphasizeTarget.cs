/*
 * Inspector markers that tutorial steps look up by target type to emphasize or point at, with
 * priority choosing which match is used first.
 */
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Home.Tutorial
{
    public class TutorialEmphasizeTarget : MonoBehaviour
    {
        [SerializeField] public TutorialEmphasizeTargetType targetType;
        /// <summary>
        /// Higher values sort first when several targets share one type.
        /// </summary>
        [SerializeField] public int priority = 0; // high first
    }
    
    public class TutorialButtonTarget : TutorialEmphasizeTarget
    {
        [SerializeField] public ButtonEventTrigger button;
    }
}
