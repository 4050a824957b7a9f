/*
 * Chooses which plane screen to open, and with what argument, through a coroutine-driven decision.
 * The caller runs Decide to completion and then reads UIName and UIArg. The static Decider factory
 * picks the subclass for a screen name. An optional replacement back-button action can be attached
 * to any decider.
 */
using System;
using System.Collections;
using Belretec.Network;

namespace Belretec.Home
{
    public abstract class PlaneUIDecider
    {
        protected PlaneUIDecider()
        {
        }

        public PlaneUIName UIName { get; protected set; }

        public Object UIArg { get; protected set; }

        /// <summary>
        /// The default does nothing except wait one frame; subclasses set or clear UIName and UIArg
        /// inside it.
        /// </summary>
        public virtual IEnumerator Decide()
        {
            yield return null;
        }

        public static PlaneUIDecider Decider(PlaneUIName uiName, Object uiArg = null)
        {
            switch (uiName)
            {
                // Composition and Evolution use a decider that delivers its argument on the first
                // Decide only.
                case PlaneUIName.Composition:
                case PlaneUIName.Evolution:
                    return OneTimeArgumentDecider(uiName, uiArg);

                // The home entrance may turn into the login bonus screen, depending on a server
                // check.
                case PlaneUIName.HomeEntrance:
                    return HomeDecider(uiArg);

                // All other names keep the given name and argument unchanged.
                default:
                    return SimpleDecider(uiName, uiArg);
            }
        }

        public static PlaneUIDecider SimpleDecider(PlaneUIName uiName, Object uiArg)
        {
            return new PlaneUISimpleDecider(uiName, uiArg);
        }

        /// <summary>
        /// A screen opened with no argument.
        /// </summary>
        public static PlaneUIDecider SimpleDecider(PlaneUIName uiName)
        {
            return SimpleDecider(uiName, null);
        }

        public static PlaneUIDecider OneTimeArgumentDecider(PlaneUIName uiName, Object uiArg)
        {
            return new PlaneUIOneTimeArgumentDecider(uiName, uiArg);
        }

        public static PlaneUIDecider HomeDecider(Object uiArg = null)
        {
            return new PlaneUIDeciderHomeEntranceOrLoginBonus(uiArg);
        }


        /// <summary>
        /// Left null unless SetOverwrittenBackButtonAction has been called.
        /// </summary>
        public System.Action OverwrittenBackButtonAction { get; protected set; }

        /// <summary>
        /// 前に押されたシーンを上描きする形で遷移するために、前の戻るボタンが押された時の動作を置き換える。
        /// </summary>
        /// <param name="backButtonAction">新しく設定する動作。</param>
        public void SetOverwrittenBackButtonAction(System.Action backButtonAction)
        {
            OverwrittenBackButtonAction = backButtonAction;
        }
    }
}
