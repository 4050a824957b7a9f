using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Common.UI
{
    /// <summary>
    /// Pages an infinite scroll one item at a time: a drag past the threshold turns to the next or
    /// previous page, and the content is moved to the page. Pages are not bounded; GetIndex turns
    /// a page into an item index.
    /// </summary>
    public class ScrollPagingController : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField]
        private RectTransform content;

        [SerializeField]
        private float pageSize = 100f;

        [SerializeField]
        private float dragThreshold = 50f;

        public int startingPage;

        public Func<int, int> GetIndex;

        public event Action<int> ChangePageEvent;

        private Vector2 dragStartPosition;

        public int PageCount { get; private set; }

        public int CurrentPage { get; private set; }

        public int CurrentIndex
        {
            get { return GetIndex != null ? GetIndex(CurrentPage) : CurrentPage; }
        }

        public void Init(int pageCount)
        {
            PageCount = pageCount;
            SetPage(startingPage);
        }

        public void SetPage(int page)
        {
            CurrentPage = page;
            if (content != null)
            {
                content.anchoredPosition = new Vector2(-pageSize * page, content.anchoredPosition.y);
            }
            if (ChangePageEvent != null)
            {
                ChangePageEvent(page);
            }
        }

        public void NextPage()
        {
            SetPage(CurrentPage + 1);
        }

        public void PreviousPage()
        {
            SetPage(CurrentPage - 1);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            dragStartPosition = eventData.position;
        }

        /// <summary>
        /// Dragging to the left shows the next page.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            var delta = eventData.position.x - dragStartPosition.x;
            if (PageCount <= 1 || Mathf.Abs(delta) < dragThreshold)
            {
                SetPage(CurrentPage);
                return;
            }
            if (delta < 0)
            {
                NextPage();
            }
            else
            {
                PreviousPage();
            }
        }
    }
}
