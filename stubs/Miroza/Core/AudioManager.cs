// Working replacement of the maker's AudioManager, written from the game's callers. A device stand-in: nothing is heard;
// it keeps what is playing (CurrentMusic, the sound effects started) and logs it. The music and sfx switches are saved.
using System;
using System.Collections.Generic;
using Miroza.SaveData;
using UnityEngine;

public class AudioManager
{
    static AudioManager s_Instance;

    string m_RequestedMusic;
    readonly List<Action> m_MusicOnCallbacks = new List<Action>();

    /// <summary>The music that sounds now (null when none, or when the music switch is off).</summary>
    public string CurrentMusic { get; private set; }
    /// <summary>Every sound effect started, in order.</summary>
    public readonly List<string> PlayedSfx = new List<string>();
    /// <summary>True between PauseSound and ResumeSound (a video plays).</summary>
    public bool Paused { get; private set; }

    public static AudioManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new AudioManager();
            }
            return s_Instance;
        }
    }

    /// <summary>The music switch. Off stops the music; on starts the last music asked for and calls the music-on callbacks.</summary>
    public bool Music
    {
        get { return Settings.Music; }
        set
        {
            if (value == Settings.Music)
            {
                return;
            }
            Settings.Music = value;
            SaveDataUtils.Save<AudioSettingsData>();
            Debug.Log("AudioManager: music " + (value ? "on" : "off"));
            if (!value)
            {
                CurrentMusic = null;
                return;
            }
            CurrentMusic = m_RequestedMusic;
            foreach (Action callback in m_MusicOnCallbacks.ToArray())
            {
                callback();
            }
        }
    }

    /// <summary>The sound effect switch. Off stops the sound effects; while off none starts.</summary>
    public bool Sfx
    {
        get { return Settings.Sfx; }
        set
        {
            if (value == Settings.Sfx)
            {
                return;
            }
            Settings.Sfx = value;
            SaveDataUtils.Save<AudioSettingsData>();
            Debug.Log("AudioManager: sfx " + (value ? "on" : "off"));
            if (!value)
            {
                StopSfx();
            }
        }
    }

    static AudioSettingsData Settings
    {
        get { return SaveDataUtils.GetSaveData<AudioSettingsData>(); }
    }

    public void AddMusicOnCallback(Action callback)
    {
        if (callback != null && !m_MusicOnCallbacks.Contains(callback))
        {
            m_MusicOnCallbacks.Add(callback);
        }
    }

    public void RemoveMusicOnCallback(Action callback)
    {
        m_MusicOnCallbacks.Remove(callback);
    }

    /// <summary>Starts a music track in a loop (the same track already playing goes on).</summary>
    public void PlayMusic(string name)
    {
        m_RequestedMusic = name;
        if (!Music)
        {
            Debug.Log("AudioManager: music " + name + " (music off)");
            return;
        }
        if (CurrentMusic == name)
        {
            return;
        }
        CurrentMusic = name;
        Debug.Log("AudioManager: music " + name);
    }

    /// <summary>Records a sound effect as started (on a device, loop keeps it until StopSfx, stopOthers stops the others first).</summary>
    public void PlaySfx(string name, bool loop = false, bool stopOthers = false)
    {
        if (!Sfx || Paused)
        {
            return;
        }
        PlayedSfx.Add(name);
        Debug.Log("AudioManager: sfx " + name + (loop ? " (loop)" : ""));
    }

    /// <summary>
    /// Only logs here: no sound is stopped, and PlayedSfx keeps every entry it has recorded.
    /// </summary>
    public void StopSfx()
    {
        Debug.Log("AudioManager: sfx stopped");
    }

    public void PauseSound()
    {
        Paused = true;
        Debug.Log("AudioManager: paused");
    }

    public void ResumeSound()
    {
        Paused = false;
        Debug.Log("AudioManager: resumed");
    }

    /// <summary>The saved switches (AudioSettings.json in the save folder).</summary>
    class AudioSettingsData : ISaveData
    {
        public bool Music = true;
        public bool Sfx = true;

        public string SaveTag()
        {
            return "AudioSettings";
        }

        public string SaveAsJson()
        {
            LitJson.JsonData json = new LitJson.JsonData();
            json["music"] = Music;
            json["sfx"] = Sfx;
            return json.ToJson();
        }

        public void LoadFromJson(string json)
        {
            LitJson.JsonData data = LitJson.JsonMapper.ToObject(json);
            Music = data.TryGetString("music", "True") == "True";
            Sfx = data.TryGetString("sfx", "True") == "True";
        }
    }
}
