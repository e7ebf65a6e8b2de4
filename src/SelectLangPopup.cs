/*
 * Lets the player pick a game language from one button per locale and applies it when the popup
 * closes. InitPopup labels the buttons with native language names and, when the close button is
 * shown, marks the current language. ChangeLang moves the mark, triggers OnLanguageChanged if the
 * code differs, then closes. OnClose stores the chosen code, or English when none was chosen, and
 * reports it to IgawHelper. It then reloads the language tables and refreshes the treasure,
 * character and episode screens found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectLangPopup : PopupBase
{
    [SerializeField]
    private Button[] languages;
    [SerializeField]
    private Sprite[] buttonSprites;
    [SerializeField]
    GameObject closeButton;

    /// <summary>
    /// One-based code of the marked button; -1 means none is marked, which OnClose turns into
    /// English.
    /// </summary>
    int lastLangCode = -1;
    /// <summary>
    /// 게임 첫 시작시에만 팝업을 띄우는 플래그
    /// </summary>
    public bool IsFirst { get { return Net_ST.I.LOADTEXT("SelectLangPopup.IsFirst", "1") == "1"; } set { Net_ST.I.SAVETEXT("SelectLangPopup.IsFirst", value ? "1" : "0"); } }
    
    public void InitPopup(bool showCloseButton = true)
    {
        if (showCloseButton == true)
        {
            lastLangCode = ClientSettings.LanguageCode;
        }
        closeButton.SetActive(showCloseButton);
        // Language codes run from 1 to LocaleCount while button indices start at 0, so code i uses
        // languages[i - 1].
        for (int i = 1; i < LocaleManager.LocaleCount + 1; i++)
        {
            // Copied into a local so that each listener captures its own code instead of the
            // shared loop variable.
            int langCode = i;
            if(showCloseButton == true)
            {
                languages[i - 1].GetComponent<Image>().sprite = (ClientSettings.LanguageCode == i) ? buttonSprites[0] : buttonSprites[1];
            }
            else
            {
                languages[i - 1].GetComponent<Image>().sprite = buttonSprites[1];
            }
            
            languages[i - 1].transform.GetChild(0).GetComponent<Text>().text = GameStringManager.GetNativeLanguageName(i);
            // Old listeners are removed first, so calling InitPopup again does not stack handlers.
            languages[i - 1].onClick.RemoveAllListeners();
            languages[i - 1].onClick.AddListener(() => { ChangeLang(langCode); });
        }
    }

    public void ChangeLang(int langCode)
    {
        // The previously marked button goes back to the unselected sprite before the new one is
        // marked.
        if (lastLangCode != -1)
        {
            languages[lastLangCode - 1].GetComponent<Image>().sprite = buttonSprites[1];
        }
        languages[langCode - 1].GetComponent<Image>().sprite = buttonSprites[0];
        lastLangCode = langCode;
        // The event is triggered while ClientSettings.LanguageCode still holds the old code;
        // OnClose writes the new one.
        if (ClientSettings.LanguageCode != langCode)
        {
            //OnLanguageChanged
            G.EventSystem.Trigger(new OnLanguageChanged());
        }
        OnClose();
    }

    public override void OnClose()
    {
        base.OnClose();

        // The first-selection activities are sent once, guarded by the stored IsFirst flag.
        if (IsFirst)
        {
            IgawHelper.SetNewUserActivity((int)IGAW_ACTIVITY_TYPE.DETAIL_SELECT, "Language_Select", string.Empty);
            IgawHelper.SetInAppActivity("Language_Select", string.Empty);

            IsFirst = false;
        }

        if (lastLangCode == -1)
        {
            lastLangCode = LocaleManager.SystemLanguageToIntIndex(SystemLanguage.English);
        }

        ClientSettings.LanguageCode = lastLangCode;

        IgawHelper.SetTargetingData("LanguageCode", ClientSettings.LanguageCode);
        IgawHelper.FlushTargetingData();

        // The tables are reloaded for the stored code before the screens below are refreshed, so
        // those screens pick up the new strings.
        G.LoadLangDataTables(ClientSettings.LanguageCode, true);

        TreasureScreenScript treasureScreen = FindObjectOfType<TreasureScreenScript>();
        if (treasureScreen != null)
        {
            // Each equipped treasure slot is set again from EquipedTreasureIDArray.
            for (int i = 0; i < G.PlayerDataInfo.EquipedTreasureIDArray.Length; i++)
            {
                treasureScreen.SetEquipSlot(i, G.PlayerDataInfo.EquipedTreasureIDArray[i]);
            }
        }

        CharacterScreenScript characterScreen = FindObjectOfType<CharacterScreenScript>();
        if (characterScreen != null)
        {
            characterScreen.ReloadCharInfoItems();
        }

        EpisodeInfoSettingScript episodeInfo = FindObjectOfType<EpisodeInfoSettingScript>();
        if (episodeInfo != null)
        {
            episodeInfo.SetEpisodeNameBox();
        }
    }
}
