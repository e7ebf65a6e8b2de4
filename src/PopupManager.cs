/*
 * Registers itself with G when enabled and opens popups by enum value from a serialized prefab
 * table. Popups live as children of popupBox. Opening one reuses an inactive child whose name
 * equals the prefab's name, or instantiates the prefab under popupBox. The last active child in
 * sibling order is the top popup for GetLastOpenPopup and CloseLastPopup.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour
{
    [Serializable]
    public struct PopupObjectBox{
        public PopupListEnum PopupName;
        public GameObject PopupObject;
    }

    [SerializeField]
    private Transform popupBox;

    [SerializeField]
    private PopupObjectBox[] popupObjectList;

    protected void OnEnable()
    {
        G.SetActivePopupManager(this);
    }

    public GameObject OpenPopup(PopupListEnum popupName)
    {
        PopupObjectBox popup = popupObjectList.FirstOrDefault(x => x.PopupName == popupName);
        // On this struct array, FirstOrDefault yields default(PopupObjectBox) when no entry
        // matches, and this comparison detects that case.
        if (popup.Equals(default(PopupObjectBox)))
        {
            Debug.LogError("Not found any popup named by : " + popupName);
            return null;
        }
        
        for (int i = 0; i < popupBox.childCount; i++)
        {
            // Only inactive children are reused, so opening a popup that is already open creates a
            // second copy.
            if (!popupBox.GetChild(i).gameObject.activeSelf && String.Compare(popupBox.GetChild(i).gameObject.name, popup.PopupObject.name) == 0)
            {
                GameObject go = popupBox.GetChild(i).gameObject;
                go.SetActive(true);
                // Moving the reused popup to the end of the siblings makes it the one
                // GetLastOpenPopup returns.
                go.transform.SetAsLastSibling();
                return go;
            }
        }

        GameObject newPopupObj = GameObject.Instantiate(popup.PopupObject);
        // The name is set to the prefab's name so later reuse lookups match it without the
        // "(Clone)" suffix that Instantiate adds.
        newPopupObj.name = popup.PopupObject.name;
        // Passing false keeps the prefab's local position and scale under popupBox. A new child is
        // appended last, so it becomes the top popup.
        newPopupObj.GetComponent<RectTransform>().SetParent(popupBox, false);
        newPopupObj.SetActive(true);
        return newPopupObj;
    }

    public int NowOpendPopupCount
    {
        get
        {
            int count = 0;
            for(int i=0;i < popupBox.childCount;i++)
            {
                if (popupBox.GetChild(i).gameObject.activeSelf)
                    count++;
            }
            return count;
        }
    }

    public GameObject GetLastOpenPopup()
    {
        GameObject go = null;
        for (int i = popupBox.childCount - 1; i >= 0; i--)
        {
            if (popupBox.GetChild(i).gameObject.activeSelf)
            {
                go = popupBox.GetChild(i).gameObject;
                break;
            }
        }
        return go;
    }

    public bool CloseLastPopup()
    {
        GameObject popupBase = this.GetLastOpenPopup();

        if (popupBase == null)
            return false;

        popupBase.GetComponent<PopupBase>().OnClose();
        return true;
    }

    public void OpenAppQuitPopup()
    {
        G.ActivePopupManager.OpenPopup(PopupListEnum.Popup_IsOpenedNewSomething).GetComponent<NewSomethingPopup>().InitSomethingPopup(
            GameStringManager.GetString(GameStringEnum.str_GameQuitText),
            delegate (bool res) { if (res) G.DeviceManager.QuitApp(); });
    }
}
