/*
 * Lays out a row of push icons along local X at a fixed spacing. count changes as soon as a method
 * is called, while the icons appear or are absorbed only when the returned blocks run. Icons are
 * added at the end and removed from the end, so the list stays in position order.
 */
using System.Linq;
using AnimationBlockLibrary;
using Belretec.Common;
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle
{
    public class PushPowerIconContainer : MonoBehaviour
    {
        [SerializeField]
        PushIcon iconPrefab;

        [SerializeField]
        float space;

        /// <summary>
        /// May run ahead of what is on screen while built blocks have not yet been executed.
        /// </summary>
        int count = 0;
        public int Count { get { return count; } }

        [SerializeField]
        List<PushIcon> icons = new List<PushIcon>();

        /// <summary>
        /// Destroys every icon at once without animation and sets the count to zero.
        /// </summary>
        public void Reset()
        {
            count = 0;
            while (icons.Count > 0)
            {
                var i = icons.Last();
                icons.Remove(i);
                Destroy(i.gameObject);
            }
        }

        public AnimationBlock Increment()
        {
            Transform dummy;
            // For callers that don't need the new icon's transform.
            return Increment(out dummy);
        }
        public AnimationBlock Increment(out Transform added)
        {
            return AddIcon(out added);
        }

        /// <summary>
        /// Adds or removes icons until Count equals count, and all of these steps run in parallel.
        /// Removed icons fly to lightballDestination when it is given; for example, going from 5 to
        /// 0 plays five absorptions together.
        /// </summary>
        public AnimationBlock SetCount(int count, Transform lightballDestination = null)
        {
            var parallel = new ParallelAnimationCollection();
            while (Count < count)
            {
                Transform dummy;
                parallel.Add(AddIcon(out dummy));
            }
            while (Count > count)
            {
                parallel.Add(RemoveIcon(lightballDestination));
            }
            return parallel;
        }

        Vector3 GetPosition(int index)
        {
            // For index 3 and space 0.5, the icon sits at x 1.5.
            return new Vector3(index * space, 0);
        }

        AnimationBlock AddIcon(out Transform added)
        {
            // The index is the count before the increment, so the first icon sits at 0.
            var index = count++;
            var icon = Instantiate(iconPrefab);
            added = icon.transform;
            // Starts hidden so that Show fires its appear trigger when the block runs.
            icon.gameObject.SetActive(false);
            icon.transform.SetParent(transform);
            icon.transform.localPosition = GetPosition(index);
            icon.transform.localRotation = Quaternion.identity;
            icon.transform.localScale = Vector3.one;

            icons.Add(icon);
            return icon.Show();
        }

        AnimationBlock RemoveIcon(Transform lightballDestination)
        {
            // On an empty row the count stays at zero and an empty block is returned.
            var index = count;
            var icon = (PushIcon)null;
            if (index > 0)
            {
                icon = icons[index - 1];
                icons.RemoveAt(index - 1);
            }
            count = Mathf.Max(0, count - 1);

            return icon == null ? AnimationBlock.EmptyAnimation : icon.Absorbed(lightballDestination);
        }

        /// <summary>
        /// Acts only on icons still in the list; icons already removed are not included.
        /// </summary>
        public AnimationBlock Judge(int selfMinusOpponent)
        {
            var parallel = new ParallelAnimationCollection();
            for (var i = 0; i < icons.Count; ++i)
            {
                parallel.Add(icons[i].Judge(selfMinusOpponent));
            }
            return parallel;
        }

        public AnimationBlock Disappear()
        {
            var parallel = new ParallelAnimationCollection();
            for (var i = 0; i < icons.Count; ++i)
            {
                parallel.Add(icons[i].Disappear());
            }
            return parallel;
        }
    }
}
