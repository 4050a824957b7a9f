/*
 * Shows a timed banner message. ShowMessage returns an animation block whose first step writes the
 * text and fires the animator's Open trigger, and whose second step fires Close.
 */
using AnimationBlockLibrary;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
    public class BattleMessage : MonoBehaviour
    {
        const string OpenTrigger = "Open";
        const string CloseTrigger = "Close";
        [SerializeField]
        Text text;
        [SerializeField]
        Animator animator;

        public AnimationBlock ShowMessage(string message, float time = 4)
        {
            // Both steps go into a staggered collection built with this behaviour and time, which
            // defaults to 4. The text is assigned inside the first step, so it changes when that
            // step runs, not when ShowMessage is called.
            var block = new StaggeredAnimationCollection(this, time);
            Debug.LogWarning("ShowMessage! " + Time.realtimeSinceStartup);
            block.Add(new SingleAnimation(() =>
            {
                text.text = message;
                Debug.LogWarning("open! " + Time.realtimeSinceStartup);
                animator.SetTrigger(OpenTrigger);
            }));
            block.Add(new SingleAnimation(() =>
            {
                Debug.LogWarning("Close! " + Time.realtimeSinceStartup);
                animator.SetTrigger(CloseTrigger);
            }));
            return block;
        }
    }
}
