/*
 * Runs the league point report from a rate given by the caller instead of a battle result.
 * Init(int) must be called before Preload. Preload starts the canvas transparent, creates the
 * league plate, initialises it with the rate and only then marks preload as finished. Begin
 * reorders the canvas and plays the show animation with the same rate.
 */
using Belretec.Constants;
using AnimationBlockLibrary;

namespace Belretec.Battle
{
    /// <summary>
    /// デバッグ用:バトルリーグポイントの表示クラス.
    /// </summary>
    public class DebugBattleLeagueReport : BattleLeagueReport
    {
        /// <summary>
        /// 適用するレート値
        /// </summary>
        private int addedRate;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(int addedRate)
        {
            this.addedRate = addedRate;
        }

        /// <summary>
        /// 準備
        /// </summary>
        /// <param name="handler">ハンドラー</param>
        /// <param name="battleResultController">バトルリザルトコントローラー</param>
        public override void Preload(IReportHandler handler, BattleResultController battleResultController)
        {
            Init(handler, battleResultController);
            canvasGroup.alpha = 0.0f;
            CreateLeaguePlate(plate =>
            {
                this.plate = plate;
            }).Execute(() =>
            {
                this.plate.InitAsync(addedRate).Execute(() =>
                {
                    // Set only after both the plate creation and its async init have completed.
                    IsPreloadFinished = true;
                });
            });
        }

        /// <summary>
        /// 開始
        /// </summary>
        public override void Begin()
        {
            ReorderCanvas();

            ShowAnim(addedRate).Execute();
        }
    }
}
