/*
 * Shared flow for reward reports. Preload starts the subclass's InitTreasureBox coroutine, which
 * creates treasure nodes under a hidden holder and queues them. Begin waits for that coroutine,
 * then shows the queue in pages of up to five nodes. On each page, every node's start effect plays
 * in turn and the page waits for the shown count and an OK tap. An empty queue shows the
 * empty-treasure label and waits for one tap instead, and OnGoingNext runs after the last tap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using AnimationBlockLibrary;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Constants;
using Belretec.Battle;
using Belretec.Common.UI;
using Belretec.Common.Utils;
using Belretec.Network.API.Models;
using Elrezo;
using AssetFileLoaders;

namespace Belretec.Battle
{
  public abstract class BattleRewardReportBase : ReportBehaviour
  {
    /// <summary>
    /// Nodes wait here in creation order under preLoadContent until ShowTreasure moves them into
    /// the visible box.
    /// </summary>
    readonly Queue<BattleRewardNode> treasureQueue = new Queue<BattleRewardNode>();
    static readonly int              rewardMax = 5;
    static readonly string           treasurePrefabPath = "Battle/Result/BattleRewardNode";

    [SerializeField]
    RectTransform            treasureBoxContent;
    [SerializeField]
    RectTransform            preLoadContent;
    [SerializeField]
    Button                   okButton;
    [SerializeField]
    Text                     labelEmptyTreasure;
    [SerializeField]
    GameObject               beltObject;

    /// <summary>
    /// Incremented through OnRewardShowFinished, which each node receives as its shown action;
    /// ShowTreasure waits on this count.
    /// </summary>
    int shownRewardCount;

    Coroutine preloadCoroutine;

    public abstract IEnumerator InitTreasureBox();

    public override void Preload(IReportHandler handler, BattleResultController battleResultController)
    {
      base.Preload(handler, battleResultController);
      preloadCoroutine = StartCoroutine(InitTreasureBox());
    }

    private IEnumerator BeginCR()
    {
      // Yielding the stored Coroutine waits until InitTreasureBox finishes, so the nodes are
      // queued before the animation reads the queue.
      yield return preloadCoroutine;
      AnimationBlock anim = MakeBattleRewardAnimation();
      anim.Execute();
    }

    public override void Begin()
    {
      StartCoroutine(BeginCR());
    }

    AnimationBlock MakeBattleRewardAnimation()
    {
      var anim = new SequentialAnimationCollection();

      anim.Add(this.CoroutineAnimation(ShowTreasure()));
      anim.Add(new SingleAnimation(OnGoingNext));

      return anim;
    }

    /// <summary>
    /// Hook run at the start of ShowTreasure, before any node is moved; BattleRewardReport
    /// overrides it to set up the kill count.
    /// </summary>
    protected virtual void BeforeShowTreasure() {
    }

    IEnumerator ShowTreasure()
    {
      BeforeShowTreasure();
      if (treasureQueue.Count > 0)
      {
        while (treasureQueue.Count > 0)
        {
          var counter = 0;
          var inPresent = false;
          var nodes = new List<BattleRewardNode>();
          // Each page empties the visible box before taking up to rewardMax nodes; with seven
          // queued nodes, the first page takes five and the second takes two.
          ClearTreasureBox();

          while (treasureQueue.Count > 0 && counter < rewardMax)
          {
            var node = treasureQueue.Dequeue();
            nodes.Add(node);
            node.transform.SetParent(treasureBoxContent.transform, false);
            if (node.InPresent)
              inPresent = true;
            counter++;
          }

          // Start effects run one at a time, and the next node starts only after the current one
          // sets AllowNext.
          foreach (var node in nodes)
          {
            node.runStartEffect();
            while (!node.AllowNext)
            {
              yield return null;
            }
          }

          while (shownRewardCount < counter)
          {
            yield return null;
          }

          if (inPresent)
          {
            // The belt is switched on when any node on a page is InPresent, and nothing here turns
            // it off again.
            beltObject.SetActive(inPresent);
          }

          yield return StartCoroutine(WaitForTapOk());
        }
      }
      else
      {
        labelEmptyTreasure.gameObject.SetActive(true);
        yield return StartCoroutine(WaitForTapOk());
      }
    }

    protected IEnumerator LoadTreasureCR(System.Action<GameObject> onSuccess, System.Action onFailed = null)
    {
      // A failed load only logs and calls onFailed, so onSuccess never runs, no nodes are queued,
      // and ShowTreasure takes the empty-label path.
      yield return OneSceneSingletonMonoBehaviour<AssetDownloadManager>.Instance.LoadAsync<GameObject>(treasurePrefabPath, objOpt =>
      {
        if (objOpt.IsEmpty)
        {
          Debug.LogError("cannot load treasure prefab: {0}".Fmt(treasurePrefabPath));
          onFailed.SafeCall();
        }
        else
        {
          onSuccess.SafeCall(objOpt.Value);
        }
      });
    }


    protected BattleRewardNode CreateTreasure(GameObject treasurePrefab)
    {
      // Each node is created under preLoadContent with worldPositionStays false and queued at
      // once, so creation order is also display order.
      var treasureObject  = GameObject.Instantiate(treasurePrefab);
      var BattleRewardNode = treasureObject.GetComponent<BattleRewardNode>();
      BattleRewardNode.transform.SetParent(preLoadContent.transform, false);
      BattleRewardNode.SetShownAction(OnRewardShowFinished);
      treasureQueue.Enqueue(BattleRewardNode);
      return BattleRewardNode;
    }

    void ClearTreasureBox()
    {
      foreach (Transform holder in treasureBoxContent.transform)
      {
        holder.RemoveFromOwner();
      }
    }

    void UpdateTreasureBox()
    {
      if (null != labelEmptyTreasure)
      {
        labelEmptyTreasure.gameObject.SetActive(treasureBoxContent.transform.childCount <= 0);
      }
    }

    void OnRewardShowFinished()
    {
      shownRewardCount++;
    }
  }
}
