/*
 * Plays CRI Atom cues as BGM, sound effects or voice, and tracks each playback until it ends. Cue
 * sheets are loaded on first use into one dictionary per sound type. Playback runs through
 * LoadCueSheetIfNeed and then PlayBySource, which registers a PlayingAudio under the playback id.
 * Each LateUpdate drops entries whose status has become Removed, unloads a BGM's cue sheet once no
 * other tracked BGM uses it, runs the entry's onFinish and destroys any source it created. The BGM
 * methods (cross-fade, change without overlap, stop) all act on lastStartedBGM, the BGM started
 * most recently.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Elrezo;
using Elrezo.Concurrent;
using Belretec.Network;
using Belretec.Settings;
using AssetFileLoaders;
using Elrezo.Concurrent.Factory;
using System.IO;

namespace Belretec.Common.Sounds.CriWare
{
    public class SoundManager : IndependentSingletonMonoBehaviour<SoundManager>, IAutoCreate
    {

        /// <summary>
        /// Prefix used only to build the file path in LoadCueSheetIfNeed; the dictionary key and
        /// the name given to CriAtom.AddCueSheet keep the bare cue sheet name.
        /// </summary>
        const string CueSheetRootDir = "Sounds/";

        static Func<Option<Future<Option<CriAtomExPlayback>>>> dgm;

        /// <summary>
        /// 再生されているサウンドのログを出力するためのフラグ.
        /// </summary>
        public bool verboseLog = false;

        /// <summary>
        /// The backing volume fields hold the last clamped value; mute is not stored separately but
        /// read back as "volume is zero".
        /// </summary>
        private float bgmVolume = 1f;

        private float seVolume = 1f;

        private float voiceVolume = 1f;

        // 再生中のAudioの辞書
        Dictionary<uint, PlayingAudio> playing = new Dictionary<uint, PlayingAudio>();

        // 最後に再生を開始したBGM
        PlayingAudio lastStartedBGM;

        // キューシートを保持する辞書
        Dictionary<string, CriAtomCueSheet> SECueSheets    = new Dictionary<string, CriAtomCueSheet>();
        /// <summary>
        /// A null value in these dictionaries records a sheet that was missing or failed to load,
        /// so later lookups return null without checking the disk again until UnloadCueSheet
        /// removes the key.
        /// </summary>
        Dictionary<string, CriAtomCueSheet> VoiceCueSheets = new Dictionary<string, CriAtomCueSheet>();
        Dictionary<string, CriAtomCueSheet> BGMCueSheets   = new Dictionary<string, CriAtomCueSheet>();

        #region Properties
        /// <summary>
        /// The three volume setters clamp to 0..1 before storing and pushing to the CRI category,
        /// so 1.5 becomes 1 and -0.2 becomes 0.
        /// </summary>
        public float BgmVolume
        {
            get { return bgmVolume; }
            set
            {
                value = Mathf.Clamp(value, 0, 1);
                bgmVolume = value;
                CriAtom.SetCategoryVolume("ConfigBGM", value);
            }
        }

        public float SeVolume
        {
            get { return seVolume; }
            set
            {
                value = Mathf.Clamp(value, 0, 1);
                seVolume = value;
                CriAtom.SetCategoryVolume("ConfigSE", value);
            }
        }

        public float VoiceVolume
        {
            get { return voiceVolume; }
            set
            {
                value = Mathf.Clamp(value, 0, 1);
                voiceVolume = value;
                CriAtom.SetCategoryVolume("ConfigVoice", value);
            }
        }

        /// <summary>
        /// Unmuting restores the volume saved in LocalSetting, not a value set earlier through
        /// SetVolume.
        /// </summary>
        public bool BgmMute
        {
            get { return Math.Abs(bgmVolume) < Mathf.Epsilon; }
            set { BgmVolume = value ? 0.0f : LocalSetting.BGMVolume; }
        }

        public bool SeMute
        {
            get { return Math.Abs(seVolume) < Mathf.Epsilon; }
            set { SeVolume = value ? 0.0f : LocalSetting.SEVolume; }
        }

        public bool VoiceMute
        {
            get { return Math.Abs(voiceVolume) < Mathf.Epsilon; }
            set { VoiceVolume = value ? 0.0f : LocalSetting.VoiceVolume; }
        }
        #endregion

        /// <summary>
        /// A type outside the three cases leaves every volume unchanged.
        /// </summary>
        public void SetVolume(SoundType type, float volume)
        {
            switch (type)
            {
                case SoundType.BGM:     BgmVolume   = volume; break;
                case SoundType.SE:      SeVolume    = volume; break;
                case SoundType.Voice:   VoiceVolume = volume; break;
            }
        }

        /// <summary>
        /// Volumes are applied before the mute flags so that a muted flag overwrites the volume
        /// with 0; an unmuted flag reapplies the same saved volume.
        /// </summary>
        void Start()
        {
            CriAtom.AttachDspBusSetting("MasterOut");
            BgmVolume = LocalSetting.BGMVolume;
            SeVolume = LocalSetting.SEVolume;
            VoiceVolume = LocalSetting.VoiceVolume;
            BgmMute = LocalSetting.BGMIsMuting;
            SeMute = LocalSetting.SEIsMuting;
            VoiceMute = LocalSetting.VoiceIsMuting;
        }

        [ContextMenu("Print State")]
        void PrintState()
        {
            foreach (var audio in playing.Values)
            {
                Debug.LogFormat("#sound# {0}: {1}", audio.sound.CueName, audio.playback.status);
            }
        }

        /// <summary>
        /// Finished ids are collected first and removed afterwards, because removing from a
        /// Dictionary while enumerating it throws; the list is only allocated in frames where
        /// something has finished.
        /// </summary>
        void LateUpdate()
        {
            List<uint> remove = null;
            foreach (var kv in playing)
            {
                var id = kv.Key;
                var audio = kv.Value;
                if (audio.playback.GetStatus() == CriAtomExPlayback.Status.Removed)
                {
                    remove = remove ?? new List<uint>();
                    remove.Add(id);
                }
            }

            if (remove != null)
            {
                foreach (var id in remove)
                {
                    var audio = playing[id];
                    // The entry is removed before the BGM check below, so that the search for
                    // another BGM on the same sheet cannot find this entry.
                    playing.Remove(id);

                    if (audio.sound.Type == SoundType.BGM)
                    {
                        var otherSound = playing.Values.Where(a => a.sound.Type == SoundType.BGM && a.sound.CueSheet == audio.sound.CueSheet).FirstOrDefault();
                        if (otherSound == null)
                        {
                            UnloadCueSheet(audio.sound.Type, audio.sound.CueSheet);
                        }
                        // Clearing this makes CurrentBGM return null once the current BGM has
                        // ended, so PlayBGM then starts the next BGM directly instead of
                        // cross-fading.
                        if (lastStartedBGM == audio)
                        {
                            lastStartedBGM = null;
                        }
                    }

                    // Callbacks queued by PlayingAudio.Stop run here after the entry is gone. This
                    // is how ChangeBGMWithoutOverlap's future gets its result: lastStartedBGM was
                    // cleared above, and the callback's StartBGM sets it again.
                    audio.onFinish.SafeCall();

                    // Sources passed in by callers are left alone; only GameObjects made by
                    // CreateAtomSource are destroyed.
                    if(!audio.useExternalSource)
                    {
                        Destroy(audio.source.gameObject);
                    }
                }
            }
        }
        
        /// <summary>
        /// Any type other than BGM and SE maps to the voice dictionary.
        /// </summary>
        Dictionary<string, CriAtomCueSheet> GetCueSheets(SoundType type)
        {
            switch (type)
            {
                case SoundType.BGM: return BGMCueSheets;
                case SoundType.SE: return SECueSheets;
                default: return VoiceCueSheets;
            }
        }

        #region MemoryUsage

        /// <summary>
        /// Atomのメモリ使用量を単位バイトで返す
        /// </summary>
        public uint GetMemoryUsage()
        {
            return global::CriWare.GetAtomMemoryUsage();
        }
        #endregion

        #region CueSheet
        /// <summary>
        /// CueSheetファイルまでのパス
        /// ダウンロード対象のCueSheetはダウンロード先フォルダ以下のパスになる.
        /// </summary>
        /// <param name="cueSheet">キューシート名</param>
        string CueSheetPath(string cueSheet)
        {
            // The "Download" test is a case-sensitive substring check. With downloads off, or for
            // other sheets, the result stays relative, for example "Sounds/Title" becomes
            // "Sounds/Title.acb".
            var isDownload = cueSheet.Contains("Download");
            if (isDownload && AssetDownloadManager.Instance.UseDownload)
            {
                return RawDataDownloadTask.DownloadedDirPathRoot + "/" + cueSheet + ".acb";
            }
            return cueSheet + ".acb";
        }

        /// <summary>
        /// ダウンロード対象のCueSheetかどうか判定する
        /// </summary>
        bool IsDownloadedCueSheet(string cueSheet)
        {
            // Case-sensitive substring match on the bare sheet name.
            return cueSheet.Contains("Download");
        }

        /// <summary>
        /// CueSheetを必要であれば読み込む
        /// </summary>
        public CriAtomCueSheet LoadCueSheetIfNeed(SoundType type, string cueSheet)
        {
            var sheets = GetCueSheets(type);
            var isDownload = IsDownloadedCueSheet(cueSheet);
            var path = CueSheetPath(CueSheetRootDir + cueSheet);
            // The result is cached per name, including null for failures, so a missing file is
            // logged once.
            if (!sheets.ContainsKey(cueSheet))
            {

                // The relative path is resolved against StreamingAssets only for the existence
                // check; AddCueSheet still receives the unresolved path.
                var filePath = Path.IsPathRooted(path) ?
                            path :
                            Application.streamingAssetsPath + "/" + path;

                // When CriWare reports the path as a streaming-assets path, the File.Exists check
                // is skipped.
                if (global::CriWare.IsStreamingAssetsPath(path) || File.Exists(filePath))
                {
                    try
                    {
                        sheets[cueSheet] = CriAtom.AddCueSheet(cueSheet, path, string.Empty, null);
                    }
                    catch (Exception e)
                    {
                        // An exception is turned into a null entry, so callers see the same result
                        // as for a missing file.
                        Debug.LogError("#sound# An exception occur while loading sheet: " + e.Message);
                        sheets[cueSheet] = null;
                    }

                    // Also catches AddCueSheet returning null without throwing; after an exception
                    // both errors are logged.
                    if (sheets[cueSheet] == null)
                    {
                        Debug.LogErrorFormat("#sound# Cue sheet file exists, but failed to load: {0}", cueSheet);
                    }
                }
                else
                {
                    sheets[cueSheet] = null;
                    Debug.LogErrorFormat("#sound# Cue sheet file doe's not exist: {0}", cueSheet);

                }
            }

            // Null here means not playable; IsPlayable, GetLength, Play and StartBGM all test for
            // it.
            return sheets[cueSheet];
        }

        /// <summary>
        /// 指定したCueSheetをアンロードする
        /// </summary>
        public bool UnloadCueSheet(SoundType type, string cueSheet)
        {
            // Returns true whenever the key existed, including a failed null entry, and removing
            // that entry lets a later load try again. Only non-null sheets are removed from
            // CriAtom.
            var sheets = GetCueSheets(type);
            if (sheets.ContainsKey(cueSheet))
            {
                if (sheets[cueSheet] != null)
                {
                    CriAtom.RemoveCueSheet(cueSheet);
                }
                sheets.Remove(cueSheet);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 指定したタイプのCueSheetをすべてアンロードする
        /// </summary>
        public void UnloadAllCueSheetOfType(SoundType type)
        {
            // Unlike SafeUnloadCueSheetOfType, this does not check whether cues from these sheets
            // are still playing.
            var sheets = GetCueSheets(type);
            foreach (var sheet in sheets.Keys)
            {
                CriAtom.RemoveCueSheet(sheet);
            }
            sheets.Clear();
        }

        /// <summary>
        /// インスタンスが持つすべてのCueSheetをアンロードする
        /// </summary>
        [ContextMenu("Unload all CueSheet")]
        public void UnloadAllCueSheet()
        {
            UnloadAllCueSheetOfType(SoundType.BGM);
            UnloadAllCueSheetOfType(SoundType.SE);
            UnloadAllCueSheetOfType(SoundType.Voice);
        }

        /// <summary>
        /// Sheet names are gathered from every tracked playback regardless of type, so a name in
        /// use by any playing sound keeps its sheet. The names are collected first because
        /// UnloadCueSheet modifies the dictionary being enumerated.
        /// </summary>
        public void SafeUnloadCueSheetOfType(SoundType type)
        {
            var playingSheets = new HashSet<string>();
            foreach (var iPlaying in playing.Values)
            {
                playingSheets.Add(iPlaying.sound.CueSheet);
            }
            var removeList = new List<string>();
            foreach (var sheet in GetCueSheets(type).Keys)
            {
                if (!playingSheets.Contains(sheet))
                {
                    removeList.Add(sheet);
                }
            }
            foreach (var removeSheet in removeList)
            {
                UnloadCueSheet(type, removeSheet);
            }
        }

        public void UnloadAllDownloadedCueSheet()
        {
            var types = new[] { SoundType.SE, SoundType.BGM, SoundType.Voice };
            foreach (var type in types)
            {
                // ToArray takes a snapshot of the keys before UnloadCueSheet removes them.
                // Playback state is not checked here.
                var removeSheets = GetCueSheets(type).Keys.Where(IsDownloadedCueSheet).ToArray();
                foreach (var removeSheet in removeSheets)
                {
                    UnloadCueSheet(type, removeSheet);
                }
            }
        }

        /// <summary>
        /// インスタンスが持つすべてのCueSheetをアンロードする
        /// 再生中のものがあれば解放しない
        /// </summary>
        [ContextMenu("Safe unload all CueSheet")]
        public void SafeUnloadAllCueSheet()
        {
            SafeUnloadCueSheetOfType(SoundType.BGM);
            SafeUnloadCueSheetOfType(SoundType.SE);
            SafeUnloadCueSheetOfType(SoundType.Voice);
        }

        /// <summary>
        /// ロード済みのCueSheetの個数を返す
        /// </summary>
        public int GetLoadedCueSheetCount()
        {
            // Failed null entries are counted too.
            return SECueSheets.Count + VoiceCueSheets.Count + BGMCueSheets.Count;
        }

        /// <summary>
        /// Voice-only form of the safe unload: voice sheets still used by a playing sound are kept.
        /// </summary>
        public void UnloadVoiceSheet()
        {
            SafeUnloadCueSheetOfType(SoundType.Voice);
        }
        #endregion
        
        public bool IsPlayable(ISoundPlayable sound)
        {
            return IsPlayable(sound.Type, sound.CueSheet, sound.CueName);
        }

        public float GetLength(ISoundPlayable sound)
        {
            return GetLength(sound.Type, sound.CueSheet, sound.CueName);
        }

        /// <summary>
        /// キューシートを読み込んでおく
        /// </summary>
        public void Prepare(ISoundPlayable sound)
        {
            Prepare(sound.Type, sound.CueSheet, sound.CueName);
        }

        /// <summary>
        /// キューシートを読み込んでおく
        /// </summary>
        public void Prepare(SoundType type, string cueSheet, string cueName)
        {
            // cueName is not used; only the sheet is loaded.
            LoadCueSheetIfNeed(type, cueSheet);
        }

        /// <summary>
        /// 指定したキューが再生可能ならtrueを返す
        /// </summary>
        public bool IsPlayable(SoundType type, string cueSheet, string cueName)
        {
            // Checking playability loads the sheet as a side effect, and it stays loaded until one
            // of the unload methods removes it.
            var sheet = LoadCueSheetIfNeed(type, cueSheet);
            if (sheet == null)
            {
                return false;
            }
            var acb = sheet.acb;
            if (acb == null)
            {
                return false;
            }
            CriAtomEx.CueInfo cueInfo;
            // GetCueInfo reports whether the cue name exists in this ACB.
            return acb.GetCueInfo(cueName, out cueInfo);
        }

        public float GetLength(SoundType type, string cueSheet, string cueName)
        {
            var sheet = LoadCueSheetIfNeed(type, cueSheet);
            if (sheet == null)
            {
                // Returns 0 both for a missing sheet and for a cue not found in it.
                return 0f;
            }
            var acb = sheet.acb;
            CriAtomEx.CueInfo cueInfo;
            if (acb.GetCueInfo(cueName, out cueInfo))
            {
                return cueInfo.length;
            }
            return 0;
        }

        /// <summary>
        /// Parenting under the manager keeps created sources in its hierarchy. Setting name on the
        /// component renames its GameObject to the cue name.
        /// </summary>
        CriAtomSource CreateAtomSource(string name)
        {
            GameObject go = new GameObject();
            CriAtomSource source = go.AddComponent<CriAtomSource>();
            go.transform.parent = transform;
            source.use3dPositioning = false;
            source.name = name;
            return source;
        }

        /// <summary>
        /// 指定したAtomSource、なければ新規に作成したAtomSourceで再生する
        /// </summary>
        /// <param name="source"></param>
        /// <param name="sheet"></param>
        /// <param name="sound"></param>
        /// <param name="onFinish"></param>
        Option<CriAtomExPlayback> PlayBySource(CriAtomSource source, CriAtomCueSheet sheet, ISoundPlayable sound, Action onFinish = null)
        {
            // Recorded before the null-coalesce below; LateUpdate uses it to decide whether the
            // source's GameObject is destroyed.
            var useExternalSource = source != null;
            source = source ?? CreateAtomSource(sound.CueName);
            source.cueSheet = sheet.name;
            source.cueName = sound.CueName;
            if (sound.Type == SoundType.SE)
            {
                source.androidUseLowLatencyVoicePool = true; //android SE はlow latency再生
            }

            //3d位置制御を切る
            if (source.use3dPositioning)
            {
                source.use3dPositioning = false;
            }

            CriAtomEx.CueInfo cueInfo;
            // The cue is played by the id from the ACB's info, which also confirms the cue exists
            // in this sheet.
            if (sheet.acb != null && sheet.acb.GetCueInfo(sound.CueName, out cueInfo))
            {
                var playback = source.Play(cueInfo.id);
                // If the id is already tracked, the existing entry is kept and this call's
                // onFinish is not registered.
                if (!playing.ContainsKey(playback.id))
                {
                    playing.Add(playback.id, new PlayingAudio(sound, playback, source, useExternalSource, onFinish));
                }
                SoundVerboseLog("play: {0}/{1}", sound.CueSheet, sound.CueName);
                return new Some<CriAtomExPlayback>(playback);
            }
            else
            {
                //キューが見つからない場合にonFinishが呼び出ないと困る
                onFinish.SafeCall();
                return Option<CriAtomExPlayback>.None();
            }
        }

        /// <summary>
        /// サウンド再生(BGM除く)
        /// </summary>
        public Option<CriAtomExPlayback> Play(ISoundPlayable sound, CriAtomSource source = null, Action onFinish = null)
        {
            // BGM played here is only warned about. It is still played and tracked, but it never
            // becomes lastStartedBGM, so the BGM cross-fade and stop methods do not see it.
            if (sound.Type == SoundType.BGM)
            {
                Debug.LogWarning("BGM should not be played by this method. Use PlayBGM instead.");
            }

            var sheet = LoadCueSheetIfNeed(sound.Type, sound.CueSheet);
            if (sheet != null)
            {
                return PlayBySource(source, sheet, sound, onFinish);
            }
            //キューが見つからない場合にonFinishが呼び出ないと困る
            onFinish.SafeCall();
            return Option<CriAtomExPlayback>.None();
        }

        /// <summary>
        /// Compares against lastStartedBGM, so a BGM that is fading out still counts as current.
        /// </summary>
        public bool IsCurrentBGM(ISoundPlayable bgm)
        {
            var playing = CurrentBGM();
            return playing != null &&
            playing.sound.IsSameCue(bgm);
        }

        /// <summary>
        /// UpdateAll applies the new AISAC value to sounds already started from this source, not
        /// only to later ones.
        /// </summary>
        void SetAisac(CriAtomSource source, string aisacName, float value)
        {
            source.SetAisac(aisacName, value);
            source.player.UpdateAll();
        }

        /// <summary>
        /// Stop paths call this just before stopping, so the fade-out uses the value set at stop
        /// time.
        /// </summary>
        void SetReleaseTime(CriAtomSource source, float value)
        {
            SetAisac(source, "ReleaseTimeControl", value);
        }

        void SetAttackTime(CriAtomSource source, float value)
        {
            SetAisac(source, "AttackTimeControl", value);
        }

        /// <summary>
        /// BGMを再生する
        /// 再生中のBGMがあればクロスフェードし、なければすぐに再生する
        /// </summary>
        /// <param name="bgm"></param>
        public Option<CriAtomExPlayback> PlayBGM(ISoundPlayable bgm)
        {
            // Cross-fades with 1.0 release and 1.0 attack when a BGM is current; otherwise it
            // starts with attack 0.
            Debug.Assert(bgm.Type == SoundType.BGM, "CrossFadeBGM can play only BGM: " + bgm.CueName);
            var playing = CurrentBGM();
            if (playing != null)
            {
                return CrossFadeBGM(bgm, 1.0f, 1.0f);
            }
            return StartBGM(bgm, 0.0f);
        }

        /// <summary>
        /// Same cue still playing: the existing playback is returned with no restart. Same cue
        /// fading out, or with a stop callback pending: a new playback starts beside the fading
        /// one. Different cue: the old BGM fades out while the new one starts at once, so the two
        /// overlap.
        /// </summary>
        public Option<CriAtomExPlayback> CrossFadeBGM(ISoundPlayable bgm, float releaseTime, float attackTime)
        {
            Debug.Assert(bgm.Type == SoundType.BGM, "CrossFadeBGM can play only BGM: " + bgm.CueName);
            var playing = CurrentBGM();
            SoundVerboseLog("CrossFadeBGM: {0} => {1}", (playing != null ? playing.sound.CueName : "(null)"), bgm.CueName);
            if (playing != null)
            {
                if (playing.sound.IsSameCue(bgm))
                {
                    // 同一BGMかつ停止中の場合はキャンセルして再生再開させる
                    if (playing.stopping || playing.onFinish != null)
                    {
                        // Pending stop callbacks on the old playback are dropped, so they will not
                        // run when it finishes.
                        playing.onFinish = null;
                        return StartBGM(bgm, attackTime);
                    }
                    else
                    {
                        return Option.Some(playing.playback);
                    }
                }

                SetReleaseTime(playing.source, releaseTime);
                // The old entry stays in playing until its status becomes Removed; StartBGM below
                // replaces lastStartedBGM.
                playing.Stop();
            }
            return StartBGM(bgm, attackTime);
        }

        /// <summary>
        /// 現在鳴っているBGMを停止して、新しいBGMを再生する
        /// 重複して再生されないよう停止を待ち受ける為、遅延する
        /// 待ち受けがタイムアウトした場合はNoneが返る
        /// </summary>
        /// <param name="bgm"></param>
        /// <param name="releaseTime"></param>
        /// <param name="attackTime"></param>
        public Future<Option<CriAtomExPlayback>> ChangeBGMWithoutOverlap(ISoundPlayable bgm, float releaseTime = 1.0f, float attackTime = 1.0f)
        {
            Debug.Assert(bgm.Type == SoundType.BGM, "ChangeBGMWithoutOverlap can play only BGM: " + bgm.CueName);
            var playing = CurrentBGM();
            SoundVerboseLog("ChangeBGMWithoutOverlap: {0} => {1}", (playing != null ? playing.sound.CueName : "(null)"), bgm.CueName);
            var future = FutureFactory.NewFuture<Option<CriAtomExPlayback>>();
            if (playing != null)
            {
                // A same cue that is fading out is waited for like any other BGM.
                if (playing.sound.IsSameCue(bgm) && !playing.stopping)
                {
                    // Same cue not fading: resolves at once with the existing playback.
                    future.SetResult(Option.Some(playing.playback));
                }
                else
                {
                    SetReleaseTime(playing.source, releaseTime);
                    // The new BGM starts only after LateUpdate sees the old playback removed and
                    // runs this callback.
                    playing.Stop(() =>
                    {
                        future.SetResult(StartBGM(bgm, attackTime));
                    });
                }
            }
            else
            {
                future.SetResult(StartBGM(bgm, attackTime));
            }
            // On timeout the wrapper logs a warning and yields a successful future holding None.
            return new TimeOutFutureOld<Option<CriAtomExPlayback>>(future, () =>
            {
                // SquelchLogs is saved and restored so this warning is emitted even while logs are
                // squelched, without changing the setting for other code.
                var oldLog = Debug.SquelchLogs;
                Debug.SquelchLogs = false;
                Debug.LogWarning("#MaybeCrash# in SoundManager.ChangeBGMWithoutOverlap, TimeOutFutureOld is Timeout.");
                Debug.SquelchLogs = oldLog;
                return Option.Some<Future<Option<CriAtomExPlayback>>>(FutureFactory.Success(Option<CriAtomExPlayback>.None()));
            });
        }

        /// <summary>
        /// BGMの再生を開始する
        /// 再生中のBGMは停止しない
        /// </summary>
        /// <param name="bgm"></param>
        /// <param name="attackTime"></param>
        public Option<CriAtomExPlayback> StartBGM(ISoundPlayable bgm, float attackTime = 1.0f)
        {
            // The new playback becomes lastStartedBGM, so a BGM that was already playing can no
            // longer be reached through CurrentBGM or StopBGM; Stop(SoundType) can still stop it.
            Debug.Assert(bgm.Type == SoundType.BGM, "StartBGM can play only BGM: " + bgm.CueName);
            SoundVerboseLog("StartBGM: {0}", bgm.CueName);
            var sheet = LoadCueSheetIfNeed(bgm.Type, bgm.CueSheet);
            if (sheet != null)
            {
                var playback = PlayBySource(null, sheet, bgm);
                if (playback.IsDefined)
                {
                    // The id lookup relies on PlayBySource having just registered the playback.
                    lastStartedBGM = playing[playback.Get().id];
                    SetAttackTime(lastStartedBGM.source, attackTime);
                }
                return playback;
            }
            return Option<CriAtomExPlayback>.None();
        }

        public void StopBGMImmediate()
        {
            // Release time 0 means the stop uses no fade-out.
            StopBGM(0.0f);
        }

        public void StopBGM(Action onFinish = null)
        {
            StopBGM(1.0f, onFinish);
        }

        /// <summary>
        /// Acts only on the current BGM. With none, nothing happens and onFinish is not called.
        /// </summary>
        public void StopBGM(float releaseTime = 1.0f, Action onFinish = null)
        {
            var playing = CurrentBGM();
            SoundVerboseLog("StopBGM: {0}", playing != null ? playing.sound.CueName : "(null)");
            if (playing != null)
            {
                SetReleaseTime(playing.source, releaseTime);
                playing.Stop(onFinish);
            }
        }

        /// <summary>
        /// May return a BGM that is already fading out; LateUpdate sets it to null once that
        /// playback is removed.
        /// </summary>
        PlayingAudio CurrentBGM()
        {
            return lastStartedBGM;
        }

        public void ChangeBattleBGMToDanger()
        {
            var bgm = CurrentBGM();
            if (bgm == null)
            {
                return;
            }

            // Sets the next block to 3 unless the current block index is already 3 or -1.
            var currentBlockIndex = bgm.playback.GetCurrentBlockIndex();
            if (currentBlockIndex == 3 || currentBlockIndex == -1)
            {
                return;
            }

            bgm.playback.SetNextBlockIndex(3);
        }

        public void Stop(ISoundPlayable sound)
        {
            // Stops every tracked playback of the same cue without setting its stopping flag or
            // release time; LateUpdate cleans up the entries later.
            foreach (var audio in playing.Values.Where(audio => audio.sound.IsSameCue(sound)))
            {
                SoundVerboseLog("Stop: {0}", audio.sound.CueName);
                audio.playback.Stop();
            }
        }

        public void Stop(CriAtomExPlayback playback)
        {
            // Stops the playback directly; any tracked entry for it is cleaned up by LateUpdate.
            playback.Stop();
        }

        public void Stop()
        {
            Stop(SoundType.BGM);
            Stop(SoundType.SE);
            Stop(SoundType.Voice);
        }

        public void Stop(SoundType type)
        {
            foreach (var audio in playing.Values.Where(audio => audio.sound.Type == type))
            {
                SoundVerboseLog("Stop: {0}", audio.sound.CueName);
                audio.playback.Stop();
            }
        }

        /// <summary>
        /// The message is prefixed and formatted only when verboseLog is on; callers still build
        /// their arguments either way.
        /// </summary>
        public void SoundVerboseLog(string message, params object[] pars)
        {
            if (verboseLog)
            {
                Debug.LogFormat("#sound# " + message, pars);
            }
        }

        /// <summary>
        /// Tracks one playback. stopping is set only by Stop, and onFinish is run by LateUpdate
        /// when the playback status becomes Removed.
        /// </summary>
        class PlayingAudio
        {
            public ISoundPlayable sound;
            public CriAtomExPlayback playback;
            public CriAtomSource source;
            public bool useExternalSource;
            public Action onFinish;
            public bool stopping;
            public PlayingAudio(ISoundPlayable sound, CriAtomExPlayback playback, CriAtomSource source, bool useExternalSource, Action onFinish)
            {
                this.sound = sound;
                this.playback = playback;
                this.source = source;
                this.onFinish = onFinish;
                this.useExternalSource = useExternalSource;
            }

            /// <summary>
            /// Callbacks from repeated Stop calls are added to onFinish in order and run together
            /// when LateUpdate removes the entry.
            /// </summary>
            public void Stop(Action onFinish = null)
            {

                if (onFinish != null)
                {
                    if (this.onFinish == null)
                    {
                        this.onFinish = onFinish;
                    }
                    else
                    {
                        this.onFinish += onFinish;
                    }
                }

                stopping = true;
                playback.Stop();
            }
        }
    }
}
