/*
 * One filter: its FilterEnum id, its enabled flag, and its icon taken from FilterAssets.
 */
using UnityEngine;

namespace Belretec.Common.UI.SortAndFilter
{
	public interface IFilter
	{
		FilterEnum Id { get; }

		bool Enabled { get; }

		Sprite GetIconSprite(FilterAssets filterAssets);
	}
}
