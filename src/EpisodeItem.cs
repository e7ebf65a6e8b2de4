/*
 * Displays one episode card. InitEpisodeItem sets the title, map image, lock state and records,
 * and fills the character slots from the episode's CharacterId list. Records and selection use the
 * ID minus one as an index, so episode 1 maps to index 0. The nested checkChar component checks a
 * character's level each frame and shows an overlay while that level is below 1. UpdateState
 * refreshes the title and lock state later, and the two click handlers pass the ID to the
 * EpisodeSelectPopup found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class EpisodeItem : MonoBehaviour {
    class checkChar : MonoBehaviour {
        int char_Id = -1;
        bool isAlpjaEnabled = true;

        public void SetChar(int id) {
            char_Id = id;
            // The slot's first grandchild gets the character's sprite, named from its Filename
            // plus the _ss suffix and loaded from the character cut-image bundle.
            transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = AssetBundleManager.GetAssetBundle(AssetBundleManager.AssetBundle_Key_of_Character_CutImg).Bundle.LoadAsset<Sprite>(string.Format("{0}_ss", Character.Table[id].Filename));
            transform.GetChild(0).GetChild(0).GetComponent<Image>().SetNativeSize();
            // The overlay's current active state seeds isAlpjaEnabled, so CheckCharStatus calls
            // SetActive only when the level check disagrees with it.
            isAlpjaEnabled = transform.GetChild(0).GetChild(1).gameObject.activeSelf;
            CheckCharStatus();
        }

        void Update() {
            CheckCharStatus();
        }
        
        public void CheckCharStatus() {
            // Comparing first keeps SetActive from running every frame when nothing has changed.
            if(isAlpjaEnabled != (Character.Table[char_Id].GetCharLevel() < 1)) {
                isAlpjaEnabled = Character.Table[char_Id].GetCharLevel() < 1;
                transform.GetChild(0).GetChild(1).gameObject.SetActive(isAlpjaEnabled);
            }
        }
    }

    [SerializeField]
    Text title;

    [SerializeField]
    Image episodeImg;

    [SerializeField]
    GameObject lockObj;

    [SerializeField]
    GameObject recordObject;

    [SerializeField]
    Text worldRecord;

    [SerializeField]
    Text myRecord;

    [SerializeField]
    Transform charListContent;

    [SerializeField]
    GameObject enterButton;

    [SerializeField]
    GameObject buyButton;

    [SerializeField]
    GameObject selectedButtonImage;

    int ep_ID = -1;

    public void InitEpisodeItem(int episodeId) {
        ep_ID = episodeId;

        SetTitle(ep_ID);
        LoadData(episodeId);
        SetLockOption();
        StartCoroutine(SetRecordText(episodeId - 1));

        for(int i = 0; i < charListContent.childCount; i++) {
            // Slots beyond the episode's character count are hidden, and so is every slot if the
            // table entry is null.
            if(EpisodeData.Table[episodeId] != null && i < EpisodeData.Table[episodeId].CharacterId.Length) {
                var go = charListContent.GetChild(i).gameObject;
                go.SetActive(true);
                go.AddComponent<checkChar>().SetChar(EpisodeData.Table[episodeId].CharacterId[i]);
                
                go.GetComponent<Button>().onClick.RemoveAllListeners();
                // Copying i gives each listener its own slot; otherwise the lambda would see the
                // loop's final value.
                int slot = i;
                go.GetComponent<Button>().onClick.AddListener(() => {
                    // ep_ID is read at click time, so the popup shows the character from this
                    // card's current episode.
                    G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_CharacterInfo).GetComponent<CharInfoPopup>().Init(Character.Table[EpisodeData.Table[ep_ID].CharacterId[slot]].Id);
                });
            }
            else {
                charListContent.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    void SetTitle(int episodeId) {
        title.text = EpisodeData.Table[episodeId].Name;
    }

    void LoadData(int episodeNum) {
        episodeImg.sprite = Resources.Load<Sprite>(Path.Combine(G.PathOfEpisodeImage, "ep" + (episodeNum) + "_map"));
        episodeImg.SetNativeSize();
    }

    IEnumerator SetRecordText(int episodeIndex) {

        var rep = new NetReply();
        rep.SetNoLoading();
        yield return StartCoroutine(G.Net.ProcessGetWorldRecords(rep, episodeIndex, 1));
        if(rep.IsSuccess) {

            // The first ranking entry's record for this episode is shown only when that entry
            // exists; otherwise a dash appears.
            if(G.WorldRankDatas[episodeIndex] != null && G.WorldRankDatas[episodeIndex].Length > 0 && G.WorldRankDatas[episodeIndex][0] != null)
                worldRecord.text = G.WorldRankDatas[episodeIndex][0].Records[episodeIndex].ToString("N0");
            else
                worldRecord.text = "-";

            myRecord.text = G.PlayerDataInfo.BestRecords[episodeIndex].ToString("N0");
        }
        else {
            worldRecord.text = "-";
            myRecord.text = "-";
        }
    }

    // 업데이트에서 호출됨
    public void UpdateState() {
        if(ep_ID != -1) {
            SetTitle(ep_ID);
        }
        SetLockOption();
    }

    public void SetLockOption() {
        lockObj.SetActive(EpisodeData.Table[ep_ID].IsLocked);

        if(lockObj.activeSelf) {
            lockObj.transform.GetChild(1).GetComponent<Text>().text = GameStringManager.GetString(GameStringEnum.str_OpenCondition) + " : " + EpisodeData.Table[ep_ID].Open;
            enterButton.SetActive(false);
            buyButton.SetActive(true);
            selectedButtonImage.SetActive(false);
            recordObject.SetActive(false);

            buyButton.transform.GetChild(0).GetChild(2).GetComponent<Text>().text = EpisodeData.Table[ep_ID].Price.ToString();
        }
        else {
            buyButton.SetActive(false);
            recordObject.SetActive(true);
            // SelectedEpisodeIndex is zero-based, so episode 3 counts as selected when it holds 2;
            // that card then shows the selected image instead of the enter button.
            if(G.PlayerDataInfo.SelectedEpisodeIndex == (ep_ID - 1)) {
                enterButton.SetActive(false);
                selectedButtonImage.SetActive(true);
            }
            else {
                enterButton.SetActive(true);
                selectedButtonImage.SetActive(false);
            }
        }
    }

    public void EpisodeOpenButtonClicked() {
        FindObjectOfType<EpisodeSelectPopup>().BuyEpisode(ep_ID);
    }

    public void EpisodeSelectButtonClicked() {
        // The buttons switch at once, before the popup stores the selection.
        enterButton.SetActive(false);
        selectedButtonImage.SetActive(true);

        FindObjectOfType<EpisodeSelectPopup>().SelectEpisode(ep_ID);
    }
}
