/*
 * Runs the player side of a lane-jumping run: HP split into a base pool and an extra pool that
 * absorbs damage first, distance (raw and eased), combo, gold, the grid row and column, and the
 * obstacle being stood on. Initialize sets all of this up and must run before StartGame or any
 * distance or resurrection call. Jump checks whether a jump may start and plays its animation.
 * Move advances the grid position, picks the landing obstacle, adds distance and starts
 * ProcessMoveEnd, which waits out the landing and then calls OnMoveEnd for combo and distance
 * updates or for drowning. FixedUpdate issues automatic, start-advantage and dash jumps and
 * updates conditions, gauges and the eased distance. Damage, resurrection and drowning coroutines
 * move HP and input state between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shares _jumpCount between Move, ProcessMoveEnd and OnMoveEnd; this counter tells a landing
/// coroutine whether a newer move has started.
/// </summary>
public class PlayerController : GameControlObject
{
    /// <summary>
    /// Visual and gameplay character that every animation, gauge, condition and invincibility call
    /// goes through; Initialize calls its Initialize before anything reads its Data.
    /// </summary>
    public GameCharacter GameCharacter;

    public bool IsInitialized { get; private set; }

    public int RowIndex { get; private set; }

    public int ColumnIndex { get; private set; }

    /// <summary>
    /// Column held before the latest Move changed it; Move compares it with the grid bounds to
    /// choose how the horizontal target is worked out.
    /// </summary>
    public int PrevColumnIndex { get; private set; }

    /// <summary>
    /// Zero while the column lies strictly inside ObstacleIndexMin..ObstacleIndexMax; otherwise a
    /// signed count of how far the character has stepped past that edge (see Move).
    /// </summary>
    public int CharacterIndex { get; private set; }

    public int BackgroundIndex { get; private set; }

    /// <summary>
    /// Revive HP fractions, used front first by UseResurrection; one entry comes from
    /// ResurrectionOne and two from ResurrectionTwo.
    /// </summary>
    public List<float> ResurrectionList { get; private set; }

    public bool IsDead { get; private set; }

    public bool IsSpawning { get; private set; }

    /// <summary>
    /// Reads the Distance of Controller.Player rather than this instance; while that distance stays
    /// below the target from SetStartAdvantage, FixedUpdate keeps issuing automatic jumps.
    /// </summary>
    public bool IsStartAdvantage { get { return this._startAdvantageTargetDistance > Controller.Player.Distance; } }

    /// <summary>
    /// While any dash jumps remain, Jump turns down every request whose option is not a dash.
    /// </summary>
    public bool IsDash { get { return this._dashCount > 0; } }

    /// <summary>
    /// Rounds the two pools up together, so a base of 3.2 and an extra of 0 shows as 4.
    /// </summary>
    public int Hp { get { return Mathf.CeilToInt(this._hp + this._additionalHp); } }

    public float MaxHp { get { return this._maxHp; } }

    public float MaxAdditionalHp { get { return this._maxAdditionalHp; } }

    public float StartMaxHp { get; private set; }

    /// <summary>
    /// Returns the tweened _easingDistance when the EasingDistance setting is on, and the raw
    /// _distance otherwise.
    /// </summary>
    public int Distance { get { return G.GameSettings.EasingDistance ? this._easingDistance : this._distance; } }

    public int Gold { get; private set; }

    /// <summary>
    /// An absolute Time.fixedTime at which the combo window closes; FixedUpdate reports the time
    /// left, clamped at zero.
    /// </summary>
    public float ComboTime { get; private set; }

    public int Combo { get; private set; }

    public ObstacleBase CurrentObstacle { get; private set; }

    public ObstacleBase PreviousObstacle { get; private set; }

    /// <summary>
    /// Whole-number distance per row, computed by GetJumpDistanceInternal in Initialize and again
    /// on each accepted Jump.
    /// </summary>
    public float JumpDistance { get { return this._cachedJumpDistance; } }

    /// <summary>
    /// Fixed time after which CheckJumpDelay lets a new jump through; Jump sets it to now plus
    /// JumpableDelay.
    /// </summary>
    private float _nextJumpTime;

    public bool FollowCamera;

    /// <summary>
    /// Incremented by each Move and decremented once its landing has been handled, by
    /// ProcessMoveEnd or by OnMoveEnd.
    /// </summary>
    private int _jumpCount;

    private float _nextDashTime;

    /// <summary>
    /// Dash jumps still to be issued by FixedUpdate; one is used per issued jump.
    /// </summary>
    private int _dashCount;

    private float _nextStartAdvantageTime;

    /// <summary>
    /// Distance the start-advantage auto-jumping runs toward; set only by SetStartAdvantage.
    /// </summary>
    private int _startAdvantageTargetDistance;

    private float _hp;

    /// <summary>
    /// Extra HP pool; OnDamaged takes damage from it before the base pool.
    /// </summary>
    private float _additionalHp;

    private float _maxHp;

    private float _maxAdditionalHp;

    private int _distance;

    /// <summary>
    /// Tweened toward _distance on each move; FixedUpdate pulls it down when _distance drops below
    /// it.
    /// </summary>
    private int _easingDistance;

    /// <summary>
    /// Scale pulse of the model's first child; it is killed before a new one starts so two pulses
    /// never overlap.
    /// </summary>
    private Sequence _jumpSequence;

    /// <summary>
    /// Horizontal move tween of the character; Move kills it before starting the next one.
    /// </summary>
    private Tweener _moveTween;

    /// <summary>
    /// Restarted by StartGame and by every accepted Jump; when it completes, FixedUpdate requests a
    /// Center jump.
    /// </summary>
    private GameTimer _autoJumpTimer = new GameTimer();

    /// <summary>
    /// CharacterIndex from the previous Move, used to tell whether the edge offset has just
    /// changed.
    /// </summary>
    private int _prevCharacterIndex;

    private float _cachedJumpDistance;

    public void SetDead()
    {
        this.IsDead = true;
    }

    public void ChangeColumnIndex(int columnIndex)
    {
        this.ColumnIndex = columnIndex;
    }

    public void ChangeCharacterIndex(int characterIndex)
    {
        this.CharacterIndex = characterIndex;
    }

    public void Initialize()
    {
        this.IsInitialized = true;
        // The treasure bonus is cast to int before it is added, so a fractional bonus is dropped.
        this._hp = G.GameStartInfo.Character.GetMaxHp((int)G.GameStartInfo.CharacterLevel) + (int)G.GameStartInfo.GetTreasureValue(TreasureType.HpMaxPlus);
        // The extra pool is filled only when the HP booster was taken at game start.
        this._additionalHp = G.GameStartInfo.IsHpBooster ? GameRule.Data.GameHpItemBonus : 0;
        // Includes the extra pool; ProcessResurrection subtracts MaxAdditionalHp from it again to
        // get the base amount.
        this.StartMaxHp = this._hp + this._additionalHp;
        // Uses the larger of the rounded starting Hp and the MaxHp setting, so a starting Hp of
        // 120 against a setting of 100 gives 120.
        this._maxHp = this.Hp > G.GameSettings.MaxHp ? this.Hp : G.GameSettings.MaxHp;
        this._maxAdditionalHp = this._additionalHp;
        G.GamePlayData.Hp = this.Hp;

        Controller.OnInitializeHp(this._hp, this._additionalHp, this._maxHp);

        // The run starts at row 0 and column 0 with no edge offset.
        this.RowIndex = 0;
        this.ColumnIndex = 0;
        this.CharacterIndex = 0;
        this.BackgroundIndex = 0;

        this.GameCharacter.Initialize((int)G.GameStartInfo.CharacterId);
        this.GameCharacter.Model.Play("breath", true);

        this.GameCharacter.transform.position = G.GameSettings.CharacterStartingPoint;

        this.ResurrectionList = new List<float>();

        // Treasure values are percents, so a value of 50 stores 0.5; ResurrectionTwo stores the
        // same fraction twice, giving two revives.
        float resurrectionOne = G.GameStartInfo.GetTreasureValue(TreasureType.ResurrectionOne);
        if (resurrectionOne > 0)
        {
            this.ResurrectionList.Add(resurrectionOne * 0.01f);
        }

        float resurrectionTwo = G.GameStartInfo.GetTreasureValue(TreasureType.ResurrectionTwo);
        if (resurrectionTwo > 0)
        {
            this.ResurrectionList.Add(resurrectionTwo * 0.01f);
            this.ResurrectionList.Add(resurrectionTwo * 0.01f);
        }

        // Computed after GameCharacter.Initialize because the calculation reads
        // GameCharacter.Data.
        this._cachedJumpDistance = this.GetJumpDistanceInternal();
    }

    /// <summary>
    /// Takes the start obstacle as the first footing and starts the first auto-jump countdown when
    /// auto jump is on.
    /// </summary>
    public override void StartGame()
    {
        this.CurrentObstacle = Controller.Obstacle.GetStartObstacle();
        if (G.GameSettings.IsAutoJump)
        {
            this._autoJumpTimer.Start(G.GameSettings.AutoJumpDelay);
        }
    }

    /// <summary>
    /// Reports a zero combo and clears the remaining dash jumps so FixedUpdate issues no more of
    /// them, then removes the character's conditions.
    /// </summary>
    public void EndGame()
    {
        Controller.OnComboChanged(0, 0);

        this._dashCount = 0;

        this.GameCharacter.ClearCondition();
    }

    /// <summary>
    /// Revives with a fixed HP fraction and leaves ResurrectionList as it is.
    /// </summary>
    public void Resurrection(PlayerDeadType deadType, float hpPercent, Action endCallback = null)
    {
        this.StartCoroutine(this.ProcessResurrection(deadType, hpPercent, endCallback));
    }

    /// <summary>
    /// Returns false without changing any state when no revive is left; otherwise it removes the
    /// first fraction and revives with it.
    /// </summary>
    public bool UseResurrection(PlayerDeadType deadType, Action endCallback = null)
    {
        if (this.ResurrectionList.Count == 0)
        {
            return false;
        }

        float resurrectionPercent = this.ResurrectionList.First();
        this.ResurrectionList.RemoveAt(0);

        this.StartCoroutine(this.ProcessResurrection(deadType, resurrectionPercent, endCallback));
        return true;
    }

    /// <summary>
    /// Holds IsSpawning for the whole revive; endCallback runs only after input has been turned
    /// back on.
    /// </summary>
    private IEnumerator ProcessResurrection(PlayerDeadType deadType, float hpPercent, Action endCallback = null)
    {
        this.IsSpawning = true;

        // Restores a fraction of the base starting HP only; with StartMaxHp 130, MaxAdditionalHp
        // 30 and 0.5, the player gets 50 and the extra pool is reported as 0.
        G.GamePlayData.Hp = (this.StartMaxHp - this.MaxAdditionalHp) * hpPercent;
        this._hp = G.GamePlayData.Hp;
        Controller.OnHpChanged(this._hp, 0, this.MaxHp);

        this.IsDead = false;

        // After drowning, an almost instant jump that skips landing callbacks returns the player
        // to the current obstacle if it has been visited, or else to the previous one.
        if (deadType == PlayerDeadType.Drowning)
        {
            InputType inputType;
            if (this.CurrentObstacle != null && this.CurrentObstacle.IsVisit)
            {
                inputType = InputType.AutoCurrent;
            }
            else
            {
                inputType = InputType.AutoPrevious;
            }

            Controller.OnJump(inputType, new JumpOption
            {
                JumpTime = 0.01f,
                IsJumpTimeRowApply = false,
                LandingDelay = G.GameSettings.DrowningDuration,
                IsSkipLanding = true
            });

            // Gives that jump a moment to run before CurrentObstacle is checked below.
            yield return new WaitForFixedSeconds(0.1f);

            // An unsafe landing spot, or a broken block, is replaced with a safe small block so the
            // revived player is not hurt straight away.
            if (!Controller.Player.CurrentObstacle.IsSafe() || Controller.Player.CurrentObstacle.Id == (int)ObstacleIds.Broken)
            {
                this.ReplaceCurrentObstacle((int)ObstacleIds.SafeSmall);
            }

            // Shows the character again, which ProccessDrowning hides, and plays the countdown;
            // input comes back only after the invincible effect finishes.
            this.GameCharacter.gameObject.SetActive(true);
            Controller.OnPlayCountdown(2, 0.35f, 0.15f);
            yield return this.StartCoroutine(this.GameCharacter.ProcessPlayInvincibleEffect(G.GameSettings.DrowningDuration + 0.6f));
            Controller.SetInput(true);
        }
        else
        {
            // Non-drowning revive: the player stays on the current obstacle, and an unsafe or
            // broken one is swapped for a safe small block.
            if (!Controller.Player.CurrentObstacle.IsSafe() || Controller.Player.CurrentObstacle.Id == (int)ObstacleIds.Broken)
            {
                this.ReplaceCurrentObstacle((int)ObstacleIds.SafeSmall);
            }

            this.GameCharacter.gameObject.SetActive(true);
            Controller.OnPlayCountdown(2, 0.35f, 0.15f);
            // Same steps as the drowning branch, with the invincible effect running 0.1 s longer.
            yield return this.StartCoroutine(this.GameCharacter.ProcessPlayInvincibleEffect(G.GameSettings.DrowningDuration + 0.7f));
            Controller.SetInput(true);
        }

        this.IsSpawning = false;

        if (endCallback != null)
        {
            endCallback();
        }
    }

    /// <summary>
    /// Asks the obstacle manager for a new obstacle of the given id at the current obstacle's row
    /// and column and stores it; CurrentObstacle must not be null.
    /// </summary>
    public ObstacleBase ReplaceCurrentObstacle(int obstacleId)
    {
        Controller.Player.CurrentObstacle = Controller.Obstacle.ReplaceObstacle(obstacleId, Controller.Player.CurrentObstacle.RowIndex, Controller.Player.CurrentObstacle.ColumnIndex);
        return Controller.Player.CurrentObstacle;
    }

    /// <summary>
    /// Same as ReplaceCurrentObstacle, applied to PreviousObstacle at its own row and column.
    /// </summary>
    public ObstacleBase ReplacePreviousObstacle(int obstacleId)
    {
        Controller.Player.PreviousObstacle = Controller.Obstacle.ReplaceObstacle(obstacleId, Controller.Player.PreviousObstacle.RowIndex, Controller.Player.PreviousObstacle.ColumnIndex);
        return Controller.Player.PreviousObstacle;
    }

    /// <summary>
    /// Strictly after _nextJumpTime, so a jump at exactly that fixed time is still refused.
    /// </summary>
    public bool CheckJumpDelay()
    {
        return this._nextJumpTime < Time.fixedTime;
    }

    /// <summary>
    /// Works on fixed time throughout, matching the WaitForFixedSeconds waits and the fixed-update
    /// tweens elsewhere.
    /// </summary>
    protected void FixedUpdate()
    {
        // Does nothing until the controller exists and reports itself initialized.
        if (Controller == null || !Controller.IsInitialized)
        {
            return;
        }

        if (G.GameSettings.IsAutoJump && this._autoJumpTimer.IsCompleted())
        {
            Controller.OnJump(InputType.Center, JumpOption.Default);
        }

        // Start advantage: one automatic jump per StartAdvantageJumpDelay, stretched when the next
        // obstacle needs a double jump; a delay of 0.2 with JumpTimeRowMultiplier 0.5 gives 0.3.
        if (this.IsStartAdvantage)
        {
            if (this._nextStartAdvantageTime < Time.fixedTime)
            {
                ObstacleBase next = Controller.Obstacle.GetNextObstacle(this.RowIndex, true, true);
                InputType inputType = G.GameSettings.GetNeedInputType(next, this.RowIndex, this.ColumnIndex);
                Controller.OnJump(InputType.Auto, JumpOption.StartAdvantage);

                if ((inputType & InputType.Double) != 0)
                {
                    this._nextStartAdvantageTime = Time.fixedTime + G.GameSettings.StartAdvantageJumpDelay * (1 + G.GameSettings.JumpTimeRowMultiplier);
                }
                else
                {
                    this._nextStartAdvantageTime = Time.fixedTime + G.GameSettings.StartAdvantageJumpDelay;
                }
            }
        }

        // Dash uses the same spacing rule with DashJumpDelay; the character shows the count before
        // the jump, and then one jump is used up.
        if (this._dashCount > 0)
        {
            if (this._nextDashTime < Time.fixedTime)
            {
                this.GameCharacter.SetCount(this._dashCount);

                ObstacleBase next = Controller.Obstacle.GetNextObstacle(this.RowIndex, true, true);
                InputType inputType = G.GameSettings.GetNeedInputType(next, this.RowIndex, this.ColumnIndex);
                Controller.OnJump(InputType.Auto, JumpOption.Dash);

                if ((inputType & InputType.Double) != 0)
                {
                    this._nextDashTime = Time.fixedTime + G.GameSettings.DashJumpDelay * (1 + G.GameSettings.JumpTimeRowMultiplier);
                }
                else
                {
                    this._nextDashTime = Time.fixedTime + G.GameSettings.DashJumpDelay;
                }

                this._dashCount--;
            }
        }

        // While the magnet condition is active, every gold and big gold item is pulled to a point
        // below ObstacleStartY.
        if (this.GameCharacter.GetCondition(CharacterCondition.Type.Magnetic).Active())
        {
            Controller.Item.AllItemDrop(-6.4f, G.GameSettings.ObstacleStartY - 2.9f, GameItem.Type.Gold);
            Controller.Item.AllItemDrop(-6.4f, G.GameSettings.ObstacleStartY - 2.9f, GameItem.Type.BigGold);
        }

        // Only a condition going inactive is reported; a change to active is handled by
        // SetCondition.
        foreach (CharacterCondition.Type conditionType in this.GameCharacter.ConditionTypes)
        {
            bool? activeState = this.GameCharacter.CheckActiveStateChange(conditionType);
            if (activeState != null)
            {
                if (activeState.Value == false && activeState == false)
                {
                    Controller.OnConditionDeactivated(this.GameCharacter.GetCondition(conditionType));
                }
            }
        }

        // UpdateGauge returns true when a gauge fills, and each filled gauge is reported.
        foreach (CharacterGaugeType gauge in this.GameCharacter.CharacterGaugeTypes)
        {
            if (this.GameCharacter.UpdateGauge(gauge))
            {
                Controller.OnCharacterGaugeFull(gauge);
            }
        }

        if (G.GameSettings.EasingDistance)
        {
            // MoveBack can lower _distance while the tween is still ahead of it, so the eased
            // value is capped at the raw value.
            if (this._easingDistance > this._distance)
            {
                this._easingDistance = this._distance;
            }
            Controller.OnDistanceChanged(this._easingDistance);
        }

        // Reports the seconds left in the combo window; it never goes below zero.
        Controller.OnComboTimeChanged(Math.Max(this.ComboTime - Time.fixedTime, 0.0f));
    }

    /// <summary>
    /// Each safe landing adds one to the combo and restarts the window at ComoboTime seconds from
    /// now.
    /// </summary>
    public void UpdateCombo(int addedDistance)
    {
        this.Combo++;
        this.ComboTime = Time.fixedTime + G.GameSettings.ComoboTime;

        Controller.OnComboChanged(this.Combo, addedDistance);
    }

    public void InitCombo()
    {
        this.Combo = 0;
    }

    /// <summary>
    /// Turns an input into a column step of -1, 0 or 1 after removing option flags; any other input
    /// type throws.
    /// </summary>
    public int GetNextJumpX(InputType inputType)
    {
        inputType = inputType.RemoveOptions();

        if (G.GameSettings.IsRelativeMove)
        {
            switch (inputType)
            {
            case InputType.Center:
                return 0;
            case InputType.Left:
                return -1;
            case InputType.Right:
                return 1;
            case InputType.Reverse:
                // Relative mode Reverse: the step goes toward the first obstacle, in list order,
                // on the next row that sits in a neighbouring column; with none, Random.Range(0,
                // 2) picks -1 or 1 evenly.
                List<ObstacleBase> nextObstacles = Controller.Obstacle.GetNextObstacles(this.RowIndex, true, false);
                ObstacleBase[] nextLowerObstacles = nextObstacles.Where(p => p.RowIndex == this.RowIndex + 1).ToArray();
                if (nextLowerObstacles.Length == 0)
                {
                    return UnityEngine.Random.Range(0, 2) == 1 ? -1 : 1;
                }

                foreach (ObstacleBase obstacle in nextLowerObstacles)
                {
                    if (obstacle.ColumnIndex == this.ColumnIndex - 1)
                    {
                        return -1;
                    }

                    if (obstacle.ColumnIndex == this.ColumnIndex + 1)
                    {
                        return 1;
                    }
                }

                return UnityEngine.Random.Range(0, 2) == 1 ? -1 : 1;
            default:
                throw new ArgumentOutOfRangeException("inputType", inputType, null);
            }
        }
        else
        {
            switch (inputType)
            {
            case InputType.Center:
                return 0;
            case InputType.Left:
                return -1;
            case InputType.Right:
                return 1;
            case InputType.Reverse:
                // Reverse has no meaning in absolute mode and throws.
                throw new ArgumentException("direction", string.Empty);
            default:
                throw new ArgumentOutOfRangeException("inputType", inputType, null);
            }
        }
    }

    /// <summary>
    /// Returns false and changes nothing when the cooldown has not passed, when a dash is running
    /// and this jump is not a dash, or when updating the AutoJump gauge returns true.
    /// </summary>
    public bool Jump(int x, int y, JumpOption option)
    {
        if (this.CheckJumpDelay() == false)
        {
            return false;
        }

        if (this.IsDash && option.IsDash == false)
        {
            return false;
        }

        if (this.GameCharacter.UpdateGauge(CharacterGaugeType.AutoJump))
        {
            return false;
        }

        // Refreshed on each accepted jump, so changes such as nightfall apply from this jump on.
        this._cachedJumpDistance = this.GetJumpDistanceInternal();

        if (option.IsPlayingSound)
        {
            Controller.Sound.PlayEffect("Jump", false);
        }

        if (G.GameSettings.IsAutoJump)
        {
            this._autoJumpTimer.Start(G.GameSettings.AutoJumpDelay);
        }

        if (option.IsPlayingAnimation)
        {
            string animationName = string.Empty;
            // A multi-row jump uses the double animation and a 10% longer JumpTime, which also
            // slows the animation and stretches the scale pulse below.
            if (y > 1)
            {
                animationName = "jump_double";
                option.JumpTime *= 1.1f;
            }
            else if (x == 0)
            {
                animationName = "jump_c";
            }
            else if (x < 0)
            {
                animationName = "jump_l";
            }
            else if (x > 0)
            {
                animationName = "jump_r";
            }

            float jumpAnimationSpeed = option.JumpTime * G.GameSettings.JumpAnimationMultiplier;

            this.GameCharacter.Model.Play(animationName, jumpAnimationSpeed);

            // Scales the first child of the model up to 1.2 for a double jump, or 1.15 otherwise,
            // over 60% of JumpTime, then back to 1 over the remaining 40%.
            if (y > 1)
            {
                if (this._jumpSequence != null)
                {
                    this._jumpSequence.Kill();
                }

                this._jumpSequence = DOTween.Sequence()
                    .Append(this.GameCharacter.Model.transform.GetChild(0).DOScale(new Vector3(1.2f, 1.2f, 1.2f), option.JumpTime * 0.6f).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear))
                    .Append(this.GameCharacter.Model.transform.GetChild(0).DOScale(new Vector3(1f, 1f, 1f), option.JumpTime * 0.4f).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear));
            }
            else
            {
                if (this._jumpSequence != null)
                {
                    this._jumpSequence.Kill();
                }

                this._jumpSequence = DOTween.Sequence()
                    .Append(this.GameCharacter.Model.transform.GetChild(0).DOScale(new Vector3(1.15f, 1.15f, 1.15f), option.JumpTime * 0.6f).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear))
                    .Append(this.GameCharacter.Model.transform.GetChild(0).DOScale(new Vector3(1f, 1f, 1f), option.JumpTime * 0.4f).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear));
            }
        }

        this._nextJumpTime = Time.fixedTime + G.GameSettings.JumpableDelay;
        return true;
    }

    /// <summary>
    /// Returns the camera-side offset worked out below; distance, column, row, obstacle, quests,
    /// gauges and the move tween are all updated before the landing coroutine starts.
    /// </summary>
    public float Move(InputType inputType, int x, int y, JumpOption option)
    {
        int addedDistance = 0;
        if (option.IncludeDistance)
        {
            // Double jump: the float distance times 2 times the character's double-jump bonus,
            // floored; JumpDistance 10, combo bonus 1.1 and jump bonus 1.2 give floor(26.4) = 26
            // plus DistanceBonus.
            if (y == 2)
            {
                addedDistance = (Mathf.FloorToInt(this.GetJumpDistanceFloat() * y * G.GameStartInfo.Character.GetDoubleJumpBonus((int)G.GameStartInfo.CharacterLevel))) + option.DistanceBonus;
            }
            else
            {
                // Otherwise the floored per-row distance times y; with 10 and a bonus of 1.1 a
                // single jump adds 11.
                addedDistance = this.GetJumpDistance() * y + option.DistanceBonus;
            }

            this._distance += addedDistance;

            // The eased distance catches up over the jump time plus the landing delay.
            DOTween.To(() => this._easingDistance, p => this._easingDistance = p, this._distance, option.JumpTime + G.GameSettings.LandingAnimationDelay).SetUpdate(UpdateType.Fixed).SetEase(G.GameSettings.WallEaseY);
        }

        this.PrevColumnIndex = this.ColumnIndex;
        this.ColumnIndex += x;

        // With ObstacleIndexMin -2, column -2 gives CharacterIndex -1 and column -3 gives -2; the
        // side is chosen by the sign of the column, not by which bound was crossed.
        if (this.ColumnIndex <= G.GameSettings.ObstacleIndexMin || this.ColumnIndex >= G.GameSettings.ObstacleIndexMax)
        {
            this.CharacterIndex = this.ColumnIndex < 0 ? this.ColumnIndex - G.GameSettings.ObstacleIndexMin - 1 : this.ColumnIndex - G.GameSettings.ObstacleIndexMax + 1;
        }
        else
        {
            this.CharacterIndex = 0;
        }

        if (y > 1)
        {
            // A double jump passes over a row, so that row is marked visited as well.
            Controller.Obstacle.VisitObstacles(this.RowIndex + y - 1, true);
        }

        // The landing obstacle is the first one on the target row whose columns include the new
        // column; if none matches, it stays null and the jump counts as a miss.
        List<ObstacleBase> nextObstacles = Controller.Obstacle.GetNextObstacles(this.RowIndex + y, true, false);

        ObstacleBase currentObstacle = null;
        foreach (ObstacleBase obstacle in nextObstacles)
        {
            if (obstacle.CheckColumn(this.ColumnIndex) && obstacle.RowIndex == this.RowIndex + y)
            {
                currentObstacle = obstacle;
                break;
            }
        }

        // On layouts of at most three columns, a single-row jump to column 0 snaps to the first
        // next obstacle; CharacterIndex becomes -1 for a negative column and 1 otherwise, 0
        // included.
        if (G.GameSettings.ObstacleIndexCount <= 3 && this.ColumnIndex == 0 && y == 1)
        {
            currentObstacle = nextObstacles[0];
            this.ColumnIndex = currentObstacle.ColumnIndex;
            this.CharacterIndex = this.ColumnIndex < 0 ? -1 : 1;
        }

        // Every obstacle on the next rows is marked visited, whether or not it was landed on.
        foreach (ObstacleBase obstacle in nextObstacles)
        {
            obstacle.SetVisit(true);
        }

        // CurrentObstacle becomes null on a miss; PreviousObstacle keeps the footing the player
        // left.
        this.PreviousObstacle = this.CurrentObstacle;
        this.CurrentObstacle = currentObstacle;

        if (currentObstacle != null)
        {
            // Resurrecting onto the previous obstacle always swaps it for a safe small block, so the
            // revived player lands on that obstacle.
            if ((inputType & InputType.AutoPrevious) != 0)
            {
                currentObstacle = this.ReplaceCurrentObstacle((int)ObstacleIds.SafeSmall);
            }

            this.RowIndex = currentObstacle.RowIndex;

            // A skip-landing move calls OnMoveBack instead of the usual landing start.
            if (!option.IsSkipLanding)
            {
                currentObstacle.OnLandingStart(y, option, addedDistance);
            }

            if (option.IsSkipLanding)
            {
                currentObstacle.OnMoveBack(y, option, addedDistance);
            }

            if (currentObstacle.IsSafe() == false)
            {
                this.GameCharacter.SetWarning(true);
            }

            Controller.OnJumpSuccess();
        }
        else
        {
            // On a miss the row still advances and input is switched off; ProcessMoveEnd later
            // reaches OnMoveEnd, which starts drowning and removes the added distance.
            this.RowIndex += y;
            Controller.Obstacle.VisitObstacles(this.RowIndex, true);

            Controller.OnJumpFailed();

            this.GameCharacter.SetWarning(true);
            Controller.SetInput(false);
        }

        // Quests count only safe landings from input that is neither AutoPrevious nor AutoCurrent;
        // each kind adds 1 to the cumulative total and reports the run's running count as
        // temporary.
        if (currentObstacle != null && currentObstacle.IsSafe() && (inputType & InputType.AutoPrevious) == 0 && (inputType & InputType.AutoCurrent) == 0)
        {
            if ((inputType & InputType.Center) != 0 && (inputType & InputType.Double) != 0)
            {
                Controller.OnQuestValueAdd(QuestManager.QuestType.UseDoubleJump, QuestManager.QuestCountType.Cumulative, 1);

                G.GamePlayData.DoubleJumpCount = G.GamePlayData.DoubleJumpCount + 1;
                Controller.OnQuestValueAdd(QuestManager.QuestType.UseDoubleJump, QuestManager.QuestCountType.Temporary, G.GamePlayData.DoubleJumpCount);
            }
            else if ((inputType & InputType.Center) != 0)
            {
                Controller.OnQuestValueAdd(QuestManager.QuestType.FrontJumpCount, QuestManager.QuestCountType.Cumulative, 1);

                G.GamePlayData.FrontJumpCount = G.GamePlayData.FrontJumpCount + 1;
                Controller.OnQuestValueAdd(QuestManager.QuestType.FrontJumpCount, QuestManager.QuestCountType.Temporary, G.GamePlayData.FrontJumpCount);
            }
            else if ((inputType & InputType.Reverse) != 0 || (inputType & InputType.Left) != 0 || (inputType & InputType.Right) != 0)
            {
                Controller.OnQuestValueAdd(QuestManager.QuestType.SideJumpCount, QuestManager.QuestCountType.Cumulative, 1);

                G.GamePlayData.SideJumpCount = G.GamePlayData.SideJumpCount + 1;
                Controller.OnQuestValueAdd(QuestManager.QuestType.SideJumpCount, QuestManager.QuestCountType.Temporary, G.GamePlayData.SideJumpCount);
            }
        }

        if (this._moveTween != null)
        {
            this._moveTween.Kill();
        }

        // By default the character moves by the offset of CharacterIndex, and the camera offset is
        // the negative offset of the remaining columns, ColumnIndex minus CharacterIndex.
        float characterMoveDistance = G.GameSettings.GetJumpDistance(this.CharacterIndex).x;
        float distanceFromCharacterToCamera = -G.GameSettings.GetJumpDistance(this.ColumnIndex - this.CharacterIndex).x;
        if (currentObstacle != null)
        {
            // An obstacle with its own X offset changes the target: added to the normal move,
            // taken alone when CharacterIndex has just changed, or measured from the camera offset
            // after a move off an edge column.
            float? returnPositionValue = currentObstacle.GetPositionOffsetX();
            if (returnPositionValue != null)
            {
                float returnPosition = returnPositionValue.Value;

                if (this.PrevColumnIndex == this.ColumnIndex || (this.PrevColumnIndex != G.GameSettings.ObstacleIndexMin && this.PrevColumnIndex != G.GameSettings.ObstacleIndexMax))
                {
                    if (this.CharacterIndex == 0)
                    {
                        distanceFromCharacterToCamera = -G.GameSettings.GetJumpDistance(currentObstacle.DefaultColumnIndex - this.CharacterIndex).x;
                        characterMoveDistance += returnPosition;
                    }
                    else if (this._prevCharacterIndex != this.CharacterIndex)
                    {
                        characterMoveDistance = returnPosition;
                    }
                    else
                    {
                        characterMoveDistance += returnPosition;
                    }
                }
                else
                {
                    characterMoveDistance = distanceFromCharacterToCamera - returnPosition;
                }
            }
        }

        // The move starts after JumpDelayTime and lasts JumpTime, keeping the starting Y.
        this._moveTween = this.GameCharacter.transform.DOLocalMove(new Vector3(characterMoveDistance, G.GameSettings.CharacterStartingPoint.y), option.JumpTime).SetEase(G.GameSettings.MoveEaseX).SetDelay(G.GameSettings.JumpDelayTime);

        this._prevCharacterIndex = this.CharacterIndex;

        // Gauges fill only on safe landings that do not skip landing; GoldParty only past
        // SubItemRowIndex, AutoJump only for non-dash jumps, and Magnet only while the magnet is
        // not active.
        if (!option.IsSkipLanding && currentObstacle != null && currentObstacle.IsSafe())
        {
            if (Controller.Item.SubItemRowIndex < this.RowIndex)
            {
                this.GameCharacter.AddGauge(CharacterGaugeType.GoldParty);
            }

            if (option.IsDash == false)
            {
                this.GameCharacter.AddGauge(CharacterGaugeType.AutoJump);
            }

            if (this.GameCharacter.GetCondition(CharacterCondition.Type.Magnetic).Active() == false)
            {
                this.GameCharacter.AddGauge(CharacterGaugeType.Magnet);
            }
        }

        // Counted before the coroutine starts, so the coroutine's baseline already includes this
        // move.
        this._jumpCount++;
        this.StartCoroutine(this.ProcessMoveEnd(currentObstacle, y, option, addedDistance));
        return distanceFromCharacterToCamera;
    }

    /// <summary>
    /// Waits for the landing time; if a newer Move raises _jumpCount, the wait stops early, the
    /// counter is lowered here and skip tells OnMoveEnd not to lower it again.
    /// </summary>
    private IEnumerator ProcessMoveEnd(ObstacleBase obstacle, int y, JumpOption option, int addedDistance)
    {
        bool skip = false;

        int currentJumpCount = this._jumpCount;

        float duration = Time.fixedTime + option.JumpTime + G.GameSettings.LandingAnimationDelay + option.LandingDelay;
        while (duration > Time.fixedTime)
        {
            if (this._jumpCount - currentJumpCount >= 1)
            {
                skip = true;
                this._jumpCount--;
                break;
            }
            yield return null;
        }

        if (!option.IsSkipLanding && obstacle != null)
        {
            obstacle.OnLandingEnd(y, option, addedDistance);

            if (y == 2)
            {
                // The treasure value is a percent checked against a uniform 0 to 100 roll, so 25
                // drops one gold on about a quarter of double-jump landings.
                float p = G.GameStartInfo.GetTreasureValue(TreasureType.DoubleJumpGoldBonusRate);
                if (p > UnityEngine.Random.Range(0, 100.0f))
                {
                    Controller.OnDropGold(1);
                }
            }
        }

        this.GameCharacter.SetWarning(false);

        this.OnMoveEnd(obstacle, option, skip, addedDistance);

        // After its own decrement the counter is above zero only once a later move has started, so
        // OnLandingOut fires when the player leaves this obstacle.
        if (obstacle != null)
        {
            while (true)
            {
                if (this._jumpCount > 0)
                {
                    obstacle.OnLandingOut(y, option, addedDistance);
                    break;
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// A landing adds to the combo unless the game has ended, the landing was skipped, it came from
    /// start advantage, or the obstacle is unsafe.
    /// </summary>
    private void OnMoveEnd(ObstacleBase obstacle, JumpOption option, bool skip, int addedDistance)
    {
        if (obstacle != null)
        {
            if (!Controller.IsGameEnd && !option.IsSkipLanding && !option.IsStartAdvantage && obstacle.IsSafe())
            {
                this.UpdateCombo(addedDistance);
            }

            if (addedDistance != 0)
            {
                // Reports Distance, which is the eased value when easing is on.
                Controller.OnDistanceChanged(this.Distance);
                Controller.OnDistanceAdded(this.Distance, addedDistance, option.IsDash);
            }
            else
            {
                Controller.OnDistanceChanged(this.Distance);
            }
        }
        else
        {
            // A miss starts drowning with the map's lake damage and delay, then MoveBack removes
            // the distance this move added.
            Controller.OnDrowning(Controller.Map.LakeDamage, Controller.Map.LakeDelay, true);
            this.MoveBack(addedDistance);
        }

        if (skip == false)
        {
            this._jumpCount--;
        }
    }

    /// <summary>
    /// Takes the move's distance back off _distance and reports the raw value; FixedUpdate then
    /// pulls the eased value down to match.
    /// </summary>
    public void MoveBack(int addedDistance)
    {
        if (addedDistance != 0)
        {
            this._distance -= addedDistance;
            Controller.OnDistanceChanged(this._distance);
            Controller.OnDistanceAdded(this._distance, -addedDistance, false);
        }
        else
        {
            Controller.OnDistanceChanged(this._distance);
        }
    }

    public IEnumerator ProccessDrowning(bool die, bool movePrevious, float duration)
    {
        // The splash effect is placed at the character's feet, measured from the wall transform,
        // and WallFollowBehaviour keeps it there.
        Vector2 charPos = this.GameCharacter.transform.position.ToVector2() + this.GameCharacter.Data.GetBottomPosition();
        Vector2 offset = charPos - Controller.Background.WallTf.localPosition.ToVector2();
        string layer = GameLayerExtension.GetName(SortingLayer.ObstacleNear);
        EffectBase effect = Controller.Effect.SpawnEffect("LakeThrowing", 0.6f, layer, false);
        WallFollowBehaviour.Initialize(effect.gameObject, Controller.Background.WallTf, offset + effect.Offset - new Vector2(0, 0.57f), charPos.y + 3.4f);

        // Throughout drowning the character is hidden, input is off, conditions are cleared and
        // the player is invincible.
        this.GameCharacter.SetWarning(false);

        this.GameCharacter.gameObject.SetActive(false);

        Controller.SetInput(false);
        this.GameCharacter.ClearCondition();

        this.GameCharacter.SetInvincible(true);

        Debug.Log("Drowning Start");

        // With die set, the coroutine only waits and leaves the character hidden; in every branch
        // invincibility is turned off at the end.
        if (die)
        {
            yield return new WaitForFixedSeconds(duration);
        }
        else
        {
            if (movePrevious)
            {
                yield return new WaitForFixedSeconds(G.GameSettings.DrowningDuration);
                Controller.OnPlayCountdown(2, 0.2f, 0.1f);

                // After the countdown, an almost instant jump that skips landing returns the
                // player to the previous obstacle before the character is shown.
                Controller.OnJump(InputType.AutoPrevious, new JumpOption
                {
                    JumpTime = 0.01f,
                    IsJumpTimeRowApply = false,
                    LandingDelay = 0.0f,
                    IsSkipLanding = true
                });

                this.GameCharacter.gameObject.SetActive(true);
                yield return this.StartCoroutine(this.GameCharacter.ProcessPlayInvincibleEffect(0.7f));
                Controller.SetInput(true);
            }
            else
            {
                // Otherwise the character reappears where it is, with no jump.
                yield return new WaitForFixedSeconds(G.GameSettings.DrowningDuration);
                Controller.OnPlayCountdown(2, 0.2f, 0.1f);

                this.GameCharacter.gameObject.SetActive(true);
                yield return this.StartCoroutine(this.GameCharacter.ProcessPlayInvincibleEffect(0.7f));
                Controller.SetInput(true);
            }
        }

        this.GameCharacter.SetInvincible(false);
    }

    public bool OnDamaged(float damage, bool die, HitType type)
    {
        // Trap and lake hits show a zero combo and cut damage by both percents; treasure 10 and
        // character 5 multiply damage by 0.85.
        if (type == HitType.Trap || type == HitType.Lake)
        {
            Controller.OnComboChanged(0, 0);
            damage *= (1.0f - (G.GameStartInfo.GetTreasureValue(TreasureType.TrapDamageDecrease) * 0.01f) - (G.GameStartInfo.Character.GetTrapDecrease((int)G.GameStartInfo.CharacterLevel) * 0.01f));

            G.DeviceManager.Vibrate();
        }

        if (type == HitType.Trap)
        {
            // Tints the model red and shakes it; the color goes back to white when the shake
            // completes.
            this.GameCharacter.SetColor(new Color(1.0f, 0.7f, 0.7f, 1f));
            this.GameCharacter.Model.gameObject.transform.DOShakePosition(0.4f, 0.4f, 10).OnComplete(() =>
                {
                    this.GameCharacter.SetColor(Color.white);
                }
            );
        }

        if (die)
        {
            // A fatal hit takes exactly all remaining HP from both pools.
            damage = this._hp + this._additionalHp;
        }

        // The extra pool absorbs first and any overflow goes to the base pool; extra 5 and damage
        // 8 leave the extra at 0 and take 3 from the base.
        if (this._additionalHp > 0)
        {
            this._additionalHp -= damage;
            if (this._additionalHp < 0)
            {
                this._hp += this._additionalHp;
                this._additionalHp = 0;
            }
        }
        else
        {
            this._hp -= damage;
        }

        Controller.OnHpChanged(this._hp, this._additionalHp, this.MaxHp);

        // HP is clamped at zero, and the hit type picks the death type; only a lake death passes
        // the drowning duration.
        if (this._hp <= 0)
        {
            this._hp = 0.0f;

            if (type == HitType.Lake)
            {
                Controller.OnPlayerDead(PlayerDeadType.Drowning, G.GameSettings.DrowningDuration);
            }
            else if (type == HitType.Trap)
            {
                Controller.OnPlayerDead(PlayerDeadType.Trap, 0);
            }
            else
            {
                Controller.OnPlayerDead(PlayerDeadType.Time, 0);
            }
        }

        return true;
    }

    /// <summary>
    /// Caps at MaxHp with no lower bound and always returns true.
    /// </summary>
    public bool SetHp(float hp)
    {
        this._hp = hp;

        if (this._hp >= this.MaxHp)
        {
            this._hp = this.MaxHp;
        }

        Controller.OnHpChanged(this._hp, this._additionalHp, this.MaxHp);
        return true;
    }

    /// <summary>
    /// Refuses to heal at zero HP or less, so healing cannot revive the player.
    /// </summary>
    public bool GainHp(float hp)
    {
        if (this._hp <= 0)
        {
            return false;
        }

        this._hp += hp;

        if (this._hp >= this.MaxHp)
        {
            this._hp = this.MaxHp;
        }

        Controller.OnHpChanged(this._hp, this._additionalHp, this.MaxHp);
        return true;
    }

    public void GainGold(int gold)
    {
        this.Gold += gold;
        Controller.OnGoldChanged(this.Gold);
    }

    public void SetCondition(CharacterCondition.Type condition, float duration, float value = 1.0f)
    {
        this.GameCharacter.SetCondition(condition, duration, value);
        Controller.OnConditionActivated(this.GameCharacter.GetCondition(condition));
    }

    /// <summary>
    /// Keeps the larger count and does not add; 3 dashes left and SetDash(2) still leave 3.
    /// </summary>
    public void SetDash(int count)
    {
        this._dashCount = Mathf.Max(this._dashCount, count);
    }

    public void SetStartAdvantage(int targetDistance)
    {
        this._startAdvantageTargetDistance = targetDistance;
    }

    /// <summary>
    /// Floors the cached per-row distance times the combo bonus for the current combo.
    /// </summary>
    public int GetJumpDistance()
    {
        return Mathf.FloorToInt(this.JumpDistance * G.GameSettings.GetComboDistanceBonus(this.Combo));
    }

    public float GetJumpDistanceFloat()
    {
        return this.JumpDistance * G.GameSettings.GetComboDistanceBonus(this.Combo);
    }

    /// <summary>
    /// Uses the bonus for Combo + addStep to project later jumps; casting to int truncates toward
    /// zero.
    /// </summary>
    public int GetJumpDistance(int addStep)
    {
        return (int)(this.JumpDistance * G.GameSettings.GetComboDistanceBonus(this.Combo + addStep));
    }

    public int GetJumpDistanceWithoutCombo()
    {
        return (int)this.JumpDistance;
    }

    /// <summary>
    /// Starts from 1 and multiplies by the character bonus, the night bonus while night is active,
    /// the general bonus and a mode rate for game modes 0 and 1, then floors; 1 × 12 × 1.1 gives
    /// 13.
    /// </summary>
    private int GetJumpDistanceInternal()
    {
        float jumpDistance = 1;

        jumpDistance *= this.GameCharacter.Data.GetJumpDistanceBonus((int)G.GameStartInfo.CharacterLevel);
        jumpDistance *= Controller.DayPostProcessing.GetDayValue(DayType.NIGHT) > 0 ? 1 + G.GameStartInfo.GetTreasureValue(TreasureType.NightJumpDistanceBonusRate) * 0.01f : 1;
        jumpDistance *= 1 + G.GameStartInfo.GetTreasureValue(TreasureType.JumpDistanceBonusRate) * 0.01f;

        if (G.GameSettings.GameMode == 0)
        {
            jumpDistance *= Controller.Map.HardScoreBonusRate;
        }
        else if (G.GameSettings.GameMode == 1)
        {
            jumpDistance *= Controller.Map.EasyScoreBonusRate;
        }


        return Mathf.FloorToInt(jumpDistance);
    }

    /// <summary>
    /// Counts the jumps needed to cover distance, raising the combo step by one per jump; remaining
    /// 25 with steps of 10, 11 and 12 gives 2 + 4/12.
    /// </summary>
    public float GetRemainingRowCount(float distance, int max, bool easing = true)
    {
        distance -= easing ? this.Distance : this._distance;

        int addStep = 0;
        int distanceFromChar = this.GetJumpDistance(addStep);
        while (distance >= distanceFromChar)
        {
            distance -= distanceFromChar;
            addStep++;
            distanceFromChar = this.GetJumpDistance(addStep);

            // At most max whole steps are counted; the leftover is added as a fraction of the next
            // step, which can then be more than 1.
            if (addStep >= max)
            {
                break;
            }
        }

        return addStep + distance / distanceFromChar;
    }
}
