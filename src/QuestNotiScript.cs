/*
 * Shows the on or off quest sprite on the notification image and remembers that state for readers
 * of IsNotiActive.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestNotiScript : MonoBehaviour {
    [SerializeField] Sprite questOn;
    [SerializeField] Sprite questOff;
    [SerializeField] Image notiObject;

    private bool isNotiActive = false;
    public bool IsNotiActive {
        get { return isNotiActive; }
    }

    public void SetNotiStatus(bool value) {
        notiObject.sprite = value ? questOn : questOff;
        isNotiActive = value;
    }
}
