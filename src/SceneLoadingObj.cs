/*
 * Manages one shared loading overlay, created from a prefab on first request, kept across scene
 * loads and hidden at once. ShowObject makes it visible with raycasting on and a random image and
 * tip, and DisappearObject hides it and turns raycasting off again.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class SceneLoadingObj : MonoBehaviour {
    /// <summary>
    /// Static, so parsed tips survive scene changes and are shared by every instance.
    /// </summary>
    private static JSONNode loadingTips = null;



    [SerializeField]
    private CanvasGroup loadingGroup;
    [SerializeField]
    private Image loadingImg;
	[SerializeField]
	private Text loadingTip;
	[SerializeField]
	private Animation loadingAni;
	[SerializeField]
	private Sprite[] loadingImgs;

	private bool isShowing;
	public bool IsShowing { get { return isShowing; } }
	private static SceneLoadingObj instance;
	public static SceneLoadingObj GetLoadingObj()
	{
		if (instance == null)
		{
			instance = GameObject.Instantiate(Resources.Load("Prefab/99_Global/Canvas_Loading") as GameObject).GetComponent<SceneLoadingObj>();
			GameObject.DontDestroyOnLoad(instance.gameObject);
			instance.DisappearObject();
		}

		return instance;
	}

    public static void LoadJsonData(int langCode, bool isForceLoad = false)
    {
        // 한 번 로딩한 데이터는 장면이 바뀌더라도 유지
        if(!isForceLoad && loadingTips != null)
        {
            return;
        }

        // D2 pads the code to two digits, so language 3 reads LoadingTip_03.json.
        loadingTips = JSONNode.Parse(G.ResourceManager.LoadText(string.Format("LoadingTip_{0:D2}.json", langCode)));
    }    

    public void ShowObject () {
        if (loadingTips == null)
        {
            LoadJsonData(ClientSettings.LanguageCode, false);
        } 

        isShowing = true;
        loadingGroup.alpha = 1;
        gameObject.GetComponent<GraphicRaycaster> ().enabled = true;
		loadingAni.Play ();

        // Integer Random.Range excludes the maximum, so the index stays below Length; the sprite
        // array and the tip list each need at least one entry.
        loadingImg.sprite = loadingImgs[UnityEngine.Random.Range(0, loadingImgs.Length)];
        loadingTip.text = loadingTips[UnityEngine.Random.Range(0, loadingTips.Count)]["LoadingTip"].Value;
    }

	public void DisappearObject()
	{
		isShowing = false;
        loadingGroup.alpha = 0;
		loadingAni.Stop ();

		gameObject.GetComponent<GraphicRaycaster> ().enabled = false;

    }
}
