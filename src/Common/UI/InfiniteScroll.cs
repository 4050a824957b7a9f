using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Common.UI
{
    /// <summary>
    /// A scroll content that holds a fixed number of item objects and recycles them: when the
    /// content has moved by one item, the item that left one end is moved to the other end and
    /// the setup fills it for its new item count.
    /// </summary>
    public class InfiniteScroll : MonoBehaviour
    {
        public enum Direction
        {
            Vertical,
            Horizontal,
        }

        [SerializeField]
        private RectTransform itemBase;

        [SerializeField]
        private int instantiateItemCount = 3;

        [SerializeField]
        private float itemSize = 100f;

        [SerializeField]
        private Direction direction = Direction.Horizontal;

        private readonly LinkedList<RectTransform> items = new LinkedList<RectTransform>();
        private IInfiniteScrollSetup setup;
        private RectTransform content;
        private float diffPreFramePosition;
        private int currentItemNo;

        public IEnumerable<RectTransform> Items
        {
            get { return items; }
        }

        /// <summary>
        /// Items are made once, from the item base when there is one, else from the children.
        /// </summary>
        public void Init(IInfiniteScrollSetup setup)
        {
            this.setup = setup;
            content = transform as RectTransform;
            if (items.Count == 0)
            {
                CreateItems();
            }
            Reload(setup);
        }

        public void Reload(IInfiniteScrollSetup setup)
        {
            this.setup = setup;
            var itemCount = currentItemNo;
            foreach (var item in items)
            {
                Place(item, itemCount);
                setup.OnUpdateItem(itemCount, item.gameObject);
                itemCount++;
            }
        }

        private void CreateItems()
        {
            if (itemBase == null)
            {
                foreach (Transform child in transform)
                {
                    items.AddLast((RectTransform)child);
                }
                return;
            }
            itemBase.gameObject.SetActive(false);
            for (var i = 0; i < instantiateItemCount; i++)
            {
                var item = Instantiate(itemBase, transform, false);
                item.gameObject.SetActive(true);
                items.AddLast(item);
            }
        }

        private void Place(RectTransform item, int itemCount)
        {
            var position = itemSize * itemCount;
            item.anchoredPosition = direction == Direction.Horizontal
                ? new Vector2(position, 0f)
                : new Vector2(0f, -position);
        }

        private float AnchoredPosition
        {
            get
            {
                return direction == Direction.Horizontal ? -content.anchoredPosition.x : content.anchoredPosition.y;
            }
        }

        private void Update()
        {
            if (setup == null || content == null || items.Count == 0 || itemSize <= 0f)
            {
                return;
            }
            // Content moved forward: the first item goes to the end.
            while (AnchoredPosition - diffPreFramePosition > itemSize)
            {
                diffPreFramePosition += itemSize;
                var item = items.First.Value;
                items.RemoveFirst();
                items.AddLast(item);
                var itemCount = currentItemNo + items.Count;
                Place(item, itemCount);
                setup.OnUpdateItem(itemCount, item.gameObject);
                currentItemNo++;
            }
            // Content moved back: the last item goes to the front.
            while (AnchoredPosition - diffPreFramePosition < 0f)
            {
                diffPreFramePosition -= itemSize;
                var item = items.Last.Value;
                items.RemoveLast();
                items.AddFirst(item);
                currentItemNo--;
                Place(item, currentItemNo);
                setup.OnUpdateItem(currentItemNo, item.gameObject);
            }
        }
    }
}
