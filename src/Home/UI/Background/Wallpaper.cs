/*
 * Loads and crossfades the plane's wallpaper in two steps. Prepare records the requested path and
 * loads its sprite from the asset bundles. IsPrepared stays false until the load ends, whether it
 * succeeds or fails. Switch is called after that: it fades the new image in over the old one and
 * destroys the old one, or fades the current one out when the path is empty. Switch then records
 * the path as shown.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using AssetFileLoaders;
using Elrezo;
using UnityEngine;

namespace Belretec.Home.UI.Background
{
  public class Wallpaper : MonoBehaviour
  {
    /// <summary>
    /// Set by Prepare. Compared in Switch with the path already shown.
    /// </summary>
    private string requestedImagePath;
    public bool IsPrepared { get; protected set; }

    [SerializeField]
    private RectTransform wallpaperParent;

    /// <summary>
    /// The fader that shows the current image. Each Switch that shows an image replaces it with a
    /// new instance.
    /// </summary>
    private ImageFader currentImageFader;


    private string backgroundImagePath = string.Empty;
    private Sprite backgroundSprite;
    /// <summary>
    /// The first wallpaper appears at full alpha without a fade.
    /// </summary>
    private bool isFirst = true;
    private const float FadeDurationSeconds = 0.25f;

    public void Prepare(string path)
    {
      //  フラグ初期化
      this.IsPrepared = false;

      //  指定パスの記録
      this.requestedImagePath = path;

      //  既に読み込まれている場合は何もせずに終了する
      if (path == this.backgroundImagePath)
      {
        // When the requested path is already shown, nothing is loaded and Switch will return
        // early.
        this.IsPrepared = true;
        return;
      }

      //  パスがnullの場合は何もせずに終了する
      if (path.IsNullOrEmpty())
      {
        this.IsPrepared = true;
        return;
      }

      //  アセットバンドルから取得する
      StartCoroutine(
        AssetDownloadManager.Instance.LoadAsync<Sprite>(path
        , (Option<Sprite> option) =>
        {
          //  もし何かしらの理由で失敗したら？
          if (option.IsEmpty)
          {
            Debug.LogErrorFormat("{0} is missing in asset bundle", path);

            //  処理は中断するが読み込みが終わったと言うフラグを立てる
            this.IsPrepared = true;
            return;
          }

          //  画像を保持しておく
          this.backgroundSprite = option.Get();

          //  読み込み完了のフラグを立てる
          this.IsPrepared = true;
        }));
    }

    /// <summary>
    /// Prepare must run first, because Switch uses the path and sprite that Prepare stored.
    /// </summary>
    public void Switch()
    {
      //  前と背景画像が変わっていなかったら何もしない
      if (this.backgroundImagePath == this.requestedImagePath)
      {
        return;
      }

      //  まだ読み込みが終わっていないのに呼ばれた場合は意図しない結果になるため中断
      if (!this.IsPrepared)
      {
        Debug.LogError("has not loaded back ground image: " + this.requestedImagePath);
        return;
      }

      //  表示しない場合
      if (requestedImagePath.IsNullOrEmpty())
      {
        // With an empty path, any fader on screen fades from 1 to 0 and its GameObject is
        // destroyed when the fade ends.
        if (this.currentImageFader != null)
        {
          /*  現在表示済みの画像をフェードアウトする(フェードアウト終了時は破棄)  */
          this.currentImageFader.AddFadeTask(1f, 0f, FadeDurationSeconds, () =>
          {
            Destroy(this.currentImageFader.gameObject);
          });
        }
      }

      //  リクエストのあったパスの画像を表示していない場合
      else
      {
        /*  新しいイメージフェーダーを生成  */
        var imageFader = Instantiate(PlaneUIAssets.GetInstance(gameObject.scene).wallpaperPrefab);
        //  読み込んだ画像を割り当てる
        imageFader.Image.sprite = this.backgroundSprite;
        //  親を割り当てる
        imageFader.transform.SetParent(this.wallpaperParent, false);

        //  退避した古いイメージフェーダーを保持しておく
        var oldImageFader = this.currentImageFader;
        //  保持していたイメージフェーダーを新しいものに置換える
        this.currentImageFader = imageFader;

        //  １枚目だけ最初から表示する
        var startAlpha = this.isFirst ? 1 : 0;
        /*  現在表示済みの画像から新しい画像をフェードインする(フェードイン終了時は古い画像を破棄)  */
        imageFader.AddFadeTask(startAlpha, 1, FadeDurationSeconds, () =>
        {
          // The old fader is destroyed only after the new one is fully opaque, so the background
          // never shows a gap.
          if (oldImageFader != null)
          {
            Destroy(oldImageFader.gameObject);
          }
        });
      }

      //  処理したパスで上書きする
      this.backgroundImagePath = this.requestedImagePath;

      //  １回目フラグを初期化
      this.isFirst = false;
    }
  }
}
