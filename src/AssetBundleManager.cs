/*
 * Keeps a static registry of loaded Unity asset bundles, loading each from the download folder
 * when its file exists and otherwise from streaming assets. The download path loads synchronously.
 * The streaming path starts a WWW request on a temporary GameObject, tracks the name in a loading
 * set, and registers the bundle later in a callback. The Process coroutines call LoadAssetBundle,
 * then yield each frame until the name is registered or leaves that set. The asset getters return
 * null for an unregistered bundle, so they belong after those coroutines. A bundle carrying a
 * manifest first loads every bundle it lists and unloads them with itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Asset bundle management class.
/// </summary>
public static class AssetBundleManager
{

	/// <summary>
	/// Asset bundle data structure specification.
	/// </summary>
	public class AssetBundleData
	{
		/// <summary>
		/// Set once in the constructor. Manifest is null when the bundle held no asset named
		/// AssetBundleManifest, and UnloadAssetBundle relies on that to skip unloading listed
		/// bundles.
		/// </summary>
		private AssetBundle bundle;
		private AssetBundleManifest manifest;

		public AssetBundleData(AssetBundle assetBundle, AssetBundleManifest assetBundleManifest)
		{
			this.bundle = assetBundle;
			this.manifest = assetBundleManifest;
		}

		/// <summary>
		/// AssetBundle.
		/// </summary>
		/// <value>The bundle.</value>
		public AssetBundle Bundle { get { return bundle; } }
		/// <summary>
		/// Manifest.
		/// </summary>
		/// <value>The manifest.</value>
		public AssetBundleManifest Manifest { get { return manifest; } }
	}


	// AssetBundle Lists
	private static readonly string GameUiBundleName = "game_ui";
	private static readonly string GameResourceBundleName = "game_resource";
	private static readonly string CharacterSpineBundleName = "character_spine";
	private static readonly string CharacterImageBundleName = "character_image";

	public static readonly string AssetBundle_Key_of_Character = "character";
	public static readonly string AssetBundle_Key_of_Character_Trim = "character_trim";
	public static readonly string AssetBundle_Key_of_Treasure_Icon = "treasure_icon";
	public static readonly string AssetBundle_Key_of_Character_Mini = "character_mini";
	public static readonly string AssetBundle_Key_of_Character_Child_Spine = "character_child_spine";
	public static readonly string AssetBundle_Key_of_Sound = "sound";
	public static readonly string AssetBundle_Key_of_EpisodeUI = "episode_ui";
	public static readonly string AssetBundle_Key_of_Character_CutImg = "character_cut";

	/// <summary>
	/// Builds &lt;working directory&gt;/Assets/AssetBundle/&lt;bundle&gt;/&lt;asset&gt; with the
	/// platform separator; bundle game_ui and asset icon give …/Assets/AssetBundle/game_ui/icon.
	/// </summary>
	private static string GetAssetFilePath(string bundleName, string assetName)
	{
		return string.Format(
				"{0}{1}{2}{3}{4}{5}{6}{7}{8}",
				Path.GetFullPath("."),
				Path.DirectorySeparatorChar,
				"Assets",
				Path.DirectorySeparatorChar,
				"AssetBundle",
				Path.DirectorySeparatorChar,
				bundleName,
				Path.DirectorySeparatorChar,
				assetName
				);
	}

	public static void Unload(string bundleName)
	{
		UnloadAssetBundle(bundleName);
	}
	
	// CharacterImage
	public static IEnumerator ProcessLoadCharacterImageBundle()
	{
		// The result is ignored on purpose: the wait below is what ends this coroutine, so it
		// yields every frame until the bundle registers or its request ends.
		if ( LoadAssetBundle(CharacterImageBundleName) )
		{
		}

		// Ends at once when the download-folder load registered the bundle synchronously, or when
		// LoadAssetBundle failed without adding the name to the loading set; otherwise it waits
		// for the WWW callback.
		while (!IsAssetBundleLoaded(CharacterImageBundleName) && m_LoadingAssetBundles.Contains(CharacterImageBundleName))
		{
			yield return null;
    	}
	}
	
	public static void UnloadCharacterImageBundle()
	{
		UnloadAssetBundle(CharacterImageBundleName);
	}	
	
	public static T LoadCharacterImage<T>(int characterId, string type) where T : UnityEngine.Object
	{
		// Asset names are <Filename>_<type>, so a character whose Filename is hero, with type
		// face, looks up hero_face.
		string assetName = string.Format("{0}_{1}", Character.Table[characterId].Filename, type);
		return LoadAssetFromAssetBundle<T>(CharacterImageBundleName, assetName);
	}

	// GameUI
	public static IEnumerator ProcessLoadGameUiBundle()
	{
		if ( LoadAssetBundle(GameUiBundleName) )
		{
		}

		while (!IsAssetBundleLoaded(GameUiBundleName) && m_LoadingAssetBundles.Contains(GameUiBundleName))
		{
			yield return null;
		}
	}
	
	public static void UnloadGameUi()
	{
		UnloadAssetBundle(GameUiBundleName);
	}	
	
	public static T LoadGameUi<T>(string assetName) where T : UnityEngine.Object
	{
		return LoadAssetFromAssetBundle<T>(GameUiBundleName, assetName);
	}
	
	public static IEnumerator ProcessLoadGameResourceBundle()
	{
		if ( LoadAssetBundle(GameResourceBundleName) )
		{
		}
		
		while (!IsAssetBundleLoaded(GameResourceBundleName) && m_LoadingAssetBundles.Contains(GameResourceBundleName))
		{
			yield return null;
		}
	}
	
	public static void UnloadGameResource()
	{
		UnloadAssetBundle(GameResourceBundleName);
	}	
	
	public static T LoadGameResource<T>(string assetName) where T : UnityEngine.Object
	{
		return LoadAssetFromAssetBundle<T>(GameResourceBundleName, assetName);
	}

	public static IEnumerator ProcessLoadGameResource<T>(ResourceRequest<T> requset) where T : UnityEngine.Object
	{
		// Starts the nested coroutine on G.ActiveSceneObject and waits for it; the loaded asset,
		// or null, lands in requset.Result.
		yield return G.ActiveSceneObject.StartCoroutine(ProcessLoadAssetFromAssetBundle<T>(GameResourceBundleName, requset));
	}	

	// CharacterSpine
	public static IEnumerator ProcessLoadCharacterSpineBundle()
	{
		if ( LoadAssetBundle(CharacterSpineBundleName) )
		{
		}
		
		while (!IsAssetBundleLoaded(CharacterSpineBundleName) && m_LoadingAssetBundles.Contains(CharacterSpineBundleName))
		{
			yield return null;
    	}
	}
	
	public static void UnloadCharacterSpineBundle()
	{
		UnloadAssetBundle(CharacterSpineBundleName);
	}	
	
	public static Spine.Unity.SkeletonDataAsset LoadCharacterSpine(int characterId)
	{
		string assetName = string.Format("{0}_{1}", Character.Table[characterId].Filename, "SkeletonData");
		return LoadAssetFromAssetBundle<Spine.Unity.SkeletonDataAsset>(CharacterSpineBundleName, assetName);
	}

	// Generic methods
	public static IEnumerator ProcessLoadAssetFromAssetBundle<T>(string bundleName, ResourceRequest<T> request) where T : UnityEngine.Object
	{
		// An unregistered bundle, including one still loading from streaming assets, yields no
		// frames and leaves Result null.
		if (m_DicAssetBundleRefs.ContainsKey(bundleName))
		{
			var bundle = m_DicAssetBundleRefs[bundleName].Bundle;
			var bundleRequest = bundle.LoadAssetAsync<T>(request.Name);
			while (!bundleRequest.isDone)
			{
				yield return null;
			}

			// as T gives null when the asset is missing or of another type.
			request.Result = bundleRequest.asset as T;
		}
		else
		{
			request.Result = null;
		}
	}
	
	public static T LoadAssetFromAssetBundle<T>(string bundleName, string assetName) where T : UnityEngine.Object
	{
		T asset = null;
		if (m_DicAssetBundleRefs.ContainsKey(bundleName))
		{
			AssetBundle bundle = m_DicAssetBundleRefs[bundleName].Bundle;
			// Loads by name without a type filter, so a name that belongs to an asset of another
			// type makes the cast yield null.
			asset = bundle.LoadAsset(assetName) as T;
		}
		return asset;
	}
	
	public static AssetBundleData GetAssetBundle(string assetKey)
	{
		if (m_DicAssetBundleRefs.ContainsKey(assetKey))
		{
			return m_DicAssetBundleRefs[assetKey];
		}
		
		Debug.LogError("AssetKey [" + assetKey + "] is not found!!");
		return null;
	}
	
	public static bool IsAssetBundleLoaded(string assetKey)
	{
		return m_DicAssetBundleRefs.ContainsKey(assetKey);
	}
	
	public static Sprite LoadSpriteFromAssetBundle(string bundleName, string assetName)
	{
		Sprite sprite = null;
		if (m_DicAssetBundleRefs.ContainsKey(bundleName))
		{
			sprite = m_DicAssetBundleRefs[bundleName].Bundle.LoadAsset<Sprite>(assetName);
		}
		return sprite;
	}
	
	public static IEnumerator ProcessLoadAssetBundle(string assetBundleName)
	{
		if (LoadAssetBundle(assetBundleName))
		{
		}

		while (!IsAssetBundleLoaded(assetBundleName) && m_LoadingAssetBundles.Contains(assetBundleName))
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Returns true when the bundle is already registered, when the download-folder file loaded, or
	/// as soon as a streaming-assets request starts. In that last case success is logged before
	/// registration, and the real outcome is known only in the callback.
	/// </summary>
	public static bool LoadAssetBundle(string AssetBundleName)
	{
		Debug.Log("AssetBundleManager : Loading [" + AssetBundleName + "] started.");
		if (m_DicAssetBundleRefs.ContainsKey(AssetBundleName))
		{
			// 이미 로딩 되어 있음.
		}
		else
		{
			// The download folder is tried first, so a downloaded copy takes precedence over the
			// one in streaming assets.
			if(readAssetBundleInDownloadFolder(AssetBundleName ))
			{
			}
			else if(readAssetBundleInStreamingAssetsFolder(AssetBundleName))
			{
			}
			else
			{
				Debug.Log("AssetBundleManager : Loading [" + AssetBundleName + "] failed.");
				return false;
			}
		}
		Debug.Log("AssetBundleManager : Loading [" + AssetBundleName + "] successed.");		
		return true;
	}
	
	private static bool readAssetBundleInDownloadFolder(string assetBundleName)
	{
		// Path is the documents folder plus G.g_strDownloadFileDirectory, "/" and the name; a
		// missing file returns false so the streaming fallback runs.
		string assetBundlePath = FilePathLocation.pathForDocumentsFile(G.g_strDownloadFileDirectory+"/"+assetBundleName);
		
		Debug.Log("AssetBundleManager : Loading [" + assetBundleName + "] Loading...");
		if(File.Exists(assetBundlePath))
		{
			return LoadAssetBundle(assetBundleName, AssetBundle.LoadFromFile(assetBundlePath));
		}
		return false;
	}
	
	private static bool readAssetBundleInStreamingAssetsFolder(string assetBundleName)
	{
        string filepath = FilePathLocation.pathForStreamingAssetsFolder(assetBundleName);
		// A fresh GameObject per request hosts the coroutine and destroys itself after the
		// callback.
		tempWWWGetter tgetter= new GameObject().AddComponent<tempWWWGetter>();

		Debug.Log("AssetBundleManager : Loading [" + assetBundleName + "] Loading...");
		// Added before the request starts, so a Process coroutine polling right after this call
		// sees the name in flight.
		m_LoadingAssetBundles.Add(assetBundleName);
		tgetter.GetFile(filepath,(WWW www) => {
			m_LoadingAssetBundles.Remove(assetBundleName);
			// On error nothing is registered, so a caller polling IsAssetBundleLoaded stops
			// waiting once the request has ended.
			if (www.error != null)
			{
				Debug.LogError("AssetBundleManager.readAssetBundleInStreamingAssetsFolder :: WWW FileGetter["+filepath+"] getting Error : "+www.error + " , Load Failed.");
				return;
			}
			
			// A bundle whose manifest-listed bundles fail to load is not registered, and only
			// success is logged here.
			if (LoadAssetBundle(assetBundleName, www.assetBundle))
			{
                Debug.Log("AssetBundleManager.readAssetBundleInStreamingAssetsFolder :: WWW FileGetter[" + filepath + "] WWW Load Successed.");
			}
			return;
		});
		return true;
	}
	
	/// <summary>
	/// Each name listed in the manifest is loaded first, and the first failure returns false,
	/// leaving the key unregistered. A streaming-assets dependency reports success when its request
	/// merely starts, so the key can be registered while a dependency is still loading.
	/// </summary>
	public static bool LoadAssetBundle(string key, AssetBundle assetBundle)
	{
		if (m_DicAssetBundleRefs.ContainsKey(key))
		{
			return true;
		}
		
		if (assetBundle != null)
		{
			AssetBundleManifest manifest = assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
			if (manifest != null)
			{
				string[] bundleNames = manifest.GetAllAssetBundles();
				for (int i = 0; i < bundleNames.Length; i++)
				{
					if (!LoadAssetBundle(bundleNames[i]))
					{
						return false;
					}
				}
			}

			m_DicAssetBundleRefs.Add(key, new AssetBundleData(assetBundle, manifest));
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Unloads manifest-listed bundles first, recursively, so a bundle also listed by another
	/// registered bundle goes too. Unload(true) also destroys objects already loaded from it.
	/// Unknown keys are ignored.
	/// </summary>
	public static void UnloadAssetBundle(string key)
	{
		if (m_DicAssetBundleRefs.ContainsKey(key))
		{
			Debug.Log("AssetBundleManager : Unloading Asset [" + key + "]");
			if (m_DicAssetBundleRefs[key].Manifest != null)
			{
				string[] bundleNames = m_DicAssetBundleRefs[key].Manifest.GetAllAssetBundles();
				for (int i = 0; i < bundleNames.Length; i++)
				{
					if (m_DicAssetBundleRefs.ContainsKey(bundleNames[i]))
					{
						UnloadAssetBundle(bundleNames[i]);
	    			}
				}
			}			
			
			m_DicAssetBundleRefs[key].Bundle.Unload(true);
			m_DicAssetBundleRefs.Remove(key);
		}
	}

	/// <summary>
	/// Registry of loaded bundles by name; presence here is what IsAssetBundleLoaded and every
	/// getter test.
	/// </summary>
	private static Dictionary<string, AssetBundleData> m_DicAssetBundleRefs = new Dictionary<string, AssetBundleData>();
	/// <summary>
	/// Names with a streaming-assets request in flight; removed in the WWW callback whether the
	/// request succeeded or not.
	/// </summary>
	private static HashSet<string> m_LoadingAssetBundles = new HashSet<string>();

	/**
	 *  StartCoroutine에서 사용하기위한 컴포넌트
	 *   최종 assets 경로를 호출 하여 다운받아진 파일을 메모리로 올리는 역활
	 */
	class tempWWWGetter : MonoBehaviour
	{
		public void GetFile(string filePath, System.Action<WWW> callback)
		{
			StartCoroutine(ProcessGetter(filePath, callback));
		}
		
		private IEnumerator ProcessGetter(string uri,  System.Action<WWW> callback)
		{
			using (var www = new WWW(uri))
			{
				yield return www;
				callback(www);
				
				GameObject.DestroyImmediate(gameObject);
			}
		}
	}
}
