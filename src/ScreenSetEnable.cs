/*
 * Hides its object by setting a CanvasGroup alpha to zero whenever none of its four world corners
 * lies inside a bounds rectangle, and exposes the result as IsShow.
 */
using UnityEngine;

public class ScreenSetEnable : MonoBehaviour {
    [SerializeField] RectTransform checkTargetRect;
    [SerializeField] RectTransform thisRect;

    public bool IsShow {
        get { return checkAlready; }
    }

    Rect screentRect;
    bool unCheck = false;

    Vector3[] corners = new Vector3[4];
    bool checkAlready = true;

    void Start() {
        if (GetComponent<CanvasGroup>() == null) {
            // Ignoring parent groups keeps this alpha from being combined with any ancestor
            // CanvasGroup.
            gameObject.AddComponent<CanvasGroup>().ignoreParentGroups = true;
        }

        if (checkTargetRect == null) {
            // Without a target, the bounds are the screen size centred on the origin.
            screentRect = new Rect(G.g_ScreenSize.x * -0.5f, G.g_ScreenSize.y * -0.5f, G.g_ScreenSize.x, G.g_ScreenSize.y);
        } else {
            Vector3[] corners = new Vector3[4];
            checkTargetRect.GetWorldCorners(corners);
            screentRect = new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
        }
    }

    private void Update() {
        if (unCheck) { return; }
        bool valid = false;
        thisRect.GetWorldCorners(corners);

        for (int i = 0; i < 4; i++) {
            if (screentRect.Contains(corners[i]) == true) {
                valid = true;
                break;
            }
        }

        // checkAlready starts true, so alpha is written only once visibility actually changes.
        if (valid != checkAlready) {
            checkAlready = valid;
            GetComponent<CanvasGroup>().alpha = valid ? 1 : 0;
        }
    }
}
