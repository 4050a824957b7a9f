/*
 * Checks the tabs of the settings popup in the home scene: only the selected tab shows its panel,
 * and the state shows in the panel's canvas group, the tab's sprite and whether its button can be
 * pressed. Each tab is built by hand with the parts a prefab would give it. After one frame the
 * sound tab is the selected one, and selecting another tab moves the selection.
 */
using System.Reflection;
using Belretec.Common;
using Belretec.Common.UI.Input;
using Belretec.Settings.UI.Parts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Home
{
    [Collection("Engine")]
    public class SettingCategoryTests
    {
        /// <summary>
        /// Two separate sprites, so comparing the image's sprite tells on from off; their texture
        /// is null because only their identity is compared.
        /// </summary>
        private static readonly Sprite On = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero, 1), Off = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero, 1);

        private static FieldInfo Field(string field)
        {
            // The same lookup serves both setting and reading the button's private fields.
            return typeof(SettingCategoryButton).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        private static void Set(SettingCategoryButton button, string field, object value)
        {
            Field(field).SetValue(button, value);
        }

        /// <summary>
        /// A tab of the settings popup with the parts its prefab gives it.
        /// </summary>
        private static SettingCategoryButton Tab(Scene scene, SettingCategory category)
        {
            var tab = new GameObject(category.ToString());
            SceneManager.MoveGameObjectToScene(tab, scene);
            var button = tab.AddComponent<SettingCategoryButton>();
            Set(button, "category", category);
            Set(button, "buttonEventTrigger", tab.AddComponent<ButtonEventTrigger>());
            Set(button, "targetImage", tab.AddComponent<Image>());
            Set(button, "targetCanvasGroup", new GameObject(category + " panel").AddComponent<CanvasGroup>());
            Set(button, "buttonOnSprite", On);
            Set(button, "buttonOffSprite", Off);
            return button;
        }

        private static bool Shows(SettingCategoryButton tab)
        {
            var panel = (CanvasGroup)Field("targetCanvasGroup").GetValue(tab);
            // A panel counts as shown only when all three canvas group values are on; the asserts
            // below then require the sprite and the trigger to agree with that.
            var shown = panel.alpha == 1f && panel.interactable && panel.blocksRaycasts;
            // The selected tab shows its "on" sprite and cannot be pressed again.
            Assert.Equal(shown ? On : Off, tab.GetComponent<Image>().sprite);
            Assert.Equal(!shown, tab.GetComponent<ButtonEventTrigger>().interactable);
            return shown;
        }

        [Fact]
        public void TheSelectedTabShowsItsPanelAndTheOthersHideTheirs()
        {
            // The tabs of the settings popup, told by SettingCategoryManager of the home scene.
            var scene = EngineScenes.Open(ScenePath.Home);
            try
            {
                var sound = Tab(scene, SettingCategory.Sound);
                var notification = Tab(scene, SettingCategory.Notification);
                // One frame lets the components start; after it the sound tab is the selected one.
                PlayerLoopRunner.RunFrame();

                Assert.True(Shows(sound));
                Assert.False(Shows(notification));

                // Selecting the other tab must also turn the sound tab off.
                notification.Select();

                Assert.False(Shows(sound));
                Assert.True(Shows(notification));
            }
            finally
            {
                SceneManager.UnloadScene(scene);
            }
        }
    }
}
