// Stand-in of the Wwise sound engine's C# API: base paths, banks, and events that are only kept,
// not heard.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum AKRESULT
{
    AK_Success = 1,
    AK_FileNotFound = 66,
    AK_PathNotFound = 67,
}

public class AkGameObj : MonoBehaviour
{
}

public static class AkSoundEngine
{
    private static readonly List<string> basePaths = new List<string>();
    private static uint banksLoaded;
    private static uint lastPlayingId;

    /// <summary>What plays now, in the order it was posted; StopAll takes an object's sounds off.</summary>
    public static readonly List<(string eventName, GameObject gameObject)> Playing = new List<(string, GameObject)>();

    public static AKRESULT AddBasePath(string path)
    {
        if (!Directory.Exists(path)) return AKRESULT.AK_PathNotFound;
        basePaths.Add(path);
        return AKRESULT.AK_Success;
    }

    public static AKRESULT LoadBank(string fileName, out uint bankId)
    {
        bankId = 0;
        foreach (string path in basePaths)
        {
            if (File.Exists(Path.Combine(path, fileName)))
            {
                bankId = ++banksLoaded;
                return AKRESULT.AK_Success;
            }
        }
        return AKRESULT.AK_FileNotFound;
    }

    /// <summary>Plays only once a bank is loaded, and answers the playing id, or 0.</summary>
    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        if (banksLoaded == 0) return 0;
        Playing.Add((eventName, gameObject));
        Console.WriteLine($"[Wwise] {eventName} on {gameObject.name}");
        return ++lastPlayingId;
    }

    public static void StopAll(GameObject gameObject)
    {
        Playing.RemoveAll(sound => ReferenceEquals(sound.gameObject, gameObject));
    }
}
