/*
 * Plays named audio clips through a pool of AudioSources kept on child objects of this controller.
 * Initialize must run first: it indexes the SoundDataMap list by Name and sets the global listener
 * volume, and until then every lookup misses and Play returns null. Play borrows the first idle
 * pooled source, or creates one, renames it to the sound name and starts the clip; Stop later
 * finds sources by that name. LoadSound, LoadSoundAll and Unload preload or release clip data
 * without touching the pool.
 */
using UnityEngine;

using System.Collections.Generic;

[System.Serializable]
public class SoundData
{
    public string Name;
    public SoundDataType Type;

    public AudioClip AudioClip;
    /// <summary>
    /// Copied onto the AudioSource's volume each time this sound is played.
    /// </summary>
    public float InitialVolume;
}

public class SoundDataMap : MonoBehaviour
{
    public List<SoundData> SoundDataList;
}

public class SoundController : MonoBehaviour
{
    [SerializeField]
    private SoundDataMap SoundDataMap;
    public float InitialMasterVolume;

    /// <summary>
    /// Reads and writes AudioListener.volume, which is global to the scene, not limited to this
    /// controller's sources.
    /// </summary>
    public float MasterVolume
    {
        get { return AudioListener.volume; }
        set { AudioListener.volume = value; }
    }


    private Dictionary<string, SoundData> _soundDataMap = new Dictionary<string, SoundData>();
    /// <summary>
    /// Pool of sources made by CreateAudioSource; idle entries are reused and the list is only
    /// cleared by Initialize, so it grows to the largest number of sounds playing at once.
    /// </summary>
    private List<AudioSource> _addtionalAudioSources = new List<AudioSource>();

    public void Initialize()
    {
        _soundDataMap.Clear();
        _addtionalAudioSources.Clear();

        AudioListener.volume = InitialMasterVolume;

        foreach (var item in SoundDataMap.SoundDataList)
        {
            // Dictionary.Add throws if two entries share a Name, so names in the list must be
            // unique.
            _soundDataMap.Add(item.Name, item);
        }
    }

    private AudioSource CreateAudioSource()
    {
        var gameObject = this.gameObject.AddChild();
        var audioSource = gameObject.AddComponent<AudioSource>();

        // playOnAwake is off so the new source stays silent until Play assigns a clip and starts
        // it.
        audioSource.playOnAwake = false;
        audioSource.loop = false;

        return audioSource;
    }

    public void LoadSound(string soundName)
    {
        SoundData soundData;

        if (_soundDataMap.TryGetValue(soundName, out soundData))
        {
            soundData.AudioClip.LoadAudioData();
        }
    }

    public void LoadSoundAll(string bgmName)
    {
        foreach (var soundData in SoundDataMap.SoundDataList)
        {
            // Skips sounds of the default SoundDataType except the one named bgmName; with bgmName
            // "Title", a default-type sound "Title" is loaded, other default-type sounds are not,
            // and every non-default-type sound is loaded.
            if (soundData.Type == default(SoundDataType) && soundData.Name != bgmName)
            {
                continue;
            }

            LoadSound(soundData.Name);
        }
    }

    public void Unload()
    {
        foreach (var item in _soundDataMap)
        {
            item.Value.AudioClip.UnloadAudioData();
        }
    }

    public SoundData GetSoundData(string soundName)
    {
        // The indexer throws KeyNotFoundException for an unknown name, unlike Play, which returns
        // null.
        return _soundDataMap[soundName];
    }

    public AudioSource PlayBgm(string soundName, bool loop = true)
    {
        // Returns null when music is switched off in ClientSettings, so callers must check the
        // result.
        if (ClientSettings.BackGroundMusic == false)
        {
            return null;
        }

        return Play(soundName, loop);
    }

    public AudioSource PlayEffect(string soundName, bool loop = false)
    {
        if (ClientSettings.EffectSound == false)
        {
            return null;
        }

        return Play(soundName, loop);
    }

    public AudioSource Play(string soundName, bool loop = false)
    {
        SoundData soundData;

        if (_soundDataMap.TryGetValue(soundName, out soundData))
        {
            var audioSource = GetPlayableAudioSource(soundName);

            audioSource.clip = soundData.AudioClip;
            audioSource.volume = soundData.InitialVolume;
            audioSource.loop = loop;
            audioSource.Play();

            return audioSource;
        }

        return null;
    }

    public void Stop(string soundName)
    {
        foreach (var audioSource in _addtionalAudioSources)
        {
            // Matches the GameObject name set by GetPlayableAudioSource, so every playing source
            // started under this sound name is stopped.
            if (audioSource.name == soundName && audioSource.isPlaying)
            {
                audioSource.Stop();
            }
        }
    }

    public void StopAll()
    {
        foreach (var audioSource in _addtionalAudioSources)
        {
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }
        }
    }

    private AudioSource GetPlayableAudioSource(string soundName)
    {
        SoundData soundData;

        if (_soundDataMap.TryGetValue(soundName, out soundData))
        {
            foreach (var audioSource in _addtionalAudioSources)
            {
                // The first idle source wins; its earlier name is overwritten, so Stop no longer
                // reaches it under the old sound.
                if (audioSource.isPlaying == false)
                {
                    audioSource.name = soundName;
                    return audioSource;
                }
            }

            var newAudioSource = CreateAudioSource();
            _addtionalAudioSources.Add(newAudioSource);
            newAudioSource.name = soundName;
            return newAudioSource;
        }

        return null;
    }
}
