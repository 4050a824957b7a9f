/*
 * Tracks the selected settings category and tells every registered tab about it.
 * RegisterCategoryButton creates the list on first use and paints the new tab with the current
 * category at once, so tabs match the selection whenever they register.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Home;
using UnityEngine;

namespace Belretec.Settings.UI.Parts
{ 
    public class SettingCategoryManager : HomeSingletonMonoBehaviour<SettingCategoryManager>, IAutoCreate
    {
        private SettingCategory currentCategory;
        private List<ISettingCategoryButton> buttons;

            
        public void SelectCategory(SettingCategory category)
        {
            Debug.Log("SelectCategory"); 
            currentCategory = category;
            
            buttons.ForEach(btn =>
            {
                btn.OnCategoryChanged(category);
            });
        }

        public void RegisterCategoryButton(ISettingCategoryButton button)
        {
            if(buttons is null) buttons = new List<ISettingCategoryButton>();
            buttons.Add(button);
            // Before any SelectCategory call, currentCategory holds the enum's default value, so
            // the tab for that category is shown as selected first.
            button.OnCategoryChanged(currentCategory);
        }
    }
}
