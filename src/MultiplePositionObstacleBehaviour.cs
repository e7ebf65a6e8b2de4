/*
 * Adds no behaviour of its own; every hook keeps the base defaults.
 */
using UnityEngine;

public class MultiplePositionObstacleBehaviour : ObstacleBehaviour {

	public MultiplePositionObstacleBehaviour(MultiplePositionObstacleBehaviourDesc desc) {

	}
}
