/*
 * Keeps the obstacle pinned to the scrolling wall by setting, each Update, its local position to
 * its own Position plus the wall's position.
 */
using UnityEngine;

public class WallFollowObstacleBehaviour : ObstacleBehaviour
{
    public WallFollowObstacleBehaviour(WallFollowObstacleBehaviourDesc desc)
    {

    }

    public override void Update()
    {
        Obstacle.transform.localPosition = Obstacle.Position + Controller.Background.WallPosition;
    }
}
