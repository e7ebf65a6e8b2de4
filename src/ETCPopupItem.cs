/*
 * Drives one list row. initItem fills the main text, stores an optional send time and a button
 * mode, and wires the row's button to report this row's index. Each frame the button label is
 * refreshed. About once a second the sub text shows how long remains until the send time plus
 * GameRule.Data.MailAvailableDays.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ETCPopupItem : MonoBehaviour {

    [SerializeField]
    private Text mainText = null, subText = null, btnText = null;

    int idx = -1;
    float _lastUpdateTime = 0;
    DateTime? _sendTime = null;

    int btnTextNum = -1; // 0 : 보기, 1 : 수령

    public int Index {
        get { return idx; }
    }

    public void initItem(int index, string main, DateTime? sendTime, int __btnText, Action<int> clickCallback) {

        idx = index;
        mainText.text = main;
        _sendTime = sendTime;
        btnTextNum = __btnText;
        SetBtnText();

        btnText.transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
        // Old listeners are removed first so a reused row does not also call an earlier callback;
        // the lambda reads idx at click time.
        btnText.transform.parent.GetComponent<Button>().onClick.AddListener(() => { clickCallback(idx); });
    }
    
    protected void Update() {
        if(btnTextNum != -1) {
            SetBtnText();
        }

        if(_lastUpdateTime <= Time.time) {
            UpdateSubText();
            // Because the field starts at 0, the first Update refreshes at once; later refreshes
            // wait one second of Time.time.
            _lastUpdateTime = Time.time + 1;
        }
    }

    void SetBtnText() {
        btnText.text = btnTextNum == 0 ? GameStringManager.GetString(GameStringEnum.str_See) : GameStringManager.GetString(GameStringEnum.str_Receive);
    }

    void UpdateSubText() {
        
        if(_sendTime == null) {
            subText.text = string.Empty;
            return;
        }

        var passDate = _sendTime.Value.AddDays(GameRule.Data.MailAvailableDays) - DateTime.Now;
        // Example: with 2 days 3 h 4 m 5 s left, the text is the day string for 2 followed by
        // 03:04:05. Under a day, only the clock shows, and zero or past shows 00:00:00.
        if((int)Math.Truncate(passDate.TotalDays) > 0) {
            subText.text = GameStringManager.GetString(GameStringEnum.str_Day, (int)Math.Truncate(passDate.TotalDays)) + " " + string.Format("{0:D2}:{1:D2}:{2:D2}", passDate.Hours, passDate.Minutes, passDate.Seconds);
        }
        else if((int)Math.Truncate(passDate.TotalSeconds) > 0) {
            subText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", passDate.Hours, passDate.Minutes, passDate.Seconds);
        }
        else {
            subText.text = "00:00:00";
        }
    }
}
