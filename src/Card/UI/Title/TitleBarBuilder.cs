/*
 * Shows a screen title either as plain text or as a sprite loaded asynchronously by path, with an
 * optional subtitle beneath. InitByString and InitByImagePath switch between the Text and the
 * Image so only one is enabled. Both record the requested image path, so a late load from an
 * earlier call cannot overwrite the current title. A successfully loaded path is remembered, so
 * asking again for the same image only re-enables it instead of reloading. The subtitle component
 * is created lazily on the first non-empty subtitle and reused afterwards.
 */
namespace Belretec.Card.UI.Title
{
  using Belretec.Common;
  using AssetFileLoaders;
  using Elrezo;
  using UnityEngine;
  using UnityEngine.UI;

  public class TitleBarBuilder : MonoBehaviour
  {
    /// <summary>
    /// Every title image path below is this folder plus an asset name; for example, BattleLog
    /// becomes Common/TitleBar/BattleLog.
    /// </summary>
    public const string imageDir = "Common/TitleBar/";

    public const string BattleEntrance = imageDir + "BattleEntrance";

    public const string BattleLog = imageDir + "BattleLog";

    public const string CardEntrance = imageDir + "CardEntrance";

    public const string Composition = imageDir + "Composition";

    public const string DeckEditor = imageDir + "DeckEditor";

    public const string DeckSelecting = imageDir + "DeckSelecting";

    public const string Encyclopedia = imageDir + "Encyclopedia";

    public const string Etcetera = imageDir + "Etcetera";

    public const string Evolution = imageDir + "Evolution";

    public const string HomeEntrance = imageDir + "HomeEntrance";

    public const string Island = imageDir + "Island";

    public const string Item = imageDir + "Item";

    public const string Mission = imageDir + "Mission";

    public const string MyPage = imageDir + "MyPage";

    public const string OwnedCardList = imageDir + "OwnedCardList";

    public const string PresentBox = imageDir + "PresentBox";

    public const string Quest = imageDir + "Quest";

    public const string WeekdayQuest = imageDir + "WeekdayQuest";

    public const string Repatration = imageDir + "Repatration";

    public const string Shop = imageDir + "Shop";

    public const string Summon = imageDir + "Summon";

    public const string TileUpgrade = imageDir + "TileUpgrade";

    public const string TileWarehouse = imageDir + "TileWarehouse";

    public const string EventEntrance = imageDir + "EventEntrance";

    public const string EventReward = imageDir + "EventReward";

    public const string EventRanking = imageDir + "EventRanking";

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Image titleImage;

    /// <summary>
    /// サブタイトルを表示するクラス
    /// </summary>
    private SubTitleBuilder subTitleBuilder;

    /// <summary>
    /// すでに画像ファイルを開いているか(遷移で毎回開き直すのを防止する)
    /// </summary>
    private string loadedImagePath = string.Empty;

    /// <summary>
    /// 最後に表示を要求された画像のパス(文字列表示中はnull)
    /// </summary>
    private string requestedImagePath;

    /// <summary>
    /// タイトルに文字列を表示する
    /// </summary>
    /// <param name="title">タイトルに表示する文字列</param>
    /// <param name="subTitle">サブタイトルがなければ空文字</param>
    public void InitByString(string title, string subTitle = "")
    {
      this.titleText.text = title;
      this.titleText.enabled = true;
      this.titleImage.enabled = false;
      // Clearing the requested path makes any image load that is still pending discard its result,
      // so it cannot replace this text title.
      this.requestedImagePath = null;

      this.SetSubTitle(subTitle);
    }

    /// <summary>
    /// タイトルに<paramref name="path"/>から画像を読み込んで表示する
    /// </summary>
    /// <param name="path">画像ファイルへのパス</param>
    /// <param name="subTitle">サブタイトルがなければ空文字</param>
    public void InitByImagePath(string path, string subTitle = "")
    {
      this.titleText.enabled = false;
      this.requestedImagePath = path;
      this.SetSubTitle(subTitle);

      // Example: a second call with a path whose earlier load succeeded takes this branch and
      // shows the sprite already set, with no new download.
      if (this.loadedImagePath == path)
      {
        this.titleImage.enabled = true;
        return;
      }

      // The image stays hidden until the new sprite arrives, so the previous image is not shown
      // alongside the new title.
      this.titleImage.enabled = false;

      // The callback may run after later calls; it is ignored unless this path is still the requested title.
      this.StartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(path, (Option<Sprite> spriteOption) =>
      {
        if (this.requestedImagePath != path)
        {
          return;
        }

        // On failure nothing changes: the image stays hidden and loadedImagePath keeps its old
        // value, so a later call with this path tries the load again.
        if (spriteOption.IsDefined)
        {
          // 画像取得に成功した場合のみpathを登録する
          this.loadedImagePath = path;

          Sprite sprite = spriteOption.Get();
          {
            this.titleImage.enabled = true;
            this.titleImage.sprite = sprite;

            // The image rect is resized to the sprite's own pixel size, so each title image keeps
            // its native dimensions.
            this.titleImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.rect.width);
            this.titleImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.rect.height);
          }
        }
      }));
    }

    /// <summary>
    /// サブタイトルを表示する
    /// <para>サブタイトルを表示に対応していない場合何もしない</para>
    /// </summary>
    /// <param name="subTitle">サブタイトル</param>
    private void SetSubTitle(string subTitle)
    {
      // 一度持ったらそのまま使いまわす
      if (this.subTitleBuilder != null)
      {
        this.subTitleBuilder.SetSubTitle(subTitle);
      }
      else if (!subTitle.IsNullOrEmpty())
      {
        // The subtitle object is built only when there is text to show, so an empty subtitle
        // before any builder exists creates nothing.
        this.subTitleBuilder = CommonUIInstantiater.SubTitle(this.transform, subTitle);
      }
    }
  }
}
