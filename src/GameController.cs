/*
 * Runs one play session. Initialize loads the map, links the child controllers to this object and
 * sets them up one after another, then broadcasts OnInitialize. StartGame computes the per-step HP
 * drain and starts each registered controller. FixedUpdate drains HP and counts play time only
 * while IsPlayingGame holds. Events go out through the On* methods, each forwarding its arguments
 * to every registered listener in registration order.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
	public DayPostProcessing DayPostProcessing;

	/// <summary>
	/// Null until Initialize loads it; StartGame reads Map.HpDecreaseMultiplier, so StartGame must
	/// come after Initialize.
	/// </summary>
	private Map _map;
	/// <summary>
	/// Starts false and changes only through SetInput, so IsInputEnable stays false until
	/// SetInput(true) is called.
	/// </summary>
	private bool _isInput;

	/// <summary>
	/// Initialize fills this in the order Item, Background, Obstacle, Player, GhostPlayer,
	/// FeedbackLine, plus anything passed to AddGameControlObject. StartGame walks it forward and
	/// Unload walks it backward.
	/// </summary>
	private List<GameControlObject> _gameControlObjects = new List<GameControlObject>();
	/// <summary>
	/// The same listener can be added twice, and it then receives every event twice; RemoveListener
	/// drops only one copy.
	/// </summary>
	private readonly List<GameControlListener> _listeners = new List<GameControlListener>();

	public BackgroundController Background { get; private set; }
	public ObstacleController Obstacle { get; private set; }
	public PlayerController Player { get; private set; }
	public GhostPlayerController GhostPlayer { get; private set; }
	public ItemController Item { get; private set; }
	public FeedbackLineController FeedbackLine { get; private set; }
	public SoundController Sound { get; private set; }
	public EffectManager Effect { get; private set; }

	public Map Map
	{
		get { return _map; }
	}

	public float StartTime { get; private set; }
	public float PlayTime { get; private set; }

	public bool IsInitialized { get; private set; }
	public bool IsReady { get; private set; }
	public bool IsGameEnd { get; private set; }
	/// <summary>
	/// True only while the game is playing, SetInput(true) has been called and the player is
	/// neither in the start advantage nor dashing.
	/// </summary>
	public bool IsInputEnable
	{
		get { return IsPlayingGame && _isInput && !Player.IsStartAdvantage && !Player.IsDash; }
	}

	/// <summary>
	/// The main camera's local position when the game was set up, where it returns after a shake.
	/// </summary>
	public Vector3 DefaultCameraPosition { get; private set; }

	public bool IsPlayingGame
	{
		// A time scale of 0 makes this false, which also stops the HP drain and PlayTime in
		// FixedUpdate. IsInitialized is set only by StartGame, so this stays false through
		// loading.
		get { return IsInitialized && IsReady && Time.timeScale > 0.0f && IsGameEnd == false; }
	}

	public float HpDecreasePerFrame { get; private set; }

	/// <summary>
	/// Do not add or remove listeners inside a callback: the broadcast foreach loops throw if the
	/// list changes while they enumerate it.
	/// </summary>
	public void AddListener(GameControlListener listener)
	{
		_listeners.Add(listener);
	}

	public void RemoveListener(GameControlListener listener)
	{
		_listeners.Remove(listener);
	}

	/// <summary>
	/// This does not call SetController, so the caller must link the object. Adding the same object
	/// twice makes it start and unload twice.
	/// </summary>
	public void AddGameControlObject(GameControlObject obj)
	{
		_gameControlObjects.Add(obj);
	}
		
	public IEnumerator Initialize()
	{
		Time.timeScale = 1.0f;
		DefaultCameraPosition = Camera.main.transform.localPosition;

		Debug.Log("GameInit:: Contoller Object Create: " + Time.realtimeSinceStartup);

		// Resource Load
		string mapFileName = string.Format("Map/Map.{0}", G.GameStartInfo.MapId);
		// The path is built from the start info; for example, MapId 3 gives "Map/Map.3".
		_map = G.ResourceManager.LoadData<Map>(mapFileName);

		// Create Controller Object & Initialize
		Effect = GetComponentInChildren<EffectManager>();

		// Item Controller
		Item = GetComponentInChildren<ItemController>();
		// Each of these controllers must exist under this object. If one is missing,
		// GetComponentInChildren returns null and the SetController call throws.
		Item.SetController(this);
		_gameControlObjects.Add(Item);

		// Background Controller
		Background = GetComponentInChildren<BackgroundController>();
		Background.SetController(this);
		_gameControlObjects.Add(Background);			

		// Obstacle Controller
		Obstacle = GetComponentInChildren<ObstacleController>();
		Obstacle.SetController(this);
		_gameControlObjects.Add(Obstacle);				

		// Player Controller
		Player = GetComponentInChildren<PlayerController>();
		Player.SetController(this);
		_gameControlObjects.Add(Player);

		// GhostPlayer Controller
		GhostPlayer = GetComponentInChildren<GhostPlayerController>();
		GhostPlayer.SetController(this);
		_gameControlObjects.Add(GhostPlayer);

		// FeedbackLine Controller
		FeedbackLine = GetComponentInChildren<FeedbackLineController>();
		FeedbackLine.SetController(this);
		_gameControlObjects.Add(FeedbackLine);

		// Sound Controller
		Debug.Log("GameInit:: SoundController Init Start: " + Time.realtimeSinceStartup);
		GameObject soundControllerObject = G.ResourceManager.LoadPrefab("Sounds/SoundController");
		soundControllerObject = Instantiate(soundControllerObject);
		soundControllerObject.name = "_soundController";

		Sound = soundControllerObject.GetComponent<SoundController>();
		Sound.Initialize();
		Sound.LoadSoundAll(G.GamePlayData.BgmName);
		Debug.Log("GameInit:: Contoller Object Create End: " + Time.realtimeSinceStartup);

		// Setup finishes before OnInitialize is broadcast, so listeners only see fully set-up
		// controllers.
		yield return StartCoroutine(ProceesInitialize());
		Debug.Log("GameInit:: Contoller Object Initialize End: " + Time.realtimeSinceStartup);

		OnInitialize();
	}

	/// <summary>
	/// Sets up one controller at a time, with each coroutine finishing before the next starts.
	/// Player and GhostPlayer set up synchronously between Obstacle and FeedbackLine.
	/// </summary>
	private IEnumerator ProceesInitialize()
	{
		Debug.Log("GameInit:: Effect Initialize: " + Time.realtimeSinceStartup);
		yield return StartCoroutine(Effect.ProcessInitialize());

		Debug.Log("GameInit:: Item Initialize: " + Time.realtimeSinceStartup);
		yield return StartCoroutine(Item.ProcessInitialize());

		Debug.Log("GameInit:: Background Initialize: " + Time.realtimeSinceStartup);
		yield return StartCoroutine(Background.ProcessInitialize());

		Debug.Log("GameInit:: Obstacle Initialize: " + Time.realtimeSinceStartup);
		yield return StartCoroutine(Obstacle.ProcessInitialize());

		Debug.Log("GameInit:: Player Initialize: " + Time.realtimeSinceStartup);
		Player.Initialize();

		Debug.Log("GameInit:: GhostPlayer Initialize: " + Time.realtimeSinceStartup);
		GhostPlayer.Initialize();

		Debug.Log("GameInit:: FeedbackLine Initialize: " + Time.realtimeSinceStartup);
		yield return StartCoroutine(FeedbackLine.ProcessInitialize());
	}

	public void Unload()
	{
		// Walking backward unloads controllers in the reverse of the order they were added,
		// FeedbackLine first and Item last.
		for (int i = _gameControlObjects.Count - 1; i >= 0; i--)
		{
			_gameControlObjects[i].Unload();
		}

		// Sound and Effect are not in the list, so they are unloaded separately after the
		// controllers. Effect's coroutines are stopped before its Unload is called.
		Sound.Unload();
		Effect.StopAllCoroutines();
		Effect.Unload();

		AssetBundleManager.UnloadCharacterImageBundle();
		AssetBundleManager.UnloadCharacterSpineBundle();
		AssetBundleManager.UnloadGameResource();
		AssetBundleManager.UnloadGameUi();
	}

	public void SetReady(bool ready)
	{
		IsReady = ready;
	}
		
	public void SetInput(bool enable)
	{
		_isInput = enable;
	}

	public void SetGameEnd(bool value)
	{
		IsGameEnd = value;
	}

	/// <summary>
	/// Must follow Initialize. It sets IsInitialized but not IsReady, so play begins only after
	/// SetReady(true) is also called. It does not raise the listeners' OnStartGame.
	/// </summary>
	public void StartGame()
	{
		IsInitialized = true;

		StartTime = Time.realtimeSinceStartup;

		// Both bonuses are percentages taken off the base drain. For example, HpDecreaseValue 10,
		// multiplier 1, fixedDeltaTime 0.02, character bonus 20 and treasure 10 give 10 × 1 × 0.02
		// × 0.8 × 0.9 = 0.144 HP per fixed step.
		HpDecreasePerFrame = G.GameSettings.HpDecreaseValue * Map.HpDecreaseMultiplier * Time.fixedDeltaTime *
		                     (1.0f - CharacterExtension.GetHpDecreaseBonus(G.GameStartInfo.Character, G.GameStartInfo.CharacterLevel) * 0.01f) *
		                     (1.0f - G.GameStartInfo.GetTreasureValue(TreasureType.HpDecreaseRateMinus) * 0.01f);

		foreach (GameControlObject obj in _gameControlObjects)
		{
			obj.StartGame();
		}
	}

	public void ContinueGame(PlayerDeadType deadType)
	{
		OnQuestValueAdd(QuestManager.QuestType.DoContinueGame, QuestManager.QuestCountType.Cumulative, 1);
		OnQuestValueAdd(QuestManager.QuestType.DoContinueGame, QuestManager.QuestCountType.Temporary, 1);
		Sound.PlayEffect("Continue");

		// If the player is on an obstacle, it is swapped for the SafeSmall obstacle before
		// resurrection.
		if (Player.CurrentObstacle != null)
		{
			Player.ReplaceCurrentObstacle((int)ObstacleIds.SafeSmall);
		}

		// The callback reads Player.Distance when Resurrection invokes it, not at this point. With
		// distance 120 and ContinuePoint 50, SetStartAdvantage receives 170.
		Player.Resurrection(deadType, 1.0f, () => Player.SetStartAdvantage(Player.Distance + G.GameStartInfo.Character.ContinuePoint));
		// Plays a two-step countdown with the default 0.35 and 0.15 durations and no end callback.
		OnPlayCountdown(2);
	}

	public void ResetGame()
	{
		// All DOTween tweens are killed before the scene reload, so none keeps running on objects
		// the reload destroys.
		DOTween.Clear();

		int id = SceneManager.GetActiveScene().buildIndex;
		SceneManager.LoadScene(id);
	}

	protected void FixedUpdate()
	{
		if (IsPlayingGame)
		{
			// HP still drains when it is exactly zero. There is no drain while the player is dead,
			// spawning, invincible or in the start advantage.
			if (G.GamePlayData.Hp >= 0.0f && Player.IsDead == false && Player.IsSpawning == false && Player.GameCharacter.IsInvincible == false && Player.IsStartAdvantage == false)
			{
				// The drain is broadcast as a Default hit. This class never changes
				// G.GamePlayData.Hp itself; the HP change happens in whichever listener handles
				// OnCharacterHit.
				OnCharacterHit(HpDecreasePerFrame, HitType.Default);
			}
				
			// PlayTime grows on every playing step, even when the drain is skipped.
			PlayTime += Time.fixedDeltaTime;
		}
	}

	#region Listener

	/// <summary>
	/// Each On* method below forwards its arguments unchanged to every listener in registration
	/// order, and does nothing when there are no listeners.
	/// </summary>
	public void OnInitialize()
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnInitialize();
		}
	}

	public void OnStartGame()
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnStartGame();
		}
	}

	public void OnShowUi()
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnShowUi();
		}
	}

	public void OnDrowning(float damage, float duration, bool movePrevious)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnDrowning(damage, duration, movePrevious);
		}
	}

	public void OnPlayerDead(PlayerDeadType deadType, float delay = 0.0f)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnPlayerDead(deadType, delay);
		}
	}

	public void OnPlayerResurrection(PlayerDeadType deadType)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnPlayerResurrection(deadType);
		}
	}

	public void OnJump(InputType inputType, JumpOption option)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnJump(inputType, option);
		}
	}

	public void OnMove(int row, int column, float duration)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnMove(row, column, duration);
		}
	}

	public void OnUserInput(InputType input)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnUserInput(input);
		}
	}

	public void OnDistanceChanged(int distance)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnDistanceChanged(distance);
		}
	}
		
	public void OnDistanceAdded(int distance, int add, bool isDash)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnDistanceAdded(distance, add, isDash);
		}
	}

	public void OnConditionActivated(CharacterCondition condition)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnConditionActivated(condition);
		}
	}

	public void OnConditionDeactivated(CharacterCondition condition)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnConditionDeactivated(condition);
		}
	}

	public void OnCharacterGaugeFull(CharacterGaugeType type)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnCharacterGaugeFull(type);
		}
	}

	public void OnGainPlayerHp(float hp)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnGainPlayerHp(hp);
		}
	}

	public void OnCharacterHit(float damage, HitType type, bool die = false)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnCharacterHit(damage, type, die);
		}
	}

	public void OnInitializeHp(float hp, float addHp, float maxHp)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnInitializeHp(hp, addHp, maxHp);
		}
	}

	public void OnHpChanged(float hp, float addHp, float maxHp)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnHpChanged(hp, addHp, maxHp);
		}
	}
		
	public void OnGoldChanged(int gold)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnGoldChanged(gold);
		}
	}
		
	public void OnRandomBoxChanged(int count)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnRandomBoxChanged(count);
		}
	}

	public void OnComboChanged(int combo, int bonusDistance)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnComboChanged(combo, bonusDistance);
		}
	}

	public void OnComboTimeChanged(float comboTime)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnComboTimeChanged(comboTime);
		}
	}

	public void OnDropItem(GameItem item)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnDropItem(item);
		}
	}

	public void OnDropGold(int gold)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnDropGold(gold);
		}
	}

	public void OnCheckGuideButtonState()
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnCheckGuideButtonState();
		}
	}

	public void OnJumpSuccess()
    {
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnJumpSuccess();
		}
	}

	public void OnJumpFailed()
    {
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnJumpFailed();
		}
	}

	public void OnBreakCurrentBlock(float damage, float duration)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnBreakCurrentBlock(damage, duration);
		}
	}

	public void OnSpawnFeedbackLine(FeedbackLineData feedbackLineData)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnSpawnFeedbackLine(feedbackLineData);
		}
	}

	public void OnArrivalFeedbackLine(FeedbackLineData feedbackLineData, float y)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnArrivalFeedbackLine(feedbackLineData, y);
		}
	}

	/// <summary>
	/// Durations default to 0.35 and 0.15 when the caller leaves them out. The same endCallback
	/// goes to every listener, and this method never invokes it.
	/// </summary>
	public void OnPlayCountdown(int countdownLength, float startDuaration = 0.35f, float endDuration = 0.15f, System.Action endCallback = null)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnPlayCountdown(countdownLength, startDuaration, endDuration, endCallback);
		}
	}

	public void OnShowReadyStartAnimation(float durationMultiplier, float waitTime)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnShowReadyStartAnimation(durationMultiplier, waitTime);
		}
	}

	public void OnQuestValueAdd(QuestManager.QuestType questType, QuestManager.QuestCountType questCountType, int value)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnQuestValueAdd(questType, questCountType, value);
		}
	}

	public void OnQuestComplete(QuestManager.QuestType questType, QuestManager.QuestCountType questCountType)
	{
		foreach (GameControlListener listener in _listeners)
		{
			listener.OnQuestComplete(questType, questCountType);
		}
	}
	#endregion
}
