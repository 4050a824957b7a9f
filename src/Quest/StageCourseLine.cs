/*
 * Keeps a course line's width tied to an integer length, in edit mode as well as play mode. The
 * horizontal size is driven through a DrivenRectTransformTracker. It is recomputed on enable, when
 * length changes and whenever the rect's dimensions change.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Belretec.Quest
{
    [ExecuteInEditMode, RequireComponent(typeof(RectTransform))]
    public class StageCourseLine : UIBehaviour
    {
        protected StageCourseLine() { }

        [NonSerialized]
        private RectTransform m_Rect;
        private RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null) m_Rect = GetComponent<RectTransform>();
                return m_Rect;
            }
        }

        private DrivenRectTransformTracker m_Tracker;

        [SerializeField, Range(1f, 100f)]
        private int m_Length = 1;
        /// <summary>
        /// The setter recalculates only when the value actually changes.
        /// </summary>
        public int length { get { return m_Length; } set { if (!m_Length.Equals(value)) { m_Length = value; SetDirty(); } } }

        private static readonly float OffsetWidth = 78f;
        private static readonly float WidthCoefficient = 32.6f;

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        /// <summary>
        /// Releasing the tracker hands the width back to the editor, and a layout rebuild is
        /// requested.
        /// </summary>
        protected override void OnDisable()
        {
            m_Tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            UpdateRect();
        }

        /// <summary>
        /// Width = 78 + 32.6 × (length − 1); for example, length 3 gives 78 + 65.2 = 143.2.
        /// Registering SizeDeltaX with the tracker marks the width as driven, so the inspector does
        /// not edit it.
        /// </summary>
        private void UpdateRect()
        {
            if (!IsActive()) return;

            m_Tracker.Clear();
            m_Tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaX);

            var width = OffsetWidth + WidthCoefficient * (m_Length - 1);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        protected void SetDirty()
        {
            if (!IsActive()) return;

            UpdateRect();
        }
    }
}
