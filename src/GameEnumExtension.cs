/// <summary>
/// Extensions on the game's enums: inputs, boosters and rank types.
/// </summary>
public static class GameEnumExtension
{
    /// <summary>
    /// Rows a jump goes: 2 with the Double flag, else 1.
    /// </summary>
    public static int GetStepCount(this InputType inputType)
    {
        return (inputType & InputType.Double) != 0 ? 2 : 1;
    }

    public static InputType RemoveOptions(this InputType inputType)
    {
        return inputType & ~InputType.OptionFlags;
    }

    /// <summary>
    /// A column offset as an input: -1 left, 0 center, 1 right; any other offset gives defaultInput.
    /// </summary>
    public static InputType IndexToInput(this int columnOffset, InputType defaultInput = InputType.Reverse)
    {
        switch (columnOffset)
        {
            case -1: return InputType.Left;
            case 0: return InputType.Center;
            case 1: return InputType.Right;
        }
        return defaultInput;
    }

    /// <summary>
    /// The lit button sprite in the game_ui bundle for an input.
    /// </summary>
    public static string GetOnSpriteName(this InputType inputType)
    {
        if ((inputType & InputType.Center) != 0)
            return (inputType & InputType.Double) != 0 ? "btn_center_double_on" : "button_move_up_on";
        switch (inputType.RemoveOptions())
        {
            case InputType.Left: return "button_move_left_on";
            case InputType.Right: return "button_move_right_on";
        }
        return "btn_side_left_on";
    }

    /// <summary>
    /// Slot of the booster in the used_item_0N values.
    /// </summary>
    public static int GetUsedItemIndex(this UsedItemType usedItemType)
    {
        return (int)usedItemType;
    }

    /// <summary>
    /// Slot of a record type in the record arrays sized by GameRule.RankInfoIndexCount; types with no
    /// record holder give -1.
    /// </summary>
    public static int GetInfoIndex(this RankType rankType)
    {
        switch (rankType)
        {
            case RankType.MyBest: return 0;
            case RankType.WorldBest: return 1;
            case RankType.Rank1: return 2;
            case RankType.Rank2: return 3;
            case RankType.Rank3: return 4;
        }
        return -1;
    }

    /// <summary>
    /// Records that the player set show the player's face when passed.
    /// </summary>
    public static bool IsShowFace(this RankType rankType)
    {
        return rankType == RankType.MyBest || rankType == RankType.MyPrevious || rankType == RankType.MyAverage;
    }

    public static string ToLocaleString(this RankType rankType)
    {
        switch (rankType)
        {
            case RankType.MyBest: return GameStringManager.GetString(GameStringEnum.str_MyBestRecord);
            case RankType.WorldBest: return GameStringManager.GetString(GameStringEnum.str_WorldRecord);
            case RankType.Rank1: return GameStringManager.GetString(GameStringEnum.str_Friend_1st);
            case RankType.Rank2: return GameStringManager.GetString(GameStringEnum.str_Friend_2nd);
            case RankType.Rank3: return GameStringManager.GetString(GameStringEnum.str_Friend_3rd);
            case RankType.MyPrevious: return GameStringManager.GetString(GameStringEnum.str_TheLastTimeRecord);
            case RankType.MyAverage: return GameStringManager.GetString(GameStringEnum.str_AverRecord);
        }
        return string.Empty;
    }
}
