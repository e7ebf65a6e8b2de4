/*
 * Chooses the obstacle's model at spawn by a weighted random draw over ShowRates; a single rate or
 * a total of zero or less picks model 0.
 */
using System.Linq;
using UnityEngine;

public class RandomModelObstacleBehaviour : ObstacleBehaviour
{
    RandomModelObstacleBehaviourDesc _desc;

    public RandomModelObstacleBehaviour(RandomModelObstacleBehaviourDesc desc)
    {
        _desc = desc;
    }

    public override void OnSpawn()
    {
        Obstacle.SetModel(GetModelIndex());
    }

    int GetModelIndex()
    {
        if (_desc.ShowRates.Length == 1)
        {
            return 0;
        }

        var totalRate = _desc.ShowRates.Sum();

        if (totalRate <= 0f)
        {
            return 0;
        }

        // Example: rates [1, 3] give a total of 4. A draw in [3, 4) returns 0, and any lower draw
        // returns 1, so each index gets a share equal to its rate.
        var itemProb = Random.Range(0f, totalRate);

        for (var i = 0; i < _desc.ShowRates.Length; i++)
        {
            totalRate -= _desc.ShowRates[i];

            if (itemProb >= totalRate)
            {
                return i;
            }
        }

        return 0;
    }
}
