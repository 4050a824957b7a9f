namespace Belretec.Island
{
    using UnityEngine;
    using System.Collections.Generic;
    using Belretec.Common;
    using System.Linq;

    public class CloudManager : MonoBehaviour
    {
        private const int InitialMinimumEffectCount = 8;
        private const int InitialMaximumEffectCount = 16;
        private const int FrameCountPerUpdating = 60;
        private const int CreationFrequency = 2;

        private const int TryCreationCount = 5;

        [SerializeField]
        private CloudEffect cloudEffectPrefab;

        private int minimumEffectCount;
        private int maximumEffectCount;
        private float initialOrthograpicSize;

        private HashSet<CloudEffect> cloudEffects = new HashSet<CloudEffect>();
        private Stack<CloudEffect> recyclingCloudEffects = new Stack<CloudEffect>();

        private Vector2 activeAreaScreenMin;
        private Vector2 activeAreaScreenMax;

        private int cycle;

        private Camera CloudCamera { get { return OneSceneSingletonMonoBehaviour<CameraDirector>.Instance.MasterCamera; } }

        private Dictionary<CloudEffect, Vector2> __effectScreenPoints = new Dictionary<CloudEffect, Vector2>();
        private Vector2 GetScreenPoint(CloudEffect effect)
        {
            Vector2 point;
            if (__effectScreenPoints.TryGetValue(effect, out point)) return point;
            point = effect.ComputeScreenPosition();
            __effectScreenPoints.Add(effect, point);
            return point;
        }
        private void ClearEffectScreenPoints()
        {
            __effectScreenPoints.Clear();
        }

        private void Start()
        {
            activeAreaScreenMin = new Vector2(Screen.width * -1.0f, Screen.height * -1.0f);
            activeAreaScreenMax = new Vector2(Screen.width * 2.0f, Screen.height * 2.0f);

            initialOrthograpicSize = CloudCamera.orthographicSize;

            RecalculateEffectCount();

            for (int i = 0; i < minimumEffectCount; i++)
            {
                GenerateEffect(GetGeneratingPositionOnScreenWhenStarting);
            }
        }

        private void Update()
        {
            cycle++;
            cycle %= FrameCountPerUpdating;

            if (cycle != 0)
            {
                MoveEffect();
                return;
            }

            RecalculateEffectCount();

            int generateEffectCount = GetdNumberOfGeneratingEffect();

            for (int i = 0; i < generateEffectCount; i++)
            {
                GenerateEffect(GetGeneratingPositionOnScreen);
            }

            MoveEffect();
            ClearEffectScreenPoints();
            MoveEffectToRecycleBox();
        }

        private int GetdNumberOfGeneratingEffect()
        {
            if (cloudEffects.Count >= maximumEffectCount) return 0;

            if (cloudEffects.Count < minimumEffectCount) return minimumEffectCount - cloudEffects.Count;

            if (Random.Range(0, CreationFrequency) == 1) return 1;

            return 0;
        }

        private void RecalculateEffectCount()
        {
            float cameraDistanceRate = CloudCamera.orthographicSize / initialOrthograpicSize;
            float totalEffectSizeRate = cameraDistanceRate * cameraDistanceRate;

            minimumEffectCount = Mathf.CeilToInt(totalEffectSizeRate * InitialMinimumEffectCount);
            maximumEffectCount = Mathf.CeilToInt(totalEffectSizeRate * InitialMaximumEffectCount);
        }

        // recycle box に Belretec.Island.CloudEffect を移動
        private void MoveEffectToRecycleBox()
        {
            var outOfActiveAreaEffects = cloudEffects
                .Where((effect) =>
                {
#if UNITY_EDITOR
                    if (effect == null)
                    {
                        Debug.LogErrorFormat("fail to move effect to recycle box: {0}", effect);
                    }
#endif
                    Vector3 screenPoint = GetScreenPoint(effect);
                    bool inArea = activeAreaScreenMin.x <= screenPoint.x && screenPoint.x <= activeAreaScreenMax.x
                          && activeAreaScreenMin.y <= screenPoint.y && screenPoint.y <= activeAreaScreenMax.y;

                    return !inArea;
                });

            outOfActiveAreaEffects.ToList().ForEach((effect) =>
            {
                effect.gameObject.SetActive(false);
                cloudEffects.Remove(effect);
                recyclingCloudEffects.Push(effect);
            });
        }

        private void MoveEffect()
        {
            foreach (CloudEffect effect in cloudEffects)
            {
                effect.MoveEffect();
            }
        }

        private void GenerateEffect(System.Func<Vector2> getGeneratingPositionOnScreen)
        {
            Vector2 result = Vector2.zero;
            float nearestLength = float.MinValue;

            for (int i = 0; i < TryCreationCount; i++)
            {
                Vector2 screenPoint = getGeneratingPositionOnScreen();
                float nsl = GetNearestSquareLength(screenPoint);

                if (nsl > nearestLength)
                {
                    result = screenPoint;
                    nearestLength = nsl;
                }
            }

            CloudEffect effect = recyclingCloudEffects.Count > 0 ? RecycleEffect() : CreateEffect();
            effect.Init(result);
            cloudEffects.Add(effect);
        }

        private Vector2 GetGeneratingPositionOnScreenWhenStarting()
        {
            return new Vector2(Random.Range(activeAreaScreenMin.x, activeAreaScreenMax.x), Random.Range(activeAreaScreenMin.y, activeAreaScreenMax.y));
        }

        private Vector2 GetGeneratingPositionOnScreen()
        {
            Vector2 size = activeAreaScreenMax - activeAreaScreenMin;
            float currnet = Random.Range(0, (size.x + size.y) * 2);

            if (currnet < size.x) return activeAreaScreenMin + new Vector2(currnet, 0);
            currnet -= size.x;

            if (currnet < size.x) return activeAreaScreenMax - new Vector2(currnet, 0);
            currnet -= size.x;

            if (currnet < size.y) return activeAreaScreenMin + new Vector2(0, currnet);
            currnet -= size.y;

            return activeAreaScreenMax - new Vector2(0, currnet);
        }

        private CloudEffect CreateEffect()
        {
            CloudEffect effect = Instantiate(cloudEffectPrefab);
            effect.transform.SetParent(transform);
            return effect;
        }

        private CloudEffect RecycleEffect()
        {
            CloudEffect effect = recyclingCloudEffects.Pop();
            effect.gameObject.SetActive(true);
            return effect;
        }

        private float GetNearestSquareLength(Vector2 screenPoint)
        {
            float minimum = float.MaxValue;
            foreach (CloudEffect effect in cloudEffects)
            {
                float squareLength = (GetScreenPoint(effect) - screenPoint).sqrMagnitude;
                minimum = Mathf.Min(minimum, squareLength);
            }
            return minimum;
        }
    }
}
