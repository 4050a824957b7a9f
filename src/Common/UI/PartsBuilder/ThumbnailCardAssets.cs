/*
 * Holds the inspector-assigned sprites and blend materials used to draw card thumbnails, and
 * serves them through one shared instance. Instance finds or creates that object, and Awake turns
 * the separate serialized fields into lookup tables keyed by rarity, weapon, limit break, star and
 * deck colour, plus a material array indexed by layer count. The keyed getters all go through
 * TryGet, which logs and returns null on a miss. BlendingMaterial copies the base material for a
 * given layer count and binds each sprite's texture to a shader slot. InstantiateThumbnailCard
 * creates ThumbnailCardBuilder objects from the prefab, and those builders call these lookups
 * while composing a card.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Common.UI.PartsBuilder {
  /// <summary>
  /// ThumbnailCardをビルドする
  /// </summary>
  public class ThumbnailCardAssets : MonoBehaviour {
    /// <summary>singleton</summary>
    private static ThumbnailCardAssets instance;

    /// <summary>prefab asset</summary>
    [SerializeField] private ThumbnailCardBuilder thumbnailCardPrefab;

    /// <summary>
    /// 作成する背景画像数ごとのBlendingShaderのマテリアル
    ///
    /// 現状 blendingBaseMaterials[i] は背景画像数がiのマテリアル
    /// （背景画像数は<see cref="ThumbnailCardBuilder"/>の実装参照
    /// </summary>
    private Material[] blendingBaseMaterials;

    /// <summary>
    /// 背景画像数が0のとき用のBlendingShaderのマテリアル
    ///
    /// 存在しない画像数への対応
    /// </summary>
    [SerializeField] private Material blending0BaseMaterial;

    /// <summary>背景画像数が1のとき用のBlendingShaderのマテリアル</summary>
    [SerializeField] private Material blending1BaseMaterial;

    /// <summary>背景画像数が2のとき用のBlendingShaderのマテリアル</summary>
    [SerializeField] private Material blending2BaseMaterial;

    /// <summary>背景画像数が3のとき用のBlendingShaderのマテリアル</summary>
    [SerializeField] private Material blending3BaseMaterial;

    /// <summary>背景画像数が4のとき用のBlendingShaderのマテリアル</summary>
    [SerializeField] private Material blending4BaseMaterial;

    /// <summary>背景画像数が5のとき用のBlendingShaderのマテリアル</summary>
    [SerializeField] private Material blending5BaseMaterial;

    /// <summary>背景画像数が6のとき用のBlendingShaderのマテリアル</summary>
    [SerializeField] private Material blending6BaseMaterial;

    /// <summary>背景画像数が7のとき用のBlendingShaderのマテリアル</summary>
    [SerializeField] private Material blending7BaseMaterial;

    /// <summary>背景画像数が8のとき用のBlendingShaderのマテリアル</summary>
    [SerializeField] private Material blending8BaseMaterial;

    /// <summary>ダミーのカードサムネイル画像（レイヤー画像をアタッチしなかったカード）</summary>
    [SerializeField] private Sprite dummyThumbnail;

    /// <summary>レアリティIDといった入力からレアリティ枠を返す RarityFrame() 用辞書</summary>
    private Dictionary<long, Sprite> rarityFrames;

    /// <summary>レアリティIDが1の場合に返すスプライト（ヒーロー）</summary>
    [SerializeField] private Sprite heroFrame;

    /// <summary>レアリティIDが2の場合に返すスプライト（レア）</summary>
    [SerializeField] private Sprite rareFrame;

    /// <summary>レアリティIDが3の場合に返すスプライト（スーパーレア）</summary>
    [SerializeField] private Sprite superRareFrame;

    /// <summary>レアリティIDが4の場合に返すスプライト（エピック）</summary>
    [SerializeField] private Sprite epicFrame;

    /// <summary>レアリティIDが5の場合に返すスプライト（レジェンド）</summary>
    [SerializeField] private Sprite legendFrame;

    /// <summary>武器IDといった入力から武器アイコンを返す WeaponIcon() 用辞書</summary>
    private Dictionary<long, Sprite> weaponIcons;

    /// <summary>武器IDが1の場合に返すスプライト（ソード）</summary>
    [SerializeField] private Sprite swordIcon;

    /// <summary>武器IDが2の場合に返すスプライト（ランス）</summary>
    [SerializeField] private Sprite spearIcon;

    /// <summary>武器IDが3の場合に返すスプライト（ボウ）</summary>
    [SerializeField] private Sprite bowIcon;

    /// <summary>カードのロック状態の場合に返すスプライト（ロック）</summary>
    [SerializeField] private Sprite lockIcon;

    /// <summary>レアリティIDとレアリティ上限突破IDといった入力からレアリティ上限突破を返す RarityLimitBreak() 用辞書</summary>
    private Dictionary<long, Dictionary<long, Sprite>> rarityLimitBreaks;

    /// <summary>レアリティIDが1かつレアリティ上限突破IDが1の場合に返すスプライト（レア突破１）</summary>
    [SerializeField] private Sprite limitBreak11;

    /// <summary>レアリティIDが1かつレアリティ上限突破IDが2の場合に返すスプライト（レア突破２）</summary>
    [SerializeField] private Sprite limitBreak12;

    /// <summary>レアリティIDが1かつレアリティ上限突破IDが3の場合に返すスプライト（レア突破３）</summary>
    [SerializeField] private Sprite limitBreak13;

    /// <summary>レアリティIDが1かつレアリティ上限突破IDが4の場合に返すスプライト（レア突破４）</summary>
    [SerializeField] private Sprite limitBreak14;

    /// <summary>レアリティIDが1かつレアリティ上限突破IDが5の場合に返すスプライト（レア突破５）</summary>
    [SerializeField] private Sprite limitBreak15;

    /// <summary>レアリティIDが2かつレアリティ上限突破IDが1の場合に返すスプライト（スパレア突破１）</summary>
    [SerializeField] private Sprite limitBreak21;

    /// <summary>レアリティIDが2かつレアリティ上限突破IDが2の場合に返すスプライト（スパレア突破２）</summary>
    [SerializeField] private Sprite limitBreak22;

    /// <summary>レアリティIDが2かつレアリティ上限突破IDが3の場合に返すスプライト（スパレア突破３）</summary>
    [SerializeField] private Sprite limitBreak23;

    /// <summary>レアリティIDが2かつレアリティ上限突破IDが4の場合に返すスプライト（スパレア突破４）</summary>
    [SerializeField] private Sprite limitBreak24;

    /// <summary>レアリティIDが3かつレアリティ上限突破IDが1の場合に返すスプライト（エピック突破１）</summary>
    [SerializeField] private Sprite limitBreak31;

    /// <summary>レアリティIDが3かつレアリティ上限突破IDが2の場合に返すスプライト（エピック突破２）</summary>
    [SerializeField] private Sprite limitBreak32;

    /// <summary>レアリティIDが3かつレアリティ上限突破IDが3の場合に返すスプライト（エピック突破３）</summary>
    [SerializeField] private Sprite limitBreak33;

    /// <summary>レアリティIDが4かつレアリティ上限突破IDが1の場合に返すスプライト（レジェンド突破１）</summary>
    [SerializeField] private Sprite limitBreak41;

    /// <summary>レアリティIDが4かつレアリティ上限突破IDが2の場合に返すスプライト（レジェンド突破２）</summary>
    [SerializeField] private Sprite limitBreak42;

    /// <summary>レアリティIDが5かつレアリティ上限突破IDが1の場合に返すスプライト（オルタナ突破１）</summary>
    [SerializeField] private Sprite limitBreak51;

    /// <summary>レアリティIDと最大レアリティIDといった入力から最大レアリティの星数とレアリティを返す RarityStar() 用辞書</summary>
    private Dictionary<long, Dictionary<long, Sprite>> rarityStars;

    /// <summary>最大レアリティIDが1かつレアリティIDが1の場合に返すスプライト（星１）</summary>
    [SerializeField] private Sprite star11;

    /// <summary>最大レアリティIDが2かつレアリティIDが1の場合に返すスプライト（レア星１）</summary>
    [SerializeField] private Sprite star21;

    /// <summary>最大レアリティIDが2かつレアリティIDが2の場合に返すスプライト（レア星２）</summary>
    [SerializeField] private Sprite star22;

    /// <summary>最大レアリティIDが3かつレアリティIDが1の場合に返すスプライト（スーパーレア星１）</summary>
    [SerializeField] private Sprite star31;

    /// <summary>最大レアリティIDが3かつレアリティIDが2の場合に返すスプライト（スーパーレア星２）</summary>
    [SerializeField] private Sprite star32;

    /// <summary>最大レアリティIDが3かつレアリティIDが3の場合に返すスプライト（スーパーレア星３）</summary>
    [SerializeField] private Sprite star33;

    /// <summary>最大レアリティIDが4かつレアリティIDが1の場合に返すスプライト（エピック星１）</summary>
    [SerializeField] private Sprite star41;

    /// <summary>最大レアリティIDが4かつレアリティIDが2の場合に返すスプライト（エピック星２）</summary>
    [SerializeField] private Sprite star42;

    /// <summary>最大レアリティIDが4かつレアリティIDが3の場合に返すスプライト（エピック星３）</summary>
    [SerializeField] private Sprite star43;

    /// <summary>最大レアリティIDが4かつレアリティIDが4の場合に返すスプライト（エピック星４）</summary>
    [SerializeField] private Sprite star44;

    /// <summary>最大レアリティIDが5かつレアリティIDが1の場合に返すスプライト（レジェンド星１）</summary>
    [SerializeField] private Sprite star51;

    /// <summary>最大レアリティIDが5かつレアリティIDが2の場合に返すスプライト（レジェンド星２）</summary>
    [SerializeField] private Sprite star52;

    /// <summary>最大レアリティIDが5かつレアリティIDが3の場合に返すスプライト（レジェンド星３）</summary>
    [SerializeField] private Sprite star53;

    /// <summary>最大レアリティIDが5かつレアリティIDが4の場合に返すスプライト（レジェンド星４）</summary>
    [SerializeField] private Sprite star54;

    /// <summary>最大レアリティIDが5かつレアリティIDが5の場合に返すスプライト（レジェンド星５）</summary>
    [SerializeField] private Sprite star55;

    /// <summary>上および下の帯状クラスのスプライト（上下両方が対象）</summary>
    [SerializeField] private Sprite topAndBottomBand;

    /// <summary>上の帯状クラスのスプライト（上のみが対象）</summary>
    [SerializeField] private Sprite topBand;

    /// <summary>下の帯状クラスのスプライト（下のみが対象）</summary>
    [SerializeField] private Sprite bottomBand;

    /// <summary>選択中のカーソルのスプライト</summary>
    [SerializeField] private Sprite selectingCover;

    /// <summary>選択中のカーソルのスプライト（もっと大きいやつ）</summary>
    [SerializeField] private Sprite selectingCircle;

    /// <summary>ロック状態のスプライト</summary>
    [SerializeField] private Sprite lockStatus;

    /// <summary>灰色表示用ダミースプライト</summary>
    [SerializeField] private Sprite grayCardCover;

    /// <summary>ロック状態および灰色表示用ダミースプライト</summary>
    [SerializeField] private Sprite grayCardCoverWithLockStatus;

    /// <summary>デッキ色と左上に表示するリボン画像を取得する DeckRibbon() 用辞書</summary>
    private Dictionary<Enum.UnitColor, Sprite> deckRibbons;

    /// <summary>デッキ色が青の場合に返すスプライト（青リボン）</summary>
    [SerializeField] private Sprite deckRibbonBlue;

    /// <summary>デッキ色がシアンの場合に返すスプライト（シアンリボン）</summary>
    [SerializeField] private Sprite deckRibbonCyan;

    /// <summary>デッキ色が緑の場合に返すスプライト（緑リボン）</summary>
    [SerializeField] private Sprite deckRibbonGreen;

    /// <summary>デッキ色が赤の場合に返すスプライト（赤リボン）</summary>
    [SerializeField] private Sprite deckRibbonRed;

    /// <summary>デッキ色が黄色の場合に返すスプライト（黄リボン）</summary>
    [SerializeField] private Sprite deckRibbonYellow;

    /// <summary>ブレンドシェーダーで渡すテクスチャのフィールド名</summary>
    private string[] textureFieldNames = { "_Tex1", "_Tex2", "_Tex3", "_Tex4", "_Tex5", "_Tex6", "_Tex7", "_Tex8" };

    /// <summary>
    /// Path to prefab when calling Resource's Load method and passing path as an argument
    /// </summary>
    private static string Path = "Prefabs/Card/UIParts/ThumbnailCardAssets";

    /// <summary>singleton</summary>
    public static ThumbnailCardAssets Instance {
      // Resolves the shared instance in three steps: the cached field, then an instance already
      // present in a loaded scene, then a copy of the Resources prefab. The first hit is cached,
      // so later reads skip the search.
      get {
        if (instance != null)
          return instance;

        // FindObjectOfType only finds active objects in loaded scenes, so an instance placed in a
        // scene is used in preference to the prefab.
        instance = FindObjectOfType<ThumbnailCardAssets>();
        if (instance != null)
          return instance;

        // Reaching this line is not an error in itself; the log only notes that the prefab
        // fallback is about to be used.
        Debug.Log("cannot find " + typeof(ThumbnailCardAssets).Name + " from hierarchy");
        // Path is relative to a Resources folder. If nothing loads from it, instance stays null
        // and callers receive null.
        var prefab = Resources.Load<ThumbnailCardAssets>(Path);
        if (prefab != null) {
          // For an active prefab, Instantiate runs Awake on the copy before returning, so the
          // lookup tables are filled by the time the instance is handed out.
          instance = Instantiate(prefab);
          // Instantiate places the copy in the active scene; moving it into the scene given by
          // ScenePath detaches it from whichever scene happened to be active when the load ran.
          SceneManager.MoveGameObjectToScene(instance.gameObject, ScenePath.IndependentSingletonMonoBehaviours.GetScene());
        }
        // Null here only when both the scene search and the Resources load found nothing.
        return instance;
      }
    }

    /// <summary>準備</summary>
    public void Prepare() {
    }

    /// <summary>
    /// メンバへの値の設定（テーブルを作ったり）
    /// </summary>
    private void Awake() {
      // Until Awake runs, these dictionaries are null and every lookup fails through TryGet's null
      // check with a logged error. Rarity IDs 1 to 5 map to frames; any other ID, including the
      // builder's initial -1, yields null.
      this.rarityFrames = new Dictionary<long, Sprite>{
            {1, heroFrame},
            {2, rareFrame},
            {3, superRareFrame},
            {4, epicFrame},
            {5, legendFrame}
          };
      // Only weapon IDs 1 to 3 have icons. For example, WeaponIcon(4) logs "cannot find weapon
      // icon: 4" and returns null.
      this.weaponIcons = new Dictionary<long, Sprite>{
          {1, swordIcon},
          {2, spearIcon},
          {3, bowIcon}
        };
      // The outer key is the rarity ID and the inner key is the limit-break step. The number of
      // steps shrinks as rarity rises, from five at rarity 1 to one at rarity 5.
      // RarityLimitBreak(3, 4) finds the rarity-3 table but not step 4, so it logs an error and
      // returns null.
      this.rarityLimitBreaks = new Dictionary<long, Dictionary<long, Sprite>> {
        { 1, new Dictionary<long, Sprite> { // 通常
            { 1, limitBreak11 },
            { 2, limitBreak12 },
            { 3, limitBreak13 },
            { 4, limitBreak14 },
            { 5, limitBreak15 }
          } },
        { 2, new Dictionary<long, Sprite> { // スパレア
            { 1, limitBreak21 },
            { 2, limitBreak22 },
            { 3, limitBreak23 },
            { 4, limitBreak24 }
          } },
        { 3, new Dictionary<long, Sprite> { // エピック
            { 1, limitBreak31 },
            { 2, limitBreak32 },
            { 3, limitBreak33 }
          } },
        { 4, new Dictionary<long, Sprite> { // レジェンド
            { 1, limitBreak41 },
            { 2, limitBreak42 },
          } },
        { 5, new Dictionary<long, Sprite> { // オルタナ
            { 1, limitBreak51 },
          } }
      };
      // The outer key is the maximum rarity and the inner key is the current rarity, which matches
      // the lookup order inside RarityStar. Each inner table covers current rarities 1 to 5, and
      // entries above the maximum reuse the full-star sprites. For example, maxRarityId 4 with
      // rarityId 2 gives star42, while maxRarityId 2 with rarityId 3 gives star33.
      this.rarityStars = new Dictionary<long, Dictionary<long, Sprite>> {
        { 1, new Dictionary<long, Sprite> { // 通常
            { 1, star11 },
            { 2, star22 },
            { 3, star33 },
            { 4, star44 },
            { 5, star55 }
          } },
        { 2, new Dictionary<long, Sprite> { // スパレア
            { 1, star21 },
            { 2, star22 },
            { 3, star33 },
            { 4, star44 },
            { 5, star55 }
          } },
        { 3, new Dictionary<long, Sprite> { // エピック
            { 1, star31 },
            { 2, star32 },
            { 3, star33 },
            { 4, star44 },
            { 5, star55 }
          } },
        { 4, new Dictionary<long, Sprite> { // レジェンド
            { 1, star41 },
            { 2, star42 },
            { 3, star43 },
            { 4, star44 },
            { 5, star55 }
          } },
        { 5, new Dictionary<long, Sprite> { // オルタナ
            { 1, star51 },
            { 2, star52 },
            { 3, star53 },
            { 4, star54 },
            { 5, star55 }
          } }
      };
      // UnitColor.None has no entry, so calling DeckRibbon(None) directly would log an error. The
      // builder avoids that call by skipping the lookup when the colour is None.
      this.deckRibbons = new Dictionary<Enum.UnitColor, Sprite> {
          { Enum.UnitColor.Blue,   deckRibbonBlue },
          { Enum.UnitColor.Cyan,   deckRibbonCyan },
          { Enum.UnitColor.Green,  deckRibbonGreen },
          { Enum.UnitColor.Red,    deckRibbonRed },
          { Enum.UnitColor.Yellow, deckRibbonYellow }
        };

      // Array position equals layer count. blending0BaseMaterial fills index 0 so that indices 1
      // to 8 line up with counts 1 to 8. BlendingMaterial never reads index 0, because it rejects
      // a count of zero.
      this.blendingBaseMaterials = new Material[] {
        blending0BaseMaterial,
        blending1BaseMaterial,
        blending2BaseMaterial,
        blending3BaseMaterial,
        blending4BaseMaterial,
        blending5BaseMaterial,
        blending6BaseMaterial,
        blending7BaseMaterial,
        blending8BaseMaterial,
      };

    }

    /// <summary>
    /// サムネイルをインスタンス化
    /// </summary>
    public ThumbnailCardBuilder InstantiateThumbnailCard(Transform parent) {
      // Each call creates a new builder from the serialized prefab, and the caller owns the
      // returned object.
      ThumbnailCardBuilder instance = Instantiate(thumbnailCardPrefab);
      // Passing false for worldPositionStays keeps the prefab's local layout, so the card's size
      // and position are taken relative to the parent instead of preserving world coordinates.
      instance.transform.SetParent(parent, false);
      return instance;
    }


    /// <summary>
    /// カードの画像のマテリアルを取得する
    /// </summary>
    public Material BlendingMaterial(Sprite[] sprites) {
      // The number of sprites picks the base material, and a fresh material is instantiated on
      // every call so cards with different layers never share texture bindings. The returned
      // Material belongs to the caller.
      int count = sprites.Length;
      // Only 1 to 8 layers are accepted, matching the eight texture slots and the base materials
      // for counts 1 to 8. An empty or oversized array logs an error and returns null; the builder
      // avoids the empty case by checking its list first.
      if (count <= 0 || count > 8) {
        Debug.LogError($"request {count} sprites material (valid sprite count: 1-8)");
        return null;
      }
      // Example: three sprites select blendingBaseMaterials[3], which is blending3BaseMaterial.
      Material baseMaterial = blendingBaseMaterials[count];
      // Copying the base means SetTexture below changes only this card's material, not the shared
      // asset.
      Material material = Instantiate(baseMaterial);
      // Sprite i is bound to textureFieldNames[i], so three sprites fill _Tex1, _Tex2 and _Tex3 in
      // list order. That makes the caller's list order the layer order.
      for (int i = 0; i < count; ++i) {
        material.SetTexture(textureFieldNames[i], sprites[i].texture);
      }
      return material;
    }

    /// <summary>ダミーのカードサムネイル</summary>
    public Sprite DummyThumbnail {
      // The builder shows this sprite in the card image when CardYard returns no sprite.
      get { return dummyThumbnail; }
    }

    /// <summary>
    /// 入力された dictionary からキー値に対応する値を取得する
    ///
    /// 値が無い場合はエラー表示とnull返却
    /// </summary>
    /// <param name="dictionary">検索する dictionary</param>
    /// <param name="key">検索するキー値</param>
    /// <param name="valueName">取得する値の名前（無い場合のメッセージでのみ使われる</param>
    /// <typeparam name="TKey">dictionary のキー型</typeparam>
    /// <typeparam name="TValue">dictionary の値型</typeparam>
    private TValue TryGet<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key, string valueName)
    where TValue : class {
      // This is the shared lookup behind every keyed getter. The class constraint lets null stand
      // for "not found".
      TValue value;
      // A null dictionary counts as a miss. That covers lookups made before Awake, and the second
      // step of a two-level lookup whose first step failed.
      if (dictionary != null && dictionary.TryGetValue(key, out value))
        return value;

      // Each miss is logged with the value name and key. A two-level miss such as
      // RarityLimitBreak(9, 1) therefore logs twice: "max limit break: 9", then "limit break: 1"
      // against the null inner table.
      Debug.LogError("cannot find " + valueName + ": " + key);
      return null;
    }

    /// <summary>
    /// レアリティ枠スプライトを取得する
    /// </summary>
    /// <param name="rarityId">レアリティID</param>
    public Sprite RarityFrame(long rarityId) {
      // Rarity IDs 1 to 5 resolve; any other ID logs and returns null.
      return TryGet(rarityFrames, rarityId, "rarity frame");
    }

    /// <summary>
    /// 武器アイコンスプライトを取得する
    /// </summary>
    /// <param name="weaponId">武器ID</param>
    public Sprite WeaponIcon(long weaponId) {
      return TryGet(weaponIcons, weaponId, "weapon icon");
    }

    /// <summary>ロック状態のスプライトを取得する</summary>
    public Sprite LockIcon {
      // The builder uses this for a card that is locked but not gray-covered. It is a separate
      // field from the lockStatus sprite returned by LockStatus.
      get { return lockIcon; }
    }

    /// <summary>
    /// レアリティ上限突破スプライトを取得する
    /// </summary>
    /// <param name="rarityId">レアリティID</param>
    /// <param name="limitBreak">レアリティ上限突破ID</param>
    public Sprite RarityLimitBreak(long rarityId, long limitBreak) {
      // Looks up by rarity first, then by limit-break step. If the first step fails, null is
      // passed into the second TryGet, which logs again and returns null.
      var dictionary = TryGet(rarityLimitBreaks, rarityId, "max limit break");
      return TryGet(dictionary, limitBreak, "limit break");
    }

    /// <summary>
    /// レアリティ星スプライトを取得する
    /// </summary>
    /// <param name="rarityId">レアリティID</param>
    /// <param name="maxRarityId">最大レアリティID</param>
    public Sprite RarityStar(long rarityId, long maxRarityId) {
      // The argument order is the reverse of the table layout: maxRarityId selects the outer table
      // and rarityId the inner entry.
      var dictionary = TryGet(rarityStars, maxRarityId, "max rarity star");
      return TryGet(dictionary, rarityId, "rarity star");
    }

    /// <summary>
    /// デッキリボンスプライトを取得する
    /// </summary>
    /// <param name="color">色</param>
    public Sprite DeckRibbon(Enum.UnitColor color) {
      // Covers the five non-None colours; any colour missing from the table logs and returns null.
      return TryGet(deckRibbons, color, "deck ribbon");
    }

    /// <summary>上および下の帯状クラスのスプライト（上下両方が対象）を取得する</summary>
    public Sprite TopAndBottomBand {
      // The builder uses this single sprite when both bands are requested, instead of adding the
      // top and bottom sprites as two layers.
      get { return topAndBottomBand; }
    }

    /// <summary>上の帯状クラスのスプライト（上のみが対象）を取得する</summary>
    public Sprite TopBand {
      get { return topBand; }
    }

    /// <summary>下の帯状クラスのスプライト（下のみが対象）を取得する</summary>
    public Sprite BottomBand {
      get { return bottomBand; }
    }

    /// <summary>選択中のカーソルのスプライトを取得する</summary>
    public Sprite SelectingCover {
      // The builder maps this to CoverState.Selecting and draws it in the separate cover image
      // rather than blending it into the decoration.
      get { return selectingCover; }
    }

    /// <summary>選択中のカーソルのスプライト（もっと大きいやつ）を取得する</summary>
    public Sprite SelectingCircle {
      // The builder maps this to CoverState.SelectingWithCircle, also in the cover image.
      get { return selectingCircle; }
    }

    /// <summary>ロック状態スプライトを取得する</summary>
    public Sprite LockStatus {
      get { return lockStatus; }
    }

    /// <summary>灰色表示用ダミースプライトを取得する</summary>
    public Sprite GrayCardCover {
      // Used by the builder when a card is gray-covered but not locked.
      get { return grayCardCover; }
    }

    /// <summary>ロック状態および灰色表示用ダミースプライトを取得する</summary>
    public Sprite GrayCardCoverWithLockStatus {
      // Used when a card is both locked and gray-covered, as one layer that replaces the separate
      // gray cover and lock icon.
      get { return grayCardCoverWithLockStatus; }
    }
  }
}
