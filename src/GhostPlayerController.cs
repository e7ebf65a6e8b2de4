using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ghost runners of a game: one GhostCharacter for each record in G.GameStartInfo.GhostPlayerDatas,
/// run on the fixed step while the game plays.
/// </summary>
public class GhostPlayerController : GameControlObject
{
    private readonly List<GhostCharacter> _ghosts = new List<GhostCharacter>();
    private float _playTime;

    public void Initialize()
    {
        Unload();
        if (G.GameStartInfo == null || G.GameStartInfo.GhostPlayerDatas == null)
            return;

        foreach (var data in G.GameStartInfo.GhostPlayerDatas)
        {
            if (data == null || !Character.Table.ContainsKey(data.CharacterId))
                continue;
            var ghost = new GameObject("Ghost_" + data.Nick).AddComponent<GhostCharacter>();
            ghost.transform.SetParent(transform, false);
            ghost.Initialize(data);
            _ghosts.Add(ghost);
        }
    }

    public override void StartGame()
    {
        _playTime = 0f;
    }

    protected void FixedUpdate()
    {
        if (Controller == null || !Controller.IsPlayingGame)
            return;

        _playTime += Time.fixedDeltaTime;
        foreach (var ghost in _ghosts)
            ghost.SetPlayTime(_playTime);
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
