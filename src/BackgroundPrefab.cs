/*
 * Unity component exposing four GameObject fields that can be assigned in the Inspector.
 */
using UnityEngine;

public class BackgroundPrefab : MonoBehaviour
{
    public GameObject Lake;
    public GameObject Wave;
    public GameObject Wall;
    public GameObject Ambient;
}
