// Working replacement of the maker's VideoPlayManager, written from the game's callers. A device stand-in: nothing is
// shown; it logs which video plays and calls back as the video ends, in the next frame.
using System;
using UnityEngine;

public class VideoPlayManager
{
    static VideoPlayManager s_Instance;

    /// <summary>The last video asked for.</summary>
    public string LastVideo { get; private set; }

    public static VideoPlayManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new VideoPlayManager();
            }
            return s_Instance;
        }
    }

    public void PlayVideo(string name, Action onEnd)
    {
        LastVideo = name;
        Debug.Log("VideoPlayManager: video " + name);
        Engine.RunNextFrame(() =>
        {
            Debug.Log("VideoPlayManager: video " + name + " ended");
            if (onEnd != null)
            {
                onEnd();
            }
        });
    }
}
