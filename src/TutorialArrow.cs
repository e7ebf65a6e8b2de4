/*
 * Places the arrow at a local position with a Z rotation and shows it; Hide deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialArrow : MonoBehaviour
{
    public Image ArrowImage;

    public void Show(Vector2 position, float rotation)
    {
        gameObject.transform.localPosition = position;
        gameObject.transform.SetLocalRotationZ(rotation);
        gameObject.SetActive(true);

    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
