/*
 * Fills one gacha slot's label, price and sale badge, and passes the stored slot index to the
 * screen's gacha popup when the buy button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaSlotItem : MonoBehaviour {
    [SerializeField] Text gachaText;
    [SerializeField] Text gachaPriceText;
    [SerializeField] Button gachaButton;
    [SerializeField] GameObject gachaSaleObj;

    private int idx = -1;

    public void Init(int itemIdx, int amount, int price, string explainStr, int saleInfo = 0) {
        idx = itemIdx;
        gachaText.text = explainStr;
        gachaPriceText.text = price.ToString();

        SetSaleImg(saleInfo);
    }

    public void SetButtonEnable(bool enable) {
        gachaButton.interactable = enable;
    }
    void SetSaleImg(int saleInfo) {
        if (saleInfo == 0) {
            gachaSaleObj.SetActive(false);
        } else {
            gachaSaleObj.SetActive(true);
            // A saleInfo of 30 writes "30%\nD.C" into the badge's second child, which must hold a
            // Text; zero hides the badge.
            gachaSaleObj.transform.GetChild(1).GetComponent<Text>().text = string.Format("{0}%\nD.C", saleInfo);
        }
    }
    public void OnBuyClicked() {
        // idx stays -1 until Init runs.
        FindObjectOfType<TreasureScreenScript>().OnGachaPopupOn(idx);
    }
}
