/*
 * Tracks the current page and page count for a page builder and sends every page switch through
 * OpenPage, which tells the builder to close the old page and open the new one. The navigation
 * methods check the target with IsAvalable before calling OpenPage. Setting either property calls
 * OnPageStateChange so subclasses can refresh their controls.
 */
using UnityEngine;

namespace Belretec.Common.UI.Page
{
    public class PageManager<Builder> : MonoBehaviour where Builder : MonoBehaviour, IPageBuilder
    {
        [SerializeField]
        protected Builder pageBuilder;

        private int pageCount;
        private int currentPage;

        public int PageCount
        {
            get
            {
                return pageCount;
            }
            protected set
            {
                pageCount = value;

                OnPageStateChange();
            }
        }
        public int CurrentPage
        {
            get
            {
                return currentPage;
            }
            protected set
            {
                currentPage = value;

                OnPageStateChange();
            }
        }

        /// <summary>
        /// A builder assigned in the inspector is used as is. Otherwise one on the same object is
        /// taken, and failing that, one is added.
        /// </summary>
        protected virtual void Awake()
        {
            if(pageBuilder != null)
            {
                return;
            }

            pageBuilder = gameObject.GetComponent<Builder>();
            if(pageBuilder != null)
            {
                Debug.LogWarning("missing " + typeof(Builder).Name);
                return;
            }

            pageBuilder = gameObject.AddComponent<Builder>();
            if(pageBuilder != null)
            {
                Debug.LogWarning("cannot found " + typeof(Builder).Name);
                return;
            }

            Debug.LogWarning("cannot create " + typeof(Builder).Name);
        }

        public bool HasNext()
        {
            return IsAvalable(CurrentPage + 1);
        }

        public bool HasPrev()
        {
            return IsAvalable(CurrentPage - 1);
        }

        public virtual bool IsAvalable(int pageNo)
        {
            // Valid pages are 0 to PageCount - 1. With PageCount 3 and CurrentPage 2, HasNext
            // checks page 3 and returns false.
            return pageNo >= 0 && pageNo < PageCount;
        }

        public virtual void CorrectPage()
        {
            // Pulls the page back after the count shrinks: with 5 pages, CurrentPage 4 and the
            // count set to 3, it jumps to page 2. With zero pages, CurrentPage becomes -1 and the
            // jump is refused.
            if (CurrentPage >= PageCount)
            {
                int lastPage = PageCount - 1;
                if (lastPage < 0)
                {
                    CurrentPage = lastPage;
                }
                Jump(lastPage);
            }
        }

        public void NextPage()
        {
            if (HasNext())
            {
                OpenPage(CurrentPage + 1);
            }
            else
            {
                Debug.Log("not avalable page");
            }
        }

        public void PrevPage()
        {
            if (HasPrev())
            {
                OpenPage(CurrentPage - 1);
            }
            else
            {
                Debug.Log("not avalable page");
            }
        }

        public void Jump(int pageId)
        {
            if (IsAvalable(pageId))
            {
                OpenPage(pageId);
            }
            else
            {
                Debug.Log("not avalable page");
            }
        }

        public void JumpFirst()
        {
            if(PageCount > 0)
            {
                OpenPage(0);
            }
            else
            {
                Debug.Log("not avalable page");
            }
        }

        public void JumpLast()
        {
            if(PageCount > 0)
            {
                OpenPage(PageCount - 1);
            }
            else
            {
                Debug.Log("not avalable page");
            }
        }

        public void ReopenPage()
        {
            // Passes the same page as both the previous and the new page, so the builder is told
            // to close and reopen the current page.
            OpenPage(CurrentPage);
        }

        /// <summary>
        /// OpenPage does not range-check pageId; only the navigation methods above do.
        /// </summary>
        public virtual void OpenPage(int pageId)
        {
            // Close current page

            int prevPage = CurrentPage;
            // The builder receives the old page on close and the new page on open. CurrentPage
            // changes in between, which fires OnPageStateChange before OnPageOpen runs.
            pageBuilder.OnPageClose(prevPage, pageId, PageCount);
            CurrentPage = pageId;

            // Geneate new page

            pageBuilder.OnPageOpen(prevPage, pageId, PageCount);

            OnPageChange();
        }

        protected virtual void OnPageChange()
        {
        }

        protected virtual void OnPageStateChange()
        {
        }
    }
}
