/*
 * Loads effect prefabs from the game_resource bundle into a name-keyed pool, then spawns and
 * despawns instances. LoadEffect fetches a prefab asynchronously, runs its EffectBase ProcessLoad,
 * and adds it to the pool as a template. SpawnEffect takes an instance, places it and plays it.
 * Unless isAlways is set, it also schedules Despawn after duration.
 */
using System.Collections;
using UnityEngine;

public class EffectManager : MonoBehaviour
{
	private readonly GameObjectPool<string> _effectPool = new GameObjectPool<string>();

	public IEnumerator ProcessInitialize()
	{
		yield return StartCoroutine(ProcessPreload());
	}

	public IEnumerator ProcessPreload()
	{
		yield return StartCoroutine(LoadEffect("FeedbackGold"));
		yield return StartCoroutine(LoadEffect("LakeThrowing"));
		yield return StartCoroutine(LoadEffect("HealEffect"));
	}

	public IEnumerator LoadEffect(string effectName)
	{
		// Needs the game_resource bundle registered beforehand; otherwise Result stays null.
		var request = new ResourceRequest<GameObject>
		{
			Name = effectName
		};
		
		yield return StartCoroutine(AssetBundleManager.ProcessLoadGameResource<GameObject>(request));
		
		var go = request.Result;
		var effect = go.GetComponent<EffectBase>();
		yield return StartCoroutine(effect.ProcessLoad());
		
		// 풀에 넣어둔다.
		_effectPool.AddTemplate(go, effectName, 1);
	}
	
	public IEnumerator LoadEffects(string[] effectNames)
	{
		foreach (string effectName in effectNames)
		{
			yield return StartCoroutine(LoadEffect(effectName));
		}
	}

	public void Unload()
	{
	}

	public EffectBase SpawnEffect(string effectName, float duration, string layer, bool loop = false,
		Vector2 position = default(Vector2), Vector3 rotation = default(Vector3),
		Vector3 scaleMultiplier = default(Vector3), bool isAlways = false)
	{
		var go = _effectPool.Get(effectName);
		go.SetActive(true);

		var effect = go.GetComponent<EffectBase>();
		effect.gameObject.SetSpriteLayer(layer, 0);
		// Offset is added to the given position, so (1,2) with Offset (0,0.5) lands at (1,2.5).
		// Scale is one plus the multiplier, so the default zero keeps scale 1.
		effect.transform.localPosition = position + effect.Offset;
		effect.transform.SetLocalRotation(rotation.x, rotation.y, rotation.z);
		effect.transform.localScale = Vector3.one + scaleMultiplier;
		effect.ReleaseTime = Time.fixedTime + duration;
		effect.IsAlways = isAlways;

		effect.Play(duration, loop);
		go.SetActive(true);

		if (!isAlways)
		{
			StartCoroutine(ProceessDeSpawnEffect(effect, duration, loop));
		}

		return effect;
	}

	public void Despawn(EffectBase effect)
	{
		effect.gameObject.SetActive(false);
		_effectPool.Remove(effect.gameObject);
	}

	/// <summary>
	/// Waits the full duration even when loop is set, so a looping effect without isAlways still
	/// despawns then.
	/// </summary>
	private IEnumerator ProceessDeSpawnEffect(EffectBase effect, float duration, bool loop)
	{
		yield return new WaitForFixedSeconds(duration);
		Despawn(effect);
	}
}
