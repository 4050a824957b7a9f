/*
 * Configures the home entrance as a plane UI: its prefab path, background colours and file, title
 * image, back and home button styles, and voice handling. HomeEntranceUIArgument carries the
 * showNews flag that HomeEntranceRoot reads to decide whether to open the news popup.
 */
using System;
using Belretec.Common;
using Belretec.Common.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Home.UI.HomeEntrance
{
  public class HomeEntranceUIArgument
  {
    public bool showNews = false;
    
    public HomeEntranceUIArgument(bool showNews = false)
    {
      this.showNews = showNews;
    }
  }
  
  public class HomeEntranceUIParameter : PlaneUIParameter
  {
    public override bool ShowsUserStatusUI => true;
    protected override string UIPath => "Prefabs/Home/HomeEntranceUI";
    public override Color32 BrightBackgroundColor => new Color32(0xAF, 0x7B, 0x50, 0xFF);
    public override Color32 DarkBackgroundColor => new Color32(0x5B, 0x3A, 0x26, 0xFF);
    protected override string BackgroundFileName => "HomeBackground";
    public override bool ShowsCenterCloth => false;
    public override string TitleImagePath => "Common/TitleBar/HomeEntrance";
    public override bool IsGrayScaleBackButton => true;
    public override bool IsGrayScaleHomeButton => true;
    public override bool ShouldStopVoice => true;
    /// <summary>
    /// On this screen the system back action opens a confirmation popup and quits the application
    /// only when the player confirms.
    /// </summary>
    public override Action<Scene> OnSystemBackToOverwrite => (scene) =>
    {
      OkCancelPopup.OpenDialog("ゲームを終了しますか？", scene, () => { Application.Quit(); });
    };
  }
}
