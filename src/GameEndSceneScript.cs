/*
 * Drives the post-game result screen. The static SceneInitialize coroutine runs while the previous
 * scene is still active. It applies the level bonus to the meter and snapshots the old exp,
 * roulette gauge and world and friend ranks into static fields. It then computes this run's exp,
 * gold and roulette gain and, when online, submits them and refreshes the rankings. Start chains
 * the random-box reveal, the ranking popup and the result popup through completion callbacks.
 * StartGameEnd compares the snapshots with the refreshed player data to animate counters, rank
 * arrows, the gauge and a level-up popup chain, so SceneInitialize must have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Spine.Unity;

/// <summary>
/// Most per-run values are static so that SceneInitialize, which runs before this component exists,
/// can hand them to the scene instance.
/// </summary>
public class GameEndSceneScript : MonoBehaviour
{
	/// <summary>
	/// 뒤쪽 배경 스샷
	/// </summary>
	[SerializeField]
	private Image BackGroundScreenShot;
	/// <summary>
	/// 랜덤박스 오브젝트
	/// </summary>
	[SerializeField]
	private RandomBox OpenRandomBoxObject;
	/// <summary>
	/// 결과 팝업 오브젝트
	/// </summary>
	[SerializeField]
	private GameObject GameEndInfoPopup;
	/// <summary>
	/// 레벨 업 체크 팝업 오브젝트
	/// </summary>
	[SerializeField]
	private GameObject LevelUpPopupObject;
	/// <summary>
	/// 랭킹 변동 오브젝트
	/// </summary>
	[SerializeField]
	private RankChangedAniObject rankChangeAniObject;
	/// <summary>
	/// 결과화면 캐릭터 Spine 오브젝트
	/// </summary>
	[SerializeField]
	private SkeletonGraphic charSpine;
	/// <summary>
	/// 이번꺼 미터 텍스트
	/// </summary>
	[SerializeField]
	private Text meterText;
	/// <summary>
	/// 레벨 보너스
	/// </summary>
	[SerializeField]
	private Text levelBonusText;
	/// <summary>
	/// 최고기록 Object
	/// </summary>
	[SerializeField]
	private GameObject bestRecordObject;
	/// <summary>
	/// 최대 콤보
	/// </summary>
	[SerializeField]
	private Text maxComboText;
	/// <summary>
	/// 적용될 경험치 텍스트
	/// </summary>
	[SerializeField]
	private Text expText;
	/// <summary>
	/// 경헙치 보너스 이미지
	/// </summary>
	[SerializeField]
	private Image expBonusObj;
	/// <summary>
	/// 적용될 골드 텍스트
	/// </summary>
	[SerializeField]
	private Text goldText;
	/// <summary>
	/// 골드 보너스 이미지
	/// </summary>
	[SerializeField]
	private Image goldBonusObj;
	/// <summary>
	/// 퀘스트
	/// </summary>
	[SerializeField]
	private QuestBox questObj;
	/// <summary>
	/// 룰렛
	/// </summary>
	[SerializeField]
	private JackpotObjectScript jackpotObjectController;
	/// <summary>
	/// 골드획득 에니메이션
	/// </summary>
	[SerializeField]
	private AddResAnimationObject goldAddAniObj;
	/// <summary>
	/// 랭크 타이틀
	/// green = 첫번째 원소, red = 두번째 원소
	/// </summary>
	[SerializeField]
	private GameObject[] rankTexts;
	/// <summary>
	/// 월드 랭킹 숫자
	/// </summary>
	[SerializeField]
	private Text worldRankText;
	/// <summary>
	/// 월드 화살표
	/// </summary>
	[SerializeField] 
	private Image worldRankArrow;
	/// <summary>
	/// 친구 랭킹 숫자
	/// </summary>
	[SerializeField]
	private Text friendRankText;	
	/// <summary>
	/// 친구 화살표
	/// </summary>
	[SerializeField]
	private Image friendRankArrow;
	/// <summary>
	/// 랭킹 화살표 split sprites
	/// </summary>
	[SerializeField]
	private Sprite[] arrowSprites;
	/// <summary>
	/// 이전 월드 랭킹
	/// </summary>
	private static int lastWorldRank = -1;
	/// <summary>
	/// 이전 페이스북 랭킹
	/// </summary>
	private static int lastfriendRank = -1;
	/// <summary>
	/// Loaded in Awake, shown when the result popup opens, and hidden before leaving through either
	/// navigation method.
	/// </summary>
	[SerializeField]
	private NativeAdsView nativeAdsView;

	/// <summary>
	/// 이번판에 오를 경험치 
	/// </summary>
	private static int calcExp;
	/// <summary>
	/// 이번판에 오을 골드
	/// </summary>
	private static int calcGold;
	/// <summary>
	/// 이전 경험치
	/// </summary>
	private static int lastExp;
	/// <summary>
	/// 이전 룰렛 게이지 수치
	/// </summary>
	private static int lastRouletteGaugeValue;
	/// <summary>
	/// 이번판에 오를 룰렛수치
	/// </summary>
	private static int calcRouletteValue;

	void Awake()
	{
		// Resets the time scale so animations driven by Time.deltaTime run at normal speed,
		// whatever value the previous scene left.
		Time.timeScale = 1;

		G.Ads.LoadInterstitialAd();

        // A failing native ad load is only logged, so Awake still finishes.
        try
        {
            nativeAdsView.Load();
        }
        catch (Exception err)
        {
            Debug.LogError(err.Message);
        }
    }
	
	/// <summary>
	/// 씬초기화에 필요한 작업 (네트워크 통신) 진행
	/// </summary>
	/// <param name="content">코루틴을 실행할 오브젝트</param>
	/// <returns>SceneInitialize</returns>
	public static IEnumerator SceneInitialize(MonoBehaviour content)
	{
		// The blocking overlay stays up for the whole method and is hidden at the end in both
		// online and offline paths.
		G.Net.BlockObject.Show(true, true, true);

		GameEndData endData = G.GameEndDataInfo;
		// Adds LevelBonus percent of the meter to itself, truncated to an int; for example, a
		// meter of 1000 with a 15 percent bonus becomes 1000 + 150 = 1150. This changes the stored
		// game-end data, so the method should run once per finished game.
		endData.Meter = (D_Int32)((int)endData.Meter + (int)((float)(int)G.GameEndDataInfo.Meter * (float)LevelCalculator.LevelBonus(G.PlayerDataInfo.Level) / 100));
		// The pre-run exp and gauge are kept so StartGameEnd can animate from them to the values
		// that follow the server update.
		lastExp = G.PlayerDataInfo.Exp;
		lastRouletteGaugeValue = G.PlayerDataInfo.JackpotValue;

		// Computed once and stored, so the amounts sent to the server below are the same ones the
		// result screen later counts up to.
		calcExp = CalcExpValue();
		calcGold = CalcGoldValue();
		calcRouletteValue = CalcRouletteValue();

		// The old world rank for the selected episode, taken before the ranking refresh below
		// overwrites MyRanks.
		lastWorldRank = G.PlayerDataInfo.MyRanks[G.PlayerDataInfo.SelectedEpisodeIndex];
		if (G.Auth.IsLogined(AuthType.Facebook))
		{
			// The friend rank is one plus the number of friends whose record is strictly greater
			// than the player's best. For example, friend records of 500, 300 and 300 against a
			// best of 300 give rank 2, because ties do not push the player down.
			lastfriendRank =
				G.FriendRankDatas.Select(p => p.Records[G.PlayerDataInfo.SelectedEpisodeIndex])
					.Where(x => x > G.PlayerDataInfo.PlayLogs.BestRecords[G.PlayerDataInfo.SelectedEpisodeIndex])
					.Count() + 1;
		}
		
		// Offline play skips every request, but the snapshots and calculations above still happen.
		if (G.IsOfflineMode == false && G.GameEndDataInfo != null)
		{
			NetReply reply = new NetReply();
			reply.SetNoLoading();
			// Each request is awaited in turn, so the end-game submit completes before the ranking
			// fetches start.
			yield return content.StartCoroutine(G.Net.ProcessEndGame(reply,
				calcExp,
				calcRouletteValue,
				calcGold,
				0));

			// 서버에서 데이터 가져오기
			reply = new NetReply();
			reply.SetNoLoading();
			yield return content.StartCoroutine(G.Net.ProcessGetWorldRecords(reply, G.PlayerDataInfo.SelectedEpisodeIndex, 1));
			// Friend records are fetched only when logged in with the Facebook auth type, matching
			// the friend-rank snapshot condition above.
			if (G.Auth.IsLogined(AuthType.Facebook))
			{
				reply = new NetReply();
				reply.SetNoLoading();
				yield return content.StartCoroutine(G.Net.ProcessGetFriendRecords(reply, G.PlayerDataInfo.SelectedEpisodeIndex));
			}
		}
		G.Net.BlockObject.Hide(true, true, true);
	}



	void Start()
	{
		// 게임 준비 씬의 타이머를 멈춘다.
		UnityEngine.Object.FindObjectOfType<TopMenuScript>().AutoReloadLevelValue = false;

		// Wraps the end-of-game screenshot texture in a full-size sprite with a centered pivot for
		// the background.
		if (G.GameEndDataInfo != null && G.GameEndDataInfo.EndScreenShot != null)
		{
			BackGroundScreenShot.sprite = Sprite.Create(G.GameEndDataInfo.EndScreenShot,
				new Rect(0, 0, G.GameEndDataInfo.EndScreenShot.width, G.GameEndDataInfo.EndScreenShot.height),
				Vector2.one * 0.5f);
		}

		// Counters start at zero before any panel is shown, so they count up from 0 later.
		this.InitScore();

        // Offline goes straight to the result popup. Online with a gift first plays the random
        // box, whose callback opens the ranking popup. Otherwise the ranking popup opens directly.
        // Closing the ranking popup always continues to StartGameEnd.
        if (G.IsOfflineMode)
        {
			StartGameEnd();
        }
		else if (G.GameEndDataInfo != null && (int)G.GameEndDataInfo.Gift > 0)
		{
		    this.StartOpenRandomBox();
		}
		else
		{
		    this.StartRankChangeAnimation();
		}
	}

	public void InitScore()
	{
		// "{0:0}" shows a whole number without separators, while "{0:N0}" adds group separators,
		// such as 12345 shown as 12,345 under an English culture.
		meterText.GetComponent<NumberTextChanger>().SetStringFormat("{0:0}");
		meterText.GetComponent<NumberTextChanger>().SetNumberAndText(0);

		levelBonusText.GetComponent<NumberTextChanger>().SetStringFormat(GameStringManager.GetString(GameStringEnum.str_LevelBonus) + " {0:0}%");
		levelBonusText.GetComponent<NumberTextChanger>().SetNumberAndText(0);

		maxComboText.GetComponent<NumberTextChanger>().SetStringFormat("{0:N0}");
		maxComboText.GetComponent<NumberTextChanger>().SetNumberAndText(0);

		expText.GetComponent<NumberTextChanger>().SetStringFormat("{0:N0}");
		expText.GetComponent<NumberTextChanger>().SetNumberAndText(0);

		goldText.GetComponent<NumberTextChanger>().SetStringFormat("{0:N0}");
		goldText.GetComponent<NumberTextChanger>().SetNumberAndText(0);

		// Only the initial gauge; StartGameEnd resets it to the pre-run value and animates it.
		jackpotObjectController.SetJackpotGauge(G.PlayerDataInfo.JackpotValue);


	}
	
	/// <summary>
	/// 랜덤박스 메서드
	/// 정리: 랭크 애니메이션 시작
	/// </summary>
	public void StartOpenRandomBox()
	{
		// Hides the other panels so only the box is visible; the box's completion callback moves
		// on to the ranking step.
		this.GameEndInfoPopup.SetActive(false);
		this.rankChangeAniObject.gameObject.SetActive(false);
		this.OpenRandomBoxObject.gameObject.SetActive(true);
		this.OpenRandomBoxObject.StartOpen((int) G.GameEndDataInfo.Gift,
			() => { this.StartRankChangeAnimation(); });
	}

	/// <summary>
	/// 랭킹 팝업을 띄우는 메서드
	/// 정리: 랭킹 팝업이 닫히면 결과 화면 시작
	/// </summary>
	public void StartRankChangeAnimation()
	{
		G.Ads.ShowInterstitialAd(null, "전면:결과화면");

        // 기본 화면 숨기기
		this.GameEndInfoPopup.SetActive(false);
        this.OpenRandomBoxObject.gameObject.SetActive(false);
		this.rankChangeAniObject.gameObject.SetActive(false);
		
       // 랭킹 팝업 열기
	   G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_Ranking)
			.GetComponent<RankPopup>()
			.InitRankPopup(0, () => this.StartGameEnd())
			.SetInviteButtonDisable();
		
		SoundManager.PlayEffectSound(SoundList.Sound_Effect_Upper, false);
	}

	/// <summary>
	/// 실제 결과 팝업을 띄워주는 메서드
	/// 정리: 결과 화면 보여줌, 코인 등 각종 수치 카운팅 에니메이션 시작
	/// </summary>
	public void StartGameEnd()
	{
        nativeAdsView.Show(NativeAdsType.Facebook, "결과화면");

        this.GameEndInfoPopup.SetActive(true);
		this.OpenRandomBoxObject.gameObject.SetActive(false);
		this.rankChangeAniObject.gameObject.SetActive(false);

		// Both bonus icons start hidden and are re-enabled further down only online and only when
		// some bonus applies.
		this.expBonusObj.gameObject.SetActive(false);
		this.goldBonusObj.gameObject.SetActive(false);

		// With no end data the popup is already visible but stays at its zeroed values.
		if (G.GameEndDataInfo == null)
		{
			Debug.LogError("GameEndDataInfo is NULL");
			return;
		}

		if (G.IsOfflineMode == false && QuestManager.IsQuestExist)
		{
			this.questObj.gameObject.SetActive(true);
			this.questObj.Initialize(new GameQuestInfo(G.GameEndDataInfo.QuestCount), G.GameEndDataInfo.CharacterId);
		}
		else
		{
			this.questObj.gameObject.SetActive(false);
		}

		//메타기록
		this.meterText.GetComponent<NumberTextChanger>().CountingNumber(0, G.GameEndDataInfo.Meter, 1, null);
		//레벨보너스
		this.levelBonusText.GetComponent<NumberTextChanger>().CountingNumber(0, LevelCalculator.LevelBonus(G.PlayerDataInfo.Level), 1, null);
		//최대콤보
		this.maxComboText.GetComponent<NumberTextChanger>().CountingNumber(0, (int)G.GameEndDataInfo.MaxCombo, 1, null);
		// Offline hides the best-record badge. Online shows it when the stored best for the
		// episode is below this run's bonus-included meter. The length check guards the episode
		// index, and with no play logs the badge is left unchanged.
		if (G.IsOfflineMode)
		{
			SetBestRecord(false);
		}
		else if (G.PlayerDataInfo.PlayLogs != null && G.PlayerDataInfo.PlayLogs.BestRecords.Length > G.PlayerDataInfo.SelectedEpisodeIndex)
		{
            // 기록이 갱신 되었을때 Update가 표시됨
			SetBestRecord(G.PlayerDataInfo.PlayLogs.BestRecords[G.PlayerDataInfo.SelectedEpisodeIndex] < (int)G.GameEndDataInfo.Meter);
		}
		//랭킹 표시
		for (int i = 0; i < this.rankTexts.Length; i++)
		{
			this.rankTexts[i].SetActive(G.IsOfflineMode == false);
		}

		if (G.IsOfflineMode == false)
		{
			// A positive difference means the rank number dropped, which is an improvement. For
			// example, 120 to 95 gives +25 with arrowSprites[0], and 95 to 120 gives -25, shown as
			// 25 with arrowSprites[1]. A previous rank of zero or less counts as no prior rank, so
			// the change is forced to 0 and the arrow hidden.
			int currentRankUp = lastWorldRank - G.PlayerDataInfo.MyRanks[G.PlayerDataInfo.SelectedEpisodeIndex];
			if (lastWorldRank <= 0)
				currentRankUp = 0;

			//월드랭크
			StringBuilder rankText = new StringBuilder(GameStringManager.GetString(GameStringEnum.str_BestRecord));
			rankText.Append(" : ");
			rankText.Append(G.PlayerDataInfo.MyRanks[G.PlayerDataInfo.SelectedEpisodeIndex]);
			rankText.Append(" (");
			rankText.Append(Math.Abs(currentRankUp));

			if (currentRankUp > 0)
			{
				this.worldRankArrow.sprite = this.arrowSprites[0];
			}
			else
			{
				this.worldRankArrow.sprite = this.arrowSprites[1];
			}

			this.worldRankText.text = rankText.ToString();
			this.worldRankArrow.gameObject.SetActive(!(currentRankUp == 0));

			//페이스북 랭크
			rankText = new StringBuilder();
			rankText.Append(GameStringManager.GetString(GameStringEnum.str_FriendRank));
			rankText.Append(" : ");
			if (G.Auth.IsLogined(AuthType.Facebook))
			{
				// Same counting rule as the snapshot in SceneInitialize, now over the refreshed
				// friend records, so the difference is the friend-rank change from this run.
				int currentFriendRank =
					G.FriendRankDatas.Select(p => p.Records[G.PlayerDataInfo.SelectedEpisodeIndex])
						.Where(x => x > G.PlayerDataInfo.PlayLogs.BestRecords[G.PlayerDataInfo.SelectedEpisodeIndex])
						.Count() + 1;

				currentRankUp = lastfriendRank - currentFriendRank;

				rankText.Append(currentFriendRank);
				rankText.Append(" (");
                rankText.Append(Math.Abs(currentRankUp));

				if (currentRankUp > 0)
				{
					this.friendRankArrow.sprite = this.arrowSprites[0];
				}
				else
				{
					this.friendRankArrow.sprite = this.arrowSprites[1];
				}

				this.friendRankArrow.gameObject.SetActive(!(currentRankUp == 0));

			}
			else
			{
				// Without a Facebook login, a dash and zero stand in for the friend rank.
				rankText.Append("- (0");
				this.friendRankArrow.gameObject.SetActive(false);
			}
			this.friendRankText.text = rankText.ToString();
		}

		if (G.IsOfflineMode == false)
		{
			this.expBonusObj.gameObject.SetActive(true);
			// The exp bonus icon stays visible if an exp treasure is equipped or the exp booster
			// has not yet expired on the server clock.
			if (GetExpBonusTreasure().Count <= 0 && G.PlayerDataInfo.UsedItemEndDateTimes[(int)UsedItemType.ExpBooster] <= ServerClock.Now)
				this.expBonusObj.gameObject.SetActive(false);
		}
		this.expText.GetComponent<NumberTextChanger>().CountingNumber(0, calcExp, 1, null);


		if (G.IsOfflineMode == false)
		{
			this.goldBonusObj.gameObject.SetActive(true);
			if (GetGoldBonusTreasure().Count <= 0 && G.PlayerDataInfo.UsedItemEndDateTimes[(int)UsedItemType.GoldBooster] <= ServerClock.Now)
				this.goldBonusObj.gameObject.SetActive(false);
		}
		//골드계산후 적용
		this.goldText.GetComponent<NumberTextChanger>().CountingNumber(0, calcGold, 1, null);
		//획득 전 골드에서 현재 골드까지 카운팅한다.
		UnityEngine.Object.FindObjectOfType<TopMenuScript>().AutoReloadGoldValue = false;
		// Auto reload is switched off first so the top menu does not overwrite this animation. The
		// top menu then starts at the current gold minus this run's gain and counts up to the
		// current gold.
		UnityEngine.Object.FindObjectOfType<TopMenuScript>().SetGoldValue((int)G.PlayerDataInfo.Gold - calcGold);
		UnityEngine.Object.FindObjectOfType<TopMenuScript>().CountingGoldValue((int)G.PlayerDataInfo.Gold, 2);

		//골드 획득 애니메이션
		if (G.IsOfflineMode == false)
		{
			// Coin count for the pickup animation is capped at 30; below 30 the modulo leaves
			// calcGold unchanged, so 12 gold gives 12 coins and 250 gives 30.
			this.goldAddAniObj.StartAnimation(
				((calcGold >= 30) ? 30 : (calcGold % 30)), 0.5f, 1.5f, false);
		}

		this.StartCoroutine(this.SetCharSpine());
		if (G.IsOfflineMode == false)
		{
			// Rewinds the gauge to its pre-run value, then UpdateGague animates it up to the
			// current JackpotValue.
			this.jackpotObjectController.SetJackpotGauge(lastRouletteGaugeValue);
			this.jackpotObjectController.UpdateGague();
		}
		//경험치에 따른 레벨업 체크
		if (G.IsOfflineMode == false)
		{
			// Starts the level-up chain from the pre-run exp plus this run's exp; the chain
			// re-enables the top menu's level auto reload when it ends.
			this.CheckLevelUp(lastExp, calcExp);
		}
	}

	/// <summary>
	/// 계산된 경험치 수치를 반환
	/// </summary>
	/// <returns>the calculated exp</returns>
	public static int CalcExpValue()
	{
		// Starts from blocks cleared. Each equipped exp treasure adds its fraction of blocks,
		// characters 2 and 7 add their skill percent for their level, and the booster doubles the
		// total. For example, 200 blocks with a 10 percent treasure (+20) and a 15 percent skill
		// (+30) gives 250, or 500 with the booster. Each term is truncated separately.
		int val = (int) G.GameEndDataInfo.Blocks;
		List<KeyValuePair<int, float>> ExpBonusTreasureMap = GetExpBonusTreasure();

		for (int i = 0; i < ExpBonusTreasureMap.Count; i++)
		{
			val += (int) (((int) G.GameEndDataInfo.Blocks)*
			              ExpBonusTreasureMap[i].Value);
		}

		//char skill
		if (G.PlayerDataInfo.EquipedCharID == 2)
		{
			val +=
				(int) (((int) G.GameEndDataInfo.Blocks)*
				       Character.Table[2]
				                 .UpgradeSkillPoint[
				                    (int) Character.Table[2]
				                                   .GetCharLevel() - 1]/100f);
		}
		else if (G.PlayerDataInfo.EquipedCharID == 7)
		{
			val +=
				(int) (((int) G.GameEndDataInfo.Blocks)*
				       Character.Table[7]
				                 .UpgradeSkillPoint[
				                    (int) Character.Table[7].GetCharLevel() - 1]
				        /100f);
		}

		if (G.PlayerDataInfo.UsedItemEndDateTimes[(int)UsedItemType.ExpBooster] > ServerClock.Now)
			val *= 2;

		return val;
	}

	/// <summary>
	/// 계산된 골드 수치를 반환
	/// </summary>
	/// <returns>the calculated gold</returns>
	public static int CalcGoldValue()
	{
		// Same scheme as CalcExpValue, but based on the gold collected, with the skill bonus for
		// character 9 and the gold booster doubling the result.
		int val = (int) G.GameEndDataInfo.Gold;
		List<KeyValuePair<int, float>> GoldBonusTreasureMap = GetGoldBonusTreasure();

		for (int i = 0; i < GoldBonusTreasureMap.Count; i++)
		{
			val += (int) (((int) G.GameEndDataInfo.Gold)*
			              GoldBonusTreasureMap[i].Value);
		}

		//char skill
		if (G.PlayerDataInfo.EquipedCharID == 9)
		{
			val +=
				(int) (((int) G.GameEndDataInfo.Gold)*
				       Character.Table[9]
				                 .UpgradeSkillPoint[
				                    (int) Character.Table[9].GetCharLevel() - 1]
				        /100f);
		}

		if (G.PlayerDataInfo.UsedItemEndDateTimes[(int)UsedItemType.GoldBooster] > ServerClock.Now)
			val *= 2;

		return val;
	}

	/// <summary>
	/// 계산된 룰렛 수치를 반환
	/// </summary>
	/// <returns>the calculated roulette value</returns>
	public static int CalcRouletteValue()
	{
		// One point per ten blocks, with integer division. The treasure bonus scales the running
		// value, and the total is capped at 20. For example, 157 blocks gives 15, a 50 percent
		// treasure adds 7 for 22, and the cap brings it to 20.
		int val = (int) G.GameEndDataInfo.Blocks / 10;
		List<KeyValuePair<int, float>> RouletteBonusTreasureMap =
			GetRouletteBonusTreasure();

		for (int i = 0; i < RouletteBonusTreasureMap.Count; i++)
		{
			val += (int) (val*RouletteBonusTreasureMap[i].Value);
		}

		if (val > 20)
			val = 20;

		return val;
	}

	/// <summary>
	/// Returns at most one pair of treasure id and skill value as a fraction, or an empty list when
	/// the treasure is not equipped. An empty list turns the bonus loops into no-ops and, in
	/// StartGameEnd, allows the bonus icon to be hidden.
	/// </summary>
	private static List<KeyValuePair<int, float>> GetExpBonusTreasure()
	{
		var result = new List<KeyValuePair<int, float>>();
		if (TreasureData.Table[7].CheckTreasureEquiped())
		{
			result.Add(new KeyValuePair<int, float>(7,
				TreasureData.Table[7].CurrentSkillValue/100.0f));
		}

		return result;
	}

	private static List<KeyValuePair<int, float>> GetGoldBonusTreasure()
	{
		var result = new List<KeyValuePair<int, float>>();
		if (TreasureData.Table[8].CheckTreasureEquiped())
		{
			result.Add(new KeyValuePair<int, float>(8,
				TreasureData.Table[8].CurrentSkillValue/100.0f));
		}

		return result;
	}

	private static List<KeyValuePair<int, float>> GetRouletteBonusTreasure()
	{
		var result = new List<KeyValuePair<int, float>>();
		if (TreasureData.Table[9].CheckTreasureEquiped())
		{
			result.Add(new KeyValuePair<int, float>(9,
				TreasureData.Table[9].CurrentSkillValue/100.0f));
		}

		return result;
	}

	private void Update()
	{
		// 사운드 플레이
		if ((SoundManager.IsSoundPlaying(SoundList.Sound_BGM_MainScene_01) == false) &&
			 (SoundManager.IsSoundPlaying(SoundList.Sound_BGM_MainScene_02) == false) &&
			 SceneLoadingObj.GetLoadingObj().IsShowing == false)
		{
			// Random.Range with int bounds excludes the upper bound, so this picks enum value 1 or
			// 2. It is skipped while the loading overlay shows, so music is not restarted during a
			// scene change.
			SoundList bgm = (SoundList)(1 + UnityEngine.Random.Range(0, 2));
			SoundManager.PlayBGM(bgm, true);
		}

		// 뒤로가기
		if ((Input.GetKeyUp(KeyCode.Escape)) && G.Net.BlockObject.IsEnabled == false)
		{
			// 팝업 닫기
			if(G.ActivePopupManager.CloseLastPopup() == false)
			{
				// 글로벌 팝업 닫기
				if (LevelUpPopupObject.activeSelf)
				{
					// 레벨업 팝업
					LevelUpPopupObject.GetComponent<LevelUpPopupScript>().Close();
				}
				else if (LevelUpPopupObject.activeSelf == false && OpenRandomBoxObject.gameObject.activeSelf == false)
				{
					GotoMainScene();
				}
				else
				{
					// 종료팝업 보여주기
					G.ActivePopupManager.OpenAppQuitPopup();
				}
			}
		}
	}

	/// <summary>
	/// 경험치에 따른 레벨업 체크, 레벨업 시 보상 지급 후 팝업을 띄우고 다음 레벨을 다시 체크
	/// </summary>
	/// <param name="lastExp"></param>
	/// <param name="addedExp"></param>
	protected void CheckLevelUp(int lastExp, int addedExp)
	{
		// Handles one level per call. If the exp total reaches the next level's cumulative
		// threshold, that level's exp moves from addedExp into lastExp and the rewards are
		// requested without waiting. The popup's close callback then calls this method again, so
		// several level-ups appear one popup at a time. For example, from level 4 the rewards are
		// 8 jewels and 800 gold, and the popup shows level 5.
		int lastLevelValue = LevelCalculator.GetLevelByExpSum(lastExp);

		if (lastExp + addedExp >=
			LevelCalculator.CumulativeExp(lastLevelValue + 1))
		{
			lastExp += LevelCalculator.NonCumulativeExp(lastLevelValue + 1);
			addedExp -= LevelCalculator.NonCumulativeExp(lastLevelValue + 1);

			NetReply rep = new NetReply();
			G.Net.StartCoroutine(G.Net.ProcessAddJewel(rep, lastLevelValue*2, "LevelUp Reward"));
			G.Net.StartCoroutine(G.Net.ProcessAddGold(rep, lastLevelValue * 200, "LevelUp Reward"));
			//하트를 최대치까지 채운다
			if ((int)Net_ST.I.INVEN_HEART_MAX > (int)Net_ST.I.INVEN_HEART)
			{
				G.Net.StartCoroutine(G.Net.ProcessAddEgg(new NetReply(),
					(int)Net_ST.I.INVEN_HEART_MAX - (int)Net_ST.I.INVEN_HEART));
			}

			this.LevelUpPopupObject.GetComponent<LevelUpPopupScript>()
				.SetLevelUpPopup(lastLevelValue + 1,
				lastLevelValue * 2,
				lastLevelValue * 200,
				LevelCalculator.LevelBonus(lastLevelValue + 1),
				() =>
				{ this.CheckLevelUp(lastExp, addedExp); });
			this.LevelUpPopupObject.SetActive(true);
		}
		else
		{
			// Reached once no further level is due, so top-menu level reloading resumes only after
			// the last level-up popup closes.
			UnityEngine.Object.FindObjectOfType<TopMenuScript>().AutoReloadLevelValue = true;


			// A gauge of 100 or more prompts the player to spin the roulette.
			if ( G.PlayerDataInfo.JackpotValue >= 100 )
			{
				G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>()
						.InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_RouletteGaugeIsFull_SpinIt), (System.Action)null, false);
			}
		}
	}

	private IEnumerator SetCharSpine()
	{
		//load char skeleton
		while (AssetBundleManager.IsAssetBundleLoaded(AssetBundleManager.AssetBundle_Key_of_Character_Child_Spine) ==
		       false)
			yield return null;

		this.charSpine.Clear();
		// Loads the equipped character's skeleton asset named "<Filename>_SkeletonData" and
		// restarts it on the "animation" clip. Clipping and masking are recalculated after
		// Initialize so they match the new skeleton.
		this.charSpine.skeletonDataAsset = AssetBundleManager
			.GetAssetBundle(AssetBundleManager.AssetBundle_Key_of_Character_Child_Spine).Bundle
			.LoadAsset<SkeletonDataAsset>(string.Format("{0}_SkeletonData",
				Character.Table[G.PlayerDataInfo.EquipedCharID].Filename));
		this.charSpine.startingAnimation = "animation";
		this.charSpine.Initialize(true);
		this.charSpine.RecalculateClipping();
		this.charSpine.RecalculateMasking();
	}

	public void SetBestRecord(bool status)
	{
		//Prev, Update case
		this.bestRecordObject.SetActive(status);
	}

	/// <summary>
	/// 룰렛팝업 여는 버튼에 달린 메서드, Inspector에서 확인 가능
	/// </summary>
	public void OpenJackpotPopup()
	{
		// The roulette popup receives this run's gold as the base that Jackpot_SetGoldMore
		// multiplies.
		G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_RoulettePopup)
			.GetComponent<RoulettePopupScript>()
			.InitRoulettePopup(calcGold);
	}

	// 메인으로 이동시 호출
	public void GotoMainScene()
	{
        try
        {
            // A failing ad hide is logged so navigation still proceeds.
            nativeAdsView.Hide();
        }
        catch (Exception err)
        {
            Debug.LogError(err.Message);
        }

        StartCoroutine(this.GotoMainMenuScene());
	}

	private IEnumerator GotoMainMenuScene()
	{
		// The loading overlay also keeps Update from restarting the music that is stopped next.
		SceneLoadingObj.GetLoadingObj().ShowObject();

		SoundManager.StopBGM(SoundList.Sound_BGM_MainScene_01);
		SoundManager.StopBGM(SoundList.Sound_BGM_MainScene_02);

		// enable the main-menu scene's timer
		UnityEngine.Object.FindObjectOfType<TopMenuScript>().AutoReloadLevelValue = true;

		// Activation is held back until MainMenuSceneScript.SceneInitialize finishes, so the main
		// menu opens with its data already prepared.
		AsyncOperation async = SceneManager.LoadSceneAsync("01_MainMenuScene");
		async.allowSceneActivation = false;
		// 씬 초기화
		yield return this.StartCoroutine(MainMenuSceneScript.SceneInitialize(this));

		GC.Collect();

		async.allowSceneActivation = true;
	}

	/// <summary>
	/// 결과화면에서 게임 다시하기 메서드
	/// 정리: UI 버튼에서 호출, 게임 시작 팝업을 연다
	/// </summary>
	public void GotoGameStart()
	{
        try
        {
            nativeAdsView.Hide();
        }
        catch (Exception err)
        {
            Debug.LogError(err.Message);
        }

        // Top-menu level reloading is re-enabled here because the level-up chain may not have
        // finished.
        UnityEngine.Object.FindObjectOfType<TopMenuScript>().AutoReloadLevelValue = true;

		G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_GameStart)
			.GetComponent<GameStartPopup>()
			.InitGameStartPopup();
	}


	// 룰렛 결과 표시
	public void Jackpot_SetGoldMore(int val)
	{
		// Multiplies this run's gold by the roulette result, and treasure 17 adds its percent. For
		// example, 100 gold times 3 gives 300, and a 20 percent treasure raises it to 360.
		int jackpotGold = calcGold * val;

		if (TreasureData.Table[17].CheckTreasureEquiped())
		{
			jackpotGold += (int)((float)jackpotGold * TreasureData.Table[17].CurrentSkillValue / 100.0f);
		}

		StartCoroutine(this.ProcessJackPotAddGold(jackpotGold));
	}

	private IEnumerator ProcessJackPotAddGold(int finalGoldVal)
	{
		UnityEngine.Object.FindObjectOfType<TopMenuScript>().AutoReloadGoldValue = false;

		NetReply rep = new NetReply();
		// Only the difference is granted, such as 360 - 100 = 260, because the base gold was
		// already submitted with the game end. A failed request is only logged, and the counters
		// still animate.
		yield return StartCoroutine(G.Net.ProcessAddGold(rep, finalGoldVal - calcGold, "룰렛 보상 지급"));
		if (rep.IsSuccess == false)
		{
			Debug.Log("ProcessJackPotAddGold::ProcessAddGold Error");
		}

		// Waits one frame before the counters animate.
		yield return null;

		goldText.GetComponent<NumberTextChanger>().CountingNumber(calcGold, finalGoldVal, 1);
		UnityEngine.Object.FindObjectOfType<TopMenuScript>().CountingGoldValue((int)G.PlayerDataInfo.Gold, 0.5f);

		// Stores the new total, so a later roulette result multiplies from this value.
		calcGold = finalGoldVal;
	}
}
