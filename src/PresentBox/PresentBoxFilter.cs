/*
 * Builds two predicates over PresentBoxInfo from a category and a group, and exposes them
 * separately and combined; an unknown category or group logs an error and falls back to accepting
 * everything.
 */
using System;
using Belretec.Network.API.Models;

namespace Belretec.PresentBox {
	///<summary>プレゼントボックスのフィルター</summary>
	public class PresentBoxFilter {
		Func<PresentBoxInfo, bool> categoryFilter;
		Func<PresentBoxInfo, bool> groupFilter;

		public PresentBoxFilter(SelectingPresentBoxCategory category, SelectingPresentBoxGroup group) {
			Category = category;
			Group = group;
			// Captain selects card presents, and GemGold takes either gems or gold.
			switch (category) {
			case SelectingPresentBoxCategory.All:
				categoryFilter = _ => true;
				break;
			case SelectingPresentBoxCategory.Item:
				categoryFilter = a => a.IsItem;
				break;
			case SelectingPresentBoxCategory.Island:
				categoryFilter = a => a.IsIsland;
				break;
			case SelectingPresentBoxCategory.Captain:
				categoryFilter = a => a.IsCard;
				break;
			case SelectingPresentBoxCategory.GemGold:
				categoryFilter = a => a.IsGem || a.IsGold;
				break;
			default:
				UnityEngine.Debug.LogError("undefiend present box category");
				categoryFilter = _ => true;
				break;
			}
			
			// Unreceived means not yet opened; received means opened.
			switch (group) {
			case SelectingPresentBoxGroup.BeforeReceive:
				groupFilter = a => !a.opened;
				break;
			case SelectingPresentBoxGroup.Received:
				groupFilter = a => a.opened;
				break;
			default:
				UnityEngine.Debug.LogError("undefiend present box group");
				groupFilter = _ => true;
				break;
			}
		}

		///<summary>プレゼントボックスのカテゴリ</summary>
		public SelectingPresentBoxCategory Category { get; private set; }
		///<summary>プレゼントボックスのグループ</summary>
		public SelectingPresentBoxGroup Group { get; private set; }

		///<summary>フィルター</summary>
		public bool Filter(PresentBoxInfo info) {
			// Both checks must pass; the cache uses GroupFilter alone to count a whole group
			// whatever the category.
			if (!CategoryFilter(info)) {
				return false;
			}
			if (!GroupFilter(info)) {
				return false;
			}
			return true;
		}
		///<summary>カテゴリフィルター</summary>
		public bool CategoryFilter(PresentBoxInfo info) {
			// A null predicate counts as a pass.
			if (categoryFilter != null && !categoryFilter(info)) {
				return false;
			}
			return true;
		}
		///<summary>グループフィルター</summary>
		public bool GroupFilter(PresentBoxInfo info) {
			if (groupFilter != null && !groupFilter(info)) {
				return false;
			}
			return true;
		}
	}
}
