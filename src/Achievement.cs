/// <summary>
/// Achievement ids, as rows of the Achievement table and slots of UserAchievements (id n is slot n-1).
/// Id 1 is a social login, 8 and 9 watching ads.
/// </summary>
public static class Achievement
{
    public enum AchivementId
    {
        UnlockCharacter = 2,
        HoldGold = 3,
        HoldJewel = 4,
        UpgradeCharacter = 5,
        UpgradeCharacter10 = 6,
        CompleteQuest = 7,
        UnlockTreasure = 10,
        UnlockAllCharacter = 11,
        UpgradeAllCharacter = 12,
        UnlockAllTreasure = 13,
        UpgradeTreasure = 14,
        UpgradeAllTreasure = 15,
        BestRecord = 16,
        GainCoin = 17,
        GainBlock = 18,
        GetCombo = 19,
        UseContinue = 20,
        UnknownTreasure = 21,
    }
}

/// <summary>
/// The same achievement ids under the names the popups use.
/// </summary>
public enum ACHIEVEMENT
{
    ACH_HERO_GOLD = (int)Achievement.AchivementId.HoldGold,
    ACH_HERO_EMPERORGEM = (int)Achievement.AchivementId.HoldJewel,
    ACH_HERO_BALELEU = 22,
    ACH_HERO_SOIT = 23,
    ACH_HERO_SHITIN = 24,
}

public enum eAchievementID
{
    CollectionChildren = (int)Achievement.AchivementId.UnlockAllCharacter,
}
