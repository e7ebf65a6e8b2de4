/*
 * Pairs two neighbouring obstacles so one is up and safe while the other is hidden, and swaps them
 * on a timer. ObstacleController links them through SetMainToggle and SetSubToggle. Only the main
 * one runs the timer in FixedUpdate, and its StartUp or StartDown drives the opposite call on the
 * sub. Landing freezes both, and landing on a hidden one starts drowning.
 */
using UnityEngine;
using System.Collections;

public class ToggleObstacleBehaviour : ObstacleBehaviour
{
    ToggleObstacleBehaviourDesc _desc;
    ToggleObstacleBehaviour _targetToggleObstacleBehaviour;
    bool _isMainToggle;
    bool _isUp;
    float _nextToggleTime;
    bool _isStatic;

    public ToggleObstacleBehaviour(ToggleObstacleBehaviourDesc desc)
    {
        _desc = desc;
        // A random offset up to one ToggleDelay keeps separate pairs out of step with each other.
        _nextToggleTime = Time.fixedTime + Random.Range(0f, _desc.ToggleDelay);
    }

    public void SetMainToggle(ObstacleBase subObstacle)
    {
        _isUp = true;
        _isMainToggle = true;
        _targetToggleObstacleBehaviour = subObstacle.GetObstacleBehaviour<ToggleObstacleBehaviour>();
        Obstacle.SetModel(_desc.NormalPrefabIndex);

    }

    public void SetSubToggle(ObstacleBase mainObstacle)
    {
        _isUp = false;
        _isMainToggle = false;
        _targetToggleObstacleBehaviour = mainObstacle.GetObstacleBehaviour<ToggleObstacleBehaviour>();
        Obstacle.SetModel(_desc.HidePrefabIndex);
    }

    public override bool IsSafeObstacle()
    {
        return _isUp;
    }


    /// <summary>
    /// Landing on the hidden side blocks input and schedules drowning after the jump and landing
    /// animation. Either way, both halves stop toggling.
    /// </summary>
    public override void OnLandingStart(int y, JumpOption option, int addedDistance)
    {
        if ( !_isUp )
        {
            Controller.SetInput(false);
            Obstacle.StartCoroutine(ProcessDrowning(option));
        }

        SetStatic(true);
        _targetToggleObstacleBehaviour.SetStatic(true);
    }

    public IEnumerator ProcessDrowning(JumpOption option)
    {
        yield return new WaitForFixedSeconds(option.JumpTime + G.GameSettings.LandingAnimationDelay);
        Controller.OnDrowning(_desc.LakeDamage, Controller.Map.LakeDelay, true);
    }

    public void SetStatic(bool value)
    {
        _isStatic = value;
    }

    /// <summary>
    /// Only a landing on the hidden side unfreezes the pair. After a landing on the up side, both
    /// stay static.
    /// </summary>
    public override void OnLandingEnd(int y, JumpOption option, int addedDistance)
    {
        if ( !_isUp )
        {
            SetStatic(false);
            _targetToggleObstacleBehaviour.SetStatic(false);
        }
    }

    public override void FixedUpdate()
    {
        if ( _isMainToggle )
        {
            if ( Time.fixedTime >= _nextToggleTime )
            {
                if ( _isStatic )
                {
                    // Returning before _nextToggleTime advances means the swap fires on the first
                    // fixed step after the freeze is lifted.
                    return;
                }

                if ( _isUp )
                {
                    StartDown();
                }
                else
                {
                    StartUp();
                }

                _nextToggleTime += _desc.ToggleDelay;
            }
        }
    }

    public void StartUp()
    {
        _isUp = true;

        if ( _isMainToggle )
        {
            // Only the main side relays to its partner; the sub has _isMainToggle false, so the
            // calls do not bounce back.
            _targetToggleObstacleBehaviour.StartDown();
        }

        Obstacle.StartCoroutine(ProcessStartUp());
    }

    /// <summary>
    /// Plays the rising animation for 0.6, then settles on the normal model.
    /// </summary>
    IEnumerator ProcessStartUp()
    {
        Obstacle.SetModel(_desc.UpPrefabIndex);
        var model = Obstacle.GetModel(_desc.UpPrefabIndex);
        var spriteAnimator = model.GetComponent<SpriteAnimator>();
        yield return Obstacle.StartCoroutine(spriteAnimator.ProcessPlay(0.6f));
        Obstacle.SetModel(_desc.NormalPrefabIndex);
    }

    public void StartDown()
    {
        _isUp = false;

        if ( _isMainToggle )
        {
            _targetToggleObstacleBehaviour.StartUp();
        }

        Obstacle.StartCoroutine(ProcessStartDown());
    }

    /// <summary>
    /// Plays the sinking animation for 0.6, then switches to the hidden model.
    /// </summary>
    IEnumerator ProcessStartDown()
    {
        Obstacle.SetModel(_desc.DownPrefabIndex);
        var model = Obstacle.GetModel(_desc.DownPrefabIndex);
        var spriteAnimator = model.GetComponent<SpriteAnimator>();
        yield return Obstacle.StartCoroutine(spriteAnimator.ProcessPlay(0.6f));
        Obstacle.SetModel(_desc.HidePrefabIndex);
    }
}
