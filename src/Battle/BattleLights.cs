/*
 * Keeps nested skill-highlight requests on a stack so that only the outermost SkillHighlightStart
 * hands off to SkillHighlightStartAnim, and only the End that empties the stack hands off to
 * SkillHighlightEndAnim. Inner Start and End calls just push or pop and run their callback at
 * once. Separately, it moves objects and all their children onto the highlight layer or back to
 * "Default" by layer name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle
{
    public partial class BattleLights : MonoBehaviour
    {
        static string SkillHighlightLayerName = "BattleSkillHighlight";

        public Light mainLight;
        public Light skillHighlightLight;

        public Common.AnimatorHelper animator;

        /// <summary>
        /// Holds one entry per SkillHighlightStart not yet ended; only its count, not its contents,
        /// picks the branch in Start and End.
        /// </summary>
        Stack<ICollection<GameObject>> stack = new Stack<ICollection<GameObject>>();

        static int EmptyAnimHash = Animator.StringToHash("Empty");
        static int SkillHighlightAnimHash = Animator.StringToHash("SkillHighlight");

        public void SkillHighlightStart(ICollection<GameObject> objects, Action callback)
        {
            if (stack.Count == 0)
            {
                stack.Push(objects);
                SkillHighlightStartAnim(callback);
            }
            else
            {
                stack.Push(objects);
                callback();
            }
        }

        public void SkillHighlightEnd(Action callback)
        {
            // An End with nothing pushed still hands its callback to SkillHighlightEndAnim but
            // pops nothing.
            if (stack.Count == 0)
            {
                SkillHighlightEndAnim(callback);
            }
            else if (stack.Count == 1)
            {
                // The pop waits for the end-animation callback, so a Start arriving meanwhile sees
                // a non-empty stack and gets its callback at once instead of restarting.
                SkillHighlightEndAnim(() =>
                        {
                            stack.Pop();
                            callback();
                        });
            }
            else
            {
                stack.Pop();
                callback();
            }
        }

        public void SetSkillHighlightLayer(GameObject o)
        {
            o.SetLayerRecursively(SkillHighlightLayerName);
        }

        public void SetSkillHighlightLayer(ICollection<GameObject> objects)
        {
            foreach (var o in objects)
            {
                SetSkillHighlightLayer(o);
            }
        }

        public void SetDefaultLayer(GameObject o)
        {
            o.SetLayerRecursively("Default");
        }

        public void SetDefaultLayer(ICollection<GameObject> objects)
        {
            foreach (var o in objects)
            {
                SetDefaultLayer(o);
            }
        }
    }
}
