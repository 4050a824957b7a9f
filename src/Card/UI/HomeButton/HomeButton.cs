namespace Belretec.Card.UI.HomeButton
{
  using Belretec.Common.Sounds.CriWare;
  using Belretec.Constants;

  /// <summary>
  /// ホーム画面に戻るボタン
  /// </summary>
  public class HomeButton : global::Belretec.Common.UI.Input.ButtonEventTrigger
  {
    /// <summary>
    /// ボタンを所有するオブジェクト
    /// </summary>
    private IHomeButtonOwner owner;

    /// <summary>
    /// Initializes a new instance of the <see cref="HomeButton"/> class.
    /// </summary>
    public HomeButton()
    {
    }

    /// <summary>
    /// 初期化する
    /// </summary>
    /// <param name="owner">ボタンを所有するオブジェクト</param>
    public void Init(IHomeButtonOwner owner)
    {
      // Only the reference is stored; if Init is never called, clicks do nothing.
      this.owner = owner;
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    protected override void Start()
    {
      base.Start();

      // The listener is added once in Start, so a later Init changes the target without adding a
      // second listener.
      this.onClick.AddListener(() =>
      {
        if (this.owner != null)
        {
          this.owner.ClickHomeButton();
        }
      });
    }

    /// <summary>
    /// Gets the SE that play at clicking.
    /// </summary>
    /// <value>The sound paths.</value>
    protected override ISoundPlayable[] EnabledButtonSEPaths
    {
      get
      {
        // A new array is built on each read.
        return new ISoundPlayable[]
        {
          SoundConst.HomeButtonSEPath
        };
      }
    }
  }
}
