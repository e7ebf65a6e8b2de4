/*
 * Info popup for one treasure. It shows the treasure's icon, name and description, adds a red
 * not-owned notice when the table's UserLevel is -1, and shows a can't-equip label when the caller
 * says so. A native ad is shown on Init and hidden on close.
 */
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class TreasureInfoPopup : PopupBase
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text cantEquipText;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text explain;
    [SerializeField]
    private NativeAdsView nativeAdsView;

    public void Init(int itemIdx, bool isCanEquip)
    {
        if (nativeAdsView != null)
        {
            nativeAdsView.Show(new NativeAdsType[] { NativeAdsType.Admob, NativeAdsType.Facebook }, "보물정보팝업");
        }

        icon.sprite = AssetBundleManager.LoadSpriteFromAssetBundle(AssetBundleManager.AssetBundle_Key_of_Treasure_Icon, Path.GetFileNameWithoutExtension(TreasureData.Table[itemIdx].Filename));
        icon.SetNativeSize();
        title.text = TreasureData.Table[itemIdx].Name;
        StringBuilder sb = new StringBuilder("");

        // With a UserLevel of -1, the description uses FullExplainString(false, 0), then a blank
        // line and the red notice; otherwise it uses (true, -1), as the equip screen does.
        if (TreasureData.Table[itemIdx].UserLevel == -1)
        {
            sb.AppendLine(TreasureData.Table[itemIdx].FullExplainString(false, 0));
            sb.AppendLine();

            sb.Append("<color=#FF0000FF>"); // 빨간색
            sb.Append(GameStringManager.GetString(GameStringEnum.str_IsNotHaveTreasure));
            sb.Append("</color>");
        }
        else
        {
            sb.Append(TreasureData.Table[itemIdx].FullExplainString(true, -1));
        }

        explain.text = sb.ToString();

        // The label is hidden when equipping is allowed, so its text, wrapped in parentheses, is
        // set only when it is shown.
        cantEquipText.gameObject.SetActive(!isCanEquip);
        if (isCanEquip == false)
        {
            cantEquipText.text = "(" + GameStringManager.GetString(GameStringEnum.str_CantEquip) + ")";
        }
    }

    public override void OnClose()
    {
        if (nativeAdsView != null)
        {
            nativeAdsView.Hide();
        }

        base.OnClose();
    }
}
