/*
 * Toggles, on each click, between hiding and restoring every Image and Text under the
 * ProductionShelter objects found in loaded scenes. DoStart adds a full-size child with a
 * GraphicCast that is enabled while the display is hidden. The targets are searched again on every
 * toggle, so the set restored by Show is whatever exists at that moment, not the set hidden
 * earlier.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Belretec.Common.UI
{
    public class SimpleHideResponder : EventResponder
    {
        GraphicCast substituteBlocker;
        bool isHidden = false;

        /// <summary>
        /// Unity calls Reset when the component is added in the editor; it reuses an existing
        /// SingleTouchEventTrigger or adds one.
        /// </summary>
        void Reset()
        {
            if (singleTouchEventTrigger == null)
            {
                singleTouchEventTrigger = gameObject.GetComponent<SingleTouchEventTrigger>();
            }
            if (singleTouchEventTrigger == null)
            {
                singleTouchEventTrigger = gameObject.AddComponent<SingleTouchEventTrigger>();
            }
        }

        protected override void DoStart()
        {
            GameObject substituteBlockerGameObject = new GameObject();
            substituteBlockerGameObject.name = "Substitute Blocker";
            // Zero offsets with anchors at 0 and 1 stretch the child over this object's whole
            // rect.
            substituteBlockerGameObject.transform.SetParent(transform, false);
            RectTransform rectTransform = substituteBlockerGameObject.AddComponent<RectTransform>();
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
            substituteBlocker = substituteBlockerGameObject.AddComponent<GraphicCast>();
        }

        protected override void OnPointerClick(PointerEventData eventData)
        {
            if (isHidden)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        void Hide()
        {
            isHidden = true;
            substituteBlocker.enabled = true;
            GetDisplayComponents().ToList()
                .ForEach(mb => mb.enabled = false);
        }

        void Show()
        {
            isHidden = false;
            substituteBlocker.enabled = false;
            GetDisplayComponents().ToList()
                .ForEach(mb => mb.enabled = true);
        }

        IEnumerable<MonoBehaviour> GetDisplayComponents()
        {
            return GetRootTransforms().SelectMany(rootTransform =>
                GetComponentsSpecified<Image>(rootTransform)
                .Concat(GetComponentsSpecified<Text>(rootTransform))
            );
        }

        IEnumerable<MonoBehaviour> GetComponentsSpecified<T>(Transform rootTransform)
            where T : MonoBehaviour
        {
            // GetComponentsInChildren already includes the root, so root components appear twice;
            // setting enabled to the same value twice has no further effect.
            return
            rootTransform.gameObject.GetComponents<T>().Concat(
                rootTransform.gameObject.GetComponentsInChildren<T>()
            ).Select(t => (MonoBehaviour)t);
        }

        IEnumerable<Transform> GetRootTransforms()
        {
            // FindObjectsOfType returns only active objects, so inactive shelters are left
            // untouched.
            return FindObjectsOfType<ProductionShelter>().Select(ps => ps.transform);
        }
    }
}
