using UnityEngine;
using DG.Tweening;

public class MoveLoopBehaviour : MonoBehaviour
{
	public Ease    StartEndEase;
	public Vector2 StartPosition;

	public Ease    EndStartEase;
	public Vector2 EndPosition;

	private Sequence _sequence;

	/// <summary>
	/// Values set here take effect if the component is added here or Awake has not yet built the sequence.
	/// </summary>
	public static void Initialize(GameObject go, Ease startEndEase, Vector2 startPosition, Ease endStartEase, Vector2 endPosition)
	{
		var wasAdded = go.GetComponent<MoveLoopBehaviour>() == null;
		var moveLoopBehaviour = go.GetOrAddComponent<MoveLoopBehaviour>();
		moveLoopBehaviour.StartEndEase = startEndEase;
		moveLoopBehaviour.StartPosition = startPosition;
		moveLoopBehaviour.EndStartEase = endStartEase;
		moveLoopBehaviour.EndPosition = endPosition;
		if (wasAdded && moveLoopBehaviour._sequence != null)
		{
			moveLoopBehaviour._sequence.Kill();
			moveLoopBehaviour.Awake();
		}
	}

	protected void Awake()
	{
		// Each leg lasts 1 second and the sequence loops forever on fixed update. It is built
		// here, so later position changes are ignored.
		_sequence = DOTween.Sequence()
						   .Append(transform.DOLocalMove(StartPosition, 1).SetEase(StartEndEase))
						   .Append(transform.DOLocalMove(EndPosition, 1).SetEase(EndStartEase))
						   .SetUpdate(UpdateType.Fixed)
						   .SetLoops(-1);
	}

	/// <summary>
	/// Pausing and playing keeps the loop's progress across disable and enable.
	/// </summary>
	protected void OnEnable()
	{
		_sequence.Play();
	}

	protected void OnDisable()
	{
		_sequence.Pause();
	}
}
