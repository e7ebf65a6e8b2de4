/// <summary>
/// Names and texts of items and of coupon results.
/// </summary>
public static class ItemExtension
{
    /// <summary>
    /// The item's id as the server names it: gold, gem, heart or the inventory uid.
    /// </summary>
    public static string GetId(this Item item)
    {
        // The id is the serialized text before its first colon.
        var serialized = item.ToSerialize();
        return serialized.Substring(0, serialized.IndexOf(':'));
    }

    public static string GetName(this Item item)
    {
        // Gold, jewels and eggs are named by type alone; every other item is named from its sub
        // type, tried against each table in the order below.
        switch (item.Type)
        {
            case ItemType.Gold:
                return GameStringManager.GetString(GameStringEnum.str_Gold);
            case ItemType.Jewel:
                return GameStringManager.GetString(GameStringEnum.str_Jewel);
            case ItemType.Egg:
                return GameStringManager.GetString(GameStringEnum.str_Egg);
        }
        if (item.SubType == (int)ItemSubType.GachaTicket)
            return GameStringManager.GetString(GameStringEnum.str_TreasureTicket);
        // A sub type in the character range maps to a character id counted from 1:
        // CharacterStartIndex gives id 1, CharacterStartIndex + 2 gives id 3; an id missing from
        // the table falls through to the later checks.
        if (item.SubType >= (int)ItemSubType.CharacterStartIndex && item.SubType <= (int)ItemSubType.CharacterEndIndex
            && Character.Table.ContainsKey(item.SubType - (int)ItemSubType.CharacterStartIndex + 1))
            return Character.Table[item.SubType - (int)ItemSubType.CharacterStartIndex + 1].Name;
        // Treasures map the same way from TreasureStartIndex.
        if (item.SubType >= (int)ItemSubType.TreasureStartIndex && item.SubType <= (int)ItemSubType.TreasureEndIndex
            && TreasureData.Table.ContainsKey(item.SubType - (int)ItemSubType.TreasureStartIndex + 1))
            return TreasureData.Table[item.SubType - (int)ItemSubType.TreasureStartIndex + 1].Name;
        // Inventory items come before boosters, so a sub type found in both tables takes the
        // inventory name.
        if (InvenItem.Table.ContainsKey(item.SubType))
            return InvenItem.Table[item.SubType].Name;
        // A booster's name holds its minutes, as the father's gift fills them.
        if (TimeItemData.Table.ContainsKey(item.SubType))
            return string.Format(TimeItemData.Table[item.SubType].Name, item.SubType == (int)ItemSubType.GoldBooster2X30 || item.SubType == (int)ItemSubType.ExpBooster2X30 ? 30 : 60);
        // With no table naming the sub type, the server id is shown instead.
        return item.GetId();
    }

    public static string GetDescription(this Item item)
    {
        // For example a name "Gold" and value 100 give "Gold x100".
        return string.Format("{0} x{1}", item.GetName(), item.Value);
    }

    public static string GetDescription(this NetCouponUse couponUse)
    {
        switch (couponUse.ResultType)
        {
            case NetCouponUse.Type.Success:
                return GameStringManager.GetString(GameStringEnum.str_HasUsed_Coupon);
            case NetCouponUse.Type.Mismatch:
                return GameStringManager.GetString(GameStringEnum.str_CouponNumber_Wrong);
            case NetCouponUse.Type.DateOver:
                return GameStringManager.GetString(GameStringEnum.str_CouponIsOutofDate);
            case NetCouponUse.Type.AlreadyName:
                // The coupon's SubName is passed into the string.
                return GameStringManager.GetString(GameStringEnum.str_AlreadyUsedNamedXXCoupon, couponUse.SubName);
            case NetCouponUse.Type.AlreadyType:
                return GameStringManager.GetString(GameStringEnum.str_AlreadyUsedSameTypeCoupon);
        }
        // Any other result type falls back to the general already-used text.
        return GameStringManager.GetString(GameStringEnum.str_AlreadyUsedCoupon);
    }
}
