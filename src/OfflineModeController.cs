/*
 * Switches the main screen into an offline layout when the global offline flag is set, and lets
 * the player retry the connection from there. A retry runs as one coroutine that repeats the
 * online check until it succeeds or the player declines. On success it clears the flag and reloads
 * the login scene. GameStart builds the game start info locally from player data and fixed
 * feedback numbers, then loads the game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OfflineModeController : MonoBehaviour {
    [SerializeField] GameObject[] offlineObjects;
    [SerializeField] Button episodeBtn;
    [SerializeField] Text networkRetryBtnText;
    [SerializeField] GameObject[] disappearObjects;
    private Coroutine reconnectCoroutine;
    void Awake() {
        // Only acts in offline mode; when online, every object keeps its scene state.
        if (G.IsOfflineMode) {
            SetOfflineObjects(true);
            SetObjects(false);
            if (episodeBtn != null) {
                // Disabling the Button component rather than its GameObject keeps the button
                // visible but unclickable.
                episodeBtn.enabled = false;
            }
        }
    }

    void Update() {
        // Rebuilt each frame, so the label follows the current string table while offline.
        if (G.IsOfflineMode && networkRetryBtnText != null) {
            networkRetryBtnText.text = GameStringManager.GetString(GameStringEnum.str_Network) + "\n" +
                                      GameStringManager.GetString(GameStringEnum.str_TryConnect);
        }
    }

    public void SetObjects(bool enabled) {
        for (int i = 0; i < disappearObjects.Length; i++) {
            disappearObjects[i].SetActive(enabled);
        }
    }

    public void SetOfflineObjects(bool enabled) {
        for (int i = 0; i < offlineObjects.Length; i++) {
            offlineObjects[i].SetActive(enabled);
        }
    }

    public void ReConnect() {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething)
            .GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_Retry_Connect_Ask), (isYes) => {
                // The stored handle blocks a second retry loop while one is still running or
                // waiting for an answer.
                if (isYes && reconnectCoroutine == null) {
                    reconnectCoroutine = StartCoroutine(ReConnectCoroutine());
                }
            });
    }

    private IEnumerator ReConnectCoroutine() {
        // Loops until a check succeeds or the player answers no; after each failed check the
        // player is asked again.
        while (true) {
            NetReply reply = new NetReply();
            yield return G.Net.ProcessCheckOnline(reply, 1.0f);
            if (reply.IsSuccess) {
                G.IsOfflineMode = false;

                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething)
                    .GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_HadConnectedNetwork) + "\n\n" + GameStringManager.GetString(GameStringEnum.str_ClickOkButtonThenGotoGame),
                        () => {
                            // The handle is cleared only when OK is pressed, so retries stay
                            // blocked until the scene changes.
                            reconnectCoroutine = null;
                            SceneManager.LoadScene("LoginScene");
                        });
                yield break;
            } else {
                bool? result = null;
                G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething)
                    .GetComponent<NewSomethingPopup>().InitSomethingPopup(GameStringManager.GetString(GameStringEnum.str_NetworkIsUnstable) + "\n" + GameStringManager.GetString(GameStringEnum.str_Retry_Connect_Ask) + "\n" + GameStringManager.GetString(GameStringEnum.str_IfCancel_Then_Connect_By_Offline),
                        (isYes) => result = isYes);
                // Waits one frame at a time until the popup callback sets a yes or no answer.
                while (result == null) {
                    yield return null;
                }
                if (!result.Value) {
                    reconnectCoroutine = null;
                    yield break;
                }
            }
        }
    }

    public void GameStart(bool isEasyMode) {
        G.GameStartInfo = new GameStartInfo() {
            EpisodeIndex = 0,
            TutorialType = TutorialType.None,
            GameMode = (isEasyMode ? 1 : 0),
            CharacterId = G.PlayerDataInfo.EquipedCharID,
            CharacterLevel = (int)Character.Table[G.PlayerDataInfo.EquipedCharID].GetCharLevel() + 1,
            Quest = null,
            FeedbackLineInfo = new FeedbackLineInfo() {
                MyAverage = 25000,
                MyPrevious = 5000,
                MyBest = 50000,
                Rank1 = 1000000,
                Rank2 = 650000,
                Rank3 = 120000,
                WorldBest = 2000000
            }
        };
        List<GameTreasureData> lstEquipedTreasures = new List<GameTreasureData>();
        for (int i = 0; i < G.PlayerDataInfo.EquipedTreasureIDArray.Length; ++i) {
            // Slots holding -1 are empty and skipped; an equipped array of [3, -1, 7] yields two
            // treasures, each looked up in the treasure table.
            if (G.PlayerDataInfo.EquipedTreasureIDArray[i] != -1) {
                lstEquipedTreasures.Add(new GameTreasureData() {
                    Id = TreasureData.Table[G.PlayerDataInfo.EquipedTreasureIDArray[i]].Id,
                    Level = TreasureData.Table[G.PlayerDataInfo.EquipedTreasureIDArray[i]].UserLevel
                });
            }
        }
        G.GameStartInfo.Treasures = lstEquipedTreasures.ToArray();
        SceneLoadingObj.GetLoadingObj().ShowObject();
        SoundManager.StopBGM(SoundList.Sound_BGM_MainScene_01);
        SoundManager.StopBGM(SoundList.Sound_BGM_MainScene_02);
        SceneManager.LoadScene("GameScene");
    }
}
