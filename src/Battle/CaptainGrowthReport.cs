/*
 * Plays the captain growth step of the battle result. It shows the exp gained, the captain-loss
 * count on a defeat and event points, then fills each captain's status panel while the 3D captain
 * bodies react to level-ups. Preload disables the OK button, and Begin builds the panels and fires
 * the In trigger. The end of In starts a sequence that opens a skip window, fills the gauges frame
 * by frame in ExpUp, enables OK, waits for its tap and fires Out. The end of Out waits briefly and
 * calls OnGoingNext. Update, the wait coroutine and ExpUp share skipOK and skip, so one skip input
 * can cut a wait or the gauge fill short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Card;
using Belretec.CharacterBody;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API.Models;
using AnimationBlockLibrary;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belretec.Battle
{
    /// <summary>
    /// バトル結果 キャプテン成長表示クラス.
    /// ※1キャラ強化対応
    /// </summary>
    public class CaptainGrowthReport : SkippableReportBehaviour
    {
        [SerializeField]
        private Text expText;

        /// <summary>
        /// 失ったキャプテン数の表示オブジェクト.
        /// </summary>
        [SerializeField]
        private GameObject killedCountObject;

        /// <summary>
        /// 失ったキャプテン数の表示テキスト.
        /// </summary>
        [SerializeField]
        private Text killedCountText;

        /// <summary>
        /// 加算したイベントポイントの表示テキスト.
        /// </summary>
        [SerializeField]
        private Text eventPointText;

        /// <summary>
        /// 加算したイベントポイントオブジェクト.
        /// </summary>
        [SerializeField]
        private GameObject eventPointObject;

        /// <summary>
        /// 開始のキャプテンピック.
        /// </summary>
        [SerializeField]
        private StartCaptainPick startCaptainPick;

        /// <summary>
        /// キャプテン成長ステータス一覧.
        /// </summary>
        [SerializeField]
        private CaptainGrowthStatusList growthStatusList;

        /// <summary>
        /// キャプテン体一覧.
        /// </summary>
        [SerializeField]
        private CaptainGrowthUnitBodyList growthUnitBodyList;

        [SerializeField]
        private List<CaptainGrowthStatusNode> statusNodeList;

        [SerializeField]
        private List<Transform> unitNodeList;

        /// <summary>
        /// アニメーター.
        /// </summary>
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private ReportButtonEventTrigger okButton;

        [SerializeField]
        private ManagedAudioSource audioSourceManager;

        /// <summary>
        /// スキップ受付中かどうか.
        /// </summary>
        bool skipOK = false;

        /// <summary>
        /// Skip handles.
        /// </summary>
        bool skip = false;

        /// <summary>
        /// Has3dObject.
        /// </summary>
        public override bool Has3dObject
        {
            get { return true; }
        }

        /// <summary>
        /// True from the moment Update latches a skip input until a wait coroutine consumes it;
        /// ExpUp reads it but does not clear it.
        /// </summary>
        public bool Skip
        {
            get
            {
                return skip;
            }
        }

        protected void Awake()
        {
            // Copies the main camera's local rotation so the 3D content faces the same way as the
            // camera. Camera.main must exist when this object wakes, or this line throws.
            transform.localRotation = Camera.main.transform.localRotation;
        }

        /// <summary>
        /// 準備
        /// </summary>
        /// <param name="handler">ハンドラー</param>
        /// <param name="battleResultController">バトルリザルトコントローラー</param>
        public override void Preload(IReportHandler handler, BattleResultController battleResultController)
        {
            base.Preload(handler, battleResultController);

            // With no result model loaded, the OK button keeps its current state and no
            // disabled-click handler is attached.
            if (BattleResultRepository.Instance.ResultModel == null) return;

            okButton.SetDisabledState();
            // Taps on the disabled OK button are forwarded to this report's OnPointerClick, so
            // taps during the growth animation are still handled.
            okButton.PointerClickWhenDisabledEvent += OnPointerClickWhenDisabled;
        }

        /// <summary>
        /// 開始
        /// </summary>
        public override void Begin()
        {
            // The panels and bodies must exist before In plays, because OnInAnimFinished drives
            // them afterward.
            Init();

            animator.SetTrigger("In");
        }

        private void Update()
        {
            // A skip is latched only while the sequence has opened the skip window and skipping is
            // enabled. Clearing skipOK makes one input produce one skip.
            if (skipOK && IsSkipEnable())
            {
                skip = true;
                skipOK = false;
            }
        }

        /// <summary>
        /// INアニメーション終了時に呼び出されます.
        /// </summary>
        public void OnInAnimFinished()
        {
            // Runs at the end of the In animation. The whole growth sequence is built and started
            // here.
            var exp = BattleResultRepository.Instance.ResultModel.addedExp;
            var block = MakeCaptainGrowthAnimationAll(exp);
            block.Execute();
        }

        /// <summary>
        /// 終了時に設定します.
        /// </summary>
        public void OnOutAnimFinished()
        {
            var finishSeq = new SequentialAnimationCollection();
            // Waits 0.3 seconds after Out ends before handing control on through OnGoingNext.
            finishSeq.Add(this.WaitForSeconds(0.3f));
            finishSeq.Add(new SingleAnimation(OnGoingNext));
            finishSeq.Execute();
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        private void Init()
        {
            // プレイヤーキャプテンの獲得経験値量を取得
            var exp = BattleResultRepository.Instance.ResultModel.addedExp;
            expText.text = exp.ToString();

            // 失ったキャプテン数の初期化
            if (BattleResultController.BattleResultType == BattleResultType.Lose
                || BattleResultController.BattleResultType == BattleResultType.LoseByDisconnect
                || BattleResultController.BattleResultType == BattleResultType.LoseByResign
                || BattleResultController.BattleResultType == BattleResultType.LoseByTurnCount
                )
            {
                // Only the four losing result types reach this branch; every other type hides the
                // count.
                this.killedCountObject.SetActive(true);
                // The label's own text serves as the format string, so it must contain {0}. The
                // count comes from the opponent's camp and is capped at 2, so 3 dead captains show
                // 2. The template is overwritten, so a second Init would find no placeholder and
                // keep the first number.
                this.killedCountText.text = string.Format(this.killedCountText.text, Math.Min(
                    this.Singletons.players.OpponentPlayer.camp.CaptainsDeadCount, 2));
            }
            else
            {
                this.killedCountObject.SetActive(false);
            }

            // 獲得したイベントポイントの初期化
            List<BattleEventRecordInfo> addedEventPoints = BattleResultRepository.Instance.ResultModel.addedEventPoints;
            if (addedEventPoints.IsNullOrEmpty())
            {
                this.eventPointObject.SetActive(false);
            }
            else
            {
                this.eventPointObject.SetActive(true);
                // Only the first event record's points are shown, and any further records are not
                // displayed.
                this.eventPointText.text = addedEventPoints[0].point.ToString();
            }

            // キャプテンの初期化.
            var resultCaptains = BattleResultRepository.Instance.ResultCaptains;

            // Ids of all captains in the self player's camp, so demeanor timings for all of them
            // come from one call.
            HashSet<long> selfIds = new HashSet<long>();
            foreach (var selfCaptain in this.Singletons.players.SelfPlayer.camp.GetAllCaptains())
            {
                selfIds.Add(selfCaptain.Id);
            }

            // 全キャプテンの対話タイミング取得
            Dictionary<long, Card.DemeanorUtility.DemeanorSet> talksPerCaptian =
                Card.DemeanorUtility.GetDemeanors(selfIds
                , new List<Demeanor>
                {
                    Demeanor.Win      // 勝利
            ,
                    Demeanor.Lose     // 敗北
            ,
                    Demeanor.Draw     // 引き分け
            ,
                    Demeanor.LevelUp  // レベルアップ
            ,
                    Demeanor.Clap
                });

            // Result captains are paired in order with status and unit nodes. Each result captain
            // is keyed by unit color, and the live captain of that color, not the one at that
            // position, supplies the panel and body data.
            foreach (var item in
                resultCaptains.Zip3(statusNodeList, unitNodeList,
                            (captain, statusNode, unitNode) => new { captain, statusNode, unitNode }))
            {
                var beforeCard = item.captain.Value.before;
                var afterCard = item.captain.Value.after;
                var color = item.captain.Key;
                var currentCaptain = this.Singletons.players.SelfPlayer.camp.GetCaptain(color);

                // ステータスパネルの構築
                this.growthStatusList.CreateCaptainStatus(item.statusNode, currentCaptain, beforeCard, afterCard);

                // キャプテン体をセット
                this.growthUnitBodyList.SetBody(item.unitNode, currentCaptain, this.Singletons.controller.TalkSearchResult,
                    talksPerCaptian[currentCaptain.Id]);
            }
        }

        /// <summary>
        /// アニメーションを作成.
        /// </summary>
        /// <param name="exp">EXPアップ</param>
        /// <returns>
        /// 作成したアニメーションのブロック.
        /// </returns>
        private AnimationBlock MakeCaptainGrowthAnimationAll(long exp)
        {
            var seq = new SequentialAnimationCollection();

            // A 0.1 second pause comes first. Then the skip window opens, followed by a one-second
            // wait that a skip can end early.
            seq.Add(this.WaitForSeconds(0.1f));
            seq.Add(new SingleAnimation(() =>
            {
                skipOK = true;
            }));
            seq.Add(WaitSecondsOrSkip(1.0f));

            // ステータス成長
            seq.Add(this.CaptainGrowthAnimationAll(exp));

            // OKボタンのタップ待ち
            seq.Add(new SingleAnimation(() =>
            {
                // The skip window closes before OK is enabled, so from here only the OK tap moves
                // the report on.
                skipOK = false;
                okButton.SetEnabledState();
            }));
            seq.Add(this.CoroutineAnimation(WaitForTapOk()));

            // Out fires only after WaitForTapOk has finished.
            seq.Add(new SingleAnimation(() => animator.SetTrigger("Out")));

            return seq;
        }

        private AnimationBlock WaitSecondsOrSkip(float waitTime)
        {
            return this.CoroutineAnimation(WaitSecondsOrSkipCR(waitTime));
        }

        /// <summary>
        /// Adds up frame time until waitTime is reached. If skip is set, it consumes the flag and
        /// reopens the skip window, so a later input can still cut the gauge fill short.
        /// </summary>
        IEnumerator WaitSecondsOrSkipCR(float waitTime)
        {
            var elapsedTime = 0f;
            while (elapsedTime < waitTime)
            {
                elapsedTime += Time.deltaTime;
                if (skip)
                {
                    skip = false;
                    skipOK = true;
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// キャプテン成長アニメーション一括.
        /// </summary>
        /// <param name="exp"> 獲得した経験値量 </param>
        /// <returns> キャプテン成長アニメーション一括のブロック </returns>
        private AnimationBlock CaptainGrowthAnimationAll(long exp)
        {
            return this.CoroutineAnimation(ExpUp(exp));
        }

        /// <summary>
        /// キャプテン成長アニメーション
        /// </summary>
        /// <param name="exp">EXPアップ</param>
        private IEnumerator ExpUp(long exp)
        {
            // Level-up forwarding and the first step size are set up here, before the loop reads
            // GrowthStep.
            this.growthStatusList.InitLvUpAnimation(OnLvUp);

            if (this.audioSourceManager != null)
            {
                this.audioSourceManager.Play();
            }

            // Counts the gained exp down by GrowthStep once per frame, so 500 exp with a step of 5
            // takes 100 frames. Every panel gets the same step, in a new random order each frame.
            // The step is read on every pass because a level-up of the slowest captain changes it.
            double doubleExp = exp;
            while (doubleExp > 0)
            {
                var step = this.growthStatusList.GrowthStep;
                this.growthStatusList.DoAllWithShuffle((CaptainGrowthStatus status) => status.ExpUp(step, skip));

                // With skip set, each panel has just jumped to its final exp, so the loop ends.
                if (skip) break;

                // Clamped at 0, so the last pass can overshoot without going negative. Whatever
                // the steps left over is settled after the loop by ExpUp(0, true), which moves
                // every panel to its final exp.
                doubleExp = Math.Max(doubleExp - step, 0);

                yield return null;
            }

            // 端数を加算
            this.growthStatusList.DoAllWithShuffle((CaptainGrowthStatus status) => status.ExpUp(0, true));

            if (this.audioSourceManager != null)
            {
                this.audioSourceManager.Stop();
            }
        }

        /// <summary>
        /// カード(キャプテン)レベルアップ時の動作
        /// </summary>
        /// <param name="color">対象キャプテンのユニットカラー</param>
        /// <param name="isSkillUp">カードがレベルアップすると同時に、スキルもアップしたかどうか</param>
        public void OnLvUp(UnitColor color, bool isSkillUp)
        {
            // Forwards a panel's level-up, identified by unit color, to the matching captain body.
            this.growthUnitBodyList.OnLvUp(color, isSkillUp);
        }

        protected void OnPointerClickWhenDisabled(UnityEngine.EventSystems.PointerEventData eventData)
        {
            OnPointerClick(eventData);
        }
    }
}
