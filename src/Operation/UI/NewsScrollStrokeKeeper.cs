using UnityEngine;

using Belretec.Common.UI.SavingScroll;

namespace Belretec.Operation.UI
{
    // ScrollViewにアタッチするやつ
    public class NewsScrollStrokeKeeper : AutoMoveScrollStorekeeper<NewsScrollView, NewsScrollItem>
    {
    }
}
