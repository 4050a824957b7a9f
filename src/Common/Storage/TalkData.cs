/*
 * Talk rows tie a hero voice line to an appearance and a situation. TalkStorage.Search overloads
 * all create a TalkSearchResult, which starts a coroutine. That coroutine first maps each card to
 * its appearance ids and then loads talk rows for those appearances and the requested situations,
 * yielding a frame between steps. After the callback, GetDataListByCardId and
 * GetDataListByAllCaptains read the cached maps and keep only the highest-priority talks per card.
 * Sound builds the voice path from the hero's file and the row's sheet.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Elrezo;

using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;


namespace Belretec.Common.Storage
{
	public class TalkData : BaseStorageData
	{
		public long appearanceId; // appearanceID

		public long situationId; // 会話開始のタイミング

		public int ratio; // 再生されることを期待する割合

		public long heroId; // heroID

		public string sheet; // シートパラメータファイル用の一部(タイトル系は保留)

		public string file; // Voiceファイルを取得するID（シートIDみたいなもの）


		// Custom

		static string voiceSheetFormat = "Download/Voice/Character/{0}/{0}{1}";
		/// <summary>
		/// Returns null and logs an error when the hero row is missing. For hero file "h01" and
		/// sheet "_a", the path is "Download/Voice/Character/h01/h01_a".
		/// </summary>
		public ISoundPlayable Sound
        {
			get
            {
				var hero = HeroStorage.Instance.GetDataById(heroId);

				if (hero.IsEmpty)
                {
					Debug.LogError("cannot find hero data: " + heroId);
					return null;
                }

				var heroData = hero.Get();

				return SoundInfo.Voice(voiceSheetFormat.Fmt(heroData.file, sheet), file);
            }
        }

		public Option<AppearanceData> AppearanceData => AppearanceStorage.Instance.GetDataById(appearanceId);
	}

	public class TalkStorage : Storage.BaseStorage<TalkStorage, TalkData>
	{
		public TalkStorage() { }


		#region Utilty

		public List<TalkData> GetDataByAppearanceIdsAndSituationIds(List<long> appearanceIdList, List<long> situationIdList)
		{
			var conditions = new Dictionary<string, List<long>>();
			conditions.Add("appearanceId", appearanceIdList);
			conditions.Add("situationId", situationIdList);

			return GetDataByOtherTableCondition(conditions);
		}

		/// <summary>
		/// The overloads wrap single card ids or situations in lists and all end in the last
		/// overload.
		/// </summary>
		public static TalkSearchResult Search(long cardId, Situation situation, System.Action callback = null)
        {
			return Search(new List<long> { cardId }, new List<Situation> { situation }, callback);
        }

		public static TalkSearchResult Search(long cardId, ICollection<Situation> situations, System.Action callback = null)
        {
			return Search(new List<long> { cardId }, situations, callback);
        }

		public static TalkSearchResult Search(ICollection<long> cardIds, Situation situation, System.Action callback = null)
        {
			return Search(cardIds, new List<Situation> { situation }, callback);
		}

		public static TalkSearchResult Search(ICollection<long> cardIds, ICollection<Situation> situations, System.Action callback = null)
        {
			return new TalkSearchResult(cardIds, situations, callback);
        }

		#endregion
	}

	public class TalkSearchResult
    {
		List<long> cardIds;
		protected List<long> situationIds;

		/// <summary>
		/// Copies the ids, converts each situation to its long value, and starts Prepare right away
		/// on the StorageRoot coroutine runner.
		/// </summary>
		public TalkSearchResult(ICollection<long> cardIds, ICollection<Situation> situations, System.Action callback)
        {
			this.cardIds = new List<long>(cardIds);
			this.situationIds = situations.Select(s => (long)s).ToList();

			StorageRoot.Instance.StartCoroutine(Prepare(callback));
		}

		/// <summary>
		/// The callback runs on success and on failure alike, so callers can't tell the two apart
		/// from the callback alone. Exceptions are logged and end the coroutine early.
		/// </summary>
		protected virtual System.Collections.IEnumerator Prepare(System.Action callback)
        {
            try
			{ var temp = CardIdAndAppearanceIdListPairs; }
			catch (System.Exception e)
			{
				Debug.LogError(e);

				callback.SafeCall();
				yield break;
			}

			yield return null;

			try
			{ var temp = AppearnaceIdAndTalkDataListPairs; }
			catch (System.Exception e)
			{
				Debug.LogError(e);

				callback.SafeCall();
				yield break;
			}

			yield return null;

			callback.SafeCall();
        }

		Dictionary<long, List<long>> __cardIdAndAppearanceIdListPairs;
		protected Dictionary<long, List<long>> CardIdAndAppearanceIdListPairs
        {
			get
            {
				if (__cardIdAndAppearanceIdListPairs == null)
                {
					// Groups card appearance rows by card, so a card with no rows gets no key.
					__cardIdAndAppearanceIdListPairs =
						CardAppearanceStorage.Instance.GetDataByCardIds(cardIds)
													  .GroupBy(data => data.cardId)
													  .ToDictionary(grouping => grouping.Key, grouping => grouping.Select(data => data.appearanceId).ToList())
						;
				}


				return __cardIdAndAppearanceIdListPairs;
            }
        }

		Dictionary<long, List<TalkData>> __appearnaceIdAndTalkDataListPairs;
		Dictionary<long, List<TalkData>> AppearnaceIdAndTalkDataListPairs
        {
			get
            {
				if (__appearnaceIdAndTalkDataListPairs == null)
                {
					// One query covers the distinct appearance ids of all cards and all searched
					// situations, and the results are grouped by appearance.
					__appearnaceIdAndTalkDataListPairs =
						TalkStorage.Instance.GetDataByAppearanceIdsAndSituationIds(CardIdAndAppearanceIdListPairs.SelectMany(pair => pair.Value).Distinct().ToList(), situationIds)
											.GroupBy(data => data.appearanceId)
											.ToDictionary(grouping => grouping.Key, grouping => grouping.ToList())
						;
				}

				return __appearnaceIdAndTalkDataListPairs;
            }
        }

		/// <summary>
		/// An unknown card or an appearance with no talks adds nothing, so the result may be empty.
		/// </summary>
		IEnumerable<TalkData> GetTalkDataListByCardId(long cardId)
        {
			List<long> appearanceIds;

			if (!CardIdAndAppearanceIdListPairs.TryGetValue(cardId, out appearanceIds))
				return new List<TalkData>();

			return appearanceIds.SelectMany(appearanceId =>
			{
				List<TalkData> talks;
				return AppearnaceIdAndTalkDataListPairs.TryGetValue(appearanceId, out talks) ? talks : new List<TalkData>();
			}).ToList();
        }

		public List<TalkData> GetDataListByCardId(long cardId, Situation situation)
        {
			var situationId = (long)situation;

			var dataList = GetTalkDataListByCardId(cardId).Where(talk => situationId == talk.situationId).ToList();
			if (dataList.IsNullOrEmpty())
				return dataList;

			// A talk whose appearance row is missing ranks as int.MinValue. Only talks tied for
			// the top priority remain.
			var priorityByTalkData = dataList.ToDictionary(talk => talk, talk => talk.AppearanceData.Map(appearance => appearance.priority).GetOrElse(int.MinValue));
			var maxPriority = priorityByTalkData.Values.Max();

			return priorityByTalkData.Where(pair => pair.Value == maxPriority)
									 .Select(pair => pair.Key)
									 .ToList()
									 ;
		}

		/// <summary>
		/// Each card is ranked on its own, and the results are joined in the order of the card ids.
		/// </summary>
		public List<TalkData> GetDataListByAllCaptains(Situation situation)
        {
			return cardIds.SelectMany(cardId => GetDataListByCardId(cardId, situation)).ToList();
        }
	}
}
