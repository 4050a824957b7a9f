/*
 * Ends an online battle by running server calls in sequence: first a resign send when the player
 * resigned, then the result receive. On success isSync is set so the reports can preload; if an
 * error is reported, the passed callback runs instead. Afterwards the player is sent to the home
 * scene at the battle entrance.
 */
using UnityEngine;
using System;
using Belretec.Battle.LogicalClone;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Common.Cache;

namespace Belretec.Battle
{
	public class MultiplayerBattleResultController : BattleResultController
	{
		public static MultiplayerBattleResultController Create()
		{
			var prefab = Resources.Load<GameObject>("Prefabs/Battle/BattleResult/MultiplayerBattleResult");
			return Instantiate(prefab).GetComponent<MultiplayerBattleResultController>();
		}

		protected void Awake() {
			resultCallback = () => {
				var argumnet = new Home.HomeSceneArgument(Home.PlaneUIName.BattleEntrance);
				SceneTransitionManager.Instance.PushScene(ScenePath.Home, Common.UI.SceneTransition.NowLoadingFadeScreen.OpenNowLoadingScreen(), argumnet);
			};
		}

		protected override void ShowResult(BattleResultType resultType, bool sendResign, Action callback)
		{
			AnimationBlockLibrary.SequentialAnimationCollection sequentialCollection = new AnimationBlockLibrary.SequentialAnimationCollection();

			bool errorOccurred = false;

			//投了周りなどによる結果処理の送信をする必要がある
			if (sendResign)
			{
				sequentialCollection.Add(cb => Singletons.networkController.ResignSend(cb));
			}

			sequentialCollection.Add(cb => Singletons.networkController.BattleResultReceive(resultType, selfOwnedCards, (bool error) =>
			{
				// OR-ing keeps an error flagged even if later steps succeed; in this sequence only
				// the receive step reports errors.
				errorOccurred |= error;
				cb();
			}));

			sequentialCollection.Execute(() =>
			{
				if (errorOccurred)
				{
					callback.SafeCall();
					return;
				}
				isSync = true;
			});
		}
	}
}
