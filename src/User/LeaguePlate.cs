/*
 * Builds a league plate from the user's rate: the current league's icon with an arc of gems, and
 * the previous league's plate and gems when a rate change is given. Building sets isRankUp,
 * isRankDown and gemImages, which DoEffect reads, so DoEffect must follow Init or a finished
 * InitAsync. InitAsync hides the plates, refreshes the user info cache, builds from it, then
 * reveals them, playing the league-change intro only after a change of league. The Set methods
 * replace title and gem targets and must be called before building.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI.UICanvas;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.User
{
	public class LeaguePlate : MonoBehaviour
	{
		// ANIMATION
		private static readonly string RankUpAnimName = "RankUp";
		private static readonly string RankDownAnimName = "RankDown";
		private static readonly string ChangeLeagueInitAnimName = "ChangeLeagueInit";

		// ASSET PATH
		private static readonly string LeagueRankIconPath = "Textures/User/League/Rank";
		private static readonly string LeaguePlatePrefabPath = "User/LeaguePlate/LeaguePlate";
		
		// PREFAB HIERARCHY
		[SerializeField] private CanvasGroup platesCanvasGroup;
		[SerializeField] private RectTransform oldGemsTransform;
		[SerializeField] private RectTransform oldPlateTransform;
		[SerializeField] private RectTransform currentGemsTransform;
		[SerializeField] private RectTransform currentPlateTransform;

		[SerializeField] private RectTransform oldTitle;
		[SerializeField] private RectTransform currentTitle;

		// PREFAB PARAMETERS
		[SerializeField] private LeaguePlateGem gemOrigin;
		[SerializeField] private int gemAngleDiff;
		[SerializeField] private Vector2 centerGemPos;
		[SerializeField] private int gemPosRadius;

		[SerializeField] private LeagueIconSetting iconSetting;
		[SerializeField] private AnimatorHelper animator;
		[SerializeField] private Belretec.Common.UI.UICanvas.ReorderSortingLayer reorder;

		// INTERNAL STATES SAVED ON INIT.
		private LeagueData currentLeague;
		private bool isRankUp;
		private bool isRankDown;
		/// <summary>
		/// Only ever appended to, so each build adds its gems to what DoEffect animates.
		/// </summary>
		private List<LeaguePlateGem> gemImages = new List<LeaguePlateGem>();

		/// <summary>
		/// The callback gets the loaded object and is not called at all when the load yields
		/// nothing.
		/// </summary>
		public static IEnumerator CreateCR(Action<LeaguePlate> callback) =>
			OneSceneSingletonMonoBehaviour<AssetFileLoaders.AssetDownloadManager>.Instance.LoadAsync<LeaguePlate>(
				LeaguePlatePrefabPath, prefabOpt =>
				{
					if (prefabOpt.IsDefined)
					{
						callback.SafeCall(prefabOpt.Value);
					}
				});

		public void ShowTitle(bool isShow)
		{
			currentTitle.gameObject.SetActive(isShow);
		}

		public void SetTitleTransform(RectTransform titleTransform)
		{
			currentTitle = titleTransform;
		}

		/// <summary>
		/// The angle step and radius replace the serialized values used by CalculateGemPosition.
		/// </summary>
		public void SetGemTransform(RectTransform gemTransform, int gemAngleDiff, int gemPosRadius)
		{
			currentGemsTransform = gemTransform;
			this.gemAngleDiff = gemAngleDiff;
			this.gemPosRadius = gemPosRadius;
		}

		public void Init(UserInfo userInfo)
		{
			BuildByUserInfo(userInfo);
		}

		/// <summary>
		/// addedRate is the rate just gained (negative if lost); with the default 0 no previous
		/// plate is built and no intro plays.
		/// </summary>
		public AnimationBlockLibrary.AnimationBlock InitAsync(int addedRate = 0)
		{
			var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
			seq.Add(() => platesCanvasGroup.alpha = 0);
			seq.Add(new AnimationBlockLibrary.SingleAnimation(callback =>
				this.CoroutineAnimation(UserInfoCache.Instance.UpdateCache(info =>
				{
					BuildByUserInfo(info.userInfo, addedRate);
					callback();
				})).Execute()));
			seq.Add(new AnimationBlockLibrary.SingleAnimation(callback =>
			{
				if (isRankUp || isRankDown)
				{
					animator.PlayAnimationWithTrigger(ChangeLeagueInitAnimName)
						.Execute(() =>
						{
							platesCanvasGroup.alpha = 1;
							callback();
						});
				}
				else
				{
					platesCanvasGroup.alpha = 1;
					callback();
				}
			}));
			return seq;
		}

		public void ReorderCanvas()
		{
			reorder.Renumbering();
		}

		// INITIALIZE METHODS
		private void BuildByUserInfo(UserInfo userInfo, int addedRate = 0)
		{
			// totalRate is the rate after the change; totalRate - addedRate is the rate before it,
			// e.g. 105 and 10 give 95.
			var totalRate = userInfo.rate;
        
			// current league
			LeagueStorage.Instance.GetLeagueDataOpt(totalRate)
				.Foreach(league =>
				{
					currentLeague = league;
					InitCurrentLeaguePlate(league);
					CreateCurrentGemImages(totalRate, addedRate, league);
            
					if (addedRate != 0)
					{
						Option<LeagueData> preLeagueOpt = LeagueStorage.Instance.GetLeagueDataOpt(totalRate - addedRate);
						InitOldLeaguePlate(league, preLeagueOpt, addedRate);
						// Old gems are built for any non-zero change, even when the old plate is
						// skipped because the league did not change.
						CreateOldGemImages(totalRate, addedRate, league);
					}
				});
		}


		private void InitCurrentLeaguePlate(LeagueData league)
		{
			var plate = CreatePlateByLeagueId(league, currentPlateTransform);
			plate.title.gameObject.SetParent(currentTitle);
		}

		private void InitOldLeaguePlate(LeagueData league, Option<LeagueData> preLeagueOpt, int addedRate)
		{
			preLeagueOpt
				.Foreach(preLeague =>
				{
					// A rank-up needs a gain and a higher league id, a rank-down a loss and a
					// lower one; in any other case no old plate is made.
					if (addedRate > 0 && league.id > preLeague.id)
					{
						InitOldLeaguePlateCore(preLeague);
						isRankUp = true;
					}
					else if (addedRate < 0 && league.id < preLeague.id)
					{
						InitOldLeaguePlateCore(preLeague);
						isRankDown = true;
					}
				});
		}

		private void InitOldLeaguePlateCore(LeagueData preLeague)
		{
			oldTitle.gameObject.SetActive(true);
			var plate = CreatePlateByLeagueId(preLeague, oldPlateTransform);
			plate.title.gameObject.SetParent(oldTitle);
		}

		private LeaguePlateIcon CreatePlateByLeagueId(LeagueData league, Transform parentTransform)
		{
			// Ids past the list reuse the last prefab: with 5 prefabs, id 7 picks index 4. Ids
			// must be at least 1, since 0 would index -1.
			var iconId = (int) Math.Min(iconSetting.iconPrefabs.Count, league.id);
			var originObj = iconSetting.iconPrefabs[iconId - 1];
			var plateObj = Instantiate(originObj);
			plateObj.SetParent(parentTransform);
			plateObj.EnableTitle();
			return plateObj;
		}

		private void CreateCurrentGemImages(int totalRate, int addedRate, LeagueData league)
		{
			// maxGemNum is the gem slot count; a gem j is lit now when j is below
			// rateInCurrentLeague and was lit before when j is below rateWithLeague, which comes
			// from the league id and the rate before the change.
			var maxGemNum = LeagueStorage.Instance.GetMaxNextRate(totalRate);
			var rateInCurrentLeague = LeagueStorage.Instance.GetRateInCurrentLeague(totalRate);
			var rateWithLeague = LeagueStorage.Instance.GetRateWithLeague((int) league.id, totalRate - addedRate);

			// Example: 5 slots, 3 lit now, 1 before gives gem 0 lit, gems 1 and 2 in the Add
			// state, gems 3 and 4 off.
			for (int j = 0; j < maxGemNum; j++)
			{
				bool isEnabled = rateInCurrentLeague > j;
				bool isEnabledOld = rateWithLeague > j;

				CreateGemImage(j, maxGemNum, isEnabled, isEnabledOld, currentGemsTransform);
			}
		}

		private void CreateOldGemImages(int totalRate, int addedRate, LeagueData league)
		{
			var oldTotalRate = totalRate - addedRate;
			var maxGemNum = LeagueStorage.Instance.GetMaxNextRate(oldTotalRate);
			var rateInCurrentLeague = LeagueStorage.Instance.GetRateInCurrentLeague(totalRate - addedRate);

			for (int j = 0; j < maxGemNum; j++)
			{
				bool isEnabled = rateInCurrentLeague > j;
				// The same flag is passed twice, so old gems get no Add or Remove state and show
				// the pre-change picture as is.
				CreateGemImage(j, maxGemNum, isEnabled, isEnabled, oldGemsTransform);
			}
		}

		private void CreateGemImage(int idx, int total, bool isEnabled, bool isEnabledOld, Transform gemsTransform)
		{
			var obj = Instantiate(gemOrigin);
			// Passing false keeps the prefab's local values so the position set next is relative
			// to the gem container.
			obj.transform.SetParent(gemsTransform, false);
			obj.transform.localPosition = CalculateGemPosition(idx, total);

			// Rows of eight or more gems are shrunk to 0.8 scale.
			if (total >= 8)
			{
				obj.transform.SetLocalScale(0.8f);
			}

			gemImages.Add(obj);

			// A newly gained gem starts hidden and is shown by its Add animation; a lost one
			// starts shown and plays Remove; the rest just show their current state.
			if (isEnabled && !isEnabledOld)
			{
				obj.State = LeaguePlateGemState.Add;
				obj.SetEnabled(false);
			}
			else if (!isEnabled && isEnabledOld == true)
			{
				obj.State = LeaguePlateGemState.Remove;
				obj.SetEnabled(true);
			}
			else
			{
				obj.SetEnabled(isEnabled);
			}
		}

		public AnimationBlockLibrary.AnimationBlock DoEffect(
			AnimationBlockLibrary.AnimationBlock rankUp, AnimationBlockLibrary.AnimationBlock rankDown)
		{
			var seq = new AnimationBlockLibrary.SequentialAnimationCollection();

			// At most one of the caller's blocks runs, rank-up first, and neither runs when the
			// league did not change.
			if (isRankUp)
			{
				var para = new AnimationBlockLibrary.ParallelAnimationCollection();
				para.Add(RankUpAnim());
				para.Add(rankUp);

				seq.Add(para);
			}
			else if (isRankDown)
			{
				var para = new AnimationBlockLibrary.ParallelAnimationCollection();
				para.Add(RanmDownAnim());
				para.Add(rankDown);
            
				seq.Add(para);
			}

			// All gem animations start together after the rank animation has finished.
			var gemPara = new AnimationBlockLibrary.ParallelAnimationCollection();

			foreach (var gem in gemImages)
			{
				gemPara.Add(gem.GetAnimation());
			}

			seq.Add(gemPara);

			return seq;
		}

		private AnimationBlockLibrary.AnimationBlock RankUpAnim()
		{
			return animator.PlayAnimationWithTrigger(RankUpAnimName);
		}

		private AnimationBlockLibrary.AnimationBlock RanmDownAnim()
		{
			return animator.PlayAnimationWithTrigger(RankDownAnimName);
		}

		private Vector2 CalculateGemPosition(int idx, int total)
		{
			// 今のjからcenterへのVector３を、中心として左右にangleと同心円上になるようにする
			float angle;

			// Angles centre on 90 degrees, straight above centerGemPos. Four gems with a step of
			// 10 give 105, 95, 85 and 75; the odd branch uses integer division, so three give 100,
			// 90 and 80, and gem 0 sits leftmost.
			if (total % 2 == 0)
			{
				angle = (90) + gemAngleDiff * (total / 2f - idx - 0.5f);
				return GetPositionByAngle(angle);
			}

			var angle2 = (90) + gemAngleDiff * ((total - 1) / 2 - idx);
			return GetPositionByAngle(angle2);
		}

		private Vector2 GetPositionByAngle(float angle)
		{
			// Degrees are turned into radians to get a point on a circle of radius gemPosRadius
			// around centerGemPos; 90 degrees gives centre plus (0, radius).
			float x = Mathf.Cos(angle * (Mathf.PI / 180.0f));
			float y = Mathf.Sin(angle * (Mathf.PI / 180.0f));
			float posx = centerGemPos.x + x * gemPosRadius;
			float posy = centerGemPos.y + y * gemPosRadius;
			return new Vector2(posx, posy);
		}
	}
}
