/*
 * Dialogue rows tie a voice file to a combination and a situation. DialogueStorage.Search builds a
 * search object that joins player and enemy card ids for the base talk search but keeps each
 * side's ids separately. Its prepare coroutine then works out which combinations the two sides'
 * appearances satisfy. GetDialogueDataList queries dialogues for those combinations and one
 * situation, and keeps only the rows with the highest combination priority. The appearance sets
 * and the combination list are lazily cached and are built from the base class's
 * card-to-appearance map.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Elrezo;

using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;


namespace Belretec.Common.Storage
{
	public class DialogueData : BaseStorageData
	{
		public long combinationId; // combinationID

		public long situationId; // 会話開始のタイミング

		public int ratio; // 再生されることを期待する割合

		public string file; // Voiceファイルを取得するID（シートIDみたいなもの）


		// Custom

		public Option<CombinationData> CombinationData => CombinationStorage.Instance.GetDataById(combinationId);

        /// <summary>
        /// The file id is used both in the download path and as the voice name.
        /// </summary>
        public ISoundPlayable Sound => SoundInfo.Voice($"Download/Voice/BattleStartSpecial/{file}", file);
	}

	public class DialogueStorage : Storage.BaseStorage<DialogueStorage, DialogueData>
	{
		public DialogueStorage() { }


		#region Utilty

		public List<DialogueData> GetDataByCombinationIdsAndSituationIds(List<long> combinationIdList, List<long> situationIdList)
		{
			var conditions = new Dictionary<string, List<long>>();
			conditions.Add("combinationId", combinationIdList);
			conditions.Add("situationId", situationIdList);

			return GetDataByOtherTableCondition(conditions);
		}

		/// <summary>
		/// Runs asynchronously, so results should be read only after the callback fires.
		/// </summary>
		public static TalkSearchResultWithDialogue Search(ICollection<long> playerCardIds, ICollection<long> enemyCardIds, ICollection<Situation> situations, System.Action callback = null)
        {
			return new TalkSearchResultWithDialogue(playerCardIds, enemyCardIds, situations, callback);
        }

		#endregion
	}

	public class TalkSearchResultWithDialogue : TalkSearchResult
	{
		List<long> playerCardIds;
		List<long> enemyCardIds;

		public TalkSearchResultWithDialogue(ICollection<long> playerCardIds, ICollection<long> enemyCardIds, ICollection<Situation> situations, System.Action callback) : base(new List<long>(playerCardIds.Concat(enemyCardIds)), situations, callback)
		{
			this.playerCardIds = new List<long>(playerCardIds);
			this.enemyCardIds = new List<long>(enemyCardIds);
		}

		protected override System.Collections.IEnumerator Prepare(System.Action callback)
		{
			// The base prepare gets a null callback so that the caller's callback fires only after
			// combinations are resolved.
			yield return base.Prepare(null);

			try
			{ var temp = CombinationIds; }
			catch (System.Exception e)
			{
				Debug.LogError(e);

				callback.SafeCall();
				yield break;
			}

			callback.SafeCall();
		}

		HashSet<long> __playerCardAppearanceIds;
		HashSet<long> PlayerCardAppearanceIds
        {
			get
            {
				if (__playerCardAppearanceIds == null)
					__playerCardAppearanceIds = new HashSet<long>(playerCardIds.SelectMany(id => CardIdAndAppearanceIdListPairs[id]).Distinct());

				return __playerCardAppearanceIds;
            }
        }

		HashSet<long> __enemyCardAppearanceIds;
		HashSet<long> EnemyCardAppearanceIds
        {
			get
            {
				if (__enemyCardAppearanceIds == null)
					__enemyCardAppearanceIds = new HashSet<long>(enemyCardIds.SelectMany(id => CardIdAndAppearanceIdListPairs[id]).Distinct());

				return __enemyCardAppearanceIds;
            }
        }

		List<long> __combinationIds;
		List<long> CombinationIds
        {
			get
            {
				if (__combinationIds == null)
					__combinationIds = new List<long>(CombinationAppearanceStorage.Instance.GetAllDataGroupedByCombinationId()
																						  .Where(pair => SatisfyConditionsForCombination(pair.Value))
																						  .Select(pair => pair.Key)
																						  .Distinct());

				return __combinationIds;
            }
        }

		/// <summary>
		/// A combination matches if all its conditions hold with team 0 as the player and team 1 as
		/// the enemy, or with the teams swapped. Example: conditions {team 0, appearance 5} and
		/// {team 1, appearance 9} match if the player has 5 and the enemy has 9, or the player has
		/// 9 and the enemy has 5.
		/// </summary>
		bool SatisfyConditionsForCombination(List<CombinationAppearanceData> conditions)
        {
			if (conditions.All(condition => SatisfyCondition(condition, 0, 1)))
				return true;

			if (conditions.All(condition => SatisfyCondition(condition, 1, 0)))
				return true;

			return false;
        }

		bool SatisfyCondition(CombinationAppearanceData condition, int playerTeam, int enemyTeam)
        {
			if (condition.team == playerTeam)
				return PlayerCardAppearanceIds.Contains(condition.appearanceId);

			if (condition.team == enemyTeam)
				return EnemyCardAppearanceIds.Contains(condition.appearanceId);

			// A condition whose team is neither side passes, so it never blocks a match.
			return true;
        }

		/// <summary>
		/// Returns null if the lookup throws, returns the list unchanged if it is null or empty,
		/// and otherwise returns only the dialogues tied for the highest priority.
		/// </summary>
		public List<DialogueData> GetDialogueDataList(Situation situation)
        {
			var situationId = (long)situation;
			List<DialogueData> dataList;

            try
            {
				dataList = DialogueStorage.Instance.GetDataByCombinationIdsAndSituationIds(CombinationIds, new List<long> { situationId });
            }
            catch (System.Exception error)
            {
				Debug.LogError(error);
				return null;
            }

            if (dataList.IsNullOrEmpty())
				return dataList;

			// A dialogue whose combination row is missing ranks as int.MinValue, so it loses to
			// any found priority. Example: priorities 3, 5 and 5 keep the two dialogues with 5.
			var priorityByDialogue = dataList.ToDictionary(dialogue => dialogue, dialogue => dialogue.CombinationData.Map(combination => combination.priority).GetOrElse(int.MinValue));
			var maxPriority = priorityByDialogue.Values.Max();

			return priorityByDialogue.Where(pair => pair.Value == maxPriority)
									 .Select(pair => pair.Key)
									 .ToList()
				;
        }
	}
}
