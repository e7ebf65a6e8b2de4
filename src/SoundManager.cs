/*
 * Plays sounds through short-lived Speaker objects, each a GameObject with its own AudioSource.
 * Clips are loaded on first use from the sound asset bundle into the shared SoundJsonData table,
 * indexed by the SoundList value. One-shot speakers destroy themselves when their clip ends, while
 * looping ones are kept in loopSoundList, one per sound ID, so StopBGM and TurnOffAllSound can
 * stop them.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public static class SoundManager
{
    public class Speaker : MonoBehaviour
    {
        private AudioSource source;

        /// <summary>
        /// Must run before any play call, since source stays null until then; CreateSpeaker does
        /// this for you.
        /// </summary>
        public void InitializeSpeaker()
        {
            source = gameObject.AddComponent<AudioSource>();
            this.source.playOnAwake = false;
            this.source.reverbZoneMix = 0;
        }

        public void PlaySoundOnce(SoundList soundID)
        {
            this.source.loop = false;
            this.source.PlayOneShot(SoundJsonData.Table[(int)soundID].AudioData);

            // Destroys the speaker after the clip's length in seconds, so a 1.5 s clip removes it
            // 1.5 s later.
            Destroy(this.gameObject, SoundJsonData.Table[(int)soundID].AudioData.length);
        }

        public void PlaySoundLoop(SoundList soundID)
        {
            SetSound(SoundJsonData.Table[(int)soundID].AudioData);

            this.source.loop = true;
            this.source.Play();
        }

        public void SetSound(AudioClip __clip)
        {
            source.clip = __clip;
        }
        public void SetDontLoadDestroyObject()
        {
            GameObject.DontDestroyOnLoad(gameObject);
        }
        public void TurnOff()
        {
            source.Stop();
            Destroy(this.gameObject);
        }
    }

    private static Dictionary<SoundList, Speaker> loopSoundList = new Dictionary<SoundList, Speaker>();

    /// <summary>
    /// Applied to AudioListener.volume, so it scales all audio output rather than a single speaker.
    /// </summary>
    public static readonly float SoundVolume = 0.1f;

    static SoundManager()
    {
        Initialize();
    }

    /// <summary>
    /// Only looping sounds are tracked here; a speaker destroyed by TurnOff compares equal to null
    /// under Unity's equality, so it reads as not playing.
    /// </summary>
    public static bool IsSoundPlaying(SoundList soundID)
    {
        if (loopSoundList.ContainsKey(soundID))
        {
            return loopSoundList[soundID] != null;
        }

        return false;
    }

    public static Speaker GetSpeaker(SoundList soundID)
    {
        if (loopSoundList.ContainsKey(soundID))
        {
            return loopSoundList[soundID];
        }

        return null;
    }

    public static void Initialize()
    {
        AudioListener.volume = SoundVolume;
        LoadSoundListData();
    }
    public static Speaker CreateSpeaker()
    {

        Speaker speaker = new GameObject("Speaker").AddComponent<Speaker>();
        speaker.InitializeSpeaker();

        return speaker;
    }

    public static void LoadSoundListData()
    {
        G.ResourceManager.LoadDataTable<int, SoundJsonData>("SoundList", ref SoundJsonData.Table, false);
    }

    public static bool LoadSoundData(SoundList soundID)
    {
        if (AssetBundleManager.IsAssetBundleLoaded(AssetBundleManager.AssetBundle_Key_of_Sound))
        {
            SoundJsonData.Table[(int)soundID].AudioData =
                AssetBundleManager.GetAssetBundle(AssetBundleManager.AssetBundle_Key_of_Sound).Bundle
                .LoadAsset<AudioClip>(SoundJsonData.Table[(int)soundID].Name);
            return true;
        }

        return false;
    }

    public static void PlayEffectSound(SoundList soundID, bool isLoop = false)
    {
        if (ClientSettings.EffectSound)
        {
            PlaySound(soundID, isLoop);
        }
    }

    public static void PlayBGM(SoundList soundID, bool isLoop = true)
    {
        if (ClientSettings.BackGroundMusic)
        {
            PlaySound(soundID, isLoop);
        }
    }
    
    public static void StopBGM(SoundList soundID)
    {
        Speaker speaker = null;

        // The entry is left in the dictionary; PlaySound later sees the destroyed speaker as null
        // and replaces it.
        if (loopSoundList.TryGetValue(soundID, out speaker) && speaker != null)
        {
            speaker.TurnOff();
        }
    }

    private static void PlaySound(SoundList soundID, bool isLoop = false)
    {
        if (soundID == SoundList.Sound_None)
        {
            return;
        }

        // Clips load lazily on first play; if the sound bundle is not loaded yet, the sound is
        // skipped.
        if (!SoundJsonData.Table[(int)soundID].IsAudioSourceExist)
        {
            if(!LoadSoundData(soundID))
            {
                return;
            }
        }

        if (!isLoop)
        {
            Speaker speaker = CreateSpeaker();
            speaker.PlaySoundOnce(soundID);
        }
        else
        {
            // A live looping speaker for this ID means nothing new starts; a destroyed one is
            // removed first because Dictionary.Add throws on a duplicate key.
            if (loopSoundList.ContainsKey(soundID))
            {
                if (loopSoundList[soundID] != null)
                {
                    return;
                }
                else
                {
                    loopSoundList.Remove(soundID);
                }
            }

            Speaker speaker = CreateSpeaker();
            speaker.PlaySoundLoop(soundID);

            loopSoundList.Add(soundID, speaker);
        }
    }

    public static void TurnOffAllSound()
    {
        // ToList copies the speakers before TurnOff destroys them, and Clear then drops every
        // entry.
        loopSoundList.Values.Where(x => x != null).ToList().ForEach(x => x.TurnOff());
        loopSoundList.Clear();
    }
}
