/*
 * Keeps a list of items for the InfiniteScroll on the same object and wraps any scroll counter,
 * positive or negative, onto that list. Subclasses fill the list with AddItem, call Init after
 * Awake has found the scroll, and draw each item in OnUpdateItem.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Common.UI
{
	[RequireComponent(typeof(InfiniteScroll))]
	public abstract class BasicInfiniteScrollSetup<TItem> : MonoBehaviour, IInfiniteScrollSetup
	{
		protected InfiniteScroll infiniteScroll;
		protected List<TItem> itemList = new List<TItem>();
		protected int ItemMax { get { return itemList.Count; } }

		protected virtual void Awake()
		{
			this.infiniteScroll = GetComponent<InfiniteScroll>();
		}
		
		public virtual void AddItem(TItem item)
		{
			itemList.Add(item);
		}

		public virtual void Init(System.Action callback)
		{
			this.infiniteScroll.Init(this);
			callback.SafeCall();
		}

		protected int GetIndex(int itemCount)
		{
			if(ItemMax > 0)
			{
				// プラスでもマイナスでも使えるように加工
				var index = itemCount % ItemMax;
				// C# % keeps the sign of the left operand, so with 3 items a count of -1 gives -1,
				// which is shifted to 2.
				return index >= 0 ? index : index + ItemMax;
			}
			else
			{
				return 0;
			}
		}

		protected TItem GetItem(int itemCount)
		{
			var itemIndex = GetIndex(itemCount);

			return this.itemList[itemIndex];
		}

		public void Reload()
		{
			this.infiniteScroll.Reload(this);
		}

		#region IInfiniteScrollSetup implementation

		public abstract void OnUpdateItem(int itemCount, GameObject obj);

		#endregion
	}
}
