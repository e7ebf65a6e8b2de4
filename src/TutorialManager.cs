using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The tutorial that G.LoadTutorial loads. In the main menu (TutorialType.None) it shows a new player
/// the game start, and OnNextButtonClick starts the tutorial run. In GameScene it points, jump by jump,
/// at the move button that reaches the next block, for the first JumpCount jumps, then the run goes on
/// as a normal game. The player's state is kept on the server: Start until the tutorial run, HardReady
/// until the first hard run, None afterwards; replays from the settings leave it as it is.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public TutorialBlack Black;
    public TutorialArrow Arrow;
    public TutorialFinger Finger;
    public int JumpCount = 5;

    private bool _isShowing = true;

    public TutorialType TutorialState { get; private set; }

    /// <summary>
    /// False while the game is paused: the guide is hidden and comes back with the next jump.
    /// </summary>
    public bool IsShowing
    {
        get { return _isShowing; }
        set
        {
            _isShowing = value;
            if (!value)
                HideGuide();
        }
    }

    public void StartTutorial(TutorialType tutorialType)
    {
        StopAllCoroutines();
        TutorialState = tutorialType;
        Debug.Log("Tutorial Start: " + tutorialType);
        if (tutorialType == TutorialType.None)
            StartCoroutine(ProcessMenuTutorial());
        else
            StartCoroutine(ProcessGameTutorial());
    }

    private IEnumerator ProcessMenuTutorial()
    {
        var anchor = FindAnchor("GameStart");
        var position = anchor != null ? (Vector2)anchor.transform.position : Vector2.zero;
        yield return StartCoroutine(Black.ProcessShow(new Rect(position, new Vector2(400f, 160f))));
        Finger.Show(position);
    }

    /// <summary>
    /// Main menu: starts the easy tutorial run.
    /// </summary>
    public void OnNextButtonClick()
    {
        HideGuide();
        GameStartInfo.Set(1, TutorialType.Start);
        SceneManager.LoadScene("GameScene");
    }

    private IEnumerator ProcessGameTutorial()
    {
        var scene = G.ActiveSceneObject as GameScene;
        while (scene == null || scene.Controller == null || !scene.Controller.IsPlayingGame)
        {
            yield return null;
            scene = G.ActiveSceneObject as GameScene;
        }

        var player = scene.Controller.Player;
        var jumps = 0;
        while (jumps < JumpCount)
        {
            var row = player.RowIndex;
            if (_isShowing)
                ShowGuide(scene, player);
            while (player.RowIndex == row && !scene.Controller.IsGameEnd)
                yield return null;
            if (scene.Controller.IsGameEnd)
                break;
            // A jump into the lake is taken back when the player is put back a row.
            jumps += player.RowIndex > row ? 1 : -1;
        }

        HideGuide();
        yield return StartCoroutine(ProcessFinish());
    }

    /// <summary>
    /// Points at the button whose input reaches a safe block in the next row.
    /// </summary>
    private void ShowGuide(GameScene scene, PlayerController player)
    {
        var target = scene.Controller.Obstacle.GetNextObstacles(player.RowIndex + 1, false, true).FirstOrDefault();
        if (target == null)
            return;
        var input = G.GameSettings.GetNeedInputType(target, player.RowIndex, player.ColumnIndex, true);
        var inputs = new[] { G.GameSettings.InputLeft, G.GameSettings.InputCenter, G.GameSettings.InputCenterUp, G.GameSettings.InputRight };
        var index = System.Array.IndexOf(inputs, input);
        if (index < 0)
            return;
        var position = (Vector2)scene.MoveButtons[index].transform.position;
        Arrow.Show(position + new Vector2(0f, 120f), 0f);
        Finger.Show(position);
        Debug.Log("Tutorial: jump with " + input + " (" + scene.MoveButtons[index].name + ")");
    }

    private void HideGuide()
    {
        Black.gameObject.SetActive(false);
        Arrow.Hide();
        Finger.Hide();
    }

    /// <summary>
    /// Stores the state that follows the finished tutorial and removes the tutorial.
    /// </summary>
    private IEnumerator ProcessFinish()
    {
        TutorialType next = G.PlayerDataInfo.TutorialState;
        if (TutorialState == TutorialType.Start)
            next = TutorialType.HardReady;
        else if (TutorialState == TutorialType.HardReady)
            next = TutorialType.None;
        if (next != G.PlayerDataInfo.TutorialState)
            yield return G.Net.StartCoroutine(G.Net.ProcessSetTutorial(new NetReply(), next));
        Debug.Log("Tutorial End: " + TutorialState);
        TutorialState = TutorialType.None;
        G.EndTutorial();
    }

    /// <summary>
    /// Ends the tutorial at once; in a game the player goes back to the main menu.
    /// </summary>
    public void OnSkipButtonClick()
    {
        StopAllCoroutines();
        HideGuide();
        var inGame = G.ActiveSceneObject is GameScene;
        G.Net.StartCoroutine(ProcessSkip(inGame));
    }

    private IEnumerator ProcessSkip(bool inGame)
    {
        if (G.PlayerDataInfo.TutorialState == TutorialType.Start || G.PlayerDataInfo.TutorialState == TutorialType.HardReady)
            yield return G.Net.StartCoroutine(G.Net.ProcessSetTutorial(new NetReply(), TutorialType.None));
        if (G.Tutorial != null)
            G.EndTutorial();
        if (inGame)
        {
            Time.timeScale = 1f;
            SceneManager.LoadScene("01_MainMenuScene");
        }
    }

    private static TutorialAnchor FindAnchor(string anchorName)
    {
        return FindObjectsOfType<TutorialAnchor>().FirstOrDefault(p => p.Name == anchorName);
    }
}
