/*
 * A sound table row: Id and Name come from JSON, while AudioData is set separately.
 */
using TemplateTable;
using UnityEngine;
using Newtonsoft.Json;

public class SoundJsonData
{
	public int Id;
	public string Name = string.Empty;

    /// <summary>
    /// Kept out of JSON, so the clip must be assigned after loading. IsAudioSourceExist reports
    /// whether that has happened.
    /// </summary>
    [JsonIgnore]
	public AudioClip AudioData;

	public static TemplateTable<int, SoundJsonData> Table;

	public bool IsAudioSourceExist
	{
		get { return AudioData != null; }
	}
}
