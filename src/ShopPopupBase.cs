/*
 * Fills a shop popup's item slots from Shop.json. The tab type picks a start offset into the
 * parsed list, and slot i gets entry start + i along with its index, the shared buy function and
 * this object's ShopAdsChecker. The JSON is parsed once per instance and reused on later calls.
 */
using SimpleJSON;
using UnityEngine;

public class ShopPopupBase : PopupBase
{
    [SerializeField]
    private ShopItemScript[] itemList;
    private ShopAdsChecker checker;

    protected JSONNode itemListInfo;

    public virtual void InitShopPopup(int itemType)
    {
        if (itemListInfo == null)
        {
            itemListInfo = JSONNode.Parse(G.ResourceManager.LoadText("Shop.json"));
        }

        // Gold starts at entry 0, Crystal at 6 and Item at 12; for example, slot 2 on the Crystal
        // tab reads entry 8.
        int startIdx = -1;
        switch (itemType)
        {
            case (int)FourTapMenuType.Gold:
                startIdx = 0;
                break;
            case (int)FourTapMenuType.Crystal:
                startIdx = 6;
                break;
            case (int)FourTapMenuType.Item:
                startIdx = 12;
                break;
        }

        checker = GetComponent<ShopAdsChecker>();

        for (int i = 0; i < itemList.Length; ++i)
        {
            itemList[i].GetComponent<ShopItemScript>().Init(itemListInfo[startIdx + i], startIdx + i, ShopPageScript.BuyFunc, checker);
        }
    }
}
