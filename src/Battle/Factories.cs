/*
 * Builds battle objects from prefabs set in the inspector. Factories is loaded as a prefab by
 * CreateCR and gives access to three parts: Factory, which instantiates a new object on each call;
 * ColorFactory, which picks assets by unit color or side; and CachedFactory, which keeps pools of
 * inactive instances to hand out and take back. Factory's color-dependent methods read their
 * prefab through Factories.Instance.colors, so a Factories instance must already exist when they
 * run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.CharacterBody;
using Elrezo;
using UnityEngine.SceneManagement;

namespace Belretec.Battle
{
	/// <summary>
	/// Holds one pool per kind of pooled effect; Start fills them, and Get and Release move
	/// instances in and out.
	/// </summary>
	public class CachedFactory : MonoBehaviour
	{
		[Serializable]
		public class ObjectCache<T> where T : MonoBehaviour
		{
			[SerializeField]
			protected T prefab;

			/// <summary>
			/// Inactive instances ready to hand out; null until Init, which is also how Init tells
			/// that it has already run.
			/// </summary>
			protected Queue<T> currentCached;

			// 作られた時にセットされる
			protected Transform parent;


			/// <summary>
			/// Runs only once per cache, so a later call, even with another parent or count, does
			/// nothing. Each pre-made copy is parented and deactivated so it stays hidden until
			/// Get.
			/// </summary>
			public virtual void Init(Transform parent, int cacheCount)
			{
				if (currentCached == null)
				{
					this.parent = parent;

					currentCached = new Queue<T>(cacheCount);
					for (int i = 0; i < cacheCount; i++)
					{
						T obj = GameObject.Instantiate(prefab);

						obj.transform.SetParent(parent);

						currentCached.Enqueue(obj);

						obj.gameObject.SetActive(false);
					}
				}
			}

			/// <summary>
			/// Takes a pooled instance and activates it, or instantiates a new one under the parent
			/// when the pool is empty; that new one is not tracked until it is released. Calling
			/// this before Init throws on the null queue.
			/// </summary>
			public T Get()
			{
				T obj = null;

				if (currentCached.Count > 0)
				{
					obj = currentCached.Dequeue();
					obj.gameObject.SetActive(true);
				}
				else
				{
					obj = GameObject.Instantiate(prefab);
					obj.transform.SetParent(parent);
				}

				return obj;
			}

			/// <summary>
			/// Returns an instance to the pool by re-parenting, queuing and hiding it; null is
			/// ignored. Extra instances made by Get join the pool this way, so the queue can grow
			/// past the Init count.
			/// </summary>
			public virtual void Release(T obj)
			{
				if (obj != null)
				{
					obj.transform.SetParent(parent);

					currentCached.Enqueue(obj);
					obj.gameObject.SetActive(false);
				}
			}
		}

		[Serializable]
		public class BalloonCache : ObjectCache<SkillBalloon>
		{

		}

		[Serializable]
		public class PopupCache : ObjectCache<UnitPopup>
		{
		}
		[Serializable]
		public class FloatingTextCache : ObjectCache<FloatingText>
		{
		}

		[Serializable]
		public class UnitMatchedEffectCache : ObjectCache<UnitMatchedEffect>
		{
		}


		public BalloonCache selfBalloon = new BalloonCache();
		public BalloonCache enemyBalloon = new BalloonCache();

		public PopupCache missPopup;
		public FloatingTextCache floatingText = new FloatingTextCache();
		public UnitMatchedEffectCache unitMatchedHorizontal;
		public UnitMatchedEffectCache unitMatchedVertical;

		/// <summary>
		/// Init may also be called before Start; the guard in ObjectCache.Init turns this later
		/// call into a no-op.
		/// </summary>
		private void Start()
		{
			Init();
		}

		/// <summary>
		/// Pre-creates one balloon per side, one miss popup, ten floating texts, twenty horizontal
		/// and fifteen vertical match effects, all under this object's transform. Demand beyond
		/// these is met by Get instantiating extras.
		/// </summary>
		public void Init()
		{
			selfBalloon.Init(transform, 1);
			enemyBalloon.Init(transform, 1);

			missPopup.Init(transform, 1);

			floatingText.Init(transform, 10);

			unitMatchedHorizontal.Init(transform, 20);
			unitMatchedVertical.Init(transform, 15);
		}
	}


	[Serializable]
	public class ColorPrefabs<T>
	{
		public T redPrefab;

		public T bluePrefab;

		public T greenPrefab;

		public T yellowPrefab;

		public T cyanPrefab;

		/// <summary>
		/// Maps a color to its slot; a color outside the five listed yields default(T), which is
		/// null for prefab, sprite and material types, so callers must allow for that.
		/// </summary>
		public T Get(UnitColor color)
		{
			switch (color)
			{
				case UnitColor.Red: return redPrefab;
				case UnitColor.Blue: return bluePrefab;
				case UnitColor.Green: return greenPrefab;
				case UnitColor.Yellow: return yellowPrefab;
				case UnitColor.Cyan: return cyanPrefab;
				default: return default(T);
			}
		}
	}

	[Serializable]
	public class MatchEffects
	{
		public GameObject comboIndivisual;
		public AnimatorHelper lineX3;
		public AnimatorHelper lineX4;
		public AnimatorHelper lineX5;
		public AnimatorHelper lineX6;

		public AnimatorHelper lineY3;
		public AnimatorHelper lineY4;
		public AnimatorHelper lineY5;
		public AnimatorHelper lineY6;

		/// <summary>
		/// Chooses the horizontal effect by combo length: 3 gives lineX3 and so on up to 6 giving
		/// lineX6; any other count, such as 2 or 7, gives null.
		/// </summary>
		public AnimatorHelper GetLineX(int comboCount)
		{
			return comboCount == 3 ? lineX3 : comboCount == 4 ? lineX4 : comboCount == 5 ? lineX5 : comboCount == 6 ? lineX6 : null;
		}

		public AnimatorHelper GetLineY(int comboCount)
		{
			return comboCount == 3 ? lineY3 : comboCount == 4 ? lineY4 : comboCount == 5 ? lineY5 : comboCount == 6 ? lineY6 : null;
		}
	}

	[Serializable]
	public class SidePrefabs<T>
	{
		public T selfPrefab;

		public T opponentPrefab;

		/// <summary>
		/// True selects the self prefab, false the opponent one.
		/// </summary>
		public T Get(bool isSelf)
		{
			return isSelf ? selfPrefab : opponentPrefab;
		}
	}

	public class ColorFactory : MonoBehaviour
	{
		[Serializable]
		public class ColorSprites : ColorPrefabs<Sprite> { }

		[Serializable]
		public class SoldierPersonMaterial : ColorPrefabs<Material> { }

		[Serializable]
		public class AnimatorHelperPrefabs : ColorPrefabs<AnimatorHelper> { }

		[Serializable]
		public class ColorGameObjects : ColorPrefabs<GameObject> { }

		[Serializable]
		public class SoldierUnitDeadPrefabs : SidePrefabs<AnimatorHelper> { }

		[Serializable]
		public class DeadLightballPrefabs : SidePrefabs<Lightball> { }

		[Serializable]
		public class CaptainDeadLightballPrefabs : ColorPrefabs<Lightball> { }

		[Serializable]
		public class LightballEffect : ColorPrefabs<Lightball> { }

		[Serializable]
		public class CaptainAuraPrefabs : ColorPrefabs<CaptainAura> { }

		[Serializable]
		public class MatchEffectsColor : ColorPrefabs<MatchEffects> { }

		/// <summary>
		/// Groups color-keyed covers and name backgrounds with one text sprite per side.
		/// </summary>
		[Serializable]
		public class OrderingTextures
		{
			public OrderingCovers covers;
			public NameBackgrounds nameBackgrounds;

			public Sprite selfText;
			public Sprite opponentText;
		}



		[Serializable]
		public class OrderingCovers : ColorPrefabs<Sprite> { }

  		[Serializable]
		public class NameBackgrounds : ColorPrefabs<Sprite> { }


		/// <summary>
		/// These defaults hold only until the inspector sets other values; GetSoldierColor picks
		/// between the two.
		/// </summary>
		public Color playerSoldierColor = Color.white;
		public Color enemySoldierColor = Color.gray;
		public ColorSprites simpleBaseSprite;
		public SoldierPersonMaterial soldierPersonMaterial;
		public LightballEffect lightball;
		public AnimatorHelperPrefabs lightballBurst;
		public CaptainAuraPrefabs captainAuraPrefabs;
		public AnimatorHelperPrefabs captainUnitDeadEffects;
		public SoldierUnitDeadPrefabs soldierUnitDeadEffects;
		public DeadLightballPrefabs soldierDeadLightballEffects;
		public CaptainDeadLightballPrefabs captainDeadLightballEffects;
		public enum SkillAreaColor
		{
			Friendly,
			Hostile
		}
		public Color friendlySkillAreaColor;
		public Color hostileSkillAreaColor;

		public ColorSprites unitStatusCovers;
		public ColorSprites unitStatusHpGauges;
		public ColorSprites unitStatusHpBases;

		public MatchEffectsColor matchEffects;

		public OrderingTextures orderingTextures;

		public ColorGameObjects skillPrimeEffects;

		public Color GetSkillAreaColor(SkillAreaColor color)
		{
			switch (color)
			{
				case SkillAreaColor.Friendly: return friendlySkillAreaColor;
				case SkillAreaColor.Hostile: return hostileSkillAreaColor;
				// An undefined enum value falls through to default(Color), which is transparent
				// black.
				default: return default(Color);
			}
		}

		public Color GetSoldierColor(bool isEnemy)
		{
			return isEnemy ? enemySoldierColor : playerSoldierColor;
		}

	}

	public class Factories : BattleSingletonMonoBehaviour<Factories>
	{
		public ColorFactory colors;

		public Factory factory;
		public CachedFactory cached;

		public WeaponHighlightCache highlightCache;


		/// <summary>
		/// Returns the load enumerator without starting it, so the caller must run it as a
		/// coroutine. The callback fires only when the prefab loads; otherwise nothing is called
		/// back.
		/// </summary>
		public static System.Collections.IEnumerator CreateCR(Action<Factories> callback)
		{
			return Belretec.Common.OneSceneSingletonMonoBehaviour<AssetFileLoaders.AssetDownloadManager>.Instance.LoadAsync<GameObject>("Battle/Common/Factories", prefabOption =>
			{
				if (prefabOption.IsDefined)
				{
					// Instantiating through the prefab's Factories component clones its whole
					// GameObject, so the steps below work on the copy rather than the loaded
					// prefab.
					var factories = GameObject.Instantiate<Factories>(prefabOption.Value.GetComponent<Factories>());

					ScenePath path;
					// Moves the copy into the scene registered for Factories; without a
					// registration it logs an error but still passes the copy to the callback,
					// left in the scene it was instantiated into.
					if (OneSceneSingletonMonoBehaviourDictionary.TryGetScenePath<Factories>(out path))
					{
						SceneManager.MoveGameObjectToScene(factories.gameObject, path.GetScene());
					}
					else
					{
						Debug.LogError("Factories has no path in the OneScene dictionary!");
					}

					callback(factories);
				}
			});
		}
	}

	public class Factory : MonoBehaviour
	{
		[Serializable]
		public class RarityIcons
		{
			public Sprite normalPrefab;
			public Sprite rarePrefab;
			public Sprite superPrefab;
			public Sprite ultraPrefab;
			public Sprite legendPrefab;

			/// <summary>
			/// Maps a rarity to its icon; an unlisted value returns null.
			/// </summary>
			public Sprite Get(Rarity color)
			{
				switch (color)
				{
					case Rarity.Normal: return normalPrefab;
					case Rarity.Rare: return rarePrefab;
					case Rarity.Super: return superPrefab;
					case Rarity.Ultra: return ultraPrefab;
					case Rarity.Legend: return legendPrefab;
					default: return default(Sprite);
				}
			}
		}

		public Square squarePrefab;
		public GameObject frontLineHorizontalPrefab;
		public GameObject frontLineVerticalPrefab;
		public GameObject frontLineConnectorPrefab;
		public GameObject frontLineCornerPrefab;
		public GameObject frontLineTerminalPrefab;
		public UnitMatchedEffect unitMatchedCirclePrefab;
		public HintArrow hintArrowPrefab;
		public SimpleUnitBase simpleBasePrefab;
		public Soldier soldierPrefab;
		public SoldierBody soldierBodyPrefab;
		public CaptainUnit captainUnitPrefab;
		public CaptainUnitStatusRound captainUnitStatusRoundPrefab;
		public StatusIcon statusIconPrefab;
		public Captain captainPrefab;
		public AnimatorHelper vanishPrefab;
		public GameObject targetMarkerPrefab;
		public AreaHighlight areaMarkerPrefab;


		public AnimatorHelper skillInvocationPrefab;
		public GameObject protectJumpPrefab;
		public GameObject protectLinePrefab;
		public GameObject protectLandingPrefab;

		public GameObject unitTouchEffectPrefab;
		public SkillTouchEffect skillTouchEffectPrefab;
		public ComboEffectText playerComboNumberPrefab;
		public ComboEffectText enemyComboNumberPrefab;

		public PushPowerCounter pushPowerCounterPrefab;

		
		

		public RarityIcons rarityIcons;



		/// <summary>
		/// Every factory method goes through here, so each call returns a new instance with no
		/// parent; nothing here keeps track of it, and the caller places it.
		/// </summary>
		private T Create<T>(T prefab) where T : UnityEngine.Object
		{
			return GameObject.Instantiate<T>(prefab);
		}

		public Square Square()
		{
			return Create(squarePrefab);
		}

		public GameObject FrontLineHorizontal()
		{
			GameObject obj = Create(frontLineHorizontalPrefab);
			return obj;
		}
		public GameObject FrontLineVertical()
		{
			GameObject obj = Create(frontLineVerticalPrefab);
			return obj;
		}

		public GameObject FrontLineConnector()
		{
			GameObject obj = Create(frontLineConnectorPrefab);
			return obj;
		}

		public GameObject FrontLineCorner()
		{
			GameObject obj = Create(frontLineCornerPrefab);
			return obj;
		}

		public GameObject FrontLineTerminal()
		{
			GameObject obj = Create(frontLineTerminalPrefab);
			return obj;
		}

		public UnitMatchedEffect UnitMatchedCircle()
		{
			return Create(unitMatchedCirclePrefab);
		}

		public HintArrow HintArrow()
		{
			return Create(hintArrowPrefab);
		}

		public SimpleUnitBase SimpleBase()
		{
			return Create(simpleBasePrefab);
		}

		public Soldier Soldier()
		{
			return Create(soldierPrefab);
		}

		public SoldierBody SoldierBody()
		{
			return Create(soldierBodyPrefab);
		}

		public CaptainUnit CaptainUnit()
		{
			return Create(captainUnitPrefab);
		}

		public CaptainUnitStatusRound CaptainUnitStatusRound()
		{
			return Create(captainUnitStatusRoundPrefab);
		}

		/// <summary>
		/// Unlike the others, this one also sets the sprite on the new icon; the GetComponent call
		/// returns the same StatusIcon that Instantiate gave back.
		/// </summary>
		public StatusIcon StatusIcon(Sprite icon)
		{
			var statusObj = GameObject.Instantiate<StatusIcon>(statusIconPrefab).GetComponent<StatusIcon>();
			statusObj.image.sprite = icon;
			return statusObj; 

		}

		public Captain Captain()
		{
			return Create(captainPrefab);
		}

		/// <summary>
		/// Color-based prefabs come from ColorFactory via Factories.Instance; an unknown color
		/// gives a null prefab, which Instantiate rejects with an exception.
		/// </summary>
		public CaptainAura CaptainAura(UnitColor color)
		{
			return Create(Factories.Instance.colors.captainAuraPrefabs.Get(color));
		}

		public Lightball Lightball(UnitColor color)
		{
			return Create(Factories.Instance.colors.lightball.Get(color));
		}

		public AnimatorHelper LightballBurst(UnitColor color)
		{
			return Create(Factories.Instance.colors.lightballBurst.Get(color));
		}

		public AnimatorHelper Vanish()
		{
			return Create(vanishPrefab);
		}

		public GameObject TargetMarker()
		{
			return Create(targetMarkerPrefab);
		}

		public AreaHighlight AreaMarker()
		{
			return Create(areaMarkerPrefab);
		}
			
		public AnimatorHelper SkillInvocation()
		{
			return Create(skillInvocationPrefab);
		}

		public GameObject ProtectJump()
		{
			return Create(protectJumpPrefab);
		}

		public GameObject ProtectLine()
		{
			return Create(protectLinePrefab);
		}

		public GameObject ProtectLanding()
		{
			return Create(protectLandingPrefab);
		}

		public GameObject UnitTouchEffect()
		{
			return Create(unitTouchEffectPrefab);
		}

		public SkillTouchEffect SkillTouchEffect()
		{
			return Create(skillTouchEffectPrefab);
		}

		/// <summary>
		/// Same color lookup as CaptainAura, reading skillPrimeEffects instead.
		/// </summary>
		public GameObject SkillPrimeEffect(UnitColor color)
		{
			return Create(Factories.Instance.colors.skillPrimeEffects.Get(color));
		}

		public ComboEffectText PlayerComboNumber()
		{
			return Create(playerComboNumberPrefab);
		}

		public ComboEffectText EnemyComboNumber()
		{
			return Create(enemyComboNumberPrefab);
		}

		public PushPowerCounter PushPowerCounter()
		{
			return Create(pushPowerCounterPrefab);
		}
	}
}
