/*
 * Abstract base that describes how a plane screen is loaded and presented. A subclass must supply
 * the resource path and whether the user status bar shows. It can also override any of the virtual
 * defaults: background colours and image, which cloths, pillars and modal panel show, the titles,
 * button greying, system-back handling, closing the loading screen and stopping voice. DoRequest
 * starts an asynchronous Resources load of the path. An optional callback for the loaded
 * GameObject can be attached through a chainable setter.
 */
using System;
using Belretec.Common.UI.UserStatus;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Home
{
    public abstract class PlaneUIParameter
    {
        protected abstract string UIPath { get; }

        public abstract bool ShowsUserStatusUI { get; }

        protected PlaneUIParameter()
        {
        }

        /// <summary>
        /// 遷移先のシーンのロードのリクエストを行う。
        /// </summary>
        /// <returns>遷移先のシーンのロードリクエスト。</returns>
        public ResourceRequest DoRequest()
        {
            // Starts an asynchronous load; the caller waits on the returned request and reads its
            // asset, which is null if nothing at UIPath is a GameObject.
            return Resources.LoadAsync<GameObject>(UIPath);
        }

        public virtual Color32 BrightBackgroundColor
        {
            get { return new Color32(175, 123, 80, 255); }
        }

        public virtual Color32 DarkBackgroundColor
        {
            get { return new Color32(91, 58, 38, 255); }
        }

        protected virtual string BackgroundFileName { get { return string.Empty; } }

        public string BackgroundFilePath
        {
            get
            {
                // A file name fills both placeholders, so "Sea" gives "Home/Background/Sea/Sea". A
                // null or empty name gives an empty path, which means no background image.
                return !BackgroundFileName.IsNullOrEmpty() ? "Home/Background/{0}/{0}".Fmt(BackgroundFileName) : string.Empty;
            }
        }

        public virtual bool CanBackWhenTapBlockCover { get { return false; } }

        public virtual bool IsBlockCoverEnabled { get { return true; } }

        public virtual bool ShowsModalPanel { get { return false; } }

        public virtual bool ShowsCenterCloth { get { return true; } }

        public virtual bool ShowsTopCloth { get { return true; } }

        public virtual bool ShowsBottomCloth { get { return true; } }

        public virtual bool ShowsLeftPillar { get { return true; } }

        public virtual bool ShowsRightPillar { get { return true; } }

        public virtual string TitleImagePath { get { return string.Empty; } }

        public virtual string TitleString { get { return string.Empty; } }

        public virtual string SubTitleString { get { return string.Empty; } }

        public virtual bool IsGrayScaleBackButton { get { return false; } }
        public virtual bool IsGrayScaleHomeButton { get { return false; } }

        /// <summary>
        /// Null by default, meaning the system back action is not overridden.
        /// </summary>
        public virtual Action<Scene> OnSystemBackToOverwrite { get { return null; } }

        public virtual bool ShouldCloseLoadingScreen { get { return true; } }

        public virtual bool ShouldStopVoice { get { return false; } } //ホーム画面に遷移するときのみ激愛ボイスを停止しないため、デフォルトはfalse

        /// <summary>
        /// Null until SetDoAfterLoadingAction is called.
        /// </summary>
        public Action<GameObject> DoAfterLoading { get; private set; }

        /// <summary>
        /// Returns this so it can be chained after constructing a parameter; a second call replaces
        /// the first callback.
        /// </summary>
        public PlaneUIParameter SetDoAfterLoadingAction(Action<GameObject> doAfterLoading)
        {
            DoAfterLoading = doAfterLoading;
            return this;
        }
    }
}
