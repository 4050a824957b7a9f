namespace Belretec.PresentBox
{
	///<summary>プレゼントのページ送りボタン(次のページに進む)の実装担当クラス</summary>
	public class PresentBoxNextPageButton : PresentBoxPageButton
	{
		///<summary>進むページ数</summary>
		protected override int PageVariation { get { return 1; } }
	}
}
