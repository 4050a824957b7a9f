using System.Collections.Generic;
using System.Linq;
using AssetFileLoaders;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI
{
    /// <summary>
    /// Shows the tips one page at a time: a title, a message and, for graphic tips, a picture.
    /// Pages wrap around in both directions.
    /// </summary>
    public class TipsView : MonoBehaviour
    {
        public class Page
        {
            public string title;
            public string message;
            public string imagePath;
        }

        public CanvasGroup canvasGroup;

        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text messageText;

        [SerializeField]
        private Image image;

        private List<Page> pages = new List<Page>();

        public int CurrentPage { get; private set; }

        public int PageCount
        {
            get { return pages.Count; }
        }

        public void SetPages(IEnumerable<Page> pages)
        {
            this.pages = pages.ToList();
            OnChangePage(0);
        }

        public void OnChangePage(int page)
        {
            if (pages.Count == 0)
            {
                return;
            }
            CurrentPage = ((page % pages.Count) + pages.Count) % pages.Count;
            var current = pages[CurrentPage];
            if (titleText != null)
            {
                titleText.text = current.title;
            }
            if (messageText != null)
            {
                messageText.text = current.message;
            }
            if (image != null && !string.IsNullOrEmpty(current.imagePath))
            {
                StartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(current.imagePath, spriteOpt =>
                {
                    if (spriteOpt.IsDefined && image != null)
                    {
                        image.sprite = spriteOpt.Get();
                    }
                }));
            }
        }
    }

    /// <summary>
    /// Puts a tips view under its parent and fills it with the text tips of the master data.
    /// </summary>
    public class TipsViewInstantiater : MonoBehaviour
    {
        [SerializeField]
        protected TipsView viewPrefab;

        [SerializeField]
        protected Transform viewParent;

        public TipsView View { get; protected set; }

        public void Load()
        {
            if (CreateView())
            {
                View.SetPages(TipsStorage.Instance.GetAll().Select(tips => new TipsView.Page { title = tips.title, message = tips.message }));
            }
        }

        /// <summary>
        /// Fills the view again, for when the master data has only now been downloaded.
        /// </summary>
        public void LazyLoad()
        {
            Load();
        }

        protected bool CreateView()
        {
            if (View == null && viewPrefab != null)
            {
                View = Instantiate(viewPrefab, viewParent != null ? viewParent : transform, false);
            }
            return View != null;
        }
    }

    /// <summary>
    /// Puts a tips view under its parent and fills it with the graphic tips of a type; All takes
    /// every graphic tip.
    /// </summary>
    public class GraphicTipsViewInstantiater : TipsViewInstantiater
    {
        public void Load(GraphicTipsType graphicTipsType = GraphicTipsType.All)
        {
            if (!CreateView())
            {
                return;
            }
            View.SetPages(GraphicTipsStorage.Instance.GetAll()
                .Where(tips => graphicTipsType == GraphicTipsType.All || tips.tipsType == (int)graphicTipsType)
                .Select(tips => new TipsView.Page { title = tips.title, message = tips.message, imagePath = tips.image }));
        }
    }
}
