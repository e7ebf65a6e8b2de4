/*
 * Reacts to gameplay events for one GameScene by updating G.GamePlayData, quest counters, HUD
 * labels and DOTween animations. Longer work runs as coroutines started on G.ActiveSceneObject.
 * Jump turns an input into a column and row offset, asks the player to jump, and on success moves
 * the background and obstacles and grants jump HP. A death goes through OnPlayerDead, a timed
 * delay, and then a resurrection, a continue dialog or the scene's own end sequence. Floating "+N"
 * distance and combo labels are kept in pools and reused after their fade or float-away tweens
 * complete.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameControlHandler : GameControlListener
{
    /// <summary>
    /// Scene whose Controller, UI elements and cameras the handler methods read and write; set once
    /// in the constructor.
    /// </summary>
    private GameScene _scene;
    /// <summary>
    /// Field-of-view zoom for multi-row jumps, kept so the next such jump can kill it before
    /// starting its own.
    /// </summary>
    private Sequence _jumpSequence;

    /// <summary>
    /// Gold icon pop, killed and rebuilt on every gold change so pops never stack on the same
    /// transform.
    /// </summary>
    private Sequence _goldSequence;

    /// <summary>
    /// Combo label now on screen; the next SpawnComboCount floats it up, fades it and returns it to
    /// _cachedComboLabelList.
    /// </summary>
    private Text _prevComboCount;
    /// <summary>
    /// Scale punch on ComboObject, restarted on each new combo.
    /// </summary>
    private Tween _comboTween;
    /// <summary>
    /// Delayed alpha fade of ComboObject; killed on a new combo or a combo reset so it cannot
    /// overwrite the alpha set there.
    /// </summary>
    private Tween _comboHideTween;

    /// <summary>
    /// Bonus-distance label now under the combo; cleared by HideComboDistanceLabel.
    /// </summary>
    private Text _prevComboDistanceLabel;

    /// <summary>
    /// Distance labels whose fade has finished; SpawnDistanceLabel takes from the front and the
    /// fade completion appends to the end.
    /// </summary>
    private List<Text> _cachedDistanceLableList = new List<Text>();
    /// <summary>
    /// Scale restored on a pooled distance label before reuse.
    /// </summary>
    private readonly Vector3 _distanceLabelScale = new Vector3(0.7f, 0.7f, 1f);

    /// <summary>
    /// Combo count labels ready for reuse, filled by the float-away completion in SpawnComboCount.
    /// </summary>
    private List<Text> _cachedComboLabelList = new List<Text>();
    /// <summary>
    /// Bonus-distance labels ready for reuse, filled by the float-away completion in
    /// SpawnComboDistanceLabel.
    /// </summary>
    private List<Text> _cachedComboDistanceLabelList = new List<Text>();
    /// <summary>
    /// Scale restored on a pooled bonus-distance label before reuse.
    /// </summary>
    private readonly Vector3 _comboDistanceLabelScale = new Vector3(0.5f, 0.5f, 1f);

    public GameControlHandler(GameScene gameScene)
    {
        _scene = gameScene;
    }

    #region game event

    public override void OnStartGame()
    {

    }

    public override void OnShowUi()
    {
        SetNextButton();
    }

    /// <summary>
    /// The FailIntoWater quest gets two updates: a cumulative 1, then the run's total after
    /// DrowningCount is incremented, so the third fall sends 1 and then 3.
    /// </summary>
    public override void OnDrowning(float damage, float duration, bool movePrevious)
    {
        _scene.Controller.Sound.PlayEffect("Drowning", false);
        _scene.Controller.OnQuestValueAdd(QuestManager.QuestType.FailIntoWater, QuestManager.QuestCountType.Cumulative, 1);
        G.GamePlayData.DrowningCount++;
        _scene.Controller.OnQuestValueAdd(QuestManager.QuestType.FailIntoWater, QuestManager.QuestCountType.Temporary, (int)G.GamePlayData.DrowningCount);

        // Damage and the sinking routine run as a coroutine, so this event returns at once.
        G.ActiveSceneObject.StartCoroutine(ProcessDrowning(damage, duration, movePrevious));
    }

    /// <summary>
    /// Death is decided before the hit is applied: either settings make every drowning fatal, or
    /// damage is strictly greater than current Hp, so damage 30 at Hp 30 is survived here.
    /// </summary>
    private IEnumerator ProcessDrowning(float damage, float duration, bool movePrevious)
    {
        bool die = G.GameSettings.IsDrowningToDie || (damage > G.GamePlayData.Hp);
        _scene.Controller.OnCharacterHit(damage, HitType.Lake, die);

        if (die)
        {
            // The player is marked dead before its drowning routine starts; that routine also
            // receives the same die flag.
            _scene.Controller.Player.SetDead();
        }

        // Waits on the player's drowning coroutine, so ProcessDrowning finishes only when that
        // routine does.
        yield return G.ActiveSceneObject.StartCoroutine(_scene.Controller.Player.ProccessDrowning(die, movePrevious, duration));
    }

    private void EndGame(PlayerDeadType deadType, float delay)
    {
        G.ActiveSceneObject.StartCoroutine(ProcessEndGame(deadType, delay));
    }

    /// <summary>
    /// First stage of ending a run; infinite games never end here. Input is switched off before the
    /// delay so the player cannot act while dying.
    /// </summary>
    private IEnumerator ProcessEndGame(PlayerDeadType deadType, float delay)
    {
        if (G.GameSettings.IsInfiniteGame)
        {
            yield break;
        }

        _scene.Controller.SetInput(false);

        yield return new WaitForFixedSeconds(delay);

        // A stored resurrection wins over ending the game, and the Hp check is skipped.
        if (_scene.Controller.Player.ResurrectionList.Count > 0)
        {
            _scene.Controller.OnPlayerResurrection(deadType);
            yield break;
        }

        // Without a resurrection the run ends only when Hp is at or below zero; otherwise the
        // coroutine just finishes.
        if (G.GamePlayData.Hp <= 0)
        {
            // The low-HP warning is stopped before the end sequence starts.
            _scene.WarningScreen.Stop();

            // The second stage runs as its own coroutine and is not awaited here.
            G.ActiveSceneObject.StartCoroutine(ProcessEndGame(deadType));
        }
    }

    /// <summary>
    /// Second stage, guarded by IsGameEnd so a repeated death event does nothing. It marks the game
    /// ended, tells the player, captures the screen, then offers the continue dialog or hands over
    /// to the scene's end sequence.
    /// </summary>
    private IEnumerator ProcessEndGame(PlayerDeadType deadType)
    {
        if (_scene.Controller.IsGameEnd)
        {
            yield break;
        }

        _scene.Controller.SetGameEnd(true);
        _scene.Controller.Player.EndGame();

        // creat screen shot
        yield return new WaitForEndOfFrame();
        // ReadPixels has to run after WaitForEndOfFrame, once the frame is rendered; the texture
        // covers the whole screen in RGB24 with no mipmaps.
        Texture2D endScreenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        endScreenShot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        endScreenShot.Apply();


        // A continue is offered only when this start allows one and it has not been used yet in
        // this run.
        if (G.GameStartInfo.IsGameContinue && !G.GamePlayData.IsUseGameContinue)
        {
            // The back panel shows over 0.6 seconds and the wait below matches that time before
            // the dialog appears.
            _scene.BackPanel.Show(0.6f);
            yield return new WaitForFixedSeconds(0.6f);

            // A time scale of 0 freezes gameplay while the dialog is open; the drop-in tween below
            // uses SetUpdate(true) so it still runs on unscaled time.
            Time.timeScale = 0f;
            _scene.GameEndDialog.gameObject.SetActive(true);
            // The dialog starts 1280 units above its final place, and the tween bounces it down to
            // y 0 over 0.8 seconds.
            _scene.GameEndDialog.transform.localPosition = new Vector3(0f, 1280f, 0f);
            _scene.GameEndDialog.Show(arg =>
            {
                // Exit hides the overlays and lets the scene finish the run.
                if (arg.CloseType == GameEndDialog.CloseType.Exit)
                {
                    _scene.BackPanel.gameObject.SetActive(false);
                    _scene.GameEndDialog.gameObject.SetActive(false);
                    _scene.EndGame();
                }
                else if (arg.CloseType == GameEndDialog.CloseType.Continue)
                {
                    // Continue restores normal time and hides every overlay, including the
                    // game-over animation. It clears the ended flag before ContinueGame so the run
                    // can end again later.
                    Time.timeScale = 1f;
                    _scene.BackPanel.gameObject.SetActive(false);
                    _scene.GameEndDialog.gameObject.SetActive(false);
                    _scene.GameOverAnimation.gameObject.SetActive(false);

                    _scene.Controller.SetGameEnd(false);
                    _scene.Controller.ContinueGame(deadType);
                }
            });

            _scene.GameEndDialog.transform.DOLocalMoveY(0f, 0.8f).SetUpdate(true).SetEase(Ease.OutBounce);
        }
        else
        {
            // Without a continue, this waits for the scene's own end sequence to finish.
            yield return G.ActiveSceneObject.StartCoroutine(_scene.ProcessEndGame());
        }
    }

    /// <summary>
    /// Turns an input into a jump of x columns and y rows from the player's position and returns
    /// whether the player accepted it. Auto aims at the next obstacle. AutoPrevious and AutoCurrent
    /// go back to the previous or current obstacle and replace it with a small safe one first if it
    /// is unsafe. Other inputs take the input's step count and a column from the player, then may
    /// snap x to an obstacle in the target row.
    /// </summary>
    private bool Jump(InputType inputType, JumpOption option)
    {
        int x = 0, y = 0;

        if (inputType == InputType.Auto)
        {
            // With the player at column 1, row 4 and the next obstacle at column 2, row 5, this
            // gives x 1 and y 1.
            var nextObstacle = _scene.Controller.Obstacle.GetNextObstacle(_scene.Controller.Player.RowIndex, true, true);
            x = nextObstacle.ColumnIndex - _scene.Controller.Player.ColumnIndex;
            y = nextObstacle.RowIndex - _scene.Controller.Player.RowIndex;
        }
        else if (inputType == InputType.AutoPrevious)
        {
            if (_scene.Controller.Player.PreviousObstacle == null)
            {
                UnityEngine.Debug.LogError("previous obstacle not found!!!!!!!!!!!!!!!!!!!!");
                // With no previous obstacle to return to there is no jump, and the caller gets
                // false.
                return false;
            }
            var previousObstacle = _scene.Controller.Player.PreviousObstacle;

            if (!previousObstacle.IsSafe())
            {
                // A safe replacement is swapped in so landing back on it succeeds; x and y then
                // use the replacement's indices.
                previousObstacle = _scene.Controller.Player.ReplacePreviousObstacle((int)ObstacleIds.SafeSmall);
            }

            x = previousObstacle.ColumnIndex - _scene.Controller.Player.ColumnIndex;
            y = previousObstacle.RowIndex - _scene.Controller.Player.RowIndex;

            _scene.Controller.Obstacle.VisitObstacles(previousObstacle.RowIndex, false);
        }
        else if (inputType == InputType.AutoCurrent)
        {
            if (_scene.Controller.Player.CurrentObstacle == null)
            {
                UnityEngine.Debug.LogError("current obstacle not found!!!!!!!!!!!!!!!!!!!!");
                return false;
            }
            var currentObstacle = _scene.Controller.Player.CurrentObstacle;

            if (!currentObstacle.IsSafe())
            {
                // As with the previous obstacle, an unsafe current obstacle is swapped for a small
                // safe one before the offsets are measured.
                currentObstacle = _scene.Controller.Player.ReplaceCurrentObstacle((int)ObstacleIds.SafeSmall);
            }

            x = currentObstacle.ColumnIndex - _scene.Controller.Player.ColumnIndex;
            y = currentObstacle.RowIndex - _scene.Controller.Player.RowIndex;

            _scene.Controller.Obstacle.VisitObstacles(currentObstacle.RowIndex, false);
        }
        else
        {
            // For manual input the column offset comes from the player and the row count comes
            // from the input type.
            x = _scene.Controller.Player.GetNextJumpX(inputType);
            y = inputType.GetStepCount();

            var obstacles = _scene.Controller.Obstacle.GetNextObstacles(_scene.Controller.Player.RowIndex + y, true, false);
            // If the player stands on an obstacle whose columns are all safe, x snaps to the first
            // obstacle found exactly in the target row, whatever its kind. Otherwise only an
            // obstacle in that row whose columns are all safe can override x. If nothing matches,
            // the input's own x is kept.
            if (_scene.Controller.Player.CurrentObstacle != null && _scene.Controller.Player.CurrentObstacle.IsAllColumnSafe())
            {
                ObstacleBase safeObstacle = null;
                foreach (var obstacle in obstacles)
                {
                    if (obstacle.RowIndex == _scene.Controller.Player.RowIndex + y)
                    {
                        safeObstacle = obstacle;
                        break;
                    }
                }

                if (safeObstacle != null)
                {
                    x = safeObstacle.ColumnIndex - _scene.Controller.Player.ColumnIndex;
                }
            }
            else
            {
                ObstacleBase safeObstacle = null;
                foreach (var obstacle in obstacles)
                {
                    if (obstacle.RowIndex == _scene.Controller.Player.RowIndex + y && obstacle.IsAllColumnSafe())
                    {
                        safeObstacle = obstacle;
                        break;
                    }
                }

                if (safeObstacle != null)
                {
                    x = safeObstacle.ColumnIndex - _scene.Controller.Player.ColumnIndex;
                }
            }
        }

        // Jumps over more than one row take longer when the option allows it. With JumpTime 0.4, y
        // 2 and a multiplier of 0.5, the time becomes 0.4 + 1 * 0.5 * 0.4 = 0.6.
        if (y > 1 && option.IsJumpTimeRowApply)
        {
            option.JumpTime +=  (y - 1) * G.GameSettings.JumpTimeRowMultiplier * option.JumpTime;
        }

        bool isSuccessJump = _scene.Controller.Player.Jump(x, y, option);
        if (isSuccessJump)
        {
            // The camera zoom plays only for multi-row jumps with animation enabled. Field of view
            // goes to 56 over 60% of the jump time, then back to 60 over the remaining 40%, on
            // fixed update.
            if (y > 1 && option.IsPlayingAnimation)
            {
                // The running zoom is killed first so two sequences never drive fieldOfView at the
                // same time.
                if (_jumpSequence != null)
                {
                    _jumpSequence.Kill();
                }

                _jumpSequence = DOTween.Sequence();
                _jumpSequence.Append(DOTween.To(() => _scene.MainCamera.fieldOfView, p => _scene.MainCamera.fieldOfView = p, 56, option.JumpTime * 0.6f).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear));
                _jumpSequence.Append(DOTween.To(() => _scene.MainCamera.fieldOfView, p => _scene.MainCamera.fieldOfView = p, 60, option.JumpTime * 0.4f).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear));
            }

            // After a successful jump the background scrolls by the player's horizontal move and y
            // rows down, over 90% of the jump time. Then the obstacles move, the jump HP bonus is
            // granted and the item controller is told.
            var moveX = _scene.Controller.Player.Move(inputType, x, y, option);
            _scene.Controller.Background.Move(moveX, -1f * y, option.JumpTime * 0.9f);
            _scene.Controller.Obstacle.Move();
            _scene.Controller.OnGainPlayerHp(G.GameSettings.JumpBonusHp);
            _scene.Controller.Item.Jumped(option);
        }

        return isSuccessJump;
    }

    public override void OnPlayerDead(PlayerDeadType deadType, float delay)
    {
        EndGame(deadType, delay);
    }

    public override void OnPlayerResurrection(PlayerDeadType deadType)
    {
        _scene.ItemGainEffect.Show(ItemGainEffect.Type.Resurrection);
        _scene.Controller.Player.UseResurrection(deadType, null);
    }


    /// <summary>
    /// Shows the start overlay without the episode title and counts down from countdownLength to 1,
    /// using a fresh clone of the countdown text for each number. Each step waits only for its
    /// fade-in, whose completion destroys the clone. With a countdown of 3 and the default
    /// durations, "go" starts after about 3 * 0.35 = 1.05 seconds.
    /// </summary>
    private IEnumerator ProcessPlayCountdown(int countdownLength, float startDuration = 0.35f, float endDuration = 0.15f, System.Action endCallback = null)
    {
        _scene.GameStartObject.gameObject.SetActive(true);
        _scene.GameStartObject.EpisodeNameText.gameObject.SetActive(false);
        _scene.GameStartObject.EpisodeNameAlpha.gameObject.SetActive(false);

        for (int i = 0; i < countdownLength; i++)
        {
            var copy = _scene.GameStartObject.gameObject.AddChild(_scene.GameStartObject.CountdownText.gameObject);
            copy.transform.localPosition = _scene.GameStartObject.CountdownText.transform.localPosition;
            copy.SetActive(true);

            var text = copy.GetComponent<Text>();
            // For a length of 3, successive steps show 3, 2 and 1.
            text.text = string.Format("{0}", countdownLength - i);
            // Each clone starts fully transparent so that the fade-in reveals it.
            text.color = new Color(1f, 1f, 1f, 0f);

            text.transform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), startDuration).SetUpdate(UpdateType.Fixed).SetEase(Ease.OutQuart).WaitForCompletion();
            yield return text.DOFade(1f, startDuration).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear).OnComplete(() => Object.DestroyImmediate(copy)).WaitForCompletion();
            text.DOFade(0f, endDuration).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear).WaitForCompletion();
        }

        // The "go" animation starts and endCallback runs straight away, without waiting for the
        // animation to end.
        _scene.ReadyGoAnimator.gameObject.SetActive(true);
        _scene.ReadyGoAnimator.PlayInFixedTime("go");

        if (endCallback != null)
        {
            endCallback();
        }
    }

    public override void OnJump(InputType inputType, JumpOption option)
    {
        Jump(inputType, option);
    }

    public override void OnMove(int row, int column, float duration)
    {

    }

    public override void OnUserInput(InputType input)
    {
        // Input is ignored unless a game is being played and input is enabled; accepted input
        // always jumps with JumpOption.Default.
        if (!(_scene.Controller.IsPlayingGame && _scene.Controller.IsInputEnable))
        {
            return;
        }

        Jump(input, JumpOption.Default);
    }

    public override void OnDistanceChanged(int distance)
    {
        // The quest update and the label write happen only when the distance really changes.
        if (G.GamePlayData.Distance != distance)
        {
            G.GamePlayData.Distance = distance;
            // RecordGoal gets the run's total distance as a temporary value.
            _scene.Controller.OnQuestValueAdd(QuestManager.QuestType.RecordGoal, QuestManager.QuestCountType.Temporary, (int)G.GamePlayData.Distance);
            _scene.DistanceLabel.text = distance.ToString();
        }
    }

    public override void OnDistanceAdded(int distance, int add, bool isDash)
    {
        // A "+N" label is spawned for every addition, even zero; the GetPoint quest counts only
        // positive additions.
        SpawnDistanceLabel(add);

        if (add > 0)
        {
            _scene.Controller.OnQuestValueAdd(QuestManager.QuestType.GetPoint, QuestManager.QuestCountType.Cumulative, add);
        }

        if (isDash)
        {
            // During a dash the character also shows the new total distance on screen.
            _scene.Controller.Player.GameCharacter.SpawnScreenDistanceLabel(distance);
        }
    }

    /// <summary>
    /// Shows a floating "+N" copy of DistanceLabel 50 units below it. It reuses the oldest pooled
    /// label, after resetting its scale, colour and draw order, or clones DistanceLabel when the
    /// pool is empty. Alpha fades to 0 over DistanceTime, and the label goes back into the pool
    /// when the fade completes.
    /// </summary>
    private void SpawnDistanceLabel(int distance)
    {
        Text label;
        if (_cachedDistanceLableList.Count > 0)
        {
            label = _cachedDistanceLableList[0];
            _cachedDistanceLableList.RemoveAt(0);

            label.transform.localScale = _distanceLabelScale;
            label.color = Color.white;

            // Moved to the last sibling so the reused label draws above labels that are still
            // fading.
            label.rectTransform.SetAsLastSibling();
        }
        else
        {
            label = Object.Instantiate(_scene.DistanceLabel.gameObject).GetComponent<Text>();
        }

        label.rectTransform.SetParent(_scene.DistanceLabel.rectTransform.parent);
        label.rectTransform.localPosition = _scene.DistanceLabel.rectTransform.localPosition;

        label.text = string.Format("+{0}", distance);

        label.transform.localPosition = _scene.DistanceLabel.transform.localPosition + new Vector3(0f, -50f, 0f);
        // This scale tween toward 0.3 over 30% of DistanceTime runs at the same time as the one
        // toward 0.4 started after the scale reset below.
        label.transform.DOScale(new Vector3(0.3f, 0.3f), G.GameSettings.DistanceTime * 0.3f).SetUpdate(UpdateType.Fixed).SetEase(Ease.OutQuart);

        float duration = G.GameSettings.DistanceTime;

        DOTween.ToAlpha(() => label.color, p => label.color = p, 0f, duration).SetEase(Ease.OutSine)
        .OnComplete(() =>
        {
            _cachedDistanceLableList.Add(label);
        });

        label.transform.SetLocalScale(0.7f);
        label.transform.DOScale(new Vector3(0.4f, 0.4f), duration * 0.4f).SetUpdate(UpdateType.Fixed).SetEase(Ease.OutBack);
        label.gameObject.SetActive(true);
    }

    public override void OnConditionActivated(CharacterCondition condition)
    {
        if (condition.Condition == CharacterCondition.Type.Dash)
        {
            PlayDashAnimation();
        }
        else if (condition.Condition == CharacterCondition.Type.Magnetic)
        {
            PlayMagnetAnimation();
        }

        // Every activated condition is shown in the active-items bar, not only Dash and Magnetic.
        _scene.ActiveItems.AddCondition(condition);
    }

    private void PlayMagnetAnimation()
    {
        G.ActiveSceneObject.StartCoroutine(ProcessPlayMagnetAnimation());
    }

    /// <summary>
    /// Keeps the magnet effect visible, at 70% of the character's spine scale, for as long as the
    /// Magnetic condition stays active. While the character object is inactive it waits one frame
    /// at a time instead of playing the animation.
    /// </summary>
    private IEnumerator ProcessPlayMagnetAnimation()
    {
        _scene.MagnetAnimation.gameObject.SetActive(true);
        _scene.MagnetAnimation.gameObject.transform.localScale = _scene.Controller.Player.GameCharacter.Data.GetSpineScale() * 0.7f;
        while (_scene.Controller.Player.GameCharacter.GetCondition(CharacterCondition.Type.Magnetic).Active())
        {
            if (_scene.Controller.Player.GameCharacter.gameObject.activeSelf)
            {
                yield return new WaitForAnimationPlay(_scene.MagnetAnimation, "play", () => _scene.Controller.Player.GameCharacter.GetCondition(CharacterCondition.Type.Magnetic).Active());
            }
            else
            {
                yield return null;
            }
        }
        // The effect is hidden only after the condition ends.
        _scene.MagnetAnimation.gameObject.SetActive(false);
    }

    private void PlayDashAnimation()
    {
        // If either dash effect is already showing, a repeat activation does nothing, so the
        // camera push and the coroutines are not started twice.
        if (_scene.DashPrepareAnimation.gameObject.activeSelf || _scene.DashAnimation.gameObject.activeSelf)
        {
            return;
        }

        // The first camera transform moves 2 units along local z over 0.3 seconds;
        // DisableDashAnimation moves it back to zero over 0.05 seconds.
        _scene.MainCameraTransforms[0].DOLocalMove(new Vector3(0f, 0f, 2f), 0.3f).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed);

        G.ActiveSceneObject.StartCoroutine(ProcessPlayChargingAnimation());
        G.ActiveSceneObject.StartCoroutine(ProcessPlayDashAnimation());
    }

    private void DisableDashAnimation()
    {
        _scene.MainCameraTransforms[0].DOLocalMove(new Vector3(0f, 0f, 0f), 0.05f).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed);
        _scene.Controller.Player.GameCharacter.SetCount(0);
        // The dash effect only switches to "wait" here; ProcessPlayDashAnimation hides it once the
        // Dash condition is no longer active.
        _scene.DashAnimation.Play("wait");
    }

    private IEnumerator ProcessPlayChargingAnimation()
    {
        var gameCharacter = _scene.Controller.Player.GameCharacter;
        // The charge effect follows the character's root bone, offset by the gap between the
        // character's center and that bone.
        ObjectFollowBehaviour.Initialize(_scene.DashPrepareAnimation.gameObject, gameCharacter.Model.transform, gameCharacter.Data.GetCenterPosition() - gameCharacter.RootBone.GetPosition(), () => gameCharacter.RootBone.GetPosition());
        _scene.DashPrepareAnimation.gameObject.SetActive(true);
        yield return new WaitForAnimationPlay(_scene.DashPrepareAnimation, "play", null);
        _scene.DashPrepareAnimation.gameObject.SetActive(false);
    }

    private IEnumerator ProcessPlayDashAnimation()
    {
        _scene.DashAnimation.gameObject.SetActive(true);
        // The dash effect replays its "play" animation until the Dash condition ends, then it is
        // hidden.
        while (_scene.Controller.Player.GameCharacter.GetCondition(CharacterCondition.Type.Dash).Active())
        {
            yield return new WaitForAnimationPlay(_scene.DashAnimation, "play", () => _scene.Controller.Player.GameCharacter.GetCondition(CharacterCondition.Type.Dash).Active());
        }
        _scene.DashAnimation.gameObject.SetActive(false);
    }

    public override void OnConditionDeactivated(CharacterCondition condition)
    {
        if (condition.Condition == CharacterCondition.Type.Dash)
        {
            DisableDashAnimation();
        }
        else if (condition.Condition == CharacterCondition.Type.Magnetic)
        {
            // The magnet effect switches to "wait"; ProcessPlayMagnetAnimation hides it when the
            // condition ends.
            _scene.MagnetAnimation.Play("wait");
        }

        _scene.ActiveItems.EndCondition(condition);
    }

    /// <summary>
    /// Turns a full gauge into its reward, based on the start character and level. GoldParty adds
    /// that many GoldParty items. AutoJump sets the dash count and a Dash condition that lasts
    /// DashJumpDelay per dash, so 5 dashes at 0.3 give 1.5. Magnet sets Magnetic for the gauge
    /// value.
    /// </summary>
    public override void OnCharacterGaugeFull(CharacterGaugeType type)
    {
        if (type == CharacterGaugeType.GoldParty)
        {
            int gold = (int)CharacterExtension.GetGoldPartyGauge(G.GameStartInfo.Character, (int)G.GameStartInfo.CharacterLevel);
            _scene.Controller.Item.AddItems("GoldParty", gold);
        }
        else if (type == CharacterGaugeType.AutoJump)
        {
            int dash = (int)CharacterExtension.GetAutoJumpGauge(G.GameStartInfo.Character, (int)G.GameStartInfo.CharacterLevel);
            _scene.Controller.Player.SetDash(dash);
            _scene.Controller.Player.SetCondition(CharacterCondition.Type.Dash, G.GameSettings.DashJumpDelay * dash, 1f);
        }
        else if (type == CharacterGaugeType.Magnet)
        {
            int magnet = (int)CharacterExtension.GetMagnetGauge(G.GameStartInfo.Character, (int)G.GameStartInfo.CharacterLevel);
            _scene.Controller.Player.SetCondition(CharacterCondition.Type.Magnetic, magnet, 1f);
        }

        // The charge effect plays for every gauge type, including types not matched above.
        G.ActiveSceneObject.StartCoroutine(ProcessPlayChargingAnimation());
    }

    public override void OnGainPlayerHp(float hp)
    {
        _scene.Controller.Player.GainHp(hp);
    }

    public override void OnCharacterHit(float damage, HitType type, bool die = false)
    {
        _scene.Controller.Player.OnDamaged(damage, die, type);
    }

    public override void OnInitializeHp(float hp, float addHp, float maxHp)
    {
        // The stored Hp is base plus bonus, truncated to an int, so 49.8 + 20 gives 69.
        G.GamePlayData.Hp = (int)(hp + addHp);

        // Converts to bar fractions. HpProgress draws the bonus bar from hp to hp + addHp, so with hp
        // 50, addHp 20 and max 100 the fractions are 0.5 and 0.2 and the bonus bar ends at 0.7.
        hp = (hp <= 0f) ? 0f : hp / maxHp;
        addHp = (addHp <= 0f) ? 0f : addHp / maxHp;
        _scene.HpProgress.Initialize(hp, addHp);
    }

    public override void OnHpChanged(float hp, float addHp, float maxHp)
    {
        // The stored Hp is truncated the same way as in OnInitializeHp, and the warning check
        // below uses this integer.
        G.GamePlayData.Hp = (int)(hp + addHp);

        hp = (hp <= 0f) ? 0f : hp / maxHp;
        addHp = (addHp <= 0f) ? 0f : addHp / maxHp;
        _scene.HpProgress.Set(hp, addHp);
        // The warning starts once stored Hp is at or below HpWarning and is not already playing.
        if (G.GamePlayData.Hp <= G.GameSettings.HpWarning && !(_scene.WarningScreen.IsPlaying))
        {
            _scene.WarningScreen.Play(1);
        }
    }

    public override void OnGoldChanged(int gold)
    {
        // The cumulative quest gets the change since the last recorded gold, taken before Gold is
        // overwritten, so going from 120 to 150 adds 30.
        _scene.Controller.OnQuestValueAdd(QuestManager.QuestType.GetGold, QuestManager.QuestCountType.Cumulative,
            gold - (int)G.GamePlayData.Gold);
        G.GamePlayData.Gold = gold;
        // The temporary quest gets the new total.
        _scene.Controller.OnQuestValueAdd(QuestManager.QuestType.GetGold, QuestManager.QuestCountType.Temporary, (int)G.GamePlayData.Gold);
        // N0 formats the gold with group separators and no decimals.
        _scene.GoldLabel.text = string.Format("{0:N0}", gold);

        if (_goldSequence != null)
        {
            _goldSequence.Kill();
        }

        _goldSequence = DOTween.Sequence();
        // The icon pops to 1.4 over 0.05 seconds and settles back to 1 over 0.1 seconds.
        _goldSequence.Append(_scene.GoldIcon.transform.DOScale(new Vector3(1.4f, 1.4f), 0.05f).SetEase(Ease.OutBack));
        _goldSequence.Append(_scene.GoldIcon.transform.DOScale(new Vector3(1.0f, 1.0f), 0.1f).SetEase(Ease.OutQuart));
    }

    public override void OnRandomBoxChanged(int count)
    {
        G.GamePlayData.RandomBox = count;
        _scene.RandomBoxLabel.text = string.Format("{0}", count);
        // The random box count label is hidden while the count is zero.
        _scene.RandomBoxLabel.gameObject.SetActive(count > 0);
    }

    /// <summary>
    /// A positive combo updates the max-combo record, shows the new count, and shows or hides the
    /// bonus-distance label. A zero or negative combo resets the player's combo and hides the combo
    /// object at once through its alpha.
    /// </summary>
    public override void OnComboChanged(int combo, int bonusDistance)
    {
        G.GamePlayData.Combo = combo;
        if (combo > 0)
        {
            if (combo > G.GamePlayData.MaxCombo)
            {
                G.GamePlayData.MaxCombo = combo;
                _scene.Controller.OnQuestValueAdd(QuestManager.QuestType.RecordCombo, QuestManager.QuestCountType.Temporary, (int)G.GamePlayData.MaxCombo);
            }

            SpawnComboCount(combo);

            // The bonus is the jump distance with combo minus the distance without it, so 7
            // against 5 shows "+2".
            int gap = _scene.Controller.Player.GetJumpDistance() - _scene.Controller.Player.GetJumpDistanceWithoutCombo();
            if (gap > 0)
            {
                SpawnComboDistanceLabel(gap);
            }
            else
            {
                HideComboDistanceLabel();
            }
        }
        else
        {
            _scene.Controller.Player.InitCombo();

            if (_comboHideTween != null)
            {
                _comboHideTween.Kill();
            }
            // The hide tween is killed first so it cannot overwrite this alpha.
            _scene.ComboObject.alpha = 0f;
        }
    }

    // 콤보 라벨을 생성하거나 재활용한다.
    private void SpawnComboCount(int combo)
    {
        // A previous label that is no longer active goes back to the pool before a label is
        // picked.
        if (_prevComboCount != null && !_prevComboCount.gameObject.activeSelf)
        {
            _cachedComboLabelList.Add(_prevComboCount);
        }

        Text label;
        if (_cachedComboLabelList.Count > 0)
        {
            label = _cachedComboLabelList[0];
            _cachedComboLabelList.RemoveAt(0);

            // Only the opacity of a pooled label is restored; its colour is kept.
            label.color = new Color(label.color.r, label.color.g, label.color.b, 1f);
        }
        else
        {
            label = Object.Instantiate(_scene.ComboLabel.gameObject).GetComponent<Text>();
        }

        label.rectTransform.SetParent(_scene.ComboLabel.rectTransform.parent);
        label.rectTransform.localPosition = _scene.ComboLabel.rectTransform.localPosition;
        // The scale is reset because the float-away tween shrank the label toward 0.4.
        label.rectTransform.localScale = Vector3.one;

        label.text = combo.ToString();

        if (_comboTween != null)
        {
            _comboTween.Kill();
        }
        // ComboObject punches from 1.2 back to 1 over 30% of ComoboTime.
        _scene.ComboObject.transform.SetLocalScale(1.2f);
        _comboTween = _scene.ComboObject.transform.DOScale(new Vector3(1f, 1f), G.GameSettings.ComoboTime * 0.3f).SetEase(Ease.OutQuart);

        // The previous label fades over 40% of ComoboTime and shrinks and rises 90 units over the
        // full time. When it completes it is pooled and hidden.
        if (_prevComboCount != null)
        {
            var prevLabel = _prevComboCount;
            float duration = G.GameSettings.ComoboTime;
            DOTween.ToAlpha(() => prevLabel.color, p => prevLabel.color = p, 0f, duration * 0.4f).SetEase(Ease.OutQuart);
            prevLabel.transform.DOScale(new Vector3(0.4f, 0.4f), duration);
            prevLabel.transform.DOLocalMoveY(90f, duration).SetRelative(true).SetEase(Ease.OutQuart).OnComplete(() =>
            {
                _cachedComboLabelList.Add(prevLabel);
                prevLabel.gameObject.SetActive(false);
            });
        }

        if (_comboHideTween != null)
        {
            _comboHideTween.Kill();
        }
        _scene.ComboObject.alpha = 1f;
        // ComboObject is shown fully, then after half of ComoboTime it fades out over the other
        // half. With ComoboTime 2 it stays opaque for 1 second and then fades over the next
        // second. Each new combo restarts this.
        _comboHideTween = DOTween.To(() => _scene.ComboObject.alpha, p => _scene.ComboObject.alpha = p, 0f, G.GameSettings.ComoboTime * 0.5f).SetDelay(G.GameSettings.ComoboTime * 0.5f).SetEase(Ease.InSine).SetUpdate(UpdateType.Fixed);

        label.gameObject.SetActive(true);
        _prevComboCount = label;
    }

    /// <summary>
    /// Works like SpawnComboCount but uses DistanceTime and a copy of ComboBonusDistanceLabel. It
    /// expects at least two Text components under the label and fades the second one, the point
    /// text, together with the label.
    /// </summary>
    private void SpawnComboDistanceLabel(int distance)
    {
        if (_prevComboDistanceLabel != null && !_prevComboDistanceLabel.gameObject.activeSelf)
        {
            _cachedComboDistanceLabelList.Add(_prevComboDistanceLabel);
        }

        Text label;
        if (_cachedComboDistanceLabelList.Count > 0)
        {
            label = _cachedComboDistanceLabelList[0];
            _cachedComboDistanceLabelList.RemoveAt(0);

            label.transform.localScale = _comboDistanceLabelScale;
            label.rectTransform.SetAsLastSibling();

            label.color = new Color(label.color.r, label.color.g, label.color.b, 1f);

            // includeInactive is true so the point text is found even while it is inactive; it
            // gets the label's own RGB at full opacity.
            var pointLabel = label.GetComponentsInChildren<Text>(true)[1];
            pointLabel.color = new Color(label.color.r, label.color.g, label.color.b, 1f);
        }
        else
        {
            label = Object.Instantiate(_scene.ComboBonusDistanceLabel.gameObject).GetComponent<Text>();
        }

        label.rectTransform.SetParent(_scene.ComboBonusDistanceLabel.rectTransform.parent);
        label.rectTransform.localPosition = _scene.ComboBonusDistanceLabel.rectTransform.localPosition;

        label.text = string.Format("+{0}", distance);
        label.transform.DOScale(new Vector3(0.3f, 0.3f), G.GameSettings.DistanceTime * 0.3f).SetUpdate(UpdateType.Fixed).SetEase(Ease.OutQuart);

        float duration = G.GameSettings.DistanceTime;

        if (_prevComboDistanceLabel != null)
        {
            var prevLabel = _prevComboDistanceLabel;
            var pointLabel = prevLabel.GetComponentsInChildren<Text>()[1];
            DOTween.ToAlpha(() => prevLabel.color, p => prevLabel.color = p, 0f, duration * 0.4f).SetEase(Ease.OutQuart);
            DOTween.ToAlpha(() => pointLabel.color, p => pointLabel.color = p, 0f, duration * 0.4f).SetEase(Ease.OutQuart);
            prevLabel.transform.DOScale(new Vector3(0.4f, 0.4f), duration);
            prevLabel.transform.DOLocalMoveY(90f, duration).SetRelative(true).SetEase(Ease.OutQuart).OnComplete(() =>
            {
                _cachedComboDistanceLabelList.Add(prevLabel);
                prevLabel.gameObject.SetActive(false);
            });
        }

        // After the reset to 0.7, this tween toward 0.4 over 40% of DistanceTime runs next to the
        // one toward 0.3 started above.
        label.transform.SetLocalScale(0.7f);
        label.transform.DOScale(new Vector3(0.4f, 0.4f), duration * 0.4f).SetUpdate(UpdateType.Fixed).SetEase(Ease.OutBack);

        label.gameObject.SetActive(true);
        _prevComboDistanceLabel = label;
    }

    /// <summary>
    /// Hides the current bonus label at once and drops the reference, so the next spawn has no
    /// previous label to animate away.
    /// </summary>
    private void HideComboDistanceLabel()
    {
        if (_prevComboDistanceLabel != null)
        {
            _prevComboDistanceLabel.gameObject.SetActive(false);
            _prevComboDistanceLabel = null;
        }
    }

    public override void OnComboTimeChanged(float comboTime)
    {
        // The expiry is handled only while ComboObject is still active, so combo 0 is reported to
        // the controller once per expiry.
        if (comboTime <= 0)
        {
            if (_scene.ComboObject.gameObject.activeSelf)
            {
                _scene.ComboObject.gameObject.SetActive(false);
                _scene.Controller.OnComboChanged(0, 0);
            }
        }
        else
        {
            if (!_scene.ComboObject.gameObject.activeSelf)
            {
                _scene.ComboObject.gameObject.SetActive(true);
            }

            // The bar shows the fraction of combo time left, so 1.5 of 3 seconds gives 0.5.
            _scene.ComboProgress.value = comboTime / G.GameSettings.ComoboTime;
        }
    }

    public override void OnDropItem(GameItem item)
    {
        // Gold, heart and random box items fly toward their HUD element; that element's position
        // is passed through UiCamera.ScreenToWorldPoint to get the target. Other items get
        // Vector2.zero.
        if (item.Data.ItemType == GameItem.Type.Gold || item.Data.ItemType == GameItem.Type.BigGold)
        {
            Vector3 screenPosition = _scene.UiCamera.ScreenToWorldPoint(_scene.GoldIcon.transform.position);
            _scene.Controller.Item.DropItem(item, screenPosition);
        }
        else if (item.Data.ItemType == GameItem.Type.Heart)
        {
            Vector3 screenPosition = _scene.UiCamera.ScreenToWorldPoint(_scene.HpProgress.HpSlider.fillRect.position);
            _scene.Controller.Item.DropItem(item, screenPosition);
            _scene.ItemGainEffect.Show(ItemGainEffect.Type.Heart);
        }
        else if (item.Data.ItemType == GameItem.Type.RandomBox)
        {
            Vector3 screenPosition = _scene.UiCamera.ScreenToWorldPoint(_scene.RandomBoxParent.transform.position);
            _scene.Controller.Item.DropItem(item, screenPosition);
        }
        else
        {
            _scene.Controller.Item.DropItem(item, Vector2.zero);
        }

        // ItemGainCounts is indexed by the item type's enum value and counts every dropped item
        // before the quests below read it.
        G.GamePlayData.ItemGainCounts[(int)item.Data.ItemType]++;
        if (item.Data.ItemType == GameItem.Type.Dash)
        {
            // As with other quests, the cumulative update is 1 and the temporary update is the
            // run's total for this type.
            _scene.Controller.OnQuestValueAdd(QuestManager.QuestType.UseAutoJump, QuestManager.QuestCountType.Cumulative, 1);
            _scene.Controller.OnQuestValueAdd(QuestManager.QuestType.UseAutoJump, QuestManager.QuestCountType.Temporary, (int)G.GamePlayData.ItemGainCounts[(int)GameItem.Type.Dash]);
            _scene.ItemGainEffect.Show(ItemGainEffect.Type.Dash);
        }
        else if (item.Data.ItemType == GameItem.Type.RandomBox)
        {
            _scene.Controller.OnQuestValueAdd(QuestManager.QuestType.GetRandomBox, QuestManager.QuestCountType.Cumulative, 1);
            _scene.Controller.OnQuestValueAdd(QuestManager.QuestType.GetRandomBox, QuestManager.QuestCountType.Temporary, (int)G.GamePlayData.ItemGainCounts[(int)GameItem.Type.RandomBox]);
        }
        else if (item.Data.ItemType == GameItem.Type.Magnetic)
        {
            _scene.ItemGainEffect.Show(ItemGainEffect.Type.Magnetic);
        }
    }

    public override void OnDropGold(int gold)
    {
        Vector3 currentPosition = _scene.Controller.Player.GameCharacter.transform.localPosition;
        // Gold flies from the character's local position to the gold icon, converted the same way
        // as in OnDropItem.
        Vector3 screenPosition = _scene.UiCamera.ScreenToWorldPoint(_scene.GoldIcon.transform.position);

        _scene.Controller.Item.DropGold(currentPosition, screenPosition, gold);
    }

    public override void OnCheckGuideButtonState()
    {
        SetNextButton();
    }

    public override void OnJumpSuccess()
    {
        OnCheckGuideButtonState();
    }

    /// <summary>
    /// Refreshes the guide highlights that show which button reaches a next obstacle; any mode
    /// other than 1 uses the hard layout.
    /// </summary>
    private void SetNextButton()
    {
        if (G.GameSettings.GameMode == 1) // 쉬움모드
        {
            SetNextButtonEasy();
        }
        else // 어려움모드
        {
            SetNextButtonHard();
        }
    }

    /// <summary>
    /// Disables every button, then highlights each button whose one-row jump lands on a next
    /// obstacle: left for column -1, right for +1 and center for 0. Several obstacles can highlight
    /// several buttons, and two-row targets highlight nothing.
    /// </summary>
    private void SetNextButtonEasy()
    {
        foreach (var button in _scene.MoveButtons)
        {
            button.Disable();
        }

        var nextObstacles = _scene.Controller.Obstacle.GetNextObstacles(_scene.Controller.Player.RowIndex, true, true);

        // With a null result, every button stays disabled.
        if (nextObstacles != null)
        {
            foreach (var nextObstacle in nextObstacles)
            {
                var neededX = nextObstacle.ColumnIndex - _scene.Controller.Player.ColumnIndex;
                var neededY = nextObstacle.RowIndex - _scene.Controller.Player.RowIndex;
                if (neededX == -1 && neededY == 1)
                {
                    _scene.MoveLeftButton.SetHighlight();
                }
                else if (neededX == 1 && neededY == 1)
                {
                    _scene.MoveRightButton.SetHighlight();
                }
                else if (neededX == 0 && neededY == 1)
                {
                    _scene.MoveCenterButton.SetHighlight();
                }
            }
        }
    }

    /// <summary>
    /// Same idea with a different mapping. The right button covers both diagonals through its two
    /// highlight states, left covers one row straight ahead and center covers two rows straight
    /// ahead. An obstacle at column 0, row +2 lights only center.
    /// </summary>
    private void SetNextButtonHard()
    {
        foreach (var button in _scene.MoveButtons)
        {
            button.Disable();
        }

        // The right button's second highlight state is also cleared, because SetHighlight2 can set
        // it.
        _scene.MoveRightButton.Disable2();

        var nextObstacles = _scene.Controller.Obstacle.GetNextObstacles(_scene.Controller.Player.RowIndex, true, true);

        if (nextObstacles != null)
        {
            foreach (var nextObstacle in nextObstacles)
            {
                var neededX = nextObstacle.ColumnIndex - _scene.Controller.Player.ColumnIndex;
                var neededY = nextObstacle.RowIndex - _scene.Controller.Player.RowIndex;

                if (neededX == -1 && neededY == 1)
                {
                    _scene.MoveRightButton.SetHighlight();
                }
                else if (neededX == 1 && neededY == 1)
                {
                    _scene.MoveRightButton.SetHighlight2();
                }
                else if (neededX == 0 && neededY == 1)
                {
                    _scene.MoveLeftButton.SetHighlight();
                }
                else if (neededX == 0 && neededY == 2)
                {
                    _scene.MoveCenterButton.SetHighlight();
                }
            }
        }
    }

    public override void OnJumpFailed()
    {
    }

    public override void OnBreakCurrentBlock(float damage, float duration)
    {
        G.ActiveSceneObject.StartCoroutine(ProcessBreakCurrentBlock(damage, duration));
    }

    /// <summary>
    /// The block breaks like a drowning that does not send the player back. The player dies when Hp
    /// is strictly less than damage. If the player survives, after DrowningDuration the current
    /// obstacle is replaced with a small safe one so the player stands on safe ground.
    /// </summary>
    private IEnumerator ProcessBreakCurrentBlock(float damage, float duration)
    {
        bool die = (G.GamePlayData.Hp < damage);
        _scene.Controller.OnDrowning(damage, duration, false);

        if (!die)
        {
            yield return new WaitForFixedSeconds(G.GameSettings.DrowningDuration);

            if (_scene.Controller.Player.CurrentObstacle == null)
            {
                UnityEngine.Debug.LogError("previous obstacle not found!!!!!!!!!!!!!!!!!!!!");
            }

            _scene.Controller.Player.ReplaceCurrentObstacle((int)ObstacleIds.SafeSmall);
        }
    }

    public override void OnShowReadyStartAnimation(float durationMultiplier, float waitTime)
    {
    }

    public override void OnSpawnFeedbackLine(FeedbackLineData feedbackLineData)
    {
    }

    public override void OnPlayCountdown(int countdownLength, float startDuaration, float endDuration, System.Action endCallback)
    {
        G.ActiveSceneObject.StartCoroutine(ProcessPlayCountdown(countdownLength, startDuaration, endDuration, endCallback));
    }

    public override void OnArrivalFeedbackLine(FeedbackLineData feedbackLineData, float y)
    {
        // The four listed rank types call SpawnEffect with an extra false argument; the other
        // types use that parameter's default.
        RankType t = feedbackLineData.Type;
        if (t == RankType.Distance
            || t == RankType.MyAverage
            || t == RankType.MyBest
            || t == RankType.WorldBest)
        {
            _scene.Controller.Effect.SpawnEffect(_scene.Controller.Map.FeedbackArrivalPrefabName, 10f, Layer.GameUi.ToString(), false, new Vector2(0, y),
                Vector3.zero, Vector3.zero, false);
        }
        else
        {
            _scene.Controller.Effect.SpawnEffect(_scene.Controller.Map.FeedbackArrivalPrefabName, 10f, Layer.GameUi.ToString(), false, new Vector2(0, y),
                Vector3.zero, Vector3.zero);
        }

        // The camera shakes for 0.5 seconds with strength 0.5, vibrato 20 and randomness 90,
        // snapping to whole units. It then moves back to DefaultCameraPosition over 0.3 seconds.
        _scene.MainCamera.DOShakePosition(0.5f, 0.5f, 20, 90, true)
            .OnComplete(() => _scene.MainCamera.transform.DOLocalMove(_scene.Controller.DefaultCameraPosition, 0.3f).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed));
    }

    /// <summary>
    /// Forwards the value only when this run has a quest and both its type and count type match.
    /// Callers send increments as Cumulative and running totals as Temporary. When
    /// GameQuest.UpdateQuest returns true, OnQuestComplete is raised through the controller.
    /// </summary>
    public override void OnQuestValueAdd(QuestManager.QuestType questType, QuestManager.QuestCountType questCountType, int value)
    {
        if (G.GameStartInfo.Quest != null && G.GameStartInfo.Quest.Type == questType && G.GameStartInfo.Quest.CountType == questCountType)
        {
            if (_scene.GameQuest.UpdateQuest(questCountType, value))
            {
                _scene.Controller.OnQuestComplete(questType, G.GameStartInfo.Quest.CountType);
            }
        }
    }

    public override void OnQuestComplete(QuestManager.QuestType questType, QuestManager.QuestCountType questCountType)
    {
    }
    #endregion
}
