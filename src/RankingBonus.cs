/*
 * Picks a ranking reward from the static Table. Ranks 1–10 use the row with the same id. Lower
 * ranks use rows 11–15, chosen by percentile bands. Each row's numeric ItemType is mapped onto the
 * global ItemType enum.
 */
using TemplateTable;
using UnityEngine;

public class RankingBonus
{
    public int Id;
    public string Grade;
    public int ItemType;
    public int BonusQuantity;

    public static TemplateTable<int, RankingBonus> Table;

    public static Item GetRankBonus(int rank, int rankUsersCount)
    {
        if (rank < 1)
        {
            Debug.LogError("Rank is out of range!!!");
            return null;
        }

        // This placeholder is overwritten by Set in every branch below.
        Item returnItem = new Item(global::ItemType.InvenItem, -1);

        // Percentile from the top: rank 25 of 500 gives 5 and row 11; rank 200 of 500 gives 40 and
        // row 13. A user count of 0 gives infinity, which falls through to row 15.
        float rankPercentSize = ((float)rank / (float)rankUsersCount) * 100f;
        if (1 <= rank && rank <= 10)
            returnItem.Set(GetJsonItemType(Table[rank].ItemType), Table[rank].BonusQuantity);
        else if (rankPercentSize <= 10f)
            returnItem.Set(GetJsonItemType(Table[11].ItemType), Table[11].BonusQuantity);
        else if (rankPercentSize <= 30f)
            returnItem.Set(GetJsonItemType(Table[12].ItemType), Table[12].BonusQuantity);
        else if (rankPercentSize <= 50f)
            returnItem.Set(GetJsonItemType(Table[13].ItemType), Table[13].BonusQuantity);
        else if (rankPercentSize <= 70f)
            returnItem.Set(GetJsonItemType(Table[14].ItemType), Table[14].BonusQuantity);
        else
            returnItem.Set(GetJsonItemType(Table[15].ItemType), Table[15].BonusQuantity);

        return returnItem;
    }

    static global::ItemType GetJsonItemType(int type)
    {
        // Row type 1 means Jewel and 2 means Gold; any other value maps to InvenItem.
        switch (type)
        {
            case 1:
                return global::ItemType.Jewel;
            case 2:
                return global::ItemType.Gold;
            default:
                return global::ItemType.InvenItem;
        }
    }
}
