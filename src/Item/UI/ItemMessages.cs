/*
 * Supplies the Japanese texts for item use: fixed prompts and errors, plus an effect description
 * built from item type and quantity, with key numbers wrapped in Unity rich-text color tags using
 * AttentionColorCode. ItemEffectMessage picks one private helper per item kind. A boost
 * description combines a duration, a target label and a fixed rate. The last few methods only
 * format diagnostic text for logs.
 */
using System;
using Belretec.Common.Enum;

namespace Belretec.Item.UI
{
	public static class ItemMessages
	{
		public const string ItemCountSuffix = "個";
		public const string SelectItemTarget = "対象の武将を選択してください";
		public const string UseOkCancelMessage = "使用してもよろしいですか？";
		public const string LackItemWithoutTransitionShop = "アイテムが不足しています";
		/// <summary>
		/// static readonly rather than const because Environment.NewLine is not a compile-time
		/// constant.
		/// </summary>
		public static readonly string LackItemWithTransitionShop = "アイテムが不足しています" + Environment.NewLine + "購入しますか？";
		/// <summary>
		/// {0} takes the item name and {1} the count; the popup controller fills it with Fmt after
		/// a non-card use.
		/// </summary>
		public const string ItemUsed = "{0}を\n{1}個使用しました";
		public const string OwnedCardBadAccess = "不正なカードが選択されました";
		public const string UseApiError = "サーバとの通信に失敗しました";
		/// <summary>
		/// Hex color in RRGGBBAA form, placed inside &lt;color=...&gt; tags.
		/// </summary>
		public const string AttentionColorCode = "#B63C08FF";
		
		/// <summary>
		/// Each branch yields a fragment, and the shared suffix is appended afterwards, so an
		/// unexpected type logs an assertion and returns the suffix alone with an empty fragment.
		/// </summary>
		public static string ItemEffectMessage(ItemType itemType, int quantity)
		{
			var effectText = string.Empty;
			switch (itemType) {
				case ItemType.AddExp1:
				case ItemType.AddExp2:
				case ItemType.AddExp3:
				case ItemType.AddExp4:
					effectText = ItemEffectMessageOfAddExp(itemType, quantity);
					break;
				
				case ItemType.ExpBoost1:
				case ItemType.ExpBoost2:
				case ItemType.ExpBoost3:
				case ItemType.ExpBoost4:
				case ItemType.GoldBoost1:
				case ItemType.GoldBoost2:
				case ItemType.GoldBoost3:
				case ItemType.GoldBoost4:
				case ItemType.RationBoost1:
				case ItemType.RationBoost2:
				case ItemType.RationBoost3:
				case ItemType.RationBoost4:
					effectText = ItemEffectMessageOfBoost(itemType, quantity);
					break;
				
				case ItemType.Ration:
					effectText = ItemEffectMessageOfRation(itemType, quantity);
					break;
				
				default:
					UnityEngine.Debug.LogAssertion("Unexpected Item in this case");
					break;
			}
			return $"{effectText}増えます";
		}
		
		private static string ItemEffectMessageOfAddExp(ItemType itemType, int quantity)
		{
			// Total is per-item experience times quantity; if GetExperience returns 100, three
			// items give "300EXP".
			var value = ItemParameterConsts.GetExperience((int)itemType) * quantity;
			return $"<color={AttentionColorCode}>{value}EXP</color>";
		}
		
		private static string ItemEffectMessageOfBoost(ItemType itemType, int quantity)
		{
			var time = EffectTimeOfBoost(itemType, quantity);
			var target = EffectTypeOfBoost(itemType, quantity);
			// The rate is fixed at 50, so every boost shows "50%" whatever its type or quantity.
			var rate = "{0}%".Fmt(UnityEngine.Mathf.FloorToInt(50f));
			
			return $"<color={AttentionColorCode}>{time}時間</color>の間、{target}が<color={AttentionColorCode}>{rate}</color>";
		}
		
		private static string ItemEffectMessageOfRation(ItemType itemType, int quantity)
		{
			return "食料が食料庫の半分量";
		}
		
		/// <summary>
		/// Per-item value by tier, divided by 60 and scaled by quantity: ExpBoost2 with quantity 3
		/// gives 120 / 60 * 3 = 6, shown before the hours label. Float math keeps fractions, so one
		/// Boost1 gives 0.5.
		/// </summary>
		private static float EffectTimeOfBoost(ItemType itemType, int quantity)
		{
			var perOneTime = 0.0f;
			switch (itemType) {
				case ItemType.AddExp1:
				case ItemType.AddExp2:
				case ItemType.AddExp3:
				case ItemType.AddExp4:
					perOneTime = ItemParameterConsts.GetExperience((int)itemType);
					break;
				
				case ItemType.ExpBoost1:
				case ItemType.GoldBoost1:
				case ItemType.RationBoost1:
					perOneTime = 30;
					break;
				
				case ItemType.ExpBoost2:
				case ItemType.GoldBoost2:
				case ItemType.RationBoost2:
					perOneTime = 120;
					break;
				
				case ItemType.ExpBoost3:
				case ItemType.GoldBoost3:
				case ItemType.RationBoost3:
					perOneTime = 300;
					break;
				
				case ItemType.ExpBoost4:
				case ItemType.GoldBoost4:
				case ItemType.RationBoost4:
					perOneTime = 720;
					break;
				
				default:
					UnityEngine.Debug.LogAssertion("Unexpected Item in this case");
					break;
			}
			return perOneTime / 60 * quantity;
		}

		private static string EffectTypeOfBoost(ItemType itemType, int quantity)
		{
			// The label depends only on the boost family; tier changes nothing and quantity is not
			// read.
			switch (itemType) {
				case ItemType.ExpBoost1:
				case ItemType.ExpBoost2:
				case ItemType.ExpBoost3:
				case ItemType.ExpBoost4:
					return "取得経験値";
				
				case ItemType.GoldBoost1:
				case ItemType.GoldBoost2:
				case ItemType.GoldBoost3:
				case ItemType.GoldBoost4:
					return "取得ゴールド";
				
				case ItemType.RationBoost1:
				case ItemType.RationBoost2:
				case ItemType.RationBoost3:
				case ItemType.RationBoost4:
					return "取得食料";
				
				default:
					UnityEngine.Debug.LogAssertion("Unexpected Item in this case");
					return "？？？？";
			}
		}
		
		public static string NotFoundItemData(int itemType)
		{
			return "not found item data : item type " + itemType;
		}
		
		public static string NotFoundOwnedItemInfo(int itemType)
		{
			return "not found item info : item type " + itemType;
		}
		
		public static string UnexpectedItemtype(int itemType)
		{
			return "unexpected item type " + itemType;
		}
		
		public static string UnexpectedItemTarget(ItemTarget target)
		{
			// Uses the target's runtime type name, or the word null when absent.
			return "unexpected item target type " + (target != null ? target.GetType().Name : "null");
		}
	}
}
