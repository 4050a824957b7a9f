/*
 * Runs the battle log screen. Start switches to Normal, places the pillar bars and the empty-list
 * message, requests the battle history and waits for it, then fills the scroll view. IsPrepared
 * turns true only after that. SetChildRoot registers the single Normal child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models;
using Belretec.Common.Storage;
using Belretec.Mission;
using Belretec.Home;

namespace Belretec.MyPage
{
	public class BattleLogUIRoot : UIPrefabRoot<BattleLogUIRoot, BattleLogUIChildRoot>, IHomeSingletonMonoBehaviour, IPlaneUIStarter
	{
		public static BattleLogUIRoot Instance
		{
			get { return OneSceneSingletonMonoBehaviourInstanceGetter<BattleLogUIRoot>.GetInstance(); }
		}

		public List<BattleHistoryInfo> BattleLogList { get; protected set; }
		
		private const string EmptyScrollViewMessage = "まだバトルログはありません";

		[SerializeField]
		private RectTransform windowTransform = default;
		[SerializeField]
		private BattleLogScrollView scrollView = default;
		[SerializeField]
		private RectTransform emptyScrollViewMessageParent = default;

		public override int DefaultState
		{
			get { return BattleLogState.Normal; }
		}

		private bool isPrepared = false;

		private IEnumerator Start()
		{
			ChangeState(BattleLogState.Normal);
			InstantiateUI();
			MyPageManager myPageManager = NetworkMaster.Instance.MyPageManager;
			Elrezo.Concurrent.Future<HistoriesResponseInfo> future = myPageManager.BattleLogRequest();
			// A null response or a null result leaves BattleLogList null, and the next line turns
			// that into an empty list, so the count below is 0.
			yield return StartCoroutine(future.CoComplete(r => { BattleLogList = (r != null && r.Result != null) ? r.Result.histories : null; }));
			if (BattleLogList == null) { BattleLogList = new List<BattleHistoryInfo>(); }

			List<long> ids = new List<long>();
			// Scroll ids are list positions, not server ids: three histories give the ids 0, 1 and
			// 2.
			for (int i = 0; i < BattleLogList.Count; i++) { ids.Add(i); }
			scrollView.Init(ids, null);
			// Set last, so anyone polling IsPrepared sees true only after the list is loaded and
			// the view is initialised.
			isPrepared = true;
		}

		private void InstantiateUI()
		{
			CommonUIInstantiater.PillarTopBar(windowTransform);
			CommonUIInstantiater.PillarBottomBar(windowTransform);
			CommonUIInstantiater.LeftCardListPillar(windowTransform);
			CommonUIInstantiater.RightCardListPillar(windowTransform);
			scrollView.SetEmptyScrollViewMessage(emptyScrollViewMessageParent, EmptyScrollViewMessage);
		}

		protected override void SetChildRoot()
		{
			childDictionary.Add(BattleLogState.Normal, gameObject.AddComponent<BattleLogNormal>());
		}

		public bool IsPrepared
		{
			get { return isPrepared; }
		}
	}
}
