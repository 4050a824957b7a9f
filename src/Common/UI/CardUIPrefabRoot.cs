/*
 * Generic base for card screen roots. It pairs a child root type with a card scroll view type, and
 * it holds the main view, that view's prefab and a prepared flag.
 */
using Belretec.Home;

namespace Belretec.Common.UI
{
	public abstract class CardUIPrefabRoot<T, TChildRoot, TScrollView>
	: UIPrefabRoot<T, TChildRoot>
	, IPlaneUIStarter
	where T : CardUIPrefabRoot<T, TChildRoot, TScrollView>
	where TChildRoot : CardUIPrefabChildRoot
	where TScrollView : SavingScroll.CardScrollView
	{
		protected bool isPrepared;
		protected TScrollView mainScrollView;
		public TScrollView mainScrollViewPrefab;

		public bool IsPrepared {
			get { return isPrepared; }
		}

		/// <summary>
		/// Nothing here resets the flag, so once it is set it stays true.
		/// </summary>
		public void CompletePreparation()
		{
			isPrepared = true;
		}
	}
}
