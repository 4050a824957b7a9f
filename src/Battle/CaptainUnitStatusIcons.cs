/*
 * Lays status icons out in generated holder objects under a horizontal or vertical layout group,
 * one holder per icon. Adding records the icon; the next Update sorts the icons (permanent first,
 * then ascending sortingOrder), adds holders until there are as many holders as icons, disables
 * and destroys any extra holders, and parents each icon into a holder. Each holder is twice the
 * icon size along the layout axis, but the group's negative spacing overlaps them so the icons
 * appear realSpacing apart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
	public class CaptainUnitStatusIcons : MonoBehaviour
	{
		[SerializeField]
		private HorizontalOrVerticalLayoutGroup layoutGroup;
		public float iconPreferredSize;
		public float realSpacing;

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

		private bool IsHorizontal { get { return layoutGroup is HorizontalLayoutGroup; } }
		private bool IsVertical { get { return !IsHorizontal; } }

		private void Start()
		{
			// Negative spacing overlaps holders; e.g. size 40 and realSpacing 10 give -70 for holders
			// of twice the icon size, so each next holder starts 10 units on.
			layoutGroup.spacing = -2.0f * iconPreferredSize + realSpacing;
		}

		public void AddStatusIcon(int sortingOrder, bool isPermanent, StatusIcon si)
		{
			statusIcons.Add(new StatusIconInfo(si, sortingOrder, isPermanent));
			SetLayoutDirty();
		}

		public void RemoveStatusIcon(StatusIcon si)
		{
			var statusIcon = statusIcons.Find(obj => obj.icon == si);
			statusIcons.Remove(statusIcon);
			si.transform.SetParent(null, false);
			SetLayoutDirty();
		}

		/// <summary>
		/// Builds a holder with the same layout-group type, alignment and expand settings as the
		/// main group but zero spacing, sized to two icons along the layout axis.
		/// </summary>
		private void AddHolder()
		{
			var go = new GameObject();
			go.name = "Holder";
			var layoutGroupClone = go.AddComponent(layoutGroup.GetType()) as HorizontalOrVerticalLayoutGroup;
			layoutGroupClone.childAlignment = layoutGroup.childAlignment;
			layoutGroupClone.childForceExpandHeight = layoutGroup.childForceExpandHeight;
			layoutGroupClone.childForceExpandWidth = layoutGroup.childForceExpandWidth;
			layoutGroupClone.spacing = 0.0f;
			var layoutElement = go.AddComponent<LayoutElement>();
			if (IsHorizontal)
				layoutElement.preferredWidth = 2.0f * iconPreferredSize;
			else
				layoutElement.preferredHeight = 2.0f * iconPreferredSize;

			go.transform.SetParent(transform, false);
			// New holders go in front, and icons are then assigned to children from front to back.
			go.transform.SetAsFirstSibling();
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
			// Starting from the child count, holders are added up to the icon count, so i ends at
			// the larger of the two and equals the child count the loop below sees.
			var i = transform.childCount;
			for (; i < statusIcons.Count; ++i)
			{
				AddHolder();
			}
			var destroyEm = new List<Transform>();
			foreach (Transform t in transform)
			{
				// i counts down from the child count: with 5 holders and 3 icons, children 0 and 1
				// get i of 4 and 3 and are removed, and child 2 gets i of 2 and icon 0.
				--i;
				if (i >= statusIcons.Count)
				{
					destroyEm.Add(t);
					// Disabled now so it leaves the layout at once, because Destroy takes effect
					// only at the end of the frame.
					t.gameObject.SetActive(false);
				}
				else
				{
					// Maps the remaining children in order to icons 0 and up, keeping the sorted
					// order on screen.
					var sii = statusIcons[statusIcons.Count - i - 1];
					
					var si = sii.icon;
					si.transform.SetParent(t, false);
					si.layoutElement.preferredHeight = iconPreferredSize;
					si.layoutElement.preferredWidth = iconPreferredSize;
				}
			}

			foreach (var t in destroyEm)
			{
				Destroy(t.gameObject);
			}
			layoutDirty = false;
		}
	}
}
