/*
 * Loads fonts, sprites, prefabs and text, preferring text saved under the persistent Contents
 * folder over the built-in Resources asset. SaveContentsText writes a string in BinaryFormatter
 * form, and LoadText reads that layout back; the JSON and table loaders build on LoadText.
 * ProcessLoadSpriteFromUrl downloads an image into a SpriteRequest.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class SpriteRequest
{
	public bool IsLoaded;
	public Sprite Sprite;
}

public class ResourceManager : MonoBehaviour
{
	public const string ContentsPath = "Contents/";

	protected void Awake()
	{

	}

	public Font LoadFont(string fontName)
	{
		return Resources.Load<Font>("Fonts/" + fontName);
	}

	public Sprite LoadSprite(string dataPath)
	{
		return Resources.Load<Sprite>(dataPath);
	}

	public GameObject LoadPrefab(string prefabPath)
	{
		return Resources.Load<GameObject>(prefabPath);
	}

	/// <summary>
	/// Any exception is logged and falls through to Resources.Load with the bare name; for
	/// LoadData("Items") the two tries are Contents/Items.json.txt and the resource Items.json.
	/// </summary>
	public string LoadText(string dataName)
	{
		string filename = dataName;

		string data = string.Empty;
		try 
		{
			string newPath = PathHelper.GetPersistentFile(ContentsPath + filename + ".txt");
			if (!string.IsNullOrEmpty(newPath))
			{
				FileStream file = File.OpenRead(newPath);
				data = ReadSerializedString(file); 
				file.Close();
				return data;
			}
		}
		catch(Exception exception)
		{
			Debug.LogWarning("Contents LoadText Failed: " + exception);
		}

		var textAsset = Resources.Load<TextAsset> (filename);
		data = textAsset.text;

		return data;
	}

	/// <summary>
	/// Accepts only the layout BinaryFormatter writes for a lone string: header record, string
	/// record with its id skipped, then a length-prefixed string. Anything else throws, and
	/// LoadText then falls back.
	/// </summary>
	private static string ReadSerializedString(Stream stream)
	{
		var reader = new BinaryReader(stream);
		// serialization header record
		if (reader.ReadByte() != 0)
			throw new SerializationException("Unexpected contents header");
		reader.ReadBytes(16);
		// string object record
		if (reader.ReadByte() != 6)
			throw new SerializationException("Unexpected contents record");
		reader.ReadInt32();
		return reader.ReadString();
	}

	/// <summary>
	/// LoadText finds this file only if filename ends in .txt; ToArray still works after the using
	/// block because a disposed MemoryStream keeps its buffer.
	/// </summary>
	public bool SaveContentsText(string filename, string text)
	{
		try
		{
			BinaryFormatter bf = new BinaryFormatter();
			MemoryStream stream = new MemoryStream();
			using(stream)
			{
				bf.Serialize(stream, text);
			}

			string path = ContentsPath + filename;
			return PathHelper.SaveData(path.Replace("\\", "/"), stream.ToArray());
		}
		catch (Exception ex)
		{
			Debug.Log("SaveContentsText Error! : " + filename + "\n" + ex);
			return false;
		}
	}

	public T LoadData<T>(string dataName)
	{
		var text = LoadText(dataName + ".json");
		return JsonConvert.DeserializeObject<T>(text, JsonHelper.JsonSerializerSettings);
	}

	public JsonReader LoadJsonReader(string dataName)
	{
		var text = LoadText(dataName + ".json");
		return new JsonTextReader(new StringReader(text));
	}

	public void LoadDataTable<TKey, TValue>(string tableName, ref TemplateTable.TemplateTable<TKey, TValue> table, bool reload = true) where TKey : IComparable where TValue : class, new()
	{
		if (table != null && reload == false)
		{
			return;
		}

		var jsonReader = G.ResourceManager.LoadJsonReader(tableName);
		table = new TemplateTable.TemplateTable<TKey, TValue> ();
		table.Load(new TemplateTable.TemplateTableJsonLoader<TKey, TValue> (jsonReader, G.JsonSerializer, true));
	}

	/// <summary>
	/// IsLoaded ends true on every exit except an empty url, where it stays false; true with a null
	/// Sprite means failure or timeout.
	/// </summary>
	public IEnumerator ProcessLoadSpriteFromUrl(SpriteRequest request, string url, float timeout = 30f)
	{
		request.IsLoaded = false;
		request.Sprite = null;

		if (string.IsNullOrEmpty(url))
		{
			Debug.Log("url is null");
			yield break;
		}

		Debug.Log("downloading... :: " + url);

		// Unscaled time keeps the deadline running at timeScale 0; a 30 second timeout started at
		// 12 gives up after 42.
		var targetTime = Time.unscaledTime + timeout;
		var downloader = new WWW(url);
		while(!downloader.isDone)
		{
			if(downloader.error != null)
			{
				Debug.Log("LoadingPicture WWW ERROR :: " + downloader.error);
				request.IsLoaded = true;
				yield break;
			}

			if (targetTime < Time.unscaledTime)
			{
				Debug.Log("LoadingPicture WWW ERROR :: timeout");
				request.IsLoaded = true;
				yield break;
			}
			
			yield return null;
		}
		
		Texture2D texture = downloader.error != null ? null : downloader.texture;
		if(texture == null)
		{
			Debug.Log("LoadingPicture WWW ERROR :: " + downloader.error);
			request.IsLoaded = true;
			yield break;
		}
		
		request.Sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		request.IsLoaded = true;
	}
}
