/*
 * Back button of the normal battle entrance screen: returns to the home UI, passing this object's
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Belretec.Home;

namespace Belretec.BattleEntrance
{
    /// <summary>
    /// 普通のEntrance。
    /// </summary>
    public class BattleEntranceNormal : BattleEntranceUIChildRoot
    {
        public override void ClickBackButton()
        {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
        }
    }
}
