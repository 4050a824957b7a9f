/*
 * Holds the selected quest map id and difficulty for the stage screen, links the difficulty and
 * map tab containers to this owner, and raises events when either value changes. Tab containers
 * call OnChangeMap or OnChangeDifficulty. Each stores the new value and asks StageDataRepository
 * to refresh stage state for the current difficulty. UpdateStateEvent is raised from that
 * refresh's completion. The quest mode is read from the scene argument on first access and then
 * cached. Subclasses override the empty On* hooks to react to navigation.
 */
using System.Collections;
using Belretec.Common.Enum;
using Elrezo;
using UnityEngine;

namespace Belretec.Quest
{
	public abstract class
		StageStateMonoBehaviour<T> : QuestSingletonMonoBehaviour<StageStateMonoBehaviour<T>>, Common.IAutoCreate, IStageStateOwner
	{
		private const long DefaultMapId = 1;
		private const int DefaultDifficulty = 1;

		[SerializeField]
		private DifficultyTabContainer difficultyTabContainer;

		[SerializeField]
		private MapTabContainer mapTabContainer;


		[SerializeField]
		private Transform renderTransform;

		/// <summary>
		/// Backing delegates for the three events below; each starts as an empty handler instead of
		/// null.
		/// </summary>
		private System.Action UpdateStateEventHook = Common.GlobalEvent.EmptyEvent;
		private System.Action<DifficultyTab> UpdateDifficultyEventHook = Common.GlobalEvent<DifficultyTab>.EmptyEvent;
		private System.Action<long> UpdateMapEventHook = Common.GlobalEvent<long>.EmptyEvent;

		public event System.Action UpdateStateEvent
		{
			add { UpdateStateEventHook += value; }
			remove { UpdateStateEventHook -= value; }
		}

		public event System.Action<DifficultyTab> UpdateDifficultyEvent
		{
			add { UpdateDifficultyEventHook += value; }
			remove { UpdateDifficultyEventHook -= value; }
		}

		public event System.Action<long> UpdateMapEvent
		{
			add { UpdateMapEventHook += value; }
			remove { UpdateMapEventHook -= value; }
		}

		public DifficultyTabContainer DifficultyTabContainer
		{
			get { return difficultyTabContainer; }
		}

		public MapTabContainer MapTabContainer
		{
			get { return mapTabContainer; }
		}

		public Transform RenderTransform
		{
			get { return renderTransform; }
		}

		protected long currentMapId = DefaultMapId;
		public long CurrentMapId
		{
			get { return currentMapId; }
		}
		public Option<StageMap> CurrentMap
		{
			get { return Common.OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.GetMap(currentMapId); }
		}

		/// <summary>
		/// Null until first read; the getter fills it from the scene argument, or uses Normal when
		/// the scene was entered without one, and never reads the argument again.
		/// </summary>
		private QuestMode? mode;
		public QuestMode Mode
		{
			get
			{
				if (mode == null)
				{
					var current = Common.OneSceneSingletonMonoBehaviour<Common.SceneTransitionManager>.Instance.GetCurrentSceneArg<IQuestModeSceneArgument>();
					if (current.IsDefined)
					{
						mode = current.Get().Mode;
					}
					else
					{
						mode = QuestMode.Normal;
					}
				}
				return mode.Value;
			}
		}

		protected int currentDifficulty = DefaultDifficulty;
		public int CurrentDifficulty
		{
			get { return currentDifficulty; }
		}

		protected virtual void Start()
		{
			Init();
		}

		/// <summary>
		/// Each container receives this owner here, so this must run before the tabs are used; a
		/// subclass may call it later in its own sequence instead of from Start.
		/// </summary>
		protected void Init()
		{
			difficultyTabContainer.Init(this);
			mapTabContainer.Init(this);
		}

		public virtual void OnShow()
		{
		}

		public virtual void OnClickBackButton()
		{
		}

		public virtual void OnClickHomeButton()
		{
		}

		public virtual void OnStageSelectClosed(StageSelectUIRoot ui)
		{
		}

		public virtual void OnStageAreaSelected(StageArea area)
		{
		}

		public virtual void OnChangeMap(long mapId)
		{
			currentMapId = mapId;

			var stageMap = Common.OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.GetMap(currentMapId);
			if (stageMap.IsDefined)
			{
				// Clamps the difficulty so a value chosen on a harder map stays valid here; e.g.
				// difficulty 3 moving to a map with maxDifficulty 2 becomes 2. An unknown map
				// leaves the difficulty unchanged.
				currentDifficulty = Mathf.Min(currentDifficulty, stageMap.Get().maxDifficulty);
			}

			UpdateState().Execute();

			UpdateMapEventHook.SafeCall(mapId);
		}

		public virtual void OnChangeDifficulty(DifficultyTab tab)
		{
			currentDifficulty = tab.Difficulty;

			UpdateDifficultyEventHook.SafeCall(tab);

			// The refresh is delayed one frame through the coroutine below, so difficulty
			// listeners run before it starts.
			StartCoroutine(LateUpdateState());
		}

		/// <summary>
		/// currentDifficulty is read when the block executes, not when it is built; the block
		/// completes only after the repository reports done and UpdateStateEvent has been raised.
		/// </summary>
		protected AnimationBlockLibrary.AnimationBlock UpdateState()
		{
			return new AnimationBlockLibrary.SingleAnimation(callback =>
			{
				Common.OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.UpdateState(currentDifficulty).Execute(() =>
				{
					NotifyUpdateState();
					callback();
				});
			});
		}

		private IEnumerator LateUpdateState()
		{
			yield return null;
			UpdateState().Execute();
		}

		private void NotifyUpdateState()
		{
			UpdateStateEventHook.SafeCall();
		}
	}
}
