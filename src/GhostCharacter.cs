using System;
using UnityEngine;

/// <summary>
/// A ghost runner: another player's recorded run (GhostPlayerData) replayed beside the player. It
/// covers the record's distance evenly over the record's time.
/// </summary>
public class GhostCharacter : MonoBehaviour
{
    public CharacterSpineTemplate Model;

    public GhostPlayerData Data { get; private set; }

    /// <summary>
    /// The distance of the record.
    /// </summary>
    public int TargetDistance { get; private set; }

    /// <summary>
    /// The distance the ghost has run so far.
    /// </summary>
    public int Distance { get; private set; }

    public void Initialize(GhostPlayerData data)
    {
        Data = data;
        TargetDistance = data.Distance;
        Distance = 0;
        if (Model == null)
            Model = new GameObject("Model").AddComponent<CharacterSpineTemplate>();
        Model.transform.SetParent(transform, false);
        Model.Initialize(data.CharacterId);
        Model.transform.localScale = Character.Table[data.CharacterId].GetSpineScale();
    }

    /// <summary>
    /// Moves the ghost to where its record was after the given seconds of play.
    /// </summary>
    public void SetPlayTime(float seconds)
    {
        var recordSeconds = Data.Time.TotalSeconds;
        Distance = recordSeconds <= 0 ? TargetDistance : (int)Math.Min(TargetDistance, TargetDistance * seconds / recordSeconds);
    }
}
