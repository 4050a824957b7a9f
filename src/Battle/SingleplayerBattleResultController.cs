/*
 * Ends a stage battle by reporting it to the server through StageFinish. Success sets isSync,
 * while an error runs the passed callback. That callback returns the player to the quest scene for
 * the same stage.
 */
using System;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Quest;

namespace Belretec.Battle
{
	public class SingleplayerBattleResultController : BattleResultController
	{
		public static SingleplayerBattleResultController Create()
		{
			var prefab = Resources.Load<GameObject>("Prefabs/Battle/BattleResult/SingleplayerBattleResult");
			return Instantiate(prefab).GetComponent<SingleplayerBattleResultController>();
		}

		protected void Awake() {
			resultCallback = () => {
				var argument = new StageSelectSceneArgument();
				argument.stageId = (Singletons.battleValues as BattleValuesSingle).stageId;
				// Without a result model, the first-clear flag keeps its default and the stage
				// record cache is not marked dirty.
				if (BattleResultRepository.Instance.ResultModel != null)
				{
					argument.isFirstClear = BattleResultRepository.Instance.ResultModel.isFirstClear;
					StageRecordsCache.Instance.IsDirty = true;
				}
				SceneTransitionManager.Instance.PushScene(ScenePath.Quest, Common.UI.SceneTransition.NowLoadingFadeScreen.OpenNowLoadingScreen(), argument);
			};
		}

		protected override void ShowResult(Common.Enum.BattleResultType resultType, bool sendResign, Action callback)
		{
			Singletons.networkController.StageFinish(resultType, selfOwnedCards, delegate(bool error)
			{
				if (error)
				{
					callback.SafeCall();
					return;
				}
				isSync = true;
			});
		}
	}
}
