/*
 * Infinite scroll callback, given an int itemCount and the GameObject to update.
 */
using UnityEngine;

namespace Belretec.Common.UI
{
	public interface IInfiniteScrollSetup
	{
		void OnUpdateItem(int itemCount, GameObject obj);
	}
}
