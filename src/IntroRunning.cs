/*
 * Plays the intro animation while the login scene loads in the background with activation held
 * back. That scene is allowed to activate when the animation's OnEnd event fires or when Escape is
 * pressed on a replay. Start picks between two paths. The first-run path may wait for a
 * language-selection popup first and records the intro as seen. The replay path loads the login
 * scene additively and afterwards unloads the intro scene. The static sceneLoadCoroutine keeps
 * OnEnd and Escape from starting a second activation coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroRunning : MonoBehaviour
{
    [SerializeField] AudioListener audioListener;

    /// <summary>
    /// True while the language popup is up; Update reads it to keep that popup open on Escape.
    /// </summary>
    private bool isSelectLang = false;

    /// <summary>
    /// Created with allowSceneActivation false, so the load stops at progress 0.9 until it is
    /// released.
    /// </summary>
    private AsyncOperation _loginSceneLoadAsyncOperation = null;

    void Start()
    {
        if (G.IntroReplayManager.IsReplaying)
        {
            // Replays remove this scene's AudioListener before starting.
            DestroyImmediate(audioListener);
            StartCoroutine(StartIntroForReshow());
        }
        else
        {
			StartCoroutine(StartIntro());
		}
    }

    public void OnStartIntroReady()
    {
        Debug.Log("Login:: OnStartIntroReady: " + Time.realtimeSinceStartup);
    }

    public void OnStartIntroAni()
    {
        Debug.Log("Login:: OnStartIntroAni: " + Time.realtimeSinceStartup);
    }

    IEnumerator StartIntroForReshow()
    {
        GetComponent<Animator>().enabled = true;

        // sceneLoadCoroutine is static and outlives the scene, so it is cleared here to let this
        // replay start its own activation.
        sceneLoadCoroutine = null;
        _loginSceneLoadAsyncOperation = SceneManager.LoadSceneAsync("LoginScene", LoadSceneMode.Additive);
        _loginSceneLoadAsyncOperation.allowSceneActivation = false;

        GetComponent<Animator>().SetBool("start", true);

        yield return StartCoroutine(LoadAndPlayIntroSound());
    }

    IEnumerator StartIntro()
    {
		Debug.Log("Login:: StartIntro: " + Time.realtimeSinceStartup);

		GetComponent<Animator>().enabled = true;

        IgawHelper.SetNewUserActivity((int)IGAW_ACTIVITY_TYPE.NEW_USER_STEP_3_ATTRIBUTE, "Intro", string.Empty);
        IgawHelper.SetInAppActivity("Intro", string.Empty);

        // The language popup appears only when no language has been saved yet.
        if (!PlayerPrefs.HasKey("languageSettings"))
        {
            isSelectLang = true;
            G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_LangSelect).GetComponent<SelectLangPopup>().InitPopup(false);

            // Waits until every popup is closed, not just the language one, before loading the
            // login scene.
            while (G.ActivePopupManager.NowOpendPopupCount > 0)
            {
                yield return null;
            }

            isSelectLang = false;
        }

        // Unlike the replay path, this load is single mode, so the login scene replaces the intro
        // scene when it activates.
        _loginSceneLoadAsyncOperation = SceneManager.LoadSceneAsync("LoginScene");
        _loginSceneLoadAsyncOperation.allowSceneActivation = false;

        GetComponent<Animator>().SetBool("start", true);

        yield return StartCoroutine(LoadAndPlayIntroSound());

		Debug.Log("Login:: StartIntro End: " + Time.realtimeSinceStartup);
	}

    IEnumerator LoadAndPlayIntroSound()
    {
        // Polls once per frame so that PlayBGM runs only after the sound asset bundle is loaded.
        while (AssetBundleManager.IsAssetBundleLoaded(AssetBundleManager.AssetBundle_Key_of_Sound) == false)
        {
            yield return null;
        }

        // Starts the looping intro BGM only when it is not already playing, so a second call does
        // not restart it.
        if (SoundManager.IsSoundPlaying(SoundList.sound_BGM_Intro) == false)
        {
            SoundManager.PlayBGM(SoundList.sound_BGM_Intro, true);

            SoundManager.Speaker speaker = SoundManager.GetSpeaker(SoundList.sound_BGM_Intro);
            if (speaker != null)
            {
                speaker.SetDontLoadDestroyObject();
            }
        }
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (G.IntroReplayManager.IsReplaying)
            {
                if (sceneLoadCoroutine == null)
                {
                    sceneLoadCoroutine = StartCoroutine(LoadLoginScene_ForReShow());
                }
            }
            else
            {
                if (isSelectLang)
                {
                    // During language selection the language popup itself counts as one open
                    // popup, so only popups above it are closed; with none above it, Escape falls
                    // through to the quit popup.
                    if (G.ActivePopupManager.NowOpendPopupCount > 1)
                    {
                        G.ActivePopupManager.CloseLastPopup();
                        return;
                    }
                }
                else
                {
                    if (G.ActivePopupManager.NowOpendPopupCount > 0)
                    {
                        G.ActivePopupManager.CloseLastPopup();
                        return;
                    }
                }

                // Reached only when no popup was closed.
                G.ActivePopupManager.OpenAppQuitPopup();
            }
        }
    }

    IEnumerator SceneUnload()
    {
        // Called after the additive login scene activates on a replay, to remove the intro scene.
        AsyncOperation async = SceneManager.UnloadSceneAsync("03_Intro");

        while (async.isDone == false)
        {
            yield return null;
        }
    }
    
    // 이 메서드는 IntroScene.unity의 이벤트에 정의되어 있습니다.
    public void OnEnd(int endVal)
    {
        Debug.Log("Login:: Intro OnEnd: " + Time.realtimeSinceStartup);

        if (G.IntroReplayManager.IsReplaying)
        {
            if (sceneLoadCoroutine == null)
            {
                sceneLoadCoroutine = StartCoroutine(LoadLoginScene_ForReShow());
            }
        }
        else
        {
            Debug.Log("AniEnd : " + endVal);
            IgawHelper.SetNewUserActivity((int)IGAW_ACTIVITY_TYPE.NEW_USER_STEP_6_INTRO_SKIP, "Intro_skip", string.Empty);
            IgawHelper.SetInAppActivity("Intro_skip", string.Empty);
            // ShowCI skips the intro on later launches when this key holds any value other than
            // -1.
            PlayerPrefs.SetInt("haveSeenIntro", endVal);

            if (sceneLoadCoroutine == null)
            {
                sceneLoadCoroutine = StartCoroutine(LoadLoginScene());
            }
        }
    }

    IEnumerator LoadLoginScene()
    {
        if (_loginSceneLoadAsyncOperation == null)
        {
            _loginSceneLoadAsyncOperation = SceneManager.LoadSceneAsync("LoginScene");
            _loginSceneLoadAsyncOperation.allowSceneActivation = false;
        }

        Debug.Log("Login:: LoadLoginScene End 1: " + Time.realtimeSinceStartup);

        // Unity holds a load with activation disallowed at progress 0.9, so this loop ends when
        // loading is done but the scene is not yet active.
        while (_loginSceneLoadAsyncOperation.progress < 0.9f)
        {
            yield return null;
        }

        // Cleared before activation, so the guard in OnEnd and Update does not stay set.
        sceneLoadCoroutine = null;

        Debug.Log("Login:: LoadLoginScene End 2: " + Time.realtimeSinceStartup);
        _loginSceneLoadAsyncOperation.allowSceneActivation = true;
    }

    IEnumerator LoadLoginScene_ForReShow()
    {
        if (_loginSceneLoadAsyncOperation == null)
        {
            // Only used when no load has started yet; on the usual replay path,
            // StartIntroForReshow has already begun an additive load.
            _loginSceneLoadAsyncOperation = SceneManager.LoadSceneAsync("LoginScene");
            _loginSceneLoadAsyncOperation.allowSceneActivation = false;
        }

        while (_loginSceneLoadAsyncOperation.progress < 0.9f)
        {
            yield return null;
        }

        sceneLoadCoroutine = null;

        _loginSceneLoadAsyncOperation.allowSceneActivation = true;


        // Waits for the intro scene to finish unloading after the login scene is released.
        yield return StartCoroutine(SceneUnload());
    }

    /// <summary>
    /// Static, so one guard is shared by every instance and persists across scene loads; null means
    /// no activation coroutine is running.
    /// </summary>
    static Coroutine sceneLoadCoroutine = null;
}
