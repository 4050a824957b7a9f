/*
 * Opens the status bar canvas through the scene's CanvasStack and starts its build coroutine. The
 * builder and updater come from serialized fields or, when unassigned, from the first matching
 * child. Each of the three plus buttons has one action object per canvas, and Start connects it to
 * its button trigger. Screens can replace a button's action through the exposed BasePlusButton
 * properties.
 */
using System;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Common.UI.UserStatus
{
    /// <summary>
    /// The status bar canvas with the player's ration, gold and gems. Opening it builds the
    /// figures from the caches; each plus button opens the shop of its treasure.
    /// </summary>
    public class UserStatusUI : UICanvasBehaviour
    {
        private const string PrefabPath = "Prefabs/Common/UI/UserStatusUI";

        [SerializeField]
        private UserStatusUIBuilder uiBuilder;

        [SerializeField]
        private UserStatusUIUpdater uiUpdater;

        [SerializeField]
        private ButtonEventTrigger goldPlusButtonTrigger;

        [SerializeField]
        private ButtonEventTrigger rationPlusButtonTrigger;

        [SerializeField]
        private ButtonEventTrigger gemPlusButtonTrigger;

        /// <summary>
        /// Created with the instance, so each starts with its default shop action until a screen
        /// overwrites it.
        /// </summary>
        private readonly GoldPlusButton goldPlusButton = new GoldPlusButton();
        private readonly RationPlusButton rationPlusButton = new RationPlusButton();
        /// <summary>
        /// The default price of 0 opens the gem shop without a shortfall amount.
        /// </summary>
        private readonly GemPlusButton gemPlusButton = new GemPlusButton();

        public UserStatusUIBuilder UIBuilder
        {
            get
            {
                // Falls back to a child search when the field is unassigned and keeps the result,
                // so the search runs only while it finds nothing.
                if (uiBuilder == null)
                {
                    uiBuilder = GetComponentInChildren<UserStatusUIBuilder>();
                }
                return uiBuilder;
            }
        }

        public UserStatusUIUpdater UIUpdater
        {
            get
            {
                if (uiUpdater == null)
                {
                    uiUpdater = GetComponentInChildren<UserStatusUIUpdater>();
                }
                return uiUpdater;
            }
        }

        /// <summary>
        /// Exposed as the base type so a caller can call OverwriteAction; the click listener holds
        /// this same instance, so the new action applies from the next click.
        /// </summary>
        public BasePlusButton GoldPlusButton
        {
            get { return goldPlusButton; }
        }

        public BasePlusButton RationPlusButton
        {
            get { return rationPlusButton; }
        }

        public BasePlusButton GemPlusButton
        {
            get { return gemPlusButton; }
        }

        public static UserStatusUI Open(bool? isShowing, Scene scene)
        {
            // The prefab is loaded by path onto the stack of the given scene, then built at once
            // with the requested visibility.
            var ui = CanvasStack.GetInstance(scene).OpenCanvasByFullPath<UserStatusUI>(PrefabPath);
            ui.Build(isShowing);
            return ui;
        }

        public static UserStatusUI OpenUsingPrefab(UserStatusUI prefab, bool? isShowing = true, Scene scene = default(Scene))
        {
            var ui = CanvasStack.GetInstance(scene).OpenCanvasPrefab<UserStatusUI>(prefab.gameObject);
            ui.Build(isShowing);
            return ui;
        }

        /// <summary>
        /// A null isShowing leaves the bar as its animator has it.
        /// </summary>
        public void Build(bool? isShowing)
        {
            // Runs as a coroutine of this behaviour, so the build proceeds over frames and stops
            // if the object is destroyed or deactivated.
            StartCoroutine(UIBuilder.Build(isShowing));
        }

        public void Show()
        {
            UIBuilder.Show();
        }

        public void Hide()
        {
            UIBuilder.Hide();
        }

        private void Start()
        {
            // Buttons whose trigger is unassigned get no listener.
            AddPlusButtonListener(goldPlusButtonTrigger, goldPlusButton);
            AddPlusButtonListener(rationPlusButtonTrigger, rationPlusButton);
            AddPlusButtonListener(gemPlusButtonTrigger, gemPlusButton);
        }

        private void AddPlusButtonListener(ButtonEventTrigger trigger, BasePlusButton plusButton)
        {
            if (trigger != null)
            {
                // The scene is read at click time from this canvas's object, and no close callback
                // is passed.
                trigger.onClick.AddListener(() => plusButton.Action(gameObject.scene, null));
            }
        }
    }
}
