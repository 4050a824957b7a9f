// Stand-in for the CRI ADX2 sound middleware (CriWare): holds cue sheets and playbacks, plays nothing.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class CriWare
{
    public struct CpuUsage
    {
        public float last;
        public float average;
        public float peak;
    }

    /// <summary>
    /// A path with no root and no URL scheme is read from the streaming assets folder.
    /// </summary>
    public static bool IsStreamingAssetsPath(string path)
    {
        return !Path.IsPathRooted(path) && !path.Contains("://");
    }

    /// <summary>
    /// Nothing is decoded here, so the sound library uses no memory.
    /// </summary>
    public static uint GetAtomMemoryUsage()
    {
        return 0;
    }

    public static CpuUsage GetAtomCpuUsage()
    {
        return new CpuUsage();
    }
}

public static class CriAtomEx
{
    public struct CueInfo
    {
        public int id;
        public string name;
        public long length;
    }
}

/// <summary>
/// The cue sheets added by name, and the volume of each category.
/// </summary>
public class CriAtom : MonoBehaviour
{
    private static readonly Dictionary<string, CriAtomCueSheet> cueSheets = new Dictionary<string, CriAtomCueSheet>();
    private static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

    public static string DspBusSetting { get; private set; }

    /// <summary>
    /// The sheet holds an ACB only when its file is there; a relative path is taken under the
    /// streaming assets folder.
    /// </summary>
    public static CriAtomCueSheet AddCueSheet(string name, string acbFile, string awbFile, object binding = null)
    {
        var filePath = CriWare.IsStreamingAssetsPath(acbFile) ? Path.Combine(Application.streamingAssetsPath, acbFile) : acbFile;
        var sheet = new CriAtomCueSheet
        {
            name = name,
            acbFile = acbFile,
            awbFile = awbFile,
            acb = File.Exists(filePath) ? new CriAtomExAcb(filePath) : null,
        };
        cueSheets[name] = sheet;
        return sheet;
    }

    public static void RemoveCueSheet(string name)
    {
        cueSheets.Remove(name);
    }

    public static CriAtomCueSheet GetCueSheet(string name)
    {
        CriAtomCueSheet sheet;
        return cueSheets.TryGetValue(name, out sheet) ? sheet : null;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        categoryVolumes[name] = volume;
    }

    public static float GetCategoryVolume(string name)
    {
        float volume;
        return categoryVolumes.TryGetValue(name, out volume) ? volume : 1f;
    }

    public static void AttachDspBusSetting(string settingName)
    {
        DspBusSetting = settingName;
    }
}

public class CriAtomCueSheet
{
    public string name = string.Empty;
    public string acbFile = string.Empty;
    public string awbFile = string.Empty;
    public CriAtomExAcb acb;
}

/// <summary>
/// A loaded ACB file. Its contents are not read: every cue name gets an id of its own and a
/// length of zero.
/// </summary>
public class CriAtomExAcb
{
    private readonly Dictionary<string, int> cueIds = new Dictionary<string, int>();

    public CriAtomExAcb(string path)
    {
        Path = path;
    }

    public string Path { get; private set; }

    public bool GetCueInfo(string cueName, out CriAtomEx.CueInfo info)
    {
        info = new CriAtomEx.CueInfo();
        if (string.IsNullOrEmpty(cueName))
        {
            return false;
        }
        int id;
        if (!cueIds.TryGetValue(cueName, out id))
        {
            id = cueIds.Count;
            cueIds.Add(cueName, id);
        }
        info.id = id;
        info.name = cueName;
        info.length = 0;
        return true;
    }
}

/// <summary>
/// One playback. Nothing is played, so a playback has ended (Removed) as soon as it starts.
/// </summary>
public struct CriAtomExPlayback
{
    public enum Status
    {
        Prep,
        Playing,
        Removed,
    }

    private static uint lastId;

    public CriAtomExPlayback(uint id)
    {
        this.id = id;
    }

    public uint id { get; private set; }

    public Status status
    {
        get { return GetStatus(); }
    }

    internal static CriAtomExPlayback Start()
    {
        lastId++;
        return new CriAtomExPlayback(lastId);
    }

    public Status GetStatus()
    {
        return Status.Removed;
    }

    public void Stop()
    {
    }

    public int GetCurrentBlockIndex()
    {
        return 0;
    }

    public void SetNextBlockIndex(int index)
    {
    }
}

/// <summary>
/// Holds the AISAC values set on it and the playbacks it started.
/// </summary>
public class CriAtomExPlayer
{
    public enum Status
    {
        Stop,
        Prep,
        Playing,
        PlayEnd,
        Error,
    }

    private readonly Dictionary<string, float> aisacs = new Dictionary<string, float>();
    private Status status = Status.Stop;

    public void SetAisacControl(string controlName, float value)
    {
        aisacs[controlName] = value;
    }

    public float GetAisacControl(string controlName)
    {
        float value;
        return aisacs.TryGetValue(controlName, out value) ? value : 0f;
    }

    public void UpdateAll()
    {
    }

    public CriAtomExPlayback Start()
    {
        status = Status.PlayEnd;
        return CriAtomExPlayback.Start();
    }

    public void Stop()
    {
        status = Status.Stop;
    }

    public Status GetStatus()
    {
        return status;
    }
}

/// <summary>
/// A sound source component: remembers its cue sheet and cue, and starts playbacks on its player.
/// </summary>
public class CriAtomSource : MonoBehaviour
{
    public string cueSheet = string.Empty;
    public string cueName = string.Empty;
    public bool use3dPositioning = true;
    public bool androidUseLowLatencyVoicePool;
    public float volume = 1f;

    private CriAtomExPlayer atomPlayer;

    public CriAtomExPlayer player
    {
        get
        {
            if (atomPlayer == null)
            {
                atomPlayer = new CriAtomExPlayer();
            }
            return atomPlayer;
        }
    }

    public CriAtomExPlayback Play()
    {
        return player.Start();
    }

    public CriAtomExPlayback Play(int cueId)
    {
        return player.Start();
    }

    public CriAtomExPlayback Play(string cueName)
    {
        this.cueName = cueName;
        return player.Start();
    }

    public void Stop()
    {
        player.Stop();
    }

    public void SetAisac(string controlName, float value)
    {
        player.SetAisacControl(controlName, value);
    }
}
