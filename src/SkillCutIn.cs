/*
 * Plays a captain's skill cut-in: the card picture, the captain name, the skill name object and
 * the explanation text. It uses the player or enemy animation variant depending on whether the
 * captain belongs to the local player, and InitCutInCamera must run first so the screen shows the
 * cut-in camera's render texture. ShowSkillCardCutIn chains text setup with the asynchronous
 * sprite load, the trigger, a wait for the show state to exit, and hiding the skill name.
 * ShowSkillModelCutIn only fires the model trigger and waits for an animation event.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;
using System;
using Belretec.Common.Storage;
using Elrezo;

public class SkillCutIn : MonoBehaviour
{
  [SerializeField] private Belretec.Battle.CutinCamera cutInCamera;
  [SerializeField] private RawImage cutInScreen;
  [SerializeField] private Image cardImage;
  [SerializeField] private AnimatorHelper animator;
  [SerializeField] private Text captainName;
  [SerializeField] private RectTransform skillNamePoint;
  [SerializeField] private Text skillExplanationText;

  private GameObject currentSkillName;
  private Belretec.Battle.Singletons singletons;

  [SerializeField] private bool isPlayer = true;

  public void InitCutInCamera(Belretec.Battle.Singletons singletons)
  {
    this.singletons = singletons;
    cutInCamera = singletons.cutInCamera;
    cutInScreen.texture = cutInCamera.TargetRenderer;
  }

  public AnimationBlockLibrary.AnimationBlock ShowSkillCardCutIn(Belretec.Battle.Captain captain) {
    // isPlayer is a field that the later steps read when they run, not when this method is called.
    isPlayer = captain.Owner == captain.Singletons.players.SelfPlayer;

    var allAnimsSeq = new AnimationBlockLibrary.SequentialAnimationCollection();

    allAnimsSeq.Add(new AnimationBlockLibrary.SingleAnimation((callback) => {
      BuildTextByCaptain(captain);
      // The callback is passed on so the sequence waits until the card sprite load has finished.
      LoadSprite(captain, callback);
    }));

    allAnimsSeq.Add(new AnimationBlockLibrary.SingleAnimation(() => {
      var trigger = (isPlayer == false ? "EnemySkill" : "PlayerSkill");
      animator.animator.SetTrigger(trigger);
    }));
    // The sequence waits until the chosen show state exits before it moves on.
    allAnimsSeq.Add(new AnimationBlockLibrary.SingleAnimation((callback) => {
      var state = (isPlayer == false ? "EnemySkillShow" : "PlayerSkillShow");
      animator.AddStateExitOneTimeListener(state, ()=>{
        callback();
      });
    }));

    allAnimsSeq.Add(new AnimationBlockLibrary.SingleAnimation(() => {
      // animation 完了時にスキル名を非表示化
      if (currentSkillName != null) {
        currentSkillName.gameObject.SetActive(false);
      }
    }));

    return allAnimsSeq;
  }

  public AnimationBlockLibrary.AnimationBlock ShowSkillModelCutIn(Belretec.Battle.Captain captain) {
    isPlayer = captain.Owner == captain.Singletons.players.SelfPlayer;

    var allAnimsSeq = new AnimationBlockLibrary.SequentialAnimationCollection();

    allAnimsSeq.Add(new AnimationBlockLibrary.SingleAnimation((callback) => {
      var trigger = (isPlayer == false ? "EnemyCutIn" : "PlayerCutIn");
      animator.animator.SetTrigger(trigger);
      // The block completes on the next animation event the animator raises.
      animator.AddAnimationEventOneTimeListener(callback);
    }));

    return allAnimsSeq;
  }

  private void LoadSprite(Belretec.Battle.Captain captain, Action action) {
    // When the asset is not available the sprite is cleared, but the image is still activated and
    // the callback still runs, so the cut-in goes on without a picture.
    Belretec.Common.AssetBundleYard.CardYard.Instance.Use(captain.CardData.CardDetailImagePath, objOption => {
      if (objOption.IsDefined) {
        cardImage.sprite = objOption.Get();
      } else {
        cardImage.sprite = null;
      }
      cardImage.gameObject.SetActive(true);

      action.SafeCall();
    });
  }

  private void BuildTextByCaptain(Belretec.Battle.Captain captain) {
    if (captain.CardData.HeroData.IsDefined) {
      // The name is overwritten only when hero data exists; otherwise the previous captain's name
      // stays.
      captainName.text = captain.CardData.HeroData.Value.mainName;
    }

    // The captain's own skill name object is moved under skillNamePoint. It is hidden at the end
    // of the sequence but stays parented there.
    currentSkillName = captain.skillNameObject;

    if (currentSkillName != null && skillNamePoint != null) {
      currentSkillName.SetActive(true);
      currentSkillName.transform.SetParentOrigin(skillNamePoint.transform); // 原点に初期化
      currentSkillName.transform.localScale = Vector3.one; // スケールを元に戻す
    }

    // Line breaks are stripped so the explanation is a single line, and then every stored color
    // substitution is applied in the order the storage returns them.
    var ExplanationText = captain.SkillExplanation.Replace("\n", string.Empty).Replace("\r", string.Empty);
    foreach (CutinExplanationColorData colorData in CutinExplanationColorStorage.Instance.GetAll()) {
      ExplanationText = ExplanationText.Replace(colorData.originalColor, colorData.cutinColor);
    }
    skillExplanationText.text = ExplanationText;
  }
}
