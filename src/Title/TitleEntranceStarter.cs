/*
 * Drives the title scene's start-up order. Start builds the entrance UI while the BGM begins and
 * waits for the build to finish. It then copies the resource key database out of streaming assets,
 * marks itself prepared, enables taps and closes the loading screen. Taps stay off when the scene
 * argument carries a download-after-tutorial request. Finally a title voice plays: from a random
 * hero's card after the tutorial, otherwise a built-in title call.
 */
using System.Collections;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.Client;
using Belretec.Common.Storage.Local;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Constants;
using System.Linq;
using Belretec.Common.Enum;
using Belretec.Common.Download;
using System.IO;

using Elrezo;
using static Elrezo.FileIO.Dir;

namespace Belretec.Title
{
    public class TitleEntranceStarter : MonoBehaviour
    {
        private bool isPrepared = false;
        [SerializeField]
        TitleEntranceRoot root;
        [SerializeField]
        TitleEntranceBuilder builder;
        CaptainVoice captainVoice;

        public bool IsPrepared
        {
            get { return isPrepared; }
        }

        IEnumerator Start()
        {
            // 各パーツを生成
            var builderCoroutine = StartCoroutine(builder.Build(this));
            OneSceneSingletonMonoBehaviour<TitleSceneRoot>.Instance.PlayBGM();

            yield return builderCoroutine;
            // The copy finishes before isPrepared is set, so anything waiting on IsPrepared finds
            // the key file already written, unless the read failed.
            yield return StartCoroutine(ResourcekeyCopy());
            isPrepared = true;

            root.Init();

            var downloadArg = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.GetCurrentSceneArg<DownloadAfterTutorialArgument>();

            if (downloadArg.IsDefined)
            {
                root.TapEnabled(false);
            }

            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading();

            yield return PlayTitleCall();
        }

        IEnumerator ResourcekeyCopy()
        {
            var dbPath = StorageRoot.StorageKeyStreamingPath;
            using (var www = new WWW(dbPath))
            {
                yield return www;

                // A read error only logs and leaves any existing file untouched.
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError("Failed to copy resource key");
                    yield break;
                }

                File.WriteAllBytes(ResourceDir.GetAbsolutePath("ResourceKey.sqlite"), www.bytes);
            }
        }

        private IEnumerator PlayTitleCall()
        {
            if (TutorialStatusStorage.Instance.GetTutorialStatusData().isCompleted)
            {
                // Enabled cards of the normal type are grouped by heroId, so each hero counts once
                // whatever number of cards it has.
                var heroList = BaseStorage<CardStorage, CardData>.Instance.GetAllEnabledList().Where(c => c.IsNormalCardType).GroupBy(c => c.heroId).ToList();

                // Random.Range with int bounds excludes the upper one. With 3 heroes it picks
                // index 0, 1 or 2, then takes the first card in that hero's group.
                var cardId = heroList.ElementAt(Random.Range(0, heroList.Count())).First().id;
                yield return PrepareVoice(cardId);
                PlayVoice(Situation.Title);
            }
            else
            {
                SoundConst.BuildinTitleCallPath.Play();
            }
        }

        IEnumerator PrepareVoice(long cardId)
        {
            var talkHandler = TalkStorage.Search(cardId, Situation.Title);
            yield return CaptainVoice.CreateCR(cardId, talkHandler, captainVoice => {
                this.captainVoice = captainVoice;
                this.captainVoice.transform.SetParent(transform, false);
            });
        }

        void PlayVoice(Situation situation)
        {
            if (captainVoice == null)
            {
                return;
            }
            captainVoice.Play(situation);
        }
    }
}
