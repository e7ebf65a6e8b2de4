/*
 * Base for scene controllers that GameController links through SetController, then starts with
 * StartGame and tears down with Unload.
 */
using UnityEngine;

public class GameControlObject : MonoBehaviour
{
    public GameController Controller { get; private set; }
    public GameControlObject()
    {
    }
    public void SetController(GameController controller)
    {
        this.Controller = controller;
    }
    public virtual void Unload()
    {
    }
    public virtual void StartGame()
    {
    }
}
