/*
 * Builds one card thumbnail. Callers set options into a pending state through chained setters, and
 * then Build applies them. Build requests the card image from CardYard; the callback sets the card
 * sprite, gathers up to seven overlay sprites from ThumbnailCardAssets in a fixed order, blends
 * them into one material on the decoration image, and sets the cover image. Texts are toggled by
 * content and their font sizes scaled to the element height. The pending state is then recorded as
 * displayed, and the next Build compares against it to decide whether to show the placeholder
 * while loading.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.AssetBundleYard;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.PartsBuilder {

  /// <summary>
  /// Card一つ用Prefabへアタッチし、プロパティを設定し、PrefabからCardの画像表示用インスタンスをつくるクラス
  /// </summary>
  public class ThumbnailCardBuilder : MonoBehaviour {
    /// <summary>画像要素の高さを基準としてフォントサイズを計算するときの、画像要素の高さ初期値</summary>
    private float objectHeight = DefaultObjectHeight;
    /// <summary>画像要素の高さを基準としてフォントサイズを計算するときの、画像要素の高さ初期値の定数値</summary>
    private const float DefaultObjectHeight = 165.0f;
    /// <summary>上テキストのフォントスケール初期値</summary>
    private const float DefaultTopTextFontScale = 24.0f;
    /// <summary>ヘッドテキストのフォントスケール初期値</summary>
    private const float DefaultHeadTextFontScale = 20.0f;
    /// <summary>下テキストのフォントスケール初期値</summary>
    private const float DefaultBottomTextFontScale = 24.0f;
    /// <summary>カバーテキストのフォントサイズ初期値</summary>
    private const float DefaultCoverTextFontSize = 45.0f;

    /// <summary>カードの画像のIMGUI要素</summary>
    [SerializeField] private Image cardImage;
    /// <summary>レアリティ背景画像のIMGUI要素</summary>
    [SerializeField] private Image decorationImage;
    /// <summary>カバー画像のIMGUI要素</summary>
    [SerializeField] private Image coverImage;
    /// <summary>上テキストのテキスト要素</summary>
    [SerializeField] private Text topText;
    /// <summary>ヘッドテキストのテキスト要素</summary>
    [SerializeField] private Text headText;
    /// <summary>下テキストのテキスト要素</summary>
    [SerializeField] private Text bottomText;
    /// <summary>カバーテキストのテキスト要素</summary>
    [SerializeField] private Text coverText;
    /// <summary>キャラ画像が用意できないカード用の画像用のIMGUI要素</summary>
    [SerializeField] private Image dummyImage;
    /// <summary>上テキストのスケーリング要素</summary>
    [SerializeField] private BitmapFontScaler topTextScaler;
    /// <summary>ヘッドテキストのスケーリング要素</summary>
    [SerializeField] private BitmapFontScaler headTextScaler;
    /// <summary>下テキストのスケーリング要素</summary>
    [SerializeField] private BitmapFontScaler bottomTextScaler;

    /// <summary>上テキストのテキスト要素のプロパティ</summary>
    public Text TopText {
      // Callers set text through these properties before Build, because Build enables each text
      // only when it is non-empty.
      get { return topText; }
    }
    /// <summary>ヘッドテキストのテキスト要素のプロパティ</summary>
    public Text HeadText {
      get { return headText; }
    }
    /// <summary>下テキストのテキスト要素のプロパティ</summary>
    public Text BottomText {
      get { return bottomText; }
    }

    /// <summary>カバーテキストのテキスト要素のプロパティ</summary>
    public Text CenterText {
      // Unlike the other three texts, the cover text's font size is set directly on the Text
      // instead of through a BitmapFontScaler.
      get { return coverText; }
    }

    /// <summary>グラフィック要素の設定を保持するための構造体</summary>
    private ThumbnailCardState displayingState, reservedState;

    /// <summary>カバー画像の辞書</summary>
    private static Dictionary<CoverState, Sprite> __coverSpriteDictionary;

    /// <summary>カバー画像の辞書のプロパティ</summary>
    private static Dictionary<CoverState, Sprite> CoverSpriteDictionary {
      // Built lazily once and shared by every builder, so it captures the selecting sprites from
      // whichever ThumbnailCardAssets instance exists at first use.
      get {
        if (__coverSpriteDictionary != null)
          return __coverSpriteDictionary;

        // Undefined and None map to null, so SetCoverSprite hides the cover image for those
        // states.
        __coverSpriteDictionary = new Dictionary<CoverState, Sprite> {
      { CoverState.Undefined, null },
      { CoverState.None, null },
      { CoverState.Selecting, ThumbnailCardAssets.Instance.SelectingCover },
      { CoverState.SelectingWithCircle, ThumbnailCardAssets.Instance.SelectingCircle }
    };

        return __coverSpriteDictionary;
      }
    }

    /// <summary>
    /// Set true at the start of BuildThumbnail and cleared only by a callback for the currently
    /// reserved path. A callback discarded as stale leaves it true until a matching one arrives.
    /// </summary>
    public bool IsLoading { get; protected set; }

    /// <summary>初期化</summary>
    private void Awake() {
      // Starts with no card: an empty path, IDs of -1 that match no asset table, and no bands,
      // star, lock, limit break, ribbon or cover.
      this.displayingState = new ThumbnailCardState {
        bottomBand = false,  cardThumbnailPath = string.Empty,        cover = CoverState.Undefined,
        limitBreak = 0,      star = false,      locked = false,       rarityId = -1,
        maxRarityId = -1,              topBand = false,        weaponId = -1,
        deckColor = Enum.UnitColor.None
      };
      // Reserved starts equal to displayed, so a Build before any setter treats the path as
      // unchanged and does not show the placeholder.
      this.reservedState = this.displayingState;
      this.IsLoading = false;
    }

    /// <summary>グラフィック要素の構築（バンド、武器アイコン、レアリティ枠、レア度、レアリティ突破、デッキリボン、グレーカバー＆ロックといった予約情報をサムネイル画像としてマージして表示する。テキスト要素は設定情報からテキストを更新して、IsEnable含めて更新する</summary>
    public void Build() {
      // The order is images, then texts, then the state commit. The commit happens immediately
      // rather than when the image arrives, so the next Build compares against what was last
      // requested.
      this.BuildThumbnail();
      this.BuildTexts();
      this.displayingState = this.reservedState;
    }

    /// <summary>グラフィック要素の構築（バンド、武器アイコン、レアリティ枠、レア度、レアリティ突破、デッキリボン、グレーカバー＆ロックといった予約情報をサムネイル画像としてマージして表示する</summary>
    private void BuildThumbnail() {
      // The placeholder is shown and the decoration hidden only when the image path changes.
      // Rebuilding the same card keeps the current image on screen while the new callback is
      // pending.
      if (this.reservedState.cardThumbnailPath != this.displayingState.cardThumbnailPath) {
        this.dummyImage.enabled = true;
        this.decorationImage.enabled = false;
      }
      // Set before Use, so a callback that runs during that call can clear it again.
      this.IsLoading = true;
      // Captures the requested path so the callback can tell whether a later setter plus Build has
      // replaced it.
      string expectedCardThumbnailPath = this.reservedState.cardThumbnailPath;
      // CardYard hands the result to the callback as an Option that is empty when no sprite is
      // available. All decoration work waits for this callback.
      CardYard.Instance.Use(this.reservedState.cardThumbnailPath,
        cardThumbnailSprite => {
          // 呼出し時に指定されたものと現在のスプライトのパスが異なる場合は、カード画像が差し替えられたので、非同期ロードを無視する（表示がチラチラすると嫌なので、、という表示制御上の配慮
          if (expectedCardThumbnailPath != this.reservedState.cardThumbnailPath)
            return;

          // Only the callback for the current path clears the loading flag and swaps the
          // placeholder for the real layers.
          this.IsLoading = false;
          this.dummyImage.enabled = false;
          this.decorationImage.enabled = true;

          // A missing sprite falls back to DummyThumbnail inside SetThumbnailSprite.
          this.SetThumbnailSprite(cardThumbnailSprite);
          // List order becomes layer order: the first sprite binds to _Tex1, so the band goes
          // first and the gray cover or lock last. Each helper below adds at most one sprite, so
          // the list holds at most seven, within BlendingMaterial's limit of eight.
          List<Sprite> sprites = new List<Sprite>();
          this.AddBandSprite(sprites, this.reservedState);
          // Weapon and frame are looked up unconditionally. With the initial IDs of -1, both
          // lookups log an error and add nothing.
          this.AddWeaponSprite(sprites, this.reservedState);
          this.AddFrameSprite(sprites, this.reservedState);
          this.AddStarSprite(sprites, this.reservedState);
          this.AddLimitBreakSprite(sprites, this.reservedState);
          this.AddDeckRibbonSprite(sprites, this.reservedState);
          this.AddGrayCoverAndLockSprite(sprites, this.reservedState);

          // With no layers, the material is cleared instead of requesting a zero-sprite material,
          // which BlendingMaterial would reject with an error.
          if (!sprites.Empty())
            this.decorationImage.material = ThumbnailCardAssets.Instance.BlendingMaterial(sprites.ToArray());
          else
            this.decorationImage.material = null;
          // The cover is drawn in its own Image and not blended into the decoration.
          this.SetCoverSprite(this.reservedState);
        });
    }

    /// <summary>スプライトを要素へ設定（nullチェックで条件分岐）する</summary>
    /// <param name="sprites">スプライトを設定する要素</param>
    /// <param name="sprite">設定するスプライト</param>
    void AddSprite(List<Sprite> sprites, Sprite sprite) {
      // Keeps failed lookups out of the list; otherwise BlendingMaterial would read the texture of
      // a null entry and take up a slot.
      if (sprite != null)
        sprites.Add(sprite);
    }

    /// <summary>カードのスプライトを、要素に設定する</summary>
    /// <param name="sprite">カードのスプライト</param>
    void SetThumbnailSprite(Option<Sprite> sprite) {
      // Re-enabled here because Hide disables the card image.
      this.cardImage.enabled = true;
      if (sprite.IsDefined)
        this.cardImage.sprite = sprite.Get();
      else
        this.cardImage.sprite = ThumbnailCardAssets.Instance.DummyThumbnail;
    }

    /// <summary>バンドのスプライトを、要素に設定する</summary>
    /// <param name="sprites">スプライトを設定する要素</param>
    /// <param name="state">カードの設定状態</param>
    void AddBandSprite(List<Sprite> sprites, ThumbnailCardState state) {
      // Top and bottom together use one combined sprite instead of two layers.
      if (state.topBand && state.bottomBand)
        this.AddSprite(sprites, ThumbnailCardAssets.Instance.TopAndBottomBand);
      else if (state.topBand)
        this.AddSprite(sprites, ThumbnailCardAssets.Instance.TopBand);
      else if (state.bottomBand)
        this.AddSprite(sprites, ThumbnailCardAssets.Instance.BottomBand);
    }

    /// <summary>武器アイコンのスプライトを、要素に設定する</summary>
    /// <param name="sprites">スプライトを設定する要素</param>
    /// <param name="state">カードの設定状態</param>
    void AddWeaponSprite(List<Sprite> sprites, ThumbnailCardState state) {
      this.AddSprite(sprites, ThumbnailCardAssets.Instance.WeaponIcon(state.weaponId));
    }

    /// <summary>レアリティ枠のスプライトを、要素に設定する</summary>
    /// <param name="sprites">スプライトを設定する要素</param>
    /// <param name="state">カードの設定状態</param>
    void AddFrameSprite(List<Sprite> sprites, ThumbnailCardState state) {
      this.AddSprite(sprites, ThumbnailCardAssets.Instance.RarityFrame(state.rarityId));
    }

    /// <summary>レアリティ上限突破のスプライトを、要素に設定する</summary>
    /// <param name="sprites">スプライトを設定する要素</param>
    /// <param name="state">カードの設定状態</param>
    void AddLimitBreakSprite(List<Sprite> sprites, ThumbnailCardState state) {
      // Zero or a negative value means no limit break, so there is no lookup and no logged error.
      if (state.limitBreak <= 0)
        return;

      // Keyed by the card's rarityId. For example, rarity 2 with limitBreak 4 gives limitBreak24,
      // while rarity 2 with limitBreak 5 is missing from the table and logs an error.
      this.AddSprite(sprites, ThumbnailCardAssets.Instance.RarityLimitBreak(state.rarityId, state.limitBreak));
    }
    /// <summary>レア度のスプライトを、要素に設定する</summary>
    /// <param name="sprites">スプライトを設定する要素</param>
    /// <param name="state">カードの設定状態</param>
    void AddStarSprite(List<Sprite> sprites, ThumbnailCardState state) {
      // Stars are shown only after SetStar(true).
      if (!state.star)
        return;

      // Passes both current and maximum rarity; ThumbnailCardAssets selects by the maximum first.
      this.AddSprite(sprites, ThumbnailCardAssets.Instance.RarityStar(state.rarityId, state.maxRarityId));
    }

    /// <summary>デッキリボンのスプライトを、要素に設定する</summary>
    /// <param name="sprites">スプライトを設定する要素</param>
    /// <param name="state">カードの設定状態</param>
    void AddDeckRibbonSprite(List<Sprite> sprites, ThumbnailCardState state) {
      // Skipping None avoids a lookup that has no None entry and would log an error.
      if (state.deckColor != Enum.UnitColor.None)
        this.AddSprite(sprites, ThumbnailCardAssets.Instance.DeckRibbon(state.deckColor));
    }

    /// <summary>グレーカバーとロック状態スプライトを、要素に設定する</summary>
    /// <param name="sprites">スプライトを設定する要素</param>
    /// <param name="state">カードの設定状態</param>
    void AddGrayCoverAndLockSprite(List<Sprite> sprites, ThumbnailCardState state) {
      // There are four cases. Locked and gray uses one combined sprite, locked alone uses
      // LockIcon, gray alone uses GrayCardCover, and neither adds nothing.
      if (state.locked && state.grayCover)
        this.AddSprite(sprites, ThumbnailCardAssets.Instance.GrayCardCoverWithLockStatus);
      else if (state.locked)
        this.AddSprite(sprites, ThumbnailCardAssets.Instance.LockIcon);
      else if (state.grayCover)
        this.AddSprite(sprites, ThumbnailCardAssets.Instance.GrayCardCover);
    }

    /// <summary>カバー状態を、要素に設定する</summary>
    /// <param name="state">カードの設定状態</param> 
    void SetCoverSprite(ThumbnailCardState state) {
      // The Dictionary indexer throws KeyNotFoundException for any CoverState other than the four
      // keys in CoverSpriteDictionary.
      var sprite = CoverSpriteDictionary[state.cover];

      // Undefined and None resolve to null, which hides the cover image.
      if (sprite != null) {
        this.coverImage.enabled = true;
        this.coverImage.sprite = sprite;
      } else {
        this.coverImage.enabled = false;
      }
    }

    /// <summary>テキスト要素の構築</summary>
    private void BuildTexts() {
      // Enabled state is taken from the text contents at Build time, so text changed after Build
      // does not change visibility until the next Build.
      this.SetTextEnabled(this.topText);
      this.SetTextEnabled(this.headText);
      this.SetTextEnabled(this.bottomText);
      this.SetTextEnabled(this.coverText);

      // Relies on the builder sitting on a RectTransform; the as-cast gives null on a plain
      // Transform.
      var imageRectTransform = (this.transform as RectTransform);
      var rect = imageRectTransform.rect;
      var height = rect.height;
      // Rescales only when the height differs from the last one used. Because objectHeight starts
      // at 165, a card at the design height of 165 is not rescaled and keeps its prefab font
      // settings.
      if (this.objectHeight == height) return;
      
      this.objectHeight = height;
      // Each size scales linearly with height. At height 330, the top and bottom scales become 48
      // and the head scale 40.
      this.topTextScaler.FontScale = this.ComputeFontSize(DefaultTopTextFontScale, this.objectHeight);
      this.headTextScaler.FontScale = this.ComputeFontSize(DefaultHeadTextFontScale, this.objectHeight);
      this.bottomTextScaler.FontScale = this.ComputeFontSize(DefaultBottomTextFontScale, this.objectHeight);
      // Text.fontSize is an integer, so the scaled value is rounded. At height 100, 45 × 100 / 165
      // ≈ 27.3 becomes 27.
      this.coverText.fontSize = Mathf.RoundToInt(this.ComputeFontSize(DefaultCoverTextFontSize, this.objectHeight));
    }

    /// <summary>入力されたテキスト要素のEnable状態を、テキスト要素が空文字ではなかったら有効にする</summary>
    /// <param name="text">EnableをセットするText要素</param>
    private void SetTextEnabled(Text text) {
      // Only exactly empty text is disabled; whitespace-only text stays enabled.
      text.enabled = (text.text != string.Empty);
    }
    
    /// <summary>設計値のフォントサイズを画像要素の高さにあわせて計算する</summary>
    /// <param name="fontSize">フォントサイズ</param>
    /// <param name="objectHeight">画像要素の高さ</param>
    private float ComputeFontSize(float fontSize, float objectHeight) {
      // Linear in height relative to the 165 design height; a height of 0 yields 0.
      return fontSize * objectHeight / DefaultObjectHeight;
    }

    /// <summary>ビルド設定: サムネイル画像をセット</summary>
    /// <param name="cardId">カードID</param>
    public ThumbnailCardBuilder SetThumbnailByCardId(long cardId) {
      // An unknown card ID leaves the pending state as it was and still returns this, so the chain
      // continues without an error.
      var option = CardStorage.Instance.GetDataById(cardId);
      if (option.IsEmpty)
        return this;

      var cardData = option.Get();
      // Only the pending state changes here; nothing is drawn until Build.
      this.reservedState.cardThumbnailPath = cardData.CardHeroThumbnailImagePath;
      this.reservedState.rarityId = cardData.rarityId;
      this.reservedState.maxRarityId = cardData.MaxRarityId;
      this.reservedState.weaponId = cardData.weaponId;
      //　次の処理はOwnedCard向けだが影響はないので…
      this.reservedState.locked = false;
      // Resets the owned-card fields so a reused builder does not keep a previous lock or limit
      // break. As a result, SetLimitBreak only takes effect if it is called after this method.
      this.reservedState.limitBreak = 0;
      return this;
    }

    /// <summary>ビルド設定: 所持カードからサムネイル画像のセットを行う</summary>
    /// <param name="ownedCardId">カードID</param>
    public ThumbnailCardBuilder SetThumbnailByOwnedCardId(long ownedCardId) {
      // An ID missing from OwnedCardsCache leaves the pending state unchanged.
      var option = OwnedCardsCache.Instance.SafeGetById(ownedCardId);
      if (option.IsEmpty)
        return this;

      OwnedCardInfo ownedCardInfo = option.Get();
      return this.SetThumbnailByOwnedCardInfo(ownedCardInfo);
    }
    
    /// <summary>ビルド設定: OwnedCardInfoからサムネイル画像のセットを行う</summary>
    /// <param name="ownedCardInfo">カードID</param>
    public ThumbnailCardBuilder SetThumbnailByOwnedCardInfo(OwnedCardInfo ownedCardInfo) {
      // Must run first, because SetThumbnailByCardId resets locked and limitBreak; the two lines
      // below then apply the owned values. If the card ID is unknown, the lock and limit break are
      // still applied.
      this.SetThumbnailByCardId(ownedCardInfo.cardId);
      this.reservedState.locked = ownedCardInfo.locked;
      this.reservedState.limitBreak = ownedCardInfo.LimitBreak;
      return this;
    }
    
    /// <summary>ビルド設定: 限界突破を変更する</summary>
    /// <param name="limitBreak">0→限界突破なし、1以上→限界突破あり</param>
    public ThumbnailCardBuilder SetLimitBreak(long limitBreak) {
      // Zero or less hides the badge. A step beyond the table for the card's rarity logs an error
      // at Build and shows nothing.
      this.reservedState.limitBreak = limitBreak;
      return this;
    }
    
    /// <summary>ビルド設定: カバー状態をセット</summary>
    /// <param name="cover">カバー状態</param>
    public ThumbnailCardBuilder SetCoverState(CoverState cover) {
      this.reservedState.cover = cover;
      return this;
    }

    /// <summary>ビルド設定: デッキ色リボンをセット</summary>
    /// <param name="color">リボンの色</param>
    public ThumbnailCardBuilder SetDeckRibbon(Enum.UnitColor color = Enum.UnitColor.Red) {
      // Called with no argument, the ribbon is red.
      this.reservedState.deckColor = color;
      return this;
    }

    /// <summary>ビルド設定: デッキ色リボンを非表示にする</summary>
    public ThumbnailCardBuilder HideDeckRibbon() {
      // None makes AddDeckRibbonSprite skip the ribbon entirely.
      this.reservedState.deckColor = Enum.UnitColor.None;
      return this;
    }

    /// <summary>ビルド設定: 上向き矢印有効/無効をセットする</summary>
    /// <param name="enabled">上向き矢印有効/無効</param>
    public ThumbnailCardBuilder SetTopBandEnabled(bool enabled) {
      // When the bottom flag is also set, the two flags together select the single combined band
      // sprite.
      this.reservedState.topBand = enabled;
      return this;
    }

    /// <summary>ビルド設定: 下向き矢印有効/無効をセットする</summary>
    /// <param name="enabled">下向き矢印有効/無効</param>
    public ThumbnailCardBuilder SetBottomBandEnabled(bool enabled) {
      this.reservedState.bottomBand = enabled;
      return this;
    }
    
    /// <summary>ビルド設定: 灰色表示有効/無効をセットする</summary>
    /// <param name="enabled">灰色表示有効/無効</param>
    public ThumbnailCardBuilder SetGrayCover(bool enabled) {
      // Combined with a locked card, this selects the single gray-and-lock sprite instead of
      // separate layers.
      this.reservedState.grayCover = enabled;
      return this;
    }
    
    /// <summary>ビルド設定: レアリティ星の有効/無効をセットする</summary>
    /// <param name="enabled">レアリティ星有効/無効</param>
    public ThumbnailCardBuilder SetStar(bool enabled) {
      this.reservedState.star = enabled;
      return this;
    }

    /// <summary>ビルド設定: 仮置きの背景色を変更する</summary>
    /// <param name="color">背景色</param>
    public ThumbnailCardBuilder SetDummyCardColor(Color color) {
      // Applies immediately to the placeholder image without waiting for Build.
      this.dummyImage.color = color;
      return this;
    }

    /// <summary>非表示状態へする</summary>
    public void Hide() {
      // Applies immediately and does not touch the pending state, the placeholder or the texts. A
      // later Build's matching image callback re-enables the card image and decoration, and the
      // cover if it has a sprite.
      this.coverImage.enabled = this.decorationImage.enabled = this.cardImage.enabled = false;
    }

    /// <summary>リソースを解放する</summary>
    public void ReleaseResources() {}
  }
}
