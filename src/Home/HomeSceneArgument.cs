/*
 * Holds the choice of which plane UI to open after moving to the home scene. The choice is either
 * given as a decider or built from a UI name and an optional argument. The protected constructor
 * leaves UIDecider unset for subclasses.
 */
namespace Belretec.Home
{
  public class HomeSceneArgument
  {
    /// <summary>
    /// ンタハ用。なんか色々したい時は適当に継承してください。
    /// </summary>
    protected HomeSceneArgument()
    {

    }

    /// <summary>
    /// 最低限【遷移先で開くUIの名前】を渡すと期動作するものを想定した潤たアーギュメント。
    /// </summary>
    /// <param name="uiName">遷移先で開くUIの名前</param>
    public HomeSceneArgument(PlaneUIName uiName, object uiArg = null)
    {
      // Both public constructors end with a decider. This one wraps the name and argument in a
      // simple decider.
      this.UIDecider = PlaneUIDecider.SimpleDecider(uiName, uiArg);
    }
    public HomeSceneArgument(PlaneUIDecider uiDecider)
    {
      this.UIDecider = uiDecider;
    }

    /// <summary>
    /// 開くUIプレハブを指定する。
    /// </summary>
    public PlaneUIDecider UIDecider { get; private set; }

  }
}
