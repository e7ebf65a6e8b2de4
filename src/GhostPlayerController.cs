using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ghost runners of a game: one GhostCharacter for each record in G.GameStartInfo.GhostPlayerDatas.
/// </summary>
public class GhostPlayerController : GameControlObject
{
    private readonly List<GhostCharacter> _ghosts = new List<GhostCharacter>();

    public void Initialize()
    {
        Unload();
        // An offline run has no records to race.
        if (G.GameStartInfo.GhostPlayerDatas == null)
            return;

        foreach (var data in G.GameStartInfo.GhostPlayerDatas)
        {
            var ghost = new GameObject("Ghost_" + data.Nick).AddComponent<GhostCharacter>();
            ghost.transform.SetParent(transform, false);
            ghost.Initialize(data);
            _ghosts.Add(ghost);
        }
    }

    public override void Unload()
    {
        foreach (var ghost in _ghosts)
        {
            if (ghost != null)
                Destroy(ghost.gameObject);
        }
        _ghosts.Clear();
    }
}
