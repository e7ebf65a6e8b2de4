/*
 * Shows the info panel for a 1-based episode number; Start passes SelectedEpisodeIndex + 1.
 * Selecting plays the attached Animation, loads "ep{n}_map" and "ep{n}_nameball" sprites from
 * Resources under G.PathOfEpisodeImage at native size, picks two arrow sprites and the text
 * outline colour for the episode, and formats the episode name.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class EpisodeInfoSettingScript : MonoBehaviour
{
    [SerializeField]
    Image episodeMap = null;
    [SerializeField]
    Image episodeTextBox = null;
    [SerializeField]
    Text episodeText = null;
    [SerializeField]
    Image[] episodeArrow = null;

    [SerializeField]
    Sprite[] arrowArray = null;

    [SerializeField]
    List<Color> textOutlines = new List<Color>();

    void Start()
    {
        SelectEpisode(G.PlayerDataInfo.SelectedEpisodeIndex + 1);
    }

    public void SelectEpisode(int episodeNumber)
    {
        this.GetComponent<Animation>().Play();
        EpisodeInfoDataLoad(episodeNumber);
    }

    void EpisodeInfoDataLoad(int episodeId)
    {
        var resName = "ep" + episodeId;

        episodeMap.sprite = Resources.Load<Sprite>(Path.Combine(G.PathOfEpisodeImage, resName + "_map"));
        episodeMap.SetNativeSize();

        episodeTextBox.sprite = Resources.Load<Sprite>(Path.Combine(G.PathOfEpisodeImage, resName + "_nameball"));
        episodeTextBox.SetNativeSize();

        try
        {
            // arrowArray holds two sprites per episode, so episode n uses indexes 2n-2 and 2n-1;
            // episode 3 uses 4 and 5. An out-of-range index is logged and rethrown.
            episodeArrow[0].sprite = arrowArray[(episodeId - 1) * 2];
            episodeArrow[1].sprite = arrowArray[(episodeId - 1) * 2 + 1];
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
            throw;
        }

        SetEpisodeNameBox(episodeId);

        var outlineComponents = episodeText.GetComponents<Outline>();
        for (int i = 0; i < outlineComponents.Length; ++i)
        {
            // textOutlines is indexed by episodeId - 1, and every Outline on the text gets the
            // same colour.
            outlineComponents[i].effectColor = textOutlines[episodeId - 1];
        }
    }

    public void SetEpisodeNameBox()
    {
        SetEpisodeNameBox(G.PlayerDataInfo.SelectedEpisodeIndex + 1);
    }

    public void SetEpisodeNameBox(int episodeId)
    {
        // Splits the name on '-' and needs at least two parts. "A - B" becomes
        // "<size=28>A</size>", a newline, then "B"; parts after the second are dropped.
        var words = EpisodeData.Table[episodeId].Name.Split(new[] { '-' }, System.StringSplitOptions.RemoveEmptyEntries);

        var sb = new StringBuilder("<size=28>");
        sb.Append(words[0].Trim());
        sb.Append("</size>");
        sb.AppendLine();
        sb.Append(words[1].Trim());

        episodeText.text = sb.ToString();
    }
}
