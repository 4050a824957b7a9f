/*
 * Debug scene driver that shows the battle league report without a real battle. It loads the
 * shared singleton scene, initializes scene transitions for the current scene and switches the
 * network layer to dummy mode. It then writes a chosen rate into the cached user info before it
 * opens, initializes, preloads and shows the report. It also acts as the report's handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Network;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using UnityEngine;
using Random = UnityEngine.Random;
using Elrezo;
using Elrezo.Concurrent;

namespace Belretec.Battle
{
    public class BattleLeagueDebug : MonoBehaviour, IReportHandler
    {
        [SerializeField] private int CurrentRate = 1;
        [SerializeField] private int AddedRate = 1;

        public DebugBattleLeagueReport battleLeagueReport;
        public Singletons singletons;


        protected IEnumerator Start()
        {
            yield return this.StartCoroutine(SceneTransitionManager.LoadIndependentSingletonMonoBehavioursSceneAndWait());
            SceneTransitionManager.Instance.Init(ScenePath.Create(this.gameObject.scene.name));
            NetworkMaster.Instance.InitAsDummyMode();

            this.CoroutineAnimation(UserInfoCache.Instance.UpdateCache((info) =>
            {
                // The cache holds the sum, while Init below receives only AddedRate; with the
                // defaults the cache gets 1 + 1 = 2 and Init gets 1.
                info.userInfo.rate = CurrentRate + AddedRate;
                UserInfoCache.Instance.Set(info);
            })).Execute(() =>
            {
                // Passed to Execute, so it runs after the cache update coroutine and the report
                // reads the patched rate.
                battleLeagueReport.gameObject.SetActive(true);
                
                SingletonMonoBehaviour<Common.UI.UICanvas.CanvasStack>.GetInstance(gameObject.scene).OpenCanvas(battleLeagueReport);


                this.battleLeagueReport.Init(AddedRate);
                this.battleLeagueReport.Preload(this, singletons.battleResultController);

                this.battleLeagueReport.Show();
            });
        }

        /// <summary>
        /// When the report asks to go on, it is just destroyed; nothing follows it in this debug
        /// flow.
        /// </summary>
        public void OnGoingNext(IReportBehaviour report)
        {
            report.Destroy();
        }
    }
}
