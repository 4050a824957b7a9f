/*
 * Holds the battle's tuning values as a component. The field size is fixed at 6 columns by 8 rows,
 * and the other rules come from serialized fields. When the battle is logically cloned,
 * LogicalCloneInit copies every field across; pushCosts is assigned by reference, so the clone and
 * its source share one array.
 */
using Belretec.Battle.LogicalClone;
using UnityEngine;

namespace Belretec.Battle
{
	public class BattleParameters : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<BattleParameters>
	{
		public int fieldWidth
		{
			get
			{
				return 6;
			}
		}

		public int fieldHeight
		{
			get
			{
				return 8;
			}
		}

		public int fieldProtectedRows;

		public int[] pushCosts;

		public int comboOrderingFactorPerCent;

		public int comboCountDamageBonusPercent;

		public int comboOverflowDamageBonusPercent;

		public int deadCaptainsForLose;

		public int maxTurnCount;

		public void LogicalCloneInit(BattleParameters source, LogicalCloneManager cm)
		{
			cm.RegisterObject(source, this);

			fieldProtectedRows = source.fieldProtectedRows;
			pushCosts = source.pushCosts;
			comboOrderingFactorPerCent = source.comboOrderingFactorPerCent;
			comboCountDamageBonusPercent = source.comboCountDamageBonusPercent;
			comboOverflowDamageBonusPercent = source.comboOverflowDamageBonusPercent;
			deadCaptainsForLose = source.deadCaptainsForLose;
			maxTurnCount = source.maxTurnCount;
		}

		/// <summary>
		/// Nothing is remapped here, so pushCosts keeps pointing at the source's array.
		/// </summary>
		public void UpdateLogicalCloneReferences(LogicalCloneManager cm)
		{
		}
	}
}
