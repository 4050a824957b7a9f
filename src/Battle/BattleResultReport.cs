/*
 * Plays the win, draw or lose presentation at the end of a battle. The public ResultAnimation runs
 * a main sequence alongside an external sync coroutine and queues OnGoingNext after them. The main
 * sequence loads a captain voice for a randomly chosen owned card, then starts a one-second wait,
 * a BGM change and the text-plus-trigger animation together, then waits for a screen tap. The
 * result type selects the explanation text and colour, the animator trigger, the BGM track and the
 * voice situation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using AnimationBlockLibrary;
using Belretec.Battle;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Constants;
using Belretec.Network.API.Models;

namespace Belretec.Battle
{
  public class BattleResultReport : SkippableReportBehaviour
  {
    static readonly string WinTriggerName       = "Win";
    static readonly string DrawTriggerName      = "Draw";
    static readonly string LoseTriggerName      = "Lose";

    static readonly string TextTriggerName = "ShowText";

    [SerializeField] AnimatorHelper animator;

    /// <summary>
    /// Assigned by the CaptainVoice.CreateCR callback; it stays null when there are no owned cards,
    /// and PlayVoice then does nothing.
    /// </summary>
    CaptainVoice captainVoice;
    [SerializeField] Text explanationText;

    /// <summary>
    /// Serializable, so each text and colour pair can be edited in the Inspector on the fields
    /// below.
    /// </summary>
    [System.Serializable]
    public class TextWithColor
    {
      public string text;
      public Color  color;
    }

    public TextWithColor winResignText;
    public TextWithColor loseResignText;
    public TextWithColor winTurnCountText;
    public TextWithColor loseTurnCountText;
    public TextWithColor drawTurnCountText;

    /// <summary>
    /// ResultReport はカメラの廻転角で廻転中心が決まっているため、親の情報を使って回転角の補正を行う。
    /// </summary>
    protected void Awake()
    {
      transform.localRotation = Camera.main.transform.localRotation;
    }

    /// <summary>
    /// waitSync runs in parallel with the main sequence, and OnGoingNext is queued after that
    /// parallel block rather than inside it.
    /// </summary>
    public AnimationBlock ResultAnimation(BattleResultType resultType, Dictionary<UnitColor, OwnedCardInfo> selfOwnedCards, System.Collections.IEnumerator waitSync)
    {
      var anim = new SequentialAnimationCollection();

      var main = new SequentialAnimationCollection();
      main.Add(PrepareVoice(selfOwnedCards));
      main.Add(ResultAnimationWithWait(resultType));
      main.Add(this.CoroutineAnimation(WaitForTapScreenPrecedable()));

      var parallel = new ParallelAnimationCollection();
      parallel.Add(main);
      parallel.Add(this.CoroutineAnimation(waitSync));

      anim.Add(parallel);
      anim.Add(new SingleAnimation(OnGoingNext));


      return anim;
    }

    AnimationBlock PrepareVoice(Dictionary<UnitColor, OwnedCardInfo> selfOwnedCards)
    {
      // With no owned cards the voice step becomes an empty animation, captainVoice stays null,
      // and no voice plays later.
      if (selfOwnedCards.IsNullOrEmpty())
      {
        return AnimationBlock.EmptyAnimation;
      }
      // 行動した味方のキャプテンのカードIDのリストからランダムで選ぶ
      var ids  = selfOwnedCards.Values.ToList();
      // Random.Range with int arguments excludes the maximum, so with three entries it returns 0,
      // 1 or 2 and any card can be picked.
      var selectedCaptainCardId = ids.ElementAt(Random.Range(0, ids.Count())).cardId;

      return this.CoroutineAnimation(CaptainVoice.CreateCR(selectedCaptainCardId, Singletons.controller.TalkSearchResult, captainVoice => this.captainVoice = captainVoice));
    }

    AnimationBlock ResultAnimationWithWait(BattleResultType resultType)
    {
      // The one-second wait, the BGM change and the result animation are started together, so the
      // music swap begins at the same time as the text animation.
      var anim = new ParallelAnimationCollection();
      anim.Add(this.WaitForSeconds(1));
      anim.Add(() => FadeToPlayBGM(resultType));
      anim.Add(ResultAnimation(resultType));

      return anim;
    }

    AnimationBlock ResultAnimation(BattleResultType resultType)
    {
      var result = new SequentialAnimationCollection();
      // The text block completes only when the animator raises an animation event, so the win,
      // draw or lose trigger is set after the text animation reaches that event.
      result.Add(ResultAnimationText(resultType));

      // BattleResult.Win and Draw take the enum's int value; any result that is neither falls
      // through to the Lose trigger.
      if (BattleResult.Win((int)resultType))
      {
        result.Add(() => animator.animator.SetTrigger(WinTriggerName));
      }
      else if (BattleResult.Draw((int)resultType))
      {
        result.Add(() => animator.animator.SetTrigger(DrawTriggerName));
      }
      else
      {
        result.Add(() => animator.animator.SetTrigger(LoseTriggerName));
      }

      return result;
    }

    AnimationBlock ResultAnimationText(BattleResultType resultType)
    {
      TextWithColor text;
      switch (resultType)
      {
        case BattleResultType.WinByResign:
          text = winResignText;
          break;
        case BattleResultType.LoseByResign:
          text = loseResignText;
          break;
        case BattleResultType.WinByTurnCount:
          text = winTurnCountText;
          break;
        case BattleResultType.LoseByTurnCount:
          text = loseTurnCountText;
          break;
        case BattleResultType.DrawByTurnCount:
          text = drawTurnCountText;
          break;
        // 降参決着とロスト決着は無いはず
        default:
          text = null;
          break;
      }

      // Result types with no configured text, such as Lose or LoseByDisconnect, skip the text step
      // and go straight to the trigger.
      if (null == text) return AnimationBlock.EmptyAnimation;

      return new SingleAnimation(callback =>
      {
        explanationText.text = text.text;
        explanationText.color = text.color;
        animator.animator.SetTrigger(TextTriggerName);
        // The block's callback fires once, from the next animation event, which holds the sequence
        // until the text animation reaches it.
        animator.AddAnimationEventOneTimeListener(callback);
      });
    }

    public void FadeToPlayBGM(BattleResultType resultType)
    {
        // The new track starts only in StopBGM's completion callback, so the voice also waits
        // until the old BGM has stopped.
        SoundManager.Instance.StopBGM(()=>
        {
            PlayBGM(resultType);
        });
    }

    void PlayBGM(BattleResultType resultType)
    {
      // The same Win and Draw checks as ResultAnimation decide the branch, so the BGM, the voice
      // situation and the animator trigger always match.
      if (BattleResult.Win((int)resultType))
      {
        BGMConst.BattleResultWin.Play();
        PlayVoice(Situation.BattleWin);
      }
      else if (BattleResult.Draw((int)resultType))
      {
        BGMConst.BattleResultDraw.Play();
        PlayVoice(Situation.BattleDraw);
      }
      else
      {
        BGMConst.BattleResultLose.Play();
        PlayVoice(Situation.BattleLose);
      }
    }

    void PlayVoice(Situation situation)
    {
      // captainVoice is null when there were no owned cards to pick a voice from.
      if (null == captainVoice) return;
      captainVoice.Play(situation);
    }
  }
}
