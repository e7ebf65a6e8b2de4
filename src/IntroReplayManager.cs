/*
 * Replays the intro by loading the "03_Intro" scene additively and stopping the main-scene music.
 * EndPlayIntro then unloads the scene named "LoginScene", restores main-scene music, clears
 * isReplaying and runs the callback that StartPlayIntro stored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroReplayManager : MonoBehaviour {

    bool isReplaying;
    public bool IsReplaying { get { return isReplaying; } }

    System.Action _introEndCallback;

    public void StartPlayIntro(System.Action introEndCallback) {

        _introEndCallback = introEndCallback;
        StartCoroutine(StartPlayIntro_Coroutine());
    }

    IEnumerator StartPlayIntro_Coroutine() {

        // A second start while replaying loads nothing, but the callback field above has already
        // been replaced, so EndPlayIntro runs the newest callback.
        if (isReplaying)
        {
            yield break;
        }

        isReplaying = true;

        SoundManager.StopBGM(SoundList.Sound_BGM_MainScene_01);
        SoundManager.StopBGM(SoundList.Sound_BGM_MainScene_02);

        // Scene
        AsyncOperation async = SceneManager.LoadSceneAsync("03_Intro", LoadSceneMode.Additive);

        while(!async.isDone)
        {
            yield return null;
        }
    }

    public void EndPlayIntro() {

        StartCoroutine(EndPlayIntro_Coroutine());
    }

    IEnumerator EndPlayIntro_Coroutine() {

        AsyncOperation unloadAsync = SceneManager.UnloadSceneAsync("LoginScene");

        yield return unloadAsync;

        SoundManager.StopBGM(SoundList.sound_BGM_Intro);
        SoundManager.PlayBGM(SoundList.Sound_BGM_MainScene_01, true);

        isReplaying = false;

        if (_introEndCallback != null)
        {
            _introEndCallback();
        }
    }
}
