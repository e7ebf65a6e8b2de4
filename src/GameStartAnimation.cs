/*
 * Unity component that only holds three UI references exposed in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStartAnimation : MonoBehaviour {
	public Image EpisodeNameAlpha;
	public Text  EpisodeNameText;
	public Text  CountdownText;

}
