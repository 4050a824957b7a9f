namespace Belretec.PresentBox
{
	///<summary>プレゼントのページ送りボタン(先頭ページに戻る)の実装担当クラス</summary>
	public class PresentBoxHeadPageButton : PresentBoxPageButton
	{
		///<summary>戻るページ数</summary>
		protected override int PageVariation { get { return -10; } }
	}
}
