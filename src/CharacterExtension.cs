using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's level of each character, and the values a character gets at a level from its table
/// row: max HP (UpgradeHp), jump distance (UpgradeJump) and the skill named by SkillType
/// (UpgradeSkillPoint), all indexed by level - 1. Levels are kept per character id for the session:
/// -1 is not owned, 0 bought but not upgraded.
/// </summary>
public static class CharacterExtension
{
    /// <summary>
    /// A character level; it reads as an int.
    /// </summary>
    public struct CharLevel
    {
        public static readonly CharLevel Invalid = new CharLevel(-1);
        public static readonly CharLevel Lv0 = new CharLevel(0);

        private readonly D_Int32 _value;

        private CharLevel(int value)
        {
            _value = value;
        }

        public static implicit operator int(CharLevel level) { return level._value; }
        public static implicit operator D_Int32(CharLevel level) { return level._value; }
        public static explicit operator CharLevel(int value) { return new CharLevel(value); }

        public override string ToString() { return _value.ToString(); }
    }

    private static readonly Dictionary<int, D_Int32> levels = new Dictionary<int, D_Int32>();

    public static CharLevel GetCharLevel(this Character character)
    {
        D_Int32 level;
        return (CharLevel)(levels.TryGetValue(character.Id, out level) ? (int)level : -1);
    }

    public static void SetCharLevel(this Character character, int level)
    {
        levels[character.Id] = level;
    }

    /// <summary>
    /// The character's state as the server keeps it (ch_NN): level and current quest.
    /// </summary>
    public static UserCharacter ToUserCharacter(this Character character)
    {
        var questLevel = QuestManager.GetCharacerQuestLevel(character.Id);
        return new UserCharacter
        {
            Id = character.Id,
            Level = character.GetCharLevel(),
            QuestLevel = questLevel,
            QuestCount = QuestManager.GetCharacerQuestCount(character.Id, questLevel),
        };
    }

    /// <summary>
    /// Takes the character's level and quest from the server's state.
    /// </summary>
    public static void ApplyByUserCharacter(this Character character, UserCharacter userCharacter)
    {
        character.SetCharLevel(userCharacter.Level);
        QuestManager.SetCharacterQuest(character.Id, userCharacter.QuestLevel, userCharacter.QuestCount);
    }

    private static int Index(Array values, int level)
    {
        return Mathf.Clamp(level - 1, 0, values.Length - 1);
    }

    private static float GetSkillPoint(Character character, CharacterSkillType skillType, int level)
    {
        if (character.SkillType != skillType || character.UpgradeSkillPoint == null || character.UpgradeSkillPoint.Length == 0)
            return 0f;
        return character.UpgradeSkillPoint[Index(character.UpgradeSkillPoint, level)];
    }

    public static int GetMaxHp(this Character character, int level)
    {
        return character.UpgradeHp[Index(character.UpgradeHp, level)];
    }

    /// <summary>
    /// Multiplies the distance of a jump.
    /// </summary>
    public static float GetJumpDistanceBonus(this Character character, int level)
    {
        return character.UpgradeJump[Index(character.UpgradeJump, level)];
    }

    /// <summary>
    /// Multiplies the distance of a double jump.
    /// </summary>
    public static float GetDoubleJumpBonus(this Character character, int level)
    {
        return 1f + GetSkillPoint(character, CharacterSkillType.DoubleJump, level) * 0.01f;
    }

    /// <summary>
    /// Multiplies the HP a heart gives.
    /// </summary>
    public static float GetHpGainBonus(this Character character, D_Int32 level)
    {
        return 1f + GetSkillPoint(character, CharacterSkillType.HpGain, level) * 0.01f;
    }

    /// <summary>
    /// Percent less HP drain.
    /// </summary>
    public static float GetHpDecreaseBonus(this Character character, D_Int32 level)
    {
        return GetSkillPoint(character, CharacterSkillType.HpDecrease, level);
    }

    /// <summary>
    /// Percent less trap damage.
    /// </summary>
    public static float GetTrapDecrease(this Character character, int level)
    {
        return GetSkillPoint(character, CharacterSkillType.TrapDecrease, level);
    }

    /// <summary>
    /// Gold the gold party gauge gives when full; 0 when the character has no gold party.
    /// </summary>
    public static float GetGoldPartyGauge(this Character character, int level)
    {
        return GetSkillPoint(character, CharacterSkillType.GoldParty, level);
    }

    /// <summary>
    /// Auto jumps the gauge gives when full; 0 when the character has none.
    /// </summary>
    public static float GetAutoJumpGauge(this Character character, int level)
    {
        return GetSkillPoint(character, CharacterSkillType.AutoJump, level);
    }

    /// <summary>
    /// Seconds of magnet the gauge gives when full; 0 when the character has none.
    /// </summary>
    public static float GetMagnetGauge(this Character character, int level)
    {
        return GetSkillPoint(character, CharacterSkillType.Magnet, level);
    }

    // Where effects and labels sit on the character's model, in its local space.
    public static Vector2 GetBottomPosition(this Character character) { return new Vector2(0f, 0f); }
    public static Vector2 GetCenterPosition(this Character character) { return new Vector2(0f, 0.6f); }
    public static Vector2 GetTopPosition(this Character character) { return new Vector2(0f, 1.3f); }
    public static Vector2 GetSpineRootBoneOffset(this Character character) { return Vector2.zero; }
    public static Vector3 GetSpineScale(this Character character) { return new Vector3(0.5f, 0.5f, 1f); }
}
