/*
 * Provides extension helpers and the game's day-phase-driven background system. Static classes map
 * layer enums to Unity layer names and indices, shuffle and search lists, read item counts from
 * the inventory JSON, keep per-episode play records, and change single components of a transform.
 * BackgroundController's ProcessInitialize coroutine loads the map's background description and
 * two asset bundles, creates one BackgroundBase subclass per entry by type name, and initializes
 * each. FixedUpdate then runs each active background's OnUpdate and applies DayPostProcessing
 * phase values to sprite colors, alpha and particles. Move forwards movement to active
 * backgrounds, and Unload needs the MapBackground that ProcessInitialize sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class LayerExtension {

	/// <summary>
	/// The instance method Enum.ToString wins over this extension in layer.ToString() syntax, so it
	/// is reached only as LayerExtension.ToString(layer).
	/// </summary>
	public static string ToString(this Layer layer) {
		switch (layer) {
			case Layer.Default: return "Default";
			case Layer.TransparentFx: return "TransparentFX";
			case Layer.IgnoreRaycast: return "Ignore Raycast";
			case Layer.Water: return "Water";
			case Layer.Ui: return "UI";
			case Layer.Game: return "Game";
			case Layer.Ambient: return "Ambient";
			case Layer.GameUi: return "GameUI";
		}
		// Unlisted values fall through to an empty string, Layer.Tutorial included, even though
		// ToInt maps it.
		return string.Empty;
	}

	/// <summary>
	/// Returns the Unity layer index from a fixed table rather than the enum's numeric value;
	/// unlisted values yield 0, the same as Default.
	/// </summary>
	public static int ToInt(this Layer layer) {
		switch (layer) {
			case Layer.Default: return 0;
			case Layer.TransparentFx: return 1;
			case Layer.IgnoreRaycast: return 2;
			case Layer.Water: return 4;
			case Layer.Ui: return 5;
			case Layer.Game: return 12;
			case Layer.Ambient: return 15;
			case Layer.GameUi: return 17;
			case Layer.Tutorial: return 19;
		}
		return 0;
	}
}

public static class LinqExtension {

	/// <summary>
	/// Fisher–Yates: walks from the last index down to 1, swapping each slot with a random index in
	/// [0, i]; Random.Range's int upper bound is exclusive, hence i + 1. With 3 items, i = 2 picks
	/// from 0..2, then i = 1 picks from 0..1. Empty and one-item lists are left unchanged.
	/// </summary>
	public static void Shuffle<T>(this List<T> items) { for (var i = items.Count - 1; i > 0; i--) items.Swap(i, UnityEngine.Random.Range(0, i + 1)); }

	/// <summary>
	/// Swaps in place and returns the same list so calls can be chained.
	/// </summary>
	public static IList<T> Swap<T>(this IList<T> list, int indexA, int indexB) {
		var temp = list[indexA];
		list[indexA] = list[indexB];
		list[indexB] = temp;
		return list;
	}

	/// <summary>
	/// A null comparer makes the overload below use Comparer&lt;TKey&gt;.Default.
	/// </summary>
	public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector) { return MinBy(source, selector, null); }

	/// <summary>
	/// Single pass keeping the element with the smallest projected key; throws on an empty sequence
	/// instead of returning a default.
	/// </summary>
	public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer) {
		if (source == null) throw new ArgumentNullException("source");
		if (selector == null) throw new ArgumentNullException("selector");
		comparer = comparer ?? Comparer<TKey>.Default;
		using (var sourceIterator = source.GetEnumerator()) {
			if (!sourceIterator.MoveNext()) {
				throw new InvalidOperationException("Sequence contains no elements");
			}
			var min = sourceIterator.Current;
			var minKey = selector(min);
			while (sourceIterator.MoveNext()) {
				var candidate = sourceIterator.Current;
				var candidateProjected = selector(candidate);
				// Strict less-than keeps the first of equal keys: keys 3, 1, 1 return the second
				// element.
				if (comparer.Compare(candidateProjected, minKey) < 0) {
					min = candidate;
					minKey = candidateProjected;
				}
			}
			return min;
		}
	}

	/// <summary>
	/// Runs the action on each element from last to first and removes it right after, so the
	/// remaining indices stay valid and the list ends empty. If the action throws, the current
	/// element stays in the list.
	/// </summary>
	public static void RemoveFor<T>(this IList<T> list, Action<T> action) {
		for (var index = list.Count - 1; index >= 0; index--) {
			action(list[index]);
			list.RemoveAt(index);
		}
	}

	/// <summary>
	/// Wraps one item as a lazily produced one-element sequence.
	/// </summary>
	public static IEnumerable<T> Yield<T>(this T item) { yield return item; }

	/// <summary>
	/// The result of MoveNext is discarded, so the caller must know another element exists.
	/// </summary>
	public static T GetCurrentAndMoveNext<T>(this IEnumerator<T> enumerator) {
		enumerator.MoveNext();
		return enumerator.Current;
	}

	/// <summary>
	/// Lazy: creator runs once per element on each enumeration, so enumerating twice calls it 2 ×
	/// count times.
	/// </summary>
	public static IEnumerable<T> CreateItems<T>(int count, Func<T> creator) {
		for (var i = 0; i < count; i++) {
			yield return creator();
		}
	}
}

public static class LogExtension {

	public static string GetName(this NetLogType logType) {
		return string.Empty;
	}
}

public static class NetExtension {

	/// <summary>
	/// Converts the id to text so it can be compared with the JSON "id" field.
	/// </summary>
	public static int GetInvenItemCount(this Net_ST netSt, int uid) { return GetInvenItemCount(netSt, uid.ToString()); }

	/// <summary>
	/// Linear scan of "item_list" returning the parsed "count" of the first entry whose id text
	/// equals uid. Returns 0 when the inventory is null or no entry matches; int.Parse throws if
	/// the count is not an integer.
	/// </summary>
	public static int GetInvenItemCount(this Net_ST netSt, string uid) {
		if (netSt.JSON_INVEN_NOW == null) return 0;
		for (var i = 0; i < netSt.JSON_INVEN_NOW["item_list"].Count; i++) {
			if (netSt.JSON_INVEN_NOW["item_list"][i]["id"].ToString() == uid) {
				return int.Parse(netSt.JSON_INVEN_NOW["item_list"][i]["count"].ToString());
			}
		}
		return 0;
	}
}

public static class PlayLogExtension {

	/// <summary>
	/// Builds new outer and inner arrays, including one per RecordTable row, so writes to the
	/// copy's arrays do not reach the original's.
	/// </summary>
	public static PlayLogs Copy(this PlayLogs playLogs) {
		return new PlayLogs {
			MaxCombos = playLogs.MaxCombos.Select(p => p).ToArray(),
			TotalRecordCounts = playLogs.TotalRecordCounts.Select(p => p).ToArray(),
			AverageRecords = playLogs.AverageRecords.Select(p => p).ToArray(),
			BestRecords = playLogs.BestRecords.Select(p => p).ToArray(),
			RecordTable = playLogs.RecordTable.Select(p => p.Select(t => t).ToArray()).ToArray()
		};
	}

	/// <summary>
	/// Keeps the higher value only; a lower combo is ignored.
	/// </summary>
	public static void SetMaxCombo(this PlayLogs playLogs, int episodeIndex, int maxCombo) {
		if (playLogs.MaxCombos[episodeIndex] < maxCombo) {
			playLogs.MaxCombos[episodeIndex] = maxCombo;
		}
	}

	/// <summary>
	/// Shifts the episode's row right by one, dropping the last slot, and puts the newest record at
	/// index 0: [5, 4, 3] plus 9 gives [9, 5, 4]. The count must rise before SetAverageRecord,
	/// which divides by the updated count.
	/// </summary>
	public static void AddRecord(this PlayLogs playLogs, int episodeIndex, int record) {
		var recordList = playLogs.RecordTable[episodeIndex];
		for (var i = recordList.Length - 1; i > 0; i--) {
			recordList[i] = recordList[i - 1];
		}
		recordList[0] = record;
		IncreaseTotalRecordCount(playLogs, episodeIndex);
		SetBestRecord(playLogs, episodeIndex, record);
		SetAverageRecord(playLogs, episodeIndex, record);
	}

	public static void IncreaseTotalRecordCount(this PlayLogs playLogs, int episodeIndex) {
		playLogs.TotalRecordCounts[episodeIndex]++;
	}

	public static void SetBestRecord(this PlayLogs playLogs, int episodeIndex, int record) {
		if (playLogs.BestRecords[episodeIndex] < record) {
			playLogs.BestRecords[episodeIndex] = record;
		}
		// The maximum covers every episode after this update, so the leaderboard callback fires
		// only when the record ties or beats the best of all episodes.
		var max = playLogs.BestRecords.Max(items => items);
		if (record >= max) {
			G.OnLeaderboardScoreChanged(record);
		}
	}

	/// <summary>
	/// Running mean where the count already includes this record: (old × (n − 1) + record) / n. Old
	/// 10, n 3, record 16 gives (20 + 16) / 3 = 12. Decimal keeps the product from overflowing int;
	/// the cast truncates toward zero. n of 0 throws DivideByZeroException.
	/// </summary>
	public static void SetAverageRecord(this PlayLogs playLogs, int episodeIndex, int record) {
		var oldAverage = playLogs.AverageRecords[episodeIndex];
		var totalRecordCount = playLogs.TotalRecordCounts[episodeIndex];
		var newAverage = ((decimal)oldAverage * ((decimal)totalRecordCount - 1m) + (decimal)record) / (decimal)totalRecordCount;
		playLogs.AverageRecords[episodeIndex] = (int)newAverage;
	}
}

public static class SpineExtension {

	/// <summary>
	/// Prefers a bone named "bone" and falls back to the skeleton root.
	/// </summary>
	public static Spine.Bone GetMovingRootBone(this Spine.Skeleton skeleton) {
		return skeleton.FindBone("bone") ?? skeleton.RootBone;
	}

	public static Vector2 GetPosition(this Spine.Bone bone) {
		return new Vector2(bone.X, bone.Y);
	}
}

/// <summary>
/// Transform position, scale and rotation are struct copies, so each setter reads the value,
/// changes one field and writes it back; writing a field of the getter's result would not compile.
/// </summary>
public static class TransformExtensions {

	public static void SetPositionX(this Transform tf, float x) {
		var position = tf.position;
		position.x = x;
		tf.position = position;
	}

	public static void SetPositionZ(this Transform tf, float z) {
		var position = tf.position;
		position.z = z;
		tf.position = position;
	}

	public static void SetPositionXy(this Transform tf, float x, float y) {
		var position = tf.position;
		position.x = x;
		position.y = y;
		tf.position = position;
	}

	public static void SetLocalPositionX(this Transform tf, float x) {
		var localPosition = tf.localPosition;
		localPosition.x = x;
		tf.localPosition = localPosition;
	}

	public static void SetLocalPositionY(this Transform tf, float y) {
		var localPosition = tf.localPosition;
		localPosition.y = y;
		tf.localPosition = localPosition;
	}

	public static void SetLocalPositionZ(this Transform tf, float z) {
		var localPosition = tf.localPosition;
		localPosition.z = z;
		tf.localPosition = localPosition;
	}

	public static void SetLocalPositionXy(this Transform tf, float x, float y) {
		var localPosition = tf.localPosition;
		localPosition.x = x;
		localPosition.y = y;
		tf.localPosition = localPosition;
	}

	public static void SetLocalPosition(this Transform tf, float x, float y, float z) {
		var localPosition = tf.localPosition;
		localPosition.x = x;
		localPosition.y = y;
		localPosition.z = z;
		tf.localPosition = localPosition;
	}

	public static void SetLocalScaleX(this Transform tf, float x) {
		var localScale = tf.localScale;
		localScale.x = x;
		tf.localScale = localScale;
	}

	public static void SetLocalScaleY(this Transform tf, float y) {
		var localScale = tf.localScale;
		localScale.y = y;
		tf.localScale = localScale;
	}

	public static void SetLocalScaleXy(this Transform tf, float x, float y) {
		var localScale = tf.localScale;
		localScale.x = x;
		localScale.y = y;
		tf.localScale = localScale;
	}

	public static void SetLocalScale(this Transform tf, float scale) {
		var localScale = tf.localScale;
		localScale.x = scale;
		localScale.y = scale;
		localScale.z = scale;
		tf.localScale = localScale;
	}

	/// <summary>
	/// Untouched axes come from eulerAngles, which Unity reports in 0..360 and may express as a
	/// different but equivalent triple.
	/// </summary>
	public static void SetLocalRotationX(this Transform tf, float x) {
		var localRotation = tf.localRotation.eulerAngles;
		localRotation.x = x;
		tf.localRotation = Quaternion.Euler(localRotation);
	}

	public static void SetLocalRotationY(this Transform tf, float y) {
		var localRotation = tf.localRotation.eulerAngles;
		localRotation.y = y;
		tf.localRotation = Quaternion.Euler(localRotation);
	}

	public static void SetLocalRotationZ(this Transform tf, float z) {
		var localRotation = tf.localRotation.eulerAngles;
		localRotation.z = z;
		tf.localRotation = Quaternion.Euler(localRotation);
	}

	public static void SetLocalRotationXy(this Transform tf, float x, float y) {
		var localRotation = tf.localRotation.eulerAngles;
		localRotation.x = x;
		localRotation.y = y;
		tf.localRotation = Quaternion.Euler(localRotation);
	}

	public static void SetLocalRotation(this Transform tf, float x, float y, float z) {
		var localRotation = tf.localRotation.eulerAngles;
		localRotation.x = x;
		localRotation.y = y;
		localRotation.z = z;
		tf.localRotation = Quaternion.Euler(localRotation);
	}

	/// <summary>
	/// GetComponentsInParent orders results from the component up through its active ancestors, so
	/// the last one is the outermost canvas; null when there is none.
	/// </summary>
	public static Canvas GetParentCanvas(this Component component) {
		var canvases = component.GetComponentsInParent<Canvas>();
		if (canvases != null && canvases.Length > 0) {
			return canvases[canvases.Length - 1];
		}
		return null;
	}

	/// <summary>
	/// Destroy only takes effect at the end of the frame, so DetachChildren is what empties
	/// childCount at once. Returns the transform for chaining.
	/// </summary>
	public static Transform DestroyAllChildren(this Transform transform) {
		foreach (Transform child in transform) {
			UnityEngine.Object.Destroy(child.gameObject);
		}
		transform.DetachChildren();
		return transform;
	}
}

public static class TreasureExtension {

	/// <summary>
	/// Ids 7 to 9 and any other unlisted id map to TreasureType.Invalid.
	/// </summary>
	public static TreasureType GetSkillType(this TreasureData treasureData) {
		switch (treasureData.Id) {
			case 1: return TreasureType.HpMaxPlus;
			case 2: return TreasureType.HpGainRatePlus;
			case 3: return TreasureType.HpDecreaseRateMinus;
			case 4: return TreasureType.NightJumpDistanceBonusRate;
			case 5: return TreasureType.AutoJumpCountBonus;
			case 6: return TreasureType.DoubleJumpGoldBonusRate;
			case 10: return TreasureType.RandomBoxSpawnBonusRate;
			case 11: return TreasureType.BigGoldSpawnBonusRate;
			case 12: return TreasureType.BigGoldGainBonusCount;
			case 13: return TreasureType.JumpDistanceBonusRate;
			case 14: return TreasureType.TrapDamageDecrease;
			case 15: return TreasureType.ResurrectionOne;
			case 16: return TreasureType.ResurrectionTwo;
			default: return TreasureType.Invalid;
		}
	}

	/// <summary>
	/// Gives the upgrade value for the level only when this treasure's type matches the requested
	/// one, else 0, so callers can add over every treasure.
	/// </summary>
	public static float GetSkillValue(this TreasureData treasureData, TreasureType treasureType, int level) {
		return treasureData.GetSkillType() == treasureType ? treasureData.GetValue(treasureData.UpgradeSkillValues, level) : 0f;
	}

	/// <summary>
	/// Clamps level into the array: with 5 entries, level 9 reads index 4 and −1 reads index 0.
	/// </summary>
	public static T GetValue<T>(this TreasureData treasureData, T[] array, int level) {
		return array[MathHelper.Clamp(level, 0, array.Length - 1)];
	}
}

/// <summary>
/// The controller adds a subclass by type name, assigns Data, then calls Initialize; subclasses
/// react through OnInitialized, OnMoved and OnUpdate.
/// </summary>
public abstract class BackgroundBase : MonoBehaviour {

	public GameObject Prefab;
	public Vector2 TotalPosition;
	public bool Invert;
	public BackgroundData Data;
	/// <summary>
	/// The particle lists below are parallel: ParticlesList[i] and ParticleMaxCountList[i] belong
	/// to ParticleSystemList[i], and AddChild keeps them aligned.
	/// </summary>
	public readonly List<SpriteRenderer> SpriteRendererList = new List<SpriteRenderer>();
	public readonly List<ParticleSystem> ParticleSystemList = new List<ParticleSystem>();
	public readonly List<ParticleSystem.Particle[]> ParticlesList = new List<ParticleSystem.Particle[]>();
	public readonly List<int> ParticleMaxCountList = new List<int>();

	protected Vector2 Size;
	protected Rect SizeRect;

	public BackgroundController Controller { get; private set; }
	public bool IsInitialized { get; private set; }

	/// <summary>
	/// Data must be set first; a zero Data.Size falls back to the screen size. OnInitialized runs
	/// before IsInitialized becomes true.
	/// </summary>
	public void Initialize(BackgroundController controller) {
		Controller = controller;
		Size = Data.Size != Vector2.zero ? Data.Size : G.GameSettings.ScreenSize;
		SizeRect = new Rect(0f, 0f, Size.x, Size.y);
		OnInitialized();
		IsInitialized = true;
	}

	public virtual void OnInitialized() {
	}

	public virtual void OnMoved(float x, float y, float duration, float delay) {
	}

	public virtual void OnUpdate() {
	}

	protected GameObject LoadBackgroundPrefab(string prefabName) {
		var prefab = AssetBundleManager.LoadGameResource<GameObject>(prefabName);
		if (prefab == null) Debug.LogError("Error In LoadBackgroundPrefab: " + prefabName);
		prefab.ReApplyShader();
		return prefab;
	}

	protected GameObject AddChild(GameObject prefab) { return AddChild(gameObject, prefab); }

	/// <summary>
	/// Registers renderers and particle systems of the new child, inactive ones included, so
	/// day-phase updates reach them.
	/// </summary>
	protected GameObject AddChild(GameObject parent, GameObject prefab) {
		var gameObject = parent.AddChild(prefab);
		SpriteRendererList.AddRange(gameObject.GetComponentsInChildren<SpriteRenderer>(true));
		var firstNewIndex = ParticleSystemList.Count;
		ParticleSystemList.AddRange(gameObject.GetComponentsInChildren<ParticleSystem>(true));
		for (var index = firstNewIndex; index < ParticleSystemList.Count; index++) {
			var particleSystem = ParticleSystemList[index];
			// Each read buffer is sized once to maxParticles at the time of adding.
			ParticlesList.Add(new ParticleSystem.Particle[particleSystem.main.maxParticles]);
			ParticleMaxCountList.Add(particleSystem.main.maxParticles);
		}
		return gameObject;
	}
}

/// <summary>
/// Links one background to a day type; Value is the last applied phase value, and float.MinValue
/// forces the first update to apply.
/// </summary>
public class BackgroundDayPhase {

	public int Index;
	public string DayType;
	public float Value;
}

public class BackgroundController : GameControlObject {

	public DayPostProcessing DayPostProcessing;

	/// <summary>
	/// Reads as zero until initialization completes.
	/// </summary>
	public Vector2 WallPosition { get { return IsInitialized ? _wallBackground.TotalPosition : Vector2.zero; } }
	public Transform WallTf { get { return _wallBackground.transform; } }

	private readonly List<BackgroundBase> _backgroundList = new List<BackgroundBase>();
	private readonly List<BackgroundDayPhase> _dayTypeList = new List<BackgroundDayPhase>();
	private readonly List<BackgroundDayPhase> _spriteDayTypeList = new List<BackgroundDayPhase>();
	private readonly List<BackgroundDayPhase> _spriteAlphaDayTypeList = new List<BackgroundDayPhase>();

	private BackgroundBase _wallBackground;

	public bool IsInitialized { get; private set; }
	public MapBackground MapBackground { get; private set; }

	/// <summary>
	/// Coroutine: both bundles must finish loading before components are created and initialized,
	/// and IsInitialized is set last so FixedUpdate waits.
	/// </summary>
	public IEnumerator ProcessInitialize() {
		var mapFileName = string.Format("Map/Map.Background.{0}", G.GameStartInfo.MapId);
		MapBackground = G.ResourceManager.LoadData<MapBackground>(mapFileName);
		yield return StartCoroutine(AssetBundleManager.ProcessLoadAssetBundle(string.Format("game_background_{0}", MapBackground.Name)));
		yield return StartCoroutine(AssetBundleManager.ProcessLoadAssetBundle("game_background_common"));
		foreach (var data in MapBackground.Backgrounds) {
			var gameObject = base.gameObject.AddChild();
			gameObject.name = data.PrefabName;
			// BackgroundType must name a type found by Type.GetType that derives from
			// BackgroundBase, or the cast throws.
			var background = (BackgroundBase)gameObject.AddComponent(Type.GetType(data.BackgroundType));
			background.Data = data;
			_backgroundList.Add(background);
			// Only the first entry marked as wall becomes the wall background.
			if (_wallBackground == null && data.IsWall) {
				_wallBackground = background;
			}
		}
		if (G.GameSettings.IsPerspective) {
			foreach (var background in _backgroundList) {
				if (background.Data.BackgroundType == "StaticBackground") {
					background.transform.SetLocalPositionY(2f - 0.29f);
					if (background.Data.ResizeStatic) {
						background.transform.SetLocalScaleXy(3f, 2f);
					}
				}
			}
		}
		Controller.OnDistanceChanged(0);
		foreach (var background in _backgroundList) {
			background.Initialize(this);
		}
		
		// Cleared so a repeated run does not duplicate entries; one background can sit in all
		// three lists.
		_dayTypeList.Clear();
		_spriteDayTypeList.Clear();
		_spriteAlphaDayTypeList.Clear();
		for (var i = 0; i < _backgroundList.Count; i++) {
			var background = _backgroundList[i];
			if (string.IsNullOrEmpty(background.Data.DayType) == false) {
				_dayTypeList.Add(new BackgroundDayPhase {
					Index = i,
					DayType = background.Data.DayType,
					Value = float.MinValue
				});
			}
			if (string.IsNullOrEmpty(background.Data.SpriteDayType) == false) {
				_spriteDayTypeList.Add(new BackgroundDayPhase {
					Index = i,
					DayType = background.Data.SpriteDayType,
					Value = float.MinValue
				});
			}
			if (string.IsNullOrEmpty(background.Data.SpriteAlphaDayType) == false) {
				_spriteAlphaDayTypeList.Add(new BackgroundDayPhase {
					Index = i,
					DayType = background.Data.SpriteAlphaDayType,
					Value = float.MinValue
				});
			}
		}
		IsInitialized = true;
	}

	public override void Unload() {
		AssetBundleManager.Unload("game_background_common");
		AssetBundleManager.Unload(string.Format("game_background_{0}", MapBackground.Name));
	}

	/// <summary>
	/// Runs at the fixed timestep and does nothing until ProcessInitialize completes.
	/// </summary>
	protected void FixedUpdate() {
		if (IsInitialized) {
			UpdateBackground();
		}
	}

	private void UpdateBackground() {
		foreach (var background in _backgroundList) {
			if (background.gameObject.activeSelf) {
				background.OnUpdate();
			}
		}
		// Fades sprites and particle start colors to the phase value, and rewrites live particles
		// too; value 0.5 gives byte alpha (byte)127.5 = 127.
		DayPhaseLoop(_dayTypeList, (background, value) => {
			foreach (var sr in background.SpriteRendererList) {
				sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, value);
			}
			for (var i = 0; i < background.ParticleSystemList.Count; i++) {
				var ps = background.ParticleSystemList[i];
				var main = ps.main;
				var startColor = main.startColor.color;
				startColor.a = value;
				main.startColor = startColor;
				var pc = ps.particleCount;
				var particles = background.ParticlesList[i];
				// Reads live particles into the preallocated buffer; particleCount is taken first
				// so only those are edited and written back.
				ps.GetParticles(particles);
				for (var j = 0; j < pc; j++) {
					var pcc = particles[j].startColor;
					pcc.a = (byte)(255f * value);
					particles[j].startColor = pcc;
				}
				ps.SetParticles(particles, pc);
			}
		}, true);
		DayPhaseLoop(_spriteDayTypeList, (background, value) => {
			// Interpolates from white at value 0 to SpriteDayColor at 1: red 0.4 with value 0.5
			// gives 1 − 0.6 × 0.5 = 0.7. Alpha is kept.
			var color = new Color(1f - (1f - background.Data.SpriteDayColor.r) * value, 1f - (1f - background.Data.SpriteDayColor.g) * value, 1f - (1f - background.Data.SpriteDayColor.b) * value, 1f);
			foreach (var sr in background.SpriteRendererList) {
				sr.color = new Color(color.r, color.g, color.b, sr.color.a);
			}
		});
		// Inverse alpha: value 1 means fully transparent, so that value deactivates the object
		// instead.
		DayPhaseLoop(_spriteAlphaDayTypeList, (background, value) => {
			foreach (var sr in background.SpriteRendererList) {
				sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 1f - value);
			}
		}, true, 1f);
	}

	/// <summary>
	/// Skips targets whose day type is missing from the map or whose value is unchanged. With
	/// checkActive, reaching deactiveTargetValue disables the object without storing the value, so
	/// the check repeats each step.
	/// </summary>
	private void DayPhaseLoop(List<BackgroundDayPhase> list, Action<BackgroundBase, float> changeAction, bool checkActive = false, float deactiveTargetValue = 0f) {
		foreach (var target in list) {
			DayPostProcessing.DayPhaseValue dayPhaseValue;
			if (DayPostProcessing.DayPhaseValueMap.TryGetValue(target.DayType, out dayPhaseValue) && Math.Abs(target.Value - dayPhaseValue.Value) > float.Epsilon) {
				if (checkActive) {
					if (Math.Abs(dayPhaseValue.Value - deactiveTargetValue) < float.Epsilon) {
						_backgroundList[target.Index].gameObject.SetActive(false);
					} else {
						_backgroundList[target.Index].gameObject.SetActive(true);
						target.Value = dayPhaseValue.Value;
						changeAction(_backgroundList[target.Index], target.Value);
					}
				} else {
					target.Value = dayPhaseValue.Value;
					changeAction(_backgroundList[target.Index], target.Value);
				}
			}
		}
	}

	/// <summary>
	/// Passes the configured jump delay with the move; inactive backgrounds are skipped and do not
	/// catch up later.
	/// </summary>
	public void Move(float x, float y, float time) {
		var delay = G.GameSettings.JumpDelayTime;
		foreach (var background in _backgroundList) {
			if (background.gameObject.activeSelf) {
				background.OnMoved(x, y, time, delay);
			}
		}
	}
}
