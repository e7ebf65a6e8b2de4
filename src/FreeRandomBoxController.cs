/*
 * Updates the free box button every frame against ServerClock.Now. Once FreeRandomBoxTime has
 * passed, the button shows the open label and becomes clickable; before that, it shows a countdown
 * and stays disabled. Opening waits for the server coroutine, then shows the box animation and
 * hides it again when the box reports that it has finished.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FreeRandomBoxController : MonoBehaviour
{
    [SerializeField]
    Button boxButton = null;
    [SerializeField]
    Text countText = null;
    [SerializeField]
    RandomBox randomBoxObj = null;

    public bool IsCanOpenBox { get { return boxButton.interactable; } }

    private void Update()
    {
        if (G.PlayerDataInfo.FreeRandomBoxTime < ServerClock.Now)
        {
            countText.text = GameStringManager.GetString(GameStringEnum.str_Open);
            boxButton.interactable = true;
        }
        else
        {
            var dir = G.PlayerDataInfo.FreeRandomBoxTime - ServerClock.Now;
            // Formats the remaining time as H:MM:SS, so 1 hour 5 minutes 9 seconds shows
            // "1:05:09".
            countText.text = dir.Hours + ":" + dir.Minutes.ToString("D2") + ":" + dir.Seconds.ToString("D2");
            boxButton.interactable = false;
        }
    }

    public void OpenBox()
    {
        StartCoroutine(ProcessOpenBox());
    }
    /// <summary>
    /// The box object is activated only after the server coroutine returns, then held open until
    /// the StartOpen completion callback sets isEnd.
    /// </summary>
    IEnumerator ProcessOpenBox()
    {
        var reply = new NetReply();
        yield return StartCoroutine(G.Net.ProcessOpenFreeRandomBox(reply));

        var isEnd = false;
        randomBoxObj.gameObject.SetActive(true);
        randomBoxObj.StartOpen(5, () => { isEnd = true; });
        while (!isEnd)
            yield return null;
        randomBoxObj.gameObject.SetActive(false);
    }
}
