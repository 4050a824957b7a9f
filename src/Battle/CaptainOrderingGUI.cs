/*
 * Shows each captain's portrait in a turn-order column and animates the portraits into new slots
 * when the ordering changes. Init binds captain i to portrait i. RequestReorder only records the
 * latest ordering and queues a callback, and Update starts DoReorder once no reorder is running,
 * so requests made during an animation are merged into one later pass. DoReorder packs visible
 * captains that are not in reorderIgnore into consecutive slots, and VisibleDoReorder slides or
 * snaps their portraits and marks slot 0 as top. The Show, Kill, Break and Attack methods play a
 * portrait animation, some alongside a reorder, while reorderIgnore keeps the animating captain
 * out of slot assignment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle
{
	public class CaptainOrderingGUI : MonoBehaviour
	{
		[SerializeField]
		private CaptainOrderingGUIPortrait[] portraits;
		/// <summary>
		/// Slot positions captured in Start: slot n is where portraits[n] sat one frame after
		/// start, so a reorder needs Start to have run first.
		/// </summary>
		private Vector3[] portraitLocations;
		private Dictionary<Captain, CaptainOrderingGUIPortrait> captainPortraits;
		public Belretec.Common.AnimatorHelper bottom;
		private IList<Captain> latestOrdering;
		/// <summary>
		/// Slot each captain was given by the last reorder; a captain missing here is snapped into
		/// place rather than slid.
		/// </summary>
		private Dictionary<Captain, int> visiblePositions;
		[SerializeField]
		private float reorderTime = 0.1f;
		/// <summary>
		/// Set by RequestReorder and read by Update; reorderLock stays true from DoReorder until
		/// every move of that pass has finished.
		/// </summary>
		private bool needsReorder = false;
		private bool reorderLock = false;
		private List<Action> reorderCallbacks = new List<Action>();
		/// <summary>
		/// Captains playing their own break or attack animation; they get no slot until the
		/// animation's callback removes them.
		/// </summary>
		private HashSet<Captain> reorderIgnore = new HashSet<Captain>();
		
		private IEnumerator Start()
		{
			//wait one frame before taking note of the portraits' locations
			yield return null;
			portraitLocations = new Vector3[portraits.Length];
			for (var i = 0; i < portraits.Length; i++)
			{
				portraitLocations[i] = portraits[i].transform.localPosition;
			}
		}

		public void Init(IList<Captain> captains)
		{
			latestOrdering = captains;
			visiblePositions = new Dictionary<Captain, int>();
			captainPortraits = new Dictionary<Captain, CaptainOrderingGUIPortrait>(captains.Count);
			for (var i = 0; i < captains.Count; i++)
			{
				var cap = captains[i];
				// Needs at least as many portraits as captains, and a captain listed twice makes
				// Add throw.
				var portrait = portraits[i];
				portrait.SetCaptain(cap);
				captainPortraits.Add(cap, portrait);
			}

		}

		public void RequestReorder(IList<Captain> ordering, Action callback)
		{
			latestOrdering = ordering;
			reorderCallbacks.Add(callback);
			needsReorder = true;
		}

		private void Update()
		{
			if (needsReorder && !reorderLock)
			{
				DoReorder();
			}
		}
		
		private void DoReorder()
		{
			needsReorder = false;
			reorderLock = true;
			// Copying and clearing means callbacks queued while this pass animates wait for the
			// next pass instead of firing early.
			var thisReorderCallbacks = new List<Action>(reorderCallbacks);
			reorderCallbacks.Clear();
			var desiredPositions = new Dictionary<Captain, int>();
			var desiredPosition = 0;
			// Hidden or ignored captains take no slot, so the rest close up: ordering A, B, C with
			// B hidden gives A slot 0 and C slot 1.
			foreach (var captain in latestOrdering)
			{
				var portrait = captainPortraits[captain];
				if (portrait.Visible && !reorderIgnore.Contains(captain))
				{
					desiredPositions.Add(captain, desiredPosition);
					desiredPosition++;
				}
			}

			// The lock is released only after all moves finish, and only then do this pass's
			// callbacks run.
			VisibleDoReorder(desiredPositions, () =>
			{
				reorderLock = false;
				foreach (var callback in thisReorderCallbacks)
				{
					callback();
				}
			});
		}

		private void VisibleDoReorder(Dictionary<Captain, int> desiredPositions, Action callback)
		{
			var moves = new ParallelAnimationCollection();
			foreach (var full in desiredPositions)
			{
				if (reorderIgnore.Contains(full.Key))
				{
					continue;
				}

				var captain = full.Key;
				var portrait = captainPortraits[captain];
				var pos = portraitLocations[full.Value];
				int curPos;
				// A captain already placed slides only when its slot changed; one not placed last
				// time (for example just shown) jumps to its slot at once.
				if (visiblePositions.TryGetValue(captain, out curPos))
				{
					if (curPos != desiredPositions[captain])
						moves.Add(cb => StartCoroutine(MovePortraitToPos(portrait, pos, cb)));
				}
				else
				{
					moves.Add(() => portrait.transform.localPosition = pos);
				}

				// Runs for every placed portrait, so exactly the portrait in slot 0 is marked top
				// and all others are cleared.
				moves.Add(SetTop(portrait, full.Value == 0));
			}

			// Captains left out of this pass drop out of visiblePositions, so when they reappear
			// they are snapped, not slid.
			visiblePositions = desiredPositions;
			moves.Execute(callback);
		}

		/// <summary>
		/// Moves linearly from the current position over reorderTime seconds; the final assignment
		/// lands exactly on the target even if the last frame overshot, and only then reports
		/// completion.
		/// </summary>
		private IEnumerator MovePortraitToPos(CaptainOrderingGUIPortrait portrait, Vector3 position, Action callback)
		{
			var t = 0.0f;
			var start = portrait.transform.localPosition;
			while (t < reorderTime)
			{
				portrait.transform.localPosition = Vector3.Lerp(start, position, t / reorderTime);
				yield return null;
				t += Time.deltaTime;
			}

			portrait.transform.localPosition = position;
			callback();
		}
		
		private AnimationBlock SetTop(CaptainOrderingGUIPortrait por, bool isTop)
		{
			return new SingleAnimation(() =>
			{
				por.SetTop(isTop);
			});
		}

		public void ShowCaptain(Captain captain, Action callback)
		{
			if (captainPortraits[captain].Visible)
			{
				callback();
			}
			else
			{
				// RequestReorder only sets a flag, and the reorder runs at a later Update, by
				// which time ShowAnim has set Visible, so the shown captain gets a slot.
				var animationGroup = new ParallelAnimationCollection();
				animationGroup.Add(cb => captainPortraits[captain].ShowAnim(cb));
				animationGroup.Add(cb => RequestReorder(latestOrdering, cb));
				animationGroup.Execute(callback);
			}
		}

		public void KillCaptain(Captain captain, Action callback)
		{
			if (!captainPortraits[captain].Visible)
			{
				callback();
			}
			else
			{
				// Killing does not change Visible or request a reorder, so the portrait keeps its
				// slot.
				var animationGroup = new ParallelAnimationCollection();
				animationGroup.Add(cb => captainPortraits[captain].KilledAnim(cb));
				animationGroup.Execute(callback);
			}
		}

		public void BreakCaptain(Captain captain, Action callback)
		{
			if (!captainPortraits[captain].Visible)
			{
				callback();
			}
			else
			{
				// Sequential, so the reorder is requested only after BreakAnim has cleared
				// Visible; the captain is ignored until that reorder finishes.
				reorderIgnore.Add(captain);

				var animationGroup = new SequentialAnimationCollection();
				animationGroup.Add(cb => captainPortraits[captain].BreakAnim(cb));
				animationGroup.Add(cb => RequestReorder(latestOrdering, cb));
				animationGroup.Execute(() =>
				{
					reorderIgnore.Remove(captain);
					callback();
				});
			}
		}

		public void BeforeAttack(Captain captain, Action callback)
		{
			if (!captainPortraits[captain].Visible)
			{
				callback();
			}
			else
			{
				captainPortraits[captain].BeforeAttackAnim(callback);
			}
		}

		public void AttackCaptain(Captain captain, Action callback)
		{
			if (!captainPortraits[captain].Visible)
			{
				callback();
			}
			else
			{
				// Parallel: the other portraits reorder while the attacker plays its animation,
				// and ignoring the attacker keeps it from being moved meanwhile.
				var animationGroup = new ParallelAnimationCollection();
				reorderIgnore.Add(captain);
				animationGroup.Add(cb => captainPortraits[captain].AttackAnim(cb));
				animationGroup.Add(cb => RequestReorder(latestOrdering, cb));
				animationGroup.Execute(() =>
				{
					reorderIgnore.Remove(captain);
					callback();
				});
			}
		}
        
		/// <summary>
		/// Resets every portrait's animator, then hides the bottom panel; callback fires when the
		/// bottom animator enters its Hidden state.
		/// </summary>
		public void HideAll(Action callback)
		{
			
			foreach (var full in captainPortraits)
			{
				full.Value.ForceReset();
			}
			
			HideBottom(callback);
		}

		/// <summary>
		/// Showing and hiding fire the same trigger; the callback waits for the named state, so the
		/// result depends on the animator's current state.
		/// </summary>
		public void ShowBottom(Action callback)
		{
			bottom.animator.SetTrigger("GenericTrigger");
			bottom.AddStateEnterOneTimeListener("Shown", callback);
		}

		public void HideBottom(Action callback)
		{
			bottom.animator.SetTrigger("GenericTrigger");
			bottom.AddStateEnterOneTimeListener("Hidden", callback);
		}
	}
}
