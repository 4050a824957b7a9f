/*
 * Debug overlay for the island scene. Debug appends messages to an optional text field, one
 * message per line. Each Switch method flips its private flag and sets the matching object's
 * active state to the new value. All flags start true, so the first call to any switch hides its
 * object and the next call shows it again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island
{
    /// <summary>
    /// 島シーンのデバッグ用コンポーネント
    /// </summary>
    public class IslandDebugUI : IslandSingletonMonoBehaviour<IslandDebugUI>
    {
        [SerializeField]
        private Text text = null;
        [SerializeField]
        private GameObject cloudObject = null;
        [SerializeField]
        private GameObject marionetteObject = null;
        [SerializeField]
        private GameObject islandObject = null;
        [SerializeField]
        private GameObject backgroundObject = null;
        [SerializeField]
        private GameObject uiObject = null;
        
        private bool cloud       = true;
        private bool marionette  = true;
        private bool island      = true;
        private bool background  = true;
        private bool ui          = true;

        private void Start()
        {
            if (text != null){
                text.text = string.Empty;
            }
        }

        public void Debug(string msg)
        {
            if (text != null){
                // A newline is added only between messages, so the text never begins with a blank
                // line. Start clears the text so that this check sees an empty string before the
                // first message.
                if (text.text != string.Empty){
                    text.text += "\n";
                }
                text.text += msg;
            }
        }

        public void SwitchCloud()
        {
            cloud = !cloud;
            cloudObject.SetActive(cloud);
        }

        public void SwitchMarionette()
        {
            marionette = !marionette;
            marionetteObject.SetActive(marionette);
        }

        public void SwitchIsland()
        {
            island = !island;
            islandObject.SetActive(island);
        }

        public void SwitchBackground()
        {
            background = !background;
            backgroundObject.SetActive(background);
        }

        public void SwitchUI()
        {
            ui = !ui;
            uiObject.SetActive(ui);
        }
    }
}
