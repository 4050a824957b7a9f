/*
 * Keeps status icons as children of this object in a sorted sibling order. Icons are parented and
 * sized as soon as they are added, while the order is rebuilt in the next Update after any add or
 * remove, so several changes in one frame cost a single sort. The sort puts permanent icons first,
 * then orders by ascending sortingOrder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle
{
	public class CaptainUnitStatusDetails : MonoBehaviour
	{
		public Vector2 iconPreferredSize;

		private class StatusIconInfo
		{
			public StatusIcon icon;
			public int sortingOrder;
			public bool isPermanent;
			public StatusIconInfo(StatusIcon icon, int sortingOrder, bool isPermanent)
			{
				this.icon = icon;
				this.sortingOrder = sortingOrder;
				this.isPermanent = isPermanent;
			}
		}

		private List<StatusIconInfo> statusIcons = new List<StatusIconInfo>();

		public void AddStatusIcon(int sortingOrder, bool isPermanent, StatusIcon si)
		{
			var sii = new StatusIconInfo(si, sortingOrder, isPermanent);
			si.transform.SetParent(transform, false);
			si.layoutElement.preferredWidth = iconPreferredSize.x;
			si.layoutElement.preferredHeight = iconPreferredSize.y;
			statusIcons.Add(sii);
			SetLayoutDirty();
		}

		public void RemoveStatusIcon(StatusIcon si)
		{
			// An icon that is not tracked yields null, so nothing is removed from the list, but
			// the icon is still unparented.
			var statusIcon = statusIcons.Find(obj => obj.icon == si);
			statusIcons.Remove(statusIcon);
			si.transform.SetParent(null, false);
			SetLayoutDirty();
		}

		private bool layoutDirty = false;
		public void SetLayoutDirty()
		{
			layoutDirty = true;
		}

		void Update()
		{
			if (layoutDirty)
			{
				RedoLayout();
			}
		}

		/// <summary>
		/// Permanent icons come before non-permanent ones whatever their order; within the same
		/// kind, sortingOrder 2 comes before 7.
		/// </summary>
		static Comparison<StatusIconInfo> comparison = (StatusIconInfo x, StatusIconInfo y) => 
			{
				int x_a = Convert.ToInt32(x.isPermanent);
				int y_a = Convert.ToInt32(y.isPermanent);
				if (x_a == y_a)
				{
					return -1 * (y.sortingOrder - x.sortingOrder);
				}
				else
				{
					return y_a - x_a;
				}
			};
		private void RedoLayout()
		{
			statusIcons.Sort(comparison);
			foreach (var sii in statusIcons)
			{
				// Moving each icon to last in sorted order leaves the icons in sorted order after
				// any other children.
				sii.icon.transform.SetAsLastSibling();
			}
			layoutDirty = false;
		}
	}
}
