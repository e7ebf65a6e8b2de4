// Stand-in for the screen (not drawn): "show" prints what the player would see of the game's state.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Status
    {
        public static string Show()
        {
            var text = new StringBuilder();
            text.Append("scene ").Append(SceneManager.GetActiveScene().name);
            // Scenes loaded beside it (additively, as the intro replay does).
            for (int i = 0; i < SceneManager.sceneCount; i++)
                if (SceneManager.GetSceneAt(i) != SceneManager.GetActiveScene()) text.Append(" + ").Append(SceneManager.GetSceneAt(i).name);
            var manager = G.ActivePopupManager;
            if (manager != null && manager.GetLastOpenPopup() != null)
            {
                var box = manager.GetLastOpenPopup().transform.parent;
                var open = Enumerable.Range(0, box.childCount).Select(i => box.GetChild(i).gameObject).Where(g => g.activeSelf).Select(g => g.name);
                text.Append(", popups: ").Append(string.Join(", ", open));
            }
            if (G.Tutorial != null) text.Append(", tutorial ").Append(G.Tutorial.TutorialState);
            text.Append(", gold ").Append((int)G.PlayerDataInfo.Gold).Append(", jewels ").Append((int)G.PlayerDataInfo.Jewel)
                .Append(", hearts ").Append(Net_ST.I.INVEN_HEART);
            if (manager != null && manager.GetLastOpenPopup() != null)
            {
                // What the last popup reads: its texts, each on one line and cut short.
                var texts = manager.GetLastOpenPopup().GetComponentsInChildren<UnityEngine.UI.Text>()
                    .Select(t => t.text.Replace("\n", " / ").Trim()).Where(t => t.Length > 0)
                    .Select(t => t.Length > 80 ? t.Substring(0, 80) + "..." : t);
                text.Append("\n  ").Append(string.Join(" | ", texts));
            }
            var test = G.ActiveSceneObject as TestScene;
            if (test != null && G.GameSettings != null)
                text.AppendFormat("\nmap {0}, mode {1}, {2}, {3}, treasures {4}, quest {5} from {6}", test.MapIdText.text, G.GameSettings.GameMode,
                    test.CharacterDropdown.captionText.text, test.CharacerLevelDropdown.captionText.text,
                    string.Join(" / ", test.TreasureDropdowns.Select((d, i) => d.captionText.text + " " + test.TresureLevelDropdowns[i].captionText.text)),
                    test.QuestDropdown.captionText.text, test.QuestStartCountText.text);
            var scene = G.ActiveSceneObject as GameScene;
            if (scene != null && scene.Controller != null && scene.Controller.IsInitialized)
            {
                var player = scene.Controller.Player;
                text.AppendFormat("\nplayer row {0} column {1}, hp {2}/{3}, distance {4}, gold {5}, combo {6}{7}",
                    player.RowIndex, player.ColumnIndex, player.Hp, (int)player.MaxHp, player.Distance, player.Gold, player.Combo,
                    scene.Controller.IsGameEnd ? ", game over" : scene.Controller.IsPlayingGame ? "" : ", paused");
                var start = G.GameStartInfo;
                text.AppendFormat("\nepisode {0}, mode {1}, character {2} level {3}, treasures {4}, quest {5}", start.EpisodeIndex, start.GameMode,
                    start.CharacterId, start.CharacterLevel, string.Join(" ", (start.Treasures ?? new GameTreasureData[0]).Select(t => t.Id + ":" + t.Level)),
                    start.Quest == null ? "none" : start.Quest.Type + " " + start.Quest.Count + "/" + start.Quest.MaxCount);
                for (int row = player.RowIndex + 1; row <= player.RowIndex + 3; row++)
                {
                    var obstacles = scene.Controller.Obstacle.GetNextObstacles(row, false, false) ?? new List<ObstacleBase>();
                    text.AppendFormat("\nrow {0}: {1}", row, string.Join(", ",
                        obstacles.Where(o => o.RowIndex == row).Select(o => o.Id + " at column " + o.ColumnIndex + (o.IsSafe() ? "" : " (unsafe)"))));
                }
            }
            return text.ToString();
        }
    }
}
