namespace Belretec.Card.UI.Encyclopedia
{
    /// <summary>
    /// 図鑑の標準状態
    /// </summary>
    public class EncyclopediaNormalState : EncyclopediaChildRoot
    {
    }
}
