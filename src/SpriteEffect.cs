/*
 * Sprite-sheet effect. ProcessLoad shows the first sprite, and Play cycles through Sprites on
 * fixed steps, wrapping to the start, until the coroutine is stopped with the object.
 */
using System.Collections;
using UnityEngine;

public class SpriteEffect : EffectBase
{
	public float Duration;
	public Sprite[] Sprites;

	public SpriteRenderer SpriteRenderer;

	public override IEnumerator ProcessLoad()
	{
		SpriteRenderer = GetComponent<SpriteRenderer>();

		SpriteRenderer.sprite = Sprites[0];

		yield break;
	}

	public override void Play(float duration, bool loop)
	{
		StartCoroutine(ProcessPlay(duration, loop));
	}

	private IEnumerator ProcessPlay(float duration, bool loop)
	{
		float elpasedTime = 0;
		int frameCount = 0;
		// Looping uses the Duration field, and a one-shot play uses the duration argument: 1 s
		// over 4 sprites gives a new frame every 0.25 s.
		float deltaTime = Duration / Sprites.Length;
		if (!loop)
		{
			deltaTime = duration / Sprites.Length;
		}

		while (true)
		{
			if (elpasedTime >= deltaTime)
			{
				elpasedTime -= deltaTime;
				frameCount++;
				if (frameCount >= Sprites.Length)
				{
					frameCount = 0;
				}

				SpriteRenderer.sprite = Sprites[frameCount];
			}

			elpasedTime += Time.fixedDeltaTime;

			 yield return CoroutineUtils.Fixed;
		}
	}
}
