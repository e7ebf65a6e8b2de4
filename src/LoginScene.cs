/*
 * Drives the login screen. It picks the title art for the current language and preloads the main
 * menu scene with activation held back. StartLogin then either runs offline startup or checks for
 * an app update and auto-logs in with the last auth type. A successful auth leads to
 * ProcessLoadMainScene, which loads content, applies login data, makes several server calls, loads
 * platform data, initializes the main menu and only then lets the scene activate. The manual login
 * buttons stay hidden while a login attempt runs and come back on failure or when auto login is
 * cut. During an intro replay, the preload is skipped and StartLogin only ends the replay after a
 * delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginScene : SceneObject
{
	/// <summary>
	/// Pairs a language with its title sprite. In Start, a null sprite falls back to the English
	/// entry.
	/// </summary>
	[Serializable]
	public struct TitleTextBox
	{
		public SystemLanguage lang;

		public Sprite img;
	}

	[SerializeField]
	private Transform loginButtonsBox;

	[SerializeField]
	private Button autoLoginCutButton;

	[SerializeField]
	private Image titleTextImage;

	[SerializeField]
	private TitleTextBox[] titleImgs;

	[SerializeField]
	private AudioListener audioListener;

	[SerializeField]
	private Text isTestText;

	[SerializeField]
	private Text versionText;

	[SerializeField]
	private Button googleLoginButton;

	[SerializeField]
	private Button facebookLoginButton;

	[SerializeField]
	private Button gameCenterLoginButton;

	public Text StatusText;

	/// <summary>
	/// Started by Start, ProcessOffline or ProcessLoadMainScene, whichever runs first. Activation
	/// stays off until the main menu has finished SceneInitialize.
	/// </summary>
	private AsyncOperation _mainMenuSceneLoadTask;

	private Coroutine unloadCoroutine;

	/// <summary>
	/// Holds the ProcessLoadMainScene enumerator so CutAutoLogin can stop it. It stays null until
	/// an auth succeeds.
	/// </summary>
	private IEnumerator coroutine;

	public void Awake()
	{
		googleLoginButton.gameObject.SetActive(true);
		gameCenterLoginButton.gameObject.SetActive(false);
		facebookLoginButton.gameObject.SetActive(false);
		// The manual buttons stay hidden until auto login fails or is cut.
		SetAllLoginButton(false);
		isTestText.gameObject.SetActive(BuildConfig.Build != BuildType.Public);
		LocalNotificationManager.OnStartApp();
		versionText.text = "Build_Ver : " + Application.version;
		if (G.IntroReplayManager.IsReplaying)
		{
			UnityEngine.Object.DestroyImmediate(audioListener);
		}
	}

	private void Start()
	{
		int index = 0;
		// titleImgs needs at least LocaleCount + 1 entries unless a match comes earlier. If
		// nothing matches, the sprite set in the scene is kept.
		while (index < LocaleManager.LocaleCount + 1)
		{
			if (LocaleManager.SystemLanguageToIntIndex(titleImgs[index].lang) != ClientSettings.LanguageCode)
			{
				index++;
				continue;
			}
			if (titleImgs[index].img != null)
			{
				titleTextImage.sprite = titleImgs[index].img;
			}
			else
			{
				// First throws if titleImgs has no English entry.
				titleTextImage.sprite = titleImgs.First((TitleTextBox x) => x.lang == SystemLanguage.English).img;
			}
			titleTextImage.SetNativeSize();
			break;
		}
		if (!G.IntroReplayManager.IsReplaying)
		{
			// Loading starts here so it overlaps with login, and activation is held so the scene
			// cannot switch early.
			_mainMenuSceneLoadTask = SceneManager.LoadSceneAsync("01_MainMenuScene");
			_mainMenuSceneLoadTask.allowSceneActivation = false;
		}
		StartCoroutine(PlayIntroSound());
	}

	private IEnumerator PlayIntroSound()
	{
		// Polls each frame until the sound bundle is loaded. It plays the intro BGM only if it is
		// not already playing, so the music is not restarted.
		while (!AssetBundleManager.IsAssetBundleLoaded(AssetBundleManager.AssetBundle_Key_of_Sound))
		{
			yield return null;
		}
		if (!SoundManager.IsSoundPlaying(SoundList.sound_BGM_Intro))
		{
			SoundManager.PlayBGM(SoundList.sound_BGM_Intro, true);
		}
	}

	public void StartLogin()
	{
		Debug.Log("Login:: StartLogin: " + Time.realtimeSinceStartup);
		if (G.IntroReplayManager.IsReplaying)
		{
			// Repeated StartLogin calls during a replay start only one UnloadScene.
			if (unloadCoroutine == null)
			{
				unloadCoroutine = StartCoroutine(UnloadScene());
			}
			return;
		}
		SetAllLoginButton(false);
		// Enabled so the user can stop the auto login that is about to start.
		autoLoginCutButton.interactable = true;
		if (G.IsOfflineMode)
		{
			StartCoroutine(ProcessOffline());
		}
		else
		{
			StartCoroutine(ProcessCheckAppUpdate());
		}
	}

	private IEnumerator UnloadScene()
	{
		yield return new WaitForSeconds(3.5f);
		G.IntroReplayManager.EndPlayIntro();
	}

	private IEnumerator ProcessOffline()
	{
		G.Net.BlockObject.Show(true, true, true);
		G.LoadContentsData();
		if (_mainMenuSceneLoadTask == null)
		{
			_mainMenuSceneLoadTask = SceneManager.LoadSceneAsync("01_MainMenuScene");
			_mainMenuSceneLoadTask.allowSceneActivation = false;
		}
		yield return StartCoroutine(SetSceneLoadAndProgress(_mainMenuSceneLoadTask));
		yield return StartCoroutine(MainMenuSceneScript.SceneInitialize(this));
		// Activation is allowed only after the main menu has initialized, then the block is
		// removed.
		_mainMenuSceneLoadTask.allowSceneActivation = true;
		G.Net.BlockObject.Hide(true, true, true);
	}

	private IEnumerator ProcessCheckAppUpdate()
	{
		NetReply reply = new NetReply();
		reply.SetBlockOnly();
		yield return StartCoroutine(G.Net.ProcessCheckAppUpdate(reply));
		NetCheckAppUpdate info = reply.GetCustomData<NetCheckAppUpdate>();
		if (info.HasUpdate)
		{
			// This loop never exits. After the store is opened, the update popup comes back, so an
			// outdated client never reaches StartAutoLogin.
			while (true)
			{
				bool isClosed = false;
				G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_Update) + "\n" + info.ServerVersion, delegate()
				{
					Application.OpenURL(info.StoreUrl);
					isClosed = true;
				}, false);
				while (!isClosed)
				{
					yield return null;
				}
			}
		}
		// Reached only when the server reports no update.
		StartAutoLogin();
	}

	private void Update()
	{
		// Escape ends a running replay. Otherwise it closes the top popup, and when nothing was
		// closed it offers to quit.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (G.IntroReplayManager.IsReplaying)
			{
				G.IntroReplayManager.EndPlayIntro();
			}
			else if (!G.ActivePopupManager.CloseLastPopup())
			{
				G.ActivePopupManager.OpenAppQuitPopup();
			}
		}
	}

	private void StartAutoLogin()
	{
		// If LastLoginType is null, LoginAndLoadScene reports Fail and shows the manual buttons
		// instead of authenticating.
		LoginAndLoadScene(G.Auth.LastLoginType);
	}

	private void SetAllLoginButton(bool isEnable)
	{
		loginButtonsBox.gameObject.SetActive(isEnable);
	}

	public void CutAutoLogin()
	{
		// Null until an auth succeeds. Once set, this stops the main-scene load before the buttons
		// are shown again.
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
		}
		StatusText.text = "자동로그인이 종료되었습니다.";
		SetAllLoginButton(true);
		autoLoginCutButton.interactable = false;
	}

	public void OnOfflineButtonClick()
	{
		// Offline play clears the saved auth so the next start does not auto-login with it.
		G.Auth.ClearLastAuth();
		// The tables that SetDefault reads are not loaded yet when the intro's language popup was skipped.
		G.LoadContentsData();
		DataHelper.SetDefault(false);
		G.SetOffline();
		StartCoroutine(ProcessOffline());
	}

	public void OnGoogleLoginButtonClick()
	{
		LoginAndLoadScene(AuthType.Google);
	}

	public void OnGameCenterLoginButtonClick()
	{
		LoginAndLoadScene(AuthType.GameCenter);
	}

	public void OnFacebookLoginButtonClick()
	{
		LoginAndLoadScene(AuthType.Facebook);
	}

	public void OnGuestLoginButtonClick()
	{
		LoginAndLoadScene(AuthType.Guest);
	}

	private void LoginAndLoadScene(AuthType? authType, Action<AuthResult> resultCallback = null)
	{
		SetAllLoginButton(false);
		autoLoginCutButton.interactable = true;
		if (authType.HasValue)
		{
			Debug.Log("Login:: StartSocialAuth: " + Time.realtimeSinceStartup);
			G.Net.BlockObject.Show(true, true, true);
			// The block stays up until the platform answers. On failure, the message is a platform
			// line plus the retry-later text, and Guest gets only the retry-later text. The
			// buttons return when the user closes that popup.
			G.Auth.StartSocialAuth(authType.Value, delegate(AuthResult authResult)
			{
				G.Net.BlockObject.Hide(true, true, true);
				if (authResult == AuthResult.Success)
				{
					LoadMainScene(authType.Value);
				}
				else
				{
					string newSomeThingText = string.Empty;
					if (authType.HasValue)
					{
						switch (authType.Value)
						{
						case AuthType.Google:
							newSomeThingText = GameStringManager.GetString(GameStringEnum.str_FailLoggedGoogle) + "\n";
							break;
						case AuthType.Facebook:
							newSomeThingText = GameStringManager.GetString(GameStringEnum.str_FailLoggedFacebook) + "\n";
							break;
						case AuthType.GameCenter:
							newSomeThingText = GameStringManager.GetString(GameStringEnum.str_FailLoggedGoogle) + "\n";
							break;
						}
					}
					newSomeThingText += GameStringManager.GetString(GameStringEnum.str_RetryLater);
					G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(newSomeThingText, delegate()
					{
						SetAllLoginButton(true);
						autoLoginCutButton.interactable = false;
					}, false);
				}
				// resultCallback is called after the success or failure handling, with the same
				// result.
				if (resultCallback != null)
				{
					resultCallback(authResult);
				}
			});
		}
		else
		{
			if (resultCallback != null)
			{
				resultCallback(AuthResult.Fail);
			}
			SetAllLoginButton(true);
			autoLoginCutButton.interactable = false;
		}
	}

	private void LoadMainScene(AuthType authType)
	{
		coroutine = ProcessLoadMainScene(authType);
		StartCoroutine(coroutine);
	}

	private IEnumerator ProcessLoadMainScene(AuthType authType)
	{
		Debug.Log("Login:: Start MainScene Load: " + Time.realtimeSinceStartup);
		G.Net.BlockObject.Show(true, true, true);
		// Without a login result, the load stops here after hiding the block.
		if (G.Auth.LoginResult == null)
		{
			G.Net.BlockObject.Hide(true, true, true);
			yield break;
		}
		Debug.Log("Login:: Start Data Load: " + Time.realtimeSinceStartup);
		// Content tables must be loaded before SetLogin applies the login data.
		yield return StartCoroutine(G.ProcessLoadContentsData());
		Debug.Log("Login:: Start Login: " + Time.realtimeSinceStartup);
		DataHelper.SetLogin(G.Auth.LoginResult);
		if (string.IsNullOrEmpty(G.PlayerDataInfo.Nick))
		{
			// The nickname is set only when empty. The Facebook id is sent only when the player
			// lacks one and the auth supplied one.
			yield return StartCoroutine(G.Net.ProcessSetNickname(new NetReply()));
		}
		if (authType == AuthType.Facebook && string.IsNullOrEmpty(G.PlayerDataInfo.FacebookId) && !string.IsNullOrEmpty(G.Auth.FacebookId))
		{
			yield return StartCoroutine(G.Net.ProcessSetFacebookId(new NetReply(), G.Auth.FacebookId));
		}
		yield return StartCoroutine(G.Net.ProcessSetUid(new NetReply()));
		yield return StartCoroutine(G.Net.ProcessChangePassword(new NetReply()));
		// Offline play count is logged and then reset, so it is reported once.
		if (G.OfflineGamePlayCount > 0)
		{
			G.Net.LogAdd("플레이_오프라인", G.OfflineGamePlayCount);
			G.OfflineGamePlayCount = 0;
		}
		NetReply reply = new NetReply();
		// Run on G.Net and not awaited. It proceeds in parallel, and stopping this scene's
		// coroutines does not stop it.
		G.Net.StartCoroutine(G.Net.ProcessGetPatternLogState(reply));
		Debug.Log("Login:: Igaworks Initialize Start: " + Time.realtimeSinceStartup);
		IgawHelper.Initialize();
		if (G.Auth.IsLogined(AuthType.Facebook))
		{
			IgawHelper.SetInAppActivity("Login_Facebook", string.Empty);
			yield return StartCoroutine(AchievementData.AchivementAddValue(1, 1, delegate(bool id)
			{
				Debug.Log("AchievementClear : " + id);
			}));
		}
		else if (G.Auth.IsLogined(AuthType.Google))
		{
			IgawHelper.SetInAppActivity("Login_Google", string.Empty);
			yield return StartCoroutine(AchievementData.AchivementAddValue(1, 1, delegate(bool id)
			{
				Debug.Log("AchievementClear : " + id);
			}));
		}
		else if (G.Auth.IsLogined(AuthType.Guest))
		{
			IgawHelper.SetInAppActivity("Login_Guest", string.Empty);
		}
		Debug.Log("Login:: Start Achievement and Leaderboard Load: " + Time.realtimeSinceStartup);
		G.LoadPlatformAchievements();
		G.LoadLeaderboardScore();
		Debug.Log("Login:: Achievement and Leaderboard Load Complete: " + Time.realtimeSinceStartup);
		// Keeps the block shown whenever no popup is open while the scene loads. It is stopped
		// once activation is allowed.
		Coroutine showBlockRoutine = StartCoroutine(ShowBlockObj());
		if (SoundManager.IsSoundPlaying(SoundList.sound_BGM_Intro))
		{
			SoundManager.StopBGM(SoundList.sound_BGM_Intro);
		}
		if (_mainMenuSceneLoadTask == null)
		{
			_mainMenuSceneLoadTask = SceneManager.LoadSceneAsync("01_MainMenuScene");
			_mainMenuSceneLoadTask.allowSceneActivation = false;
		}
		// The load must reach the 0.9 progress mark before SceneInitialize runs.
		yield return StartCoroutine(SetSceneLoadAndProgress(_mainMenuSceneLoadTask));
		Debug.Log("Login:: MainScene Load Complete: " + Time.realtimeSinceStartup);
		yield return StartCoroutine(MainMenuSceneScript.SceneInitialize(this));
		Debug.Log("Login:: MainScene Initialize Complete: " + Time.realtimeSinceStartup);
		G.Net.BlockObject.Hide(true, true, true);
		_mainMenuSceneLoadTask.allowSceneActivation = true;
		StopCoroutine(showBlockRoutine);
	}

	private IEnumerator SetSceneLoadAndProgress(AsyncOperation async)
	{
		async.allowSceneActivation = false;
		// Unity holds progress at 0.9 while allowSceneActivation is false, so 0.9 means fully
		// loaded but waiting.
		while (async.progress < 0.9f)
		{
			yield return null;
		}
	}

	private IEnumerator ShowBlockObj()
	{
		PopupManager popupManager = G.ActivePopupManager;
		while (true)
		{
			// Re-checked every frame: the block is hidden while any popup is open and shown again
			// when none are.
			if (popupManager.NowOpendPopupCount > 0)
			{
				if (G.Net.BlockObject.IsEnabled)
				{
					G.Net.BlockObject.Hide(true, true, true);
				}
			}
			else if (!G.Net.BlockObject.IsEnabled)
			{
				G.Net.BlockObject.Show(true, true, true);
			}
			yield return null;
		}
	}
}
