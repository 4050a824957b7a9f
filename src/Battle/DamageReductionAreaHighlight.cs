/*
 * Draws a highlight that follows a skill caster along x and shows or hides each cell by whether
 * the field square under it belongs to the caster's owner. A static set of live instances lets
 * UpdateSquareOwnersCache push new ownership data to all of them. Init adds an instance to the set
 * and OnDestroy removes it. Init must run before Update, because Update reads the caster.
 */
using Belretec.Battle.Skills;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle
{
	public class DamageReductionAreaHighlight : AreaHighlight
	{
		private Vector3 oldPos;
		private Vector3 oldNormalizedPos;
		private Field.FieldSquareOwnerships squareOwnersCache;
		private ISkillCaster caster;

		/// <summary>
		/// Shared by every instance, so one ownership update reaches all highlights.
		/// </summary>
		private static HashSet<DamageReductionAreaHighlight> items = new HashSet<DamageReductionAreaHighlight>();

		public static void UpdateSquareOwnersCache(Field.FieldSquareOwnerships squareOwners)
		{
			foreach (DamageReductionAreaHighlight item in items)
			{
				item.squareOwnersCache = squareOwners;
				item.SetEnabledCells();
			}
		}

		void Start()
		{

		}

		void Update()
		{
			if (caster.TransformForSkill.position == oldPos) return;
			oldPos = caster.TransformForSkill.position;

			// The caster's position is snapped to its square, so cells are recomputed only when
			// the caster enters a different square.
			Vector3 pos = singletons.field.GetNormalSquare(caster.TransformForSkill.position).transform.position;
			if (pos == oldNormalizedPos) return;
			oldNormalizedPos = pos;

			// Only the parent-local x is set, which keeps the highlight's own y and z.
			var parentLocalPos = transform.parent.InverseTransformPoint(pos);
			transform.SetLocalPosX(parentLocalPos.x);

			SetEnabledCells();
		}

		private void OnDestroy()
		{
			items.Remove(this);
		}

		public void Init(Singletons singletons, ISkillCaster caster, Field.FieldSquareOwnerships squareOwners)
		{
			base.Init(singletons);

			this.caster = caster;
			this.squareOwnersCache = squareOwners;

			items.Add(this);
		}

		public override void SetEnabledCells()
		{
			if (squareOwnersCache == null) return;
			Rect fieldRect = singletons.field.FieldMaskRect;

			foreach (var list in verticalCellGroup)
			{
				// Null until an owned or unowned square is seen, false after owned, true after
				// unowned. Any switch between the two sets canceled: later cells are then hidden
				// if the last square was unowned, or else shown when they lie inside the field
				// rect.
				bool? applyLocalCellRect = null;
				bool canceled = false;

				for (int i = 0; i < list.cells.Count; i++)
				{
					var cell = list.cells[i];

					bool visible;
					if (canceled && applyLocalCellRect == true)
					{
						visible = false;
					}
					else if (canceled && applyLocalCellRect == false)
					{
						visible = fieldRect.Contains(cell.rectTransform.position.ToXZVector2());
					}
					else
					{
						var square = singletons.field.GetNormalSquare(cell.rectTransform.position);
						if (square == null)
						{
							visible = fieldRect.Contains(cell.rectTransform.position.ToXZVector2());
						}
						else if (squareOwnersCache.Owners[square.location] == caster.Owner)
						{
							if (applyLocalCellRect == true) canceled = true;
							applyLocalCellRect = false;
							visible = true;
						}
						else
						{
							if (applyLocalCellRect == null)
							{
								// At the first unowned square, the column's earlier cells lose
								// their x enable.
								for (int j = i - 1; j >= 0; j--)
								{
									var localCell = list.cells[j];
									localCell.enableX = false;
									localCell.ChangeEnabled();
								}
							}
							if (applyLocalCellRect == false) canceled = true;
							applyLocalCellRect = true;

							visible = false;
						}
					}

					cell.enableX = visible;
					cell.enableY = true;
					cell.ChangeEnabled();
				}
			}
		}

		/// <summary>
		/// Sorts cells by world z ascending, since SetEnabledCells walks each column in list order.
		/// </summary>
		static Comparison<AreaHighlightCellImage> byv = (x, y) => x.rectTransform.position.z.CompareTo(y.rectTransform.position.z);
		public void SortVerticalCells()
		{
			foreach (var list in verticalCellGroup)
			{
				var cells = list.cells;
				cells.Sort(byv);
			}
		}
	}
}
