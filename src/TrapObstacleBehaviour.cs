/*
 * A trap that plays its sound and damages the character when a landing on it ends; it counts as
 * safe only when its damage is zero or less.
 */
using UnityEngine;

public class TrapObstacleBehaviour : ObstacleBehaviour
{
    TrapObstacleBehaviourDesc _desc;

    public TrapObstacleBehaviour(TrapObstacleBehaviourDesc desc)
    {
        _desc = desc;
    }

    public override bool IsSafeObstacle()
    {
        return _desc.Damage <= 0f;
    }

    public override void OnLandingEnd(int y, JumpOption option, int addedDistance)
    {
        Controller.Sound.PlayEffect("Trap", false);
        Controller.OnCharacterHit(_desc.Damage, HitType.Trap, false);
    }
}
