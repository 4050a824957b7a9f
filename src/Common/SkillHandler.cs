/*
 * Loads a skill's handler prefab and, through it, the skill prefab and an optional name image from
 * loadable assets, then builds configured skill instances. Load looks up MainSkillData by id,
 * loads the handler object at HandlerPath, attaches the data with Init and hands the component to
 * the callback, or null when the data or asset cannot be found. CreateSkill runs a sequence that
 * first loads the skill prefab when none is cached, then instantiates it, sets its cost and lets
 * the subclass apply level-dependent values in InitSkill. The loaded skill prefab and name object
 * are kept on the handler, so later calls reuse them.
 */
using System;
using Belretec.Battle.Skills;
using Belretec.Common.Storage;
using UnityEngine;

namespace Belretec.Common
{
    public abstract class SkillHandler : MonoBehaviour
    {
        /// <summary>
        /// Cached after the first successful load; NonSerialized keeps Unity from saving it with
        /// the component.
        /// </summary>
        [NonSerialized]
        Skill skillPrefab;

        [NonSerialized]
        GameObject skillNameObject;

        /// <summary>
        /// 説明文を取得する。
        /// </summary>
        public abstract string GetExplanation(long level);
        /// <summary>
        /// Called after SetStats on each new instance, so subclass values are applied on top of the
        /// cost.
        /// </summary>
        protected abstract void InitSkill(Skill skill, long level);

        public static void Load(MonoBehaviour coroutineRunner, long id, Action<SkillHandler> callback)
        {
            var dataOption = MainSkillStorage.Instance.GetDataById(id);
            if (!dataOption.IsDefined)
            {
                Debug.LogError("Could not find MainSkillData!");
                // Callers always get a callback; null signals that no data was found for the id.
                callback(null);
                return;
            }
            Load(coroutineRunner, dataOption.Value, callback);
        }

        public static void Load(MonoBehaviour coroutineRunner, MainSkillData data, Action<SkillHandler> callback)
        {
            // The coroutine runs on the given runner because this static method has no
            // MonoBehaviour of its own; the callback fires only after the load completes.
            coroutineRunner.StartCoroutine(
                AssetFileLoaders.AssetDownloadManager.Instance.LoadAsync<GameObject>(data.HandlerPath,
                    objOption =>
                    {
                        if(objOption.IsDefined)
                        {
                            var skillHandler = objOption.Value.GetComponent<SkillHandler>();
                            skillHandler.Init(data);
                            callback(skillHandler);
                        }
                        else
                        {
                            Debug.LogError("Could not load SkillHandler! " + data.HandlerPath);
                            callback(null);
                        }
                    }));
        }

        protected Skill SkillPrefab
        {
            get => skillPrefab;
            set => skillPrefab = value;
        }

        public GameObject SkillNameObject
        {
            get => skillNameObject;
            protected set => skillNameObject = value;
        }

        /// <summary>
        /// Set only through Init or by subclasses; Cost, IsNoSkill and the load paths read it, so
        /// it must be set before they are used.
        /// </summary>
        public MainSkillData Data { get; protected set; }

        public int Cost
        {
            get
            {
                return Data.cost;
            }
        }

        public bool IsNoSkill
        {
            get
            {
                return Data.id == 1;
            }
        }

        public void Init(MainSkillData data)
        {
            Data = data;
        }

        /// <summary>
        /// スキルを作成する
        /// </summary>
        public void CreateSkill(long level, MonoBehaviour coroutineRunner, Action<Skill> callback)
        {
            var sequentialAnimation = new AnimationBlockLibrary.SequentialAnimationCollection();
            // When the prefab is already cached, the load block is skipped and instantiation runs
            // directly.
            if (SkillPrefab == null)
            {
                sequentialAnimation.Add(LoadSkill(level, coroutineRunner));
            }
            sequentialAnimation.Add(
                new AnimationBlockLibrary.SingleAnimation(() =>
                    {
                        // Checked again because the load block finishes even when the load failed,
                        // leaving SkillPrefab null; the callback then receives null.
                        if (SkillPrefab == null)
                        {
                            callback?.Invoke(null);
                            return;
                        }
                        var skill = UnityEngine.Object.Instantiate(SkillPrefab);
                        skill.SetStats(Cost);
                        InitSkill(skill, level);
                        callback?.Invoke(skill);
                    }
                )
            );
            sequentialAnimation.Execute();
        }

        private AnimationBlockLibrary.AnimationBlock LoadSkill(long level, MonoBehaviour coroutineRunner)
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
             {
                 // Re-checked when the block runs, since another call may have cached the prefab
                 // after this sequence was built.
                 if (SkillPrefab != null)
                 {
                     callback();
                     return;
                 }

                 coroutineRunner.StartCoroutine(
                    AssetFileLoaders.AssetDownloadManager.Instance.LoadAsync<Skill>(Data.SkillPath, skill =>
                    {
                        if (skill.IsEmpty)
                        {
                            Debug.LogError("Could not load Skill! " + Data.SkillPath);
                        }
                        else
                        {
                            SkillPrefab = skill.Value;
                        }
                        // Completion is signalled on both success and failure so the sequence
                        // always moves on.
                        callback();
                    })
                 );
             });
        }

        public AnimationBlockLibrary.AnimationBlock LoadAndCreateNameImage(MonoBehaviour coroutineRunner)
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                // Nothing is loaded when the name object already exists or the data names no
                // image; the block completes at once.
                if (SkillNameObject != null || Data.nameImage.IsNullOrEmpty())
                {
                    callback();
                    return;
                }
                coroutineRunner.StartCoroutine(
                    AssetFileLoaders.AssetDownloadManager.Instance.LoadAsync<GameObject>(Data.NamePrefabPath, 
                    namePrefab =>
                    {
                        if (namePrefab.IsEmpty)
                        {
                            Debug.LogError("Could not load name image! " + Data.NamePrefabPath);
                        }
                        else
                        {
                            SkillNameObject = UnityEngine.Object.Instantiate(namePrefab.Value);
                            // Left inactive after creation; whoever uses SkillNameObject decides
                            // when to show it.
                            SkillNameObject.gameObject.SetActive(false);
                        }
                        callback();
                    })
                );
            });
        }
    }
}
