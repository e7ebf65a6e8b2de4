/*
 * Base for objects that react to game events. Every hook is an empty virtual method, so a subclass
 * overrides only the events it needs. GameController keeps a list of these and calls the matching
 * hook on each one whenever it raises an event, passing the arguments through unchanged.
 */
using System;

public abstract class GameControlListener
{
    /// <summary>
    /// Protected, so only subclasses can be created.
    /// </summary>
    protected GameControlListener()
    {
    }
    public virtual void OnInitialize()
    {
    }
    public virtual void OnStartGame()
    {
    }
    public virtual void OnShowUi()
    {
    }
    public virtual void OnDrowning(float damage, float duration, bool movePrevious)
    {
    }
    /// <summary>
    /// delay is 0 unless the caller passes one.
    /// </summary>
    public virtual void OnPlayerDead(PlayerDeadType deadType, float delay)
    {
    }
    public virtual void OnPlayerResurrection(PlayerDeadType deadType)
    {
    }
    public virtual void OnJump(InputType inputType, JumpOption option)
    {
    }
    public virtual void OnMove(int row, int column, float duration)
    {
    }
    public virtual void OnUserInput(InputType input)
    {
    }
    public virtual void OnDistanceChanged(int distance)
    {
    }
    public virtual void OnDistanceAdded(int distance, int add, bool isDash)
    {
    }
    public virtual void OnConditionActivated(CharacterCondition condition)
    {
    }
    public virtual void OnConditionDeactivated(CharacterCondition condition)
    {
    }
    public virtual void OnCharacterGaugeFull(CharacterGaugeType type)
    {
    }
    public virtual void OnGainPlayerHp(float hp)
    {
    }
    /// <summary>
    /// GameController's FixedUpdate calls this on every fixed step that drains HP, with
    /// HpDecreasePerFrame as the damage and HitType.Default; die defaults to false.
    /// </summary>
    public virtual void OnCharacterHit(float damage, HitType type, bool die = false)
    {
    }
    public virtual void OnInitializeHp(float hp, float addHp, float maxHp)
    {
    }
    public virtual void OnHpChanged(float hp, float addHp, float maxHp)
    {
    }
    public virtual void OnGoldChanged(int gold)
    {
    }
    public virtual void OnRandomBoxChanged(int count)
    {
    }
    public virtual void OnComboChanged(int combo, int bonusDistance)
    {
    }
    public virtual void OnComboTimeChanged(float comboTime)
    {
    }
    public virtual void OnDropItem(GameItem item)
    {
    }
    public virtual void OnDropGold(int gold)
    {
    }
    public virtual void OnCheckGuideButtonState()
    {
    }
    public virtual void OnJumpSuccess()
    {
    }
    public virtual void OnJumpFailed()
    {
    }
    public virtual void OnBreakCurrentBlock(float damage, float duration)
    {
    }
    public virtual void OnSpawnFeedbackLine(FeedbackLineData feedbackLineData)
    {
    }
    public virtual void OnArrivalFeedbackLine(FeedbackLineData feedbackLineData, float y)
    {
    }
    /// <summary>
    /// endCallback may be null, and GameController never invokes it itself, so calling it is up to
    /// the overriding listeners.
    /// </summary>
    public virtual void OnPlayCountdown(int countdownLength, float startDuaration, float endDuration, Action endCallback = null)
    {
    }
    public virtual void OnShowReadyStartAnimation(float durationMultiplier, float waitTime)
    {
    }
    /// <summary>
    /// GameController calls this with value 1, once for Cumulative and once for Temporary, each
    /// time the game is continued.
    /// </summary>
    public virtual void OnQuestValueAdd(QuestManager.QuestType questType, QuestManager.QuestCountType questCountType, int value)
    {
    }
    public virtual void OnQuestComplete(QuestManager.QuestType questType, QuestManager.QuestCountType questCountType)
    {
    }
}
