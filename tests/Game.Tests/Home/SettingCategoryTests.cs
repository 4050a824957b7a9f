using System.Collections.Generic;
using Belretec.Settings.UI.Parts;
using UnityEngine;
using Xunit;

namespace Game.Tests.Home
{
    public class SettingCategoryTests
    {
        private class Tab : ISettingCategoryButton
        {
            public readonly List<SettingCategory> seen = new List<SettingCategory>();
            public void OnCategoryChanged(SettingCategory selectedCategory) { seen.Add(selectedCategory); }
        }

        [Fact]
        public void EveryTabFollowsTheSelectedCategory()
        {
            var manager = new GameObject("settings").AddComponent<SettingCategoryManager>();
            var sound = new Tab();
            var notification = new Tab();

            // A tab learns the current category as soon as it registers.
            manager.RegisterCategoryButton(sound);
            Assert.Equal(new[] { SettingCategory.Sound }, sound.seen);

            manager.SelectCategory(SettingCategory.Notification);
            manager.RegisterCategoryButton(notification);

            Assert.Equal(new[] { SettingCategory.Sound, SettingCategory.Notification }, sound.seen);
            Assert.Equal(new[] { SettingCategory.Notification }, notification.seen);
        }
    }
}
