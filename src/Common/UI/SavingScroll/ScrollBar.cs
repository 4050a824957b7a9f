using UnityEngine;

namespace Belretec.Common.UI.SavingScroll
{
    /// <summary>
    /// Connects a SavingScrollView to a knob and its responders. Subclasses set the knob size and
    /// position along one axis.
    /// </summary>
    public abstract class ScrollBar : MonoBehaviour
    {
        [SerializeField] protected RectTransform areaRectTransform;
        [SerializeField] protected RectTransform knobRectTransform;
        [SerializeField] protected SavingScrollView scrollView;
        [SerializeField] protected ScrollBarAreaResponder scrollBarAreaResponder;
        [SerializeField] protected ScrollBarKnobResponder scrollBarKnobResponder;

        /// <summary>
        /// RectTransform of area.
        /// </summary>
        public RectTransform AreaRectTransform => areaRectTransform;

        /// <summary>
        /// RectTransform of knob.
        /// </summary>
        public RectTransform KnobRectTransform => knobRectTransform;

        /// <summary>
        /// SavingScrollView.
        /// </summary>
        public SavingScrollView ScrollView => scrollView;


        /// <summary>
        /// Set the target scroll view. Handlers of a previously set scroll view are removed first.
        /// </summary>
        /// <param name="scrollView">The scroll view to follow.</param>
        public void SetScrollView(SavingScrollView scrollView)
        {
            // Handlers are removed from the old view before the new one is set, so only one view
            // drives this bar.
            if (this.scrollView != null)
            {
                RemoveEventHandlers();
            }

            this.scrollView = scrollView;
            AddEventHandlers();
            // The position update refreshes the knob straight away. A null argument throws here
            // after the handlers have been added.
            scrollView.UpdatePosition();
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start()
        {
            // A view assigned in the inspector is connected in Start, and the responders get this
            // bar.
            Init();
        }

        /// <summary>
        /// Init this instance.
        /// </summary>
        void Init()
        {
            // set scroll bar on area responder and knob responder.
            if (scrollBarAreaResponder != null)
            {
                scrollBarAreaResponder.SetScrollBar(this);
            }
            if (scrollBarKnobResponder != null)
            {
                scrollBarKnobResponder.SetScrollBar(this);
            }

            // set up handlers if set scroll view already.
            if (scrollView != null)
            {
                RemoveEventHandlers();
                AddEventHandlers();
                scrollView.UpdatePosition();
            }
        }

        /// <summary>
        /// Add event handlers.
        /// </summary>
        void AddEventHandlers()
        {
            scrollView.ContentSizeUpdating += OnUpdateContentSize;
            scrollView.PositionUpdating += OnUpdatePosition;
        }

        /// <summary>
        /// Remove event handlers.
        /// </summary>
        void RemoveEventHandlers()
        {
            scrollView.ContentSizeUpdating -= OnUpdateContentSize;
            scrollView.PositionUpdating -= OnUpdatePosition;
        }

        /// <summary>
        /// Update the size and position of knob.
        /// </summary>
        /// <param name="contentRect">Rect of content.</param>
        /// <param name="viewRect">Rect of view.</param>
        protected abstract void OnUpdateContentSize(Rect contentRect, Rect viewRect);

        /// <summary>
        /// Update the position of knob.
        /// </summary>
        /// <param name="horizontalPosition">The value of the horizontal position.</param>
        /// <param name="verticalPosition">The value of the vertical position.</param>
        protected abstract void OnUpdatePosition(float horizontalPosition, float verticalPosition);

        /// <summary>
        /// Adjust the position between 0.0f and 1.0f.
        /// </summary>
        protected float AdjustPosition(float position)
        {
            // Clamps to the range 0 to 1.
            return Mathf.Max(0.0f, Mathf.Min(1.0f, position));
        }
    }
}
