/*
 * A component that only tags its GameObject with a Name string.
 */
using UnityEngine;

public class TutorialAnchor : MonoBehaviour
{
    public string Name;
}
