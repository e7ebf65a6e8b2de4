/*
 * Runs first at launch. It initializes the global G services and game strings, and shows the
 * network block overlay. It then starts loading either LoginScene or the intro scene, depending on
 * whether haveSeenIntro was saved. The coroutine waits until the load reaches 0.9, then hides the
 * overlay and lets the scene activate.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShowCI : MonoBehaviour
{
    [SerializeField] CanvasGroup alphaGroup;
    [SerializeField] Image googleLogo;
    [SerializeField] Image ciImg;

    private AsyncOperation _afterSceneLoadTask = null;

    void Start()
    {
        googleLogo.gameObject.SetActive(false);
        ciImg.gameObject.SetActive(false);

        Debug.Log("Login:: G.Init Start: " + Time.realtimeSinceStartup);
        G.Init();

        // 아직 Login용 로딩바(Login.unity에)가 초기화가 안되어있음.
        G.Net.BlockObject.Show(true, true, true);

        Debug.Log("Login:: G.Init End: " + Time.realtimeSinceStartup);

        IgawHelper.SetNewUserActivity((int)IGAW_ACTIVITY_TYPE.NEW_USER_STEP_0_LOGO, "Logo", string.Empty);
        IgawHelper.SetInAppActivity("Logo", string.Empty);

        Debug.Log("Login:: GameStringManager.Init Start: " + Time.realtimeSinceStartup);
        GameStringManager.Init();
        Debug.Log("Login:: GameStringManager.Init End: " + Time.realtimeSinceStartup);

        // -1 is the default when the key is missing; IntroRunning.OnEnd writes the key.
        if (PlayerPrefs.GetInt("haveSeenIntro", -1) != -1)
        {
            _afterSceneLoadTask = SceneManager.LoadSceneAsync("LoginScene");
        }
        else
        {
            _afterSceneLoadTask = SceneManager.LoadSceneAsync("03_Intro");
        }

        _afterSceneLoadTask.allowSceneActivation = false;
        Debug.Log("Login:: Intro LoadSceneAsync End: " + Time.realtimeSinceStartup);

        StartCoroutine(ShowCICoroutine());
    }

    IEnumerator ShowCICoroutine()
    {
        float timeSav = 0;
        
        // Loads with activation turned off stop at 0.9, so reaching it means loading is done.
        while (_afterSceneLoadTask.progress < 0.9f)
        {
            Debug.Log(_afterSceneLoadTask.priority);
            yield return null;
        }

        G.Net.BlockObject.Hide(true, true, true);

        _afterSceneLoadTask.allowSceneActivation = true;
        Debug.Log("Login:: ShowCICoroutine End: " + Time.realtimeSinceStartup);
    }
}
