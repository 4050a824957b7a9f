/*
 * Decides the order in which captains act. Init ranks the captains once by speed, breaking ties
 * with random draws, and stores that rank as baseOrdering; currentCharges starts at zero for each
 * captain. GetCurrentOrdering sorts by speed plus charge scaled by comboOrderingFactorPerCent, and
 * uses the base rank for ties. Reset, AddCharge and KillCaptain change state at once. They and
 * BreakCaptain return an animation block that later asks the battle GUI to redraw, or simply
 * continues when there is no GUI. For logical clones, the dictionaries are copied first and their
 * keys are swapped for cloned captains afterwards.
 */
using System;
using System.Collections.Generic;
using AnimationBlockLibrary;
using Belretec.Battle.LogicalClone;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle
{
	public class CaptainOrdering : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<CaptainOrdering>
	{
		public Singletons Singletons
		{
			get
			{
				return this.singletons;
			}
		}

		public void LogicalCloneInit(CaptainOrdering source, LogicalCloneManager cm)
		{
			cm.RegisterObject(source, this);
			this.singletons = source.singletons;
			// These copies are still keyed by the source captains, so UpdateLogicalCloneReferences
			// must run before the clone is used.
			this.baseOrdering = new Dictionary<Captain, int>(source.baseOrdering);
			this.currentCharges = new Dictionary<Captain, int>(source.currentCharges);
		}

		public void UpdateLogicalCloneReferences(LogicalCloneManager cm)
		{
			cm.UpdateThis<Singletons>(ref this.singletons);
			Dictionary<Captain, int> dictionary = new Dictionary<Captain, int>();
			foreach (KeyValuePair<Captain, int> keyValuePair in this.baseOrdering)
			{
				Captain newCaptain = cm.GetNew(keyValuePair.Key);
				// Captains with no clone are dropped from the cloned ordering.
				if (newCaptain != null)
				{
					dictionary[newCaptain] = keyValuePair.Value;
				}
			}
			this.baseOrdering = dictionary;
			Dictionary<Captain, int> dictionary2 = new Dictionary<Captain, int>();
			foreach (KeyValuePair<Captain, int> keyValuePair2 in this.currentCharges)
			{
				Captain newChargeCaptain = cm.GetNew(keyValuePair2.Key);
				if (newChargeCaptain != null)
				{
					dictionary2[newChargeCaptain] = keyValuePair2.Value;
				}
			}
			this.currentCharges = dictionary2;
		}

		public void UpdateGUIAfterClone()
		{
			this.Singletons.battleGUI.captainOrdering.Init(this.GetCurrentOrdering());
		}

		public void Init(Singletons singletons, IEnumerable<Captain> captains)
		{
			this.singletons = singletons;
			this.baseOrdering = this.CalculateBaseOrdering(captains);
			this.currentCharges = new Dictionary<Captain, int>();
			foreach (Captain key in captains)
			{
				this.currentCharges.Add(key, 0);
			}
		}

		private Dictionary<Captain, int> CalculateBaseOrdering(IEnumerable<Captain> captains)
		{
			// Outer keys are speeds and inner keys are random tie-breakers. Both sort descending,
			// so iteration visits the fastest captains first.
			SortedDictionary<int, SortedDictionary<int, Captain>> sortedDictionary = new SortedDictionary<int, SortedDictionary<int, Captain>>(new ReverseComparer<int>());
			foreach (Captain captain in captains)
			{
				int speed = captain.Speed;
				if (!sortedDictionary.ContainsKey(speed))
				{
					sortedDictionary.Add(speed, new SortedDictionary<int, Captain>(new ReverseComparer<int>()));
				}
				// Redrawing until the key is unused stops two equal-speed captains from landing on
				// one key, which Add would reject.
				int key = this.Singletons.random.Next();
				while (sortedDictionary[speed].ContainsKey(key))
				{
					key = this.Singletons.random.Next();
				}
				sortedDictionary[speed].Add(key, captain);
			}
			Dictionary<Captain, int> dictionary = new Dictionary<Captain, int>();
			// Ranks start at 0 for the fastest captain. For example, speeds 5, 9 and 5 give the 9
			// rank 0, and the two 5s get ranks 1 and 2 in random order.
			int num = 0;
			foreach (KeyValuePair<int, SortedDictionary<int, Captain>> keyValuePair in sortedDictionary)
			{
				foreach (KeyValuePair<int, Captain> keyValuePair2 in keyValuePair.Value)
				{
					dictionary.Add(keyValuePair2.Value, num);
					num++;
				}
			}
			return dictionary;
		}

		public virtual IList<Captain> GetCurrentOrdering()
		{
			List<Captain> list = new List<Captain>();
			foreach (Captain item in this.baseOrdering.Keys)
			{
				list.Add(item);
			}
			list.Sort(delegate(Captain a, Captain b)
			{
				// This is integer math where the multiply happens before the divide: speed 10 with
				// 3 charges and a factor of 50 gives 10 + 150 / 100 = 11. The comparison is then
				// negated so that a higher effective speed comes first.
				int i = a.Speed + this.currentCharges[a] * Singletons.battleParameters.comboOrderingFactorPerCent / 100;
				int j = b.Speed + this.currentCharges[b] * Singletons.battleParameters.comboOrderingFactorPerCent / 100;
				int num = -1 * i.CompareTo(j);
				if (num == 0)
				{
					// Ties fall back to the base rank, also negated, so the captain with the
					// larger rank number comes first.
					num = -1 * this.baseOrdering[a].CompareTo(this.baseOrdering[b]);
				}
				return num;
			});
			return list;
		}

		public AnimationBlockLibrary.AnimationBlock Reset()
		{
			// Keys are copied to a list before writing, so the dictionary is not changed while it
			// is being enumerated.
			List<Captain> list = new List<Captain>(currentCharges.Keys);
			foreach (Captain key in list)
			{
				currentCharges[key] = 0;
			}
			// The ordering is taken now, so the animation shows this state even if charges change
			// before it plays.
			var ordering = GetCurrentOrdering();
			return new AnimationBlockLibrary.SingleAnimation(delegate(Action callback)
			{
				if (Singletons.battleGUI != null && Singletons.battleGUI.captainOrdering != null)
				{
					Singletons.battleGUI.captainOrdering.RequestReorder(ordering, callback);
					return;
				}
				callback.SafeCall();
			});
		}

		public AnimationBlockLibrary.AnimationBlock AddCharge(Captain captain, int charge)
		{
			// The indexer throws if the captain is not in currentCharges, for example after
			// KillCaptain has removed it.
			currentCharges[captain] += charge;
			var ordering = GetCurrentOrdering();
			return new AnimationBlockLibrary.SingleAnimation(delegate(Action callback)
			{
				if (Singletons.battleGUI != null && Singletons.battleGUI.captainOrdering != null)
				{
					Singletons.battleGUI.captainOrdering.RequestReorder(ordering, callback);
					return;
				}
				callback.SafeCall();
			});
		}

		public AnimationBlockLibrary.AnimationBlock KillCaptain(Captain captain)
		{
			if (baseOrdering != null)
			{
				// Removed captains disappear from later orderings; the null checks let this run
				// before Init.
				baseOrdering.Remove(captain);
			}
			if (currentCharges != null)
			{
				currentCharges.Remove(captain);
			}
			return new AnimationBlockLibrary.SingleAnimation(delegate(Action callback)
			{
				if (Singletons.battleGUI != null && Singletons.battleGUI.captainOrdering != null)
				{
					Singletons.battleGUI.captainOrdering.KillCaptain(captain, callback);
					return;
				}
				callback.SafeCall();
			});
		}

		public AnimationBlockLibrary.AnimationBlock BreakCaptain(Captain captain)
		{
			return new AnimationBlockLibrary.SingleAnimation(delegate (Action callback)
			{
				if (Singletons.battleGUI != null && Singletons.battleGUI.captainOrdering != null)
				{
					Singletons.battleGUI.captainOrdering.BreakCaptain(captain, callback);
				}
				else
				{
					callback.SafeCall();
				}
			});
		}

		[SerializeField]
		private Singletons singletons;

		protected Dictionary<Captain, int> baseOrdering;

		protected Dictionary<Captain, int> currentCharges;
	}
}
