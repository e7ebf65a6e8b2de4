/*
 * Frame-by-frame animation on a SpriteRenderer. Duration is split evenly across Sprites, and
 * FixedUpdate advances one frame each time that share has elapsed, wrapping around or holding the
 * last frame when IsNextStop is set. ProcessPlay plays the frames once at a scaled speed and
 * finishes when the last frame is shown.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// SpriteのAnimationを行うクラス.
/// </summary>
[RequireComponent (typeof(SpriteRenderer))]
public class SpriteAnimator : MonoBehaviour
{
    public bool RandomStart;
    public float Duration;
    public Sprite[] Sprites;
    public bool IsNextStop;

    private float _elapsedTime;
    private float _deltaTime;
    private int _frameCount;
    private SpriteRenderer _spriteRenderer;

    public void SetSprites (Sprite[] sprites)
    {
        Sprites = sprites;
    }

    private void Awake ()
    {
        // Calling Start from Awake sets the first sprite early. Unity still calls Start itself
        // afterwards, which rolls the random start again when RandomStart is on.
        Start ();
    }

    private void Start ()
    {
        _spriteRenderer = GetComponent<SpriteRenderer> ();
        // Time per frame. Duration 1 with 4 sprites gives 0.25 seconds.
        _deltaTime = Duration / Sprites.Length;

        if(RandomStart) {
            _frameCount = Random.Range (0, Sprites.Length);
            // The float overload of Random.Range picks a random phase within the first frame's
            // time.
            _elapsedTime = Random.Range (0, _deltaTime);
        }
        else {
            _frameCount = 0;
            _elapsedTime = 0;
        }

        if(Sprites.Length > 0) {
            _spriteRenderer.sprite = Sprites [_frameCount];
        }
    }

    private void FixedUpdate ()
    {
        if(_elapsedTime >= _deltaTime) {
            if(IsNextStop) {
                _frameCount = Mathf.Min (_frameCount + 1, Sprites.Length - 1);
            }
            else {
                _frameCount = (_frameCount + 1) % Sprites.Length;
            }
            _spriteRenderer.sprite = Sprites [_frameCount];
            // The counter resets to zero and drops leftover time, so each frame lasts a whole
            // number of fixed steps, rounded up.
            _elapsedTime = 0;
        }

        _elapsedTime += Time.fixedDeltaTime;
    }

    public IEnumerator ProcessPlay (float duration)
    {
        // Starting at -1 with the elapsed time already at the threshold makes the immediate
        // FixedUpdate show frame 0 at once. duration scales the time per frame: Duration 1, 4
        // sprites and duration 2 give 0.5 seconds. IsNextStop stays true afterwards, so the last
        // frame is held.
        _frameCount = -1;
        _deltaTime = Duration / Sprites.Length * duration;
        _elapsedTime = _deltaTime;
        IsNextStop = true;
        FixedUpdate ();

        while(_frameCount != Sprites.Length - 1) {
            yield return CoroutineUtils.Fixed;
        }
    }
}
