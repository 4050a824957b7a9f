/*
 * Keeps one Captain per UnitColor for a player's side of a battle and answers questions about
 * them: lookup by color, which are alive, counts, and whether all are dead. Captains are stored in
 * a SortedDictionary ordered by UnitColorComparer, so every enumeration follows that color order.
 * For logical cloning, LogicalCloneInit first copies the dictionary, which still points at the
 * source's captains. UpdateLogicalCloneReferences later swaps each entry for its clone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belretec.Battle.LogicalClone;
using Belretec.Common.Enum;

namespace Belretec.Battle {
	public class Camp : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<Camp> {
		public Player player;

		public Singletons Singletons {
			get
			{
				return player.Singletons;
			}
		}

		public BattleFormation Formation {
			get;
			set;
		}
		
		// Captain dictionary for fast item accessing.
		private SortedDictionary<UnitColor, Captain> captains = new SortedDictionary<UnitColor, Captain>(
			new UnitColorComparer()
		);
		
		
		
		/// <summary>
		/// A duplicate color is logged and rejected before reparenting, so the rejected captain
		/// keeps its old parent.
		/// </summary>
		public void AddCaptain(Captain captain) {
			try {
				captains.Add(captain.Color, captain);
			} catch (System.ArgumentException) {
				Debug.LogError("There is already a Captain of color " + captain.Color + "!");
				return;
			}
			
			captain.transform.parent = transform;
		}

		/// <summary>
		/// A missing color is logged and yields null, so callers must check for it.
		/// </summary>
		public Captain GetCaptain(UnitColor color) {
			Captain ret;
			try {
				ret = captains[color];
			} catch (KeyNotFoundException) {
				Debug.LogError("No Captain found of color " + color + "!");
				ret = null;
			}
			return ret;
		}
		
		public IEnumerable<Captain> GetAllCaptains() {
			return captains.Values;
		}

		public IEnumerable<Captain> GetAllAliveCaptains() {
			List<Captain> ret = new List<Captain>();
			
			foreach (KeyValuePair<UnitColor, Captain> entry in captains)
			{
				if (!entry.Value.IsDead)
				{
					ret.Add(entry.Value);
				}
			}
			
			return ret;
		}

		public List<UnitColor> GetAllAliveColors() {
			List<UnitColor> ret = new List<UnitColor>();

			foreach (KeyValuePair<UnitColor, Captain> entry in captains)
			{
				if (!entry.Value.IsDead)
				{
					ret.Add(entry.Key);
				}
			}

			return ret;
		}

		/// <summary>
		/// Reads the alive colors of the player's camp. If no captain is alive the list is empty
		/// and indexing it throws.
		/// </summary>
		public UnitColor GetRandomColor() {
			List<UnitColor> aliveColors = player.camp.GetAllAliveColors();			
			return aliveColors[Singletons.random.Range(0, aliveColors.Count)];
		}

		/// <summary>
		/// An empty camp counts as all dead.
		/// </summary>
		public bool AllDead {
			get {
				bool ret = true;
				foreach (Captain captain in captains.Values)
				{
					if (!captain.IsDead)
					{
						ret = false;
						break;
					}
				}
				return ret;
			}
		}

		public int CaptainsDeadCount {
			get {
				int ret = 0;
				foreach (KeyValuePair<UnitColor, Captain> entry in captains)
				{
					if (entry.Value.IsDead)
					{
						++ret;
					}
				}
				return ret;
			}
		}
		
		public int CaptainsAliveCount {
			get {
				int ret = 0;
				foreach (KeyValuePair<UnitColor, Captain> entry in captains)
				{
					if (!entry.Value.IsDead)
					{
						++ret;
					}
				}
				return ret;
			}
		}
		
		
		
		
		
        public void LogicalCloneInit(Camp source, LogicalCloneManager cm) {
			cm.RegisterObject(source, this);


			Formation = source.Formation;


			captains = new SortedDictionary<UnitColor, Captain>(source.captains, new UnitColorComparer());
			// Source and clone children are paired by index, so both transforms need the same
			// captains in the same order.
			for (int i = 0; i < transform.childCount; ++i) {
				var childSource = source.transform.GetChild(i);
				var child = transform.GetChild(i);
				
				child.GetComponent<Captain>().LogicalCloneInit(childSource.GetComponent<Captain>(), cm);
			}
		}

        public void UpdateLogicalCloneReferences(LogicalCloneManager cm) {
			// Entries the manager has no clone for keep their current captain.
			var newCaptains = new SortedDictionary<UnitColor, Captain>(captains, new UnitColorComparer());

			foreach (var entry in captains) {
				var captain = cm.GetNew(entry.Value);
				if (captain != null) {
					newCaptains[entry.Key] = captain;
				}
			}

			captains = newCaptains;
		}
	}
}
