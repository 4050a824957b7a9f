/*
 * A scroll item that can glide to a target through an AutoMoverLocal component, plus builder and
 * responder bases limited to such items.
 */
using UnityEngine;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.UI.Input.Single;

namespace Belretec.Common.UI.SavingScroll {
	public class AutoMoveScrollItem : ScrollItem
	{
	    public AutoMoverLocal autoMoverLocal;

		/// <summary>
		/// If no mover is assigned in the Inspector, it falls back to one on the same GameObject.
		/// </summary>
		override protected void DoStart()
		{
			base.DoStart ();

			if(autoMoverLocal == null)
			{
				autoMoverLocal = gameObject.GetComponent<AutoMoverLocal>();
			}
		}

        /// <summary>
        /// Targets z = 0, and does nothing when no mover was found.
        /// </summary>
        public void SetDestination(float x, float y)
        {
            if (autoMoverLocal != null)
            {
                autoMoverLocal.SetDestination(new Vector3(x, y, 0));
            }
        }
    }

    public abstract class AutoMoveScrollItemBuilder<TItem> : ScrollItemBuilder<TItem> where TItem : AutoMoveScrollItem
    {
        protected AutoMoveScrollItemBuilder() { }
    }

    public class AutoMoveScrollItemResponder<TItem> : ScrollItemResponder<TItem> where TItem : AutoMoveScrollItem { }
}
