using UnityEngine;

/// <summary>
/// A ghost runner: another player's recorded run (GhostPlayerData) shown beside the player.
/// </summary>
public class GhostCharacter : MonoBehaviour
{
    public CharacterSpineTemplate Model;

    /// <summary>
    /// The distance of the record.
    /// </summary>
    public int TargetDistance { get; private set; }

    public void Initialize(GhostPlayerData data)
    {
        TargetDistance = data.Distance;
        if (Model == null)
            Model = new GameObject("Model").AddComponent<CharacterSpineTemplate>();
        Model.transform.SetParent(transform, false);
        Model.Initialize(data.CharacterId);
        Model.transform.localScale = Character.Table[data.CharacterId].GetSpineScale();
    }
}
