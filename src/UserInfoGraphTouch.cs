/*
 * Shows a tooltip with PointValue over a graph point while the pointer hovers it. The box is
 * instantiated under content on the first enter and reused afterwards; exit hides it, and Update
 * keeps it following the mouse, lifted by objPos.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UserInfoGraphTouch : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Transform content;
    [SerializeField]
    private GameObject pointBox;
    [SerializeField]
    private Camera cam;

    private RectTransform myPointBox;

    private bool isInputOver;

    public int PointValue;

    /// <summary>
    /// This offset is added in content-local space after the world position is set, placing the box
    /// 100 units above the pointer.
    /// </summary>
    Vector2 objPos = new Vector2(0, 100);

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (myPointBox == null)
        {
            myPointBox = Instantiate(pointBox, content).GetComponent<RectTransform>();
            // The world position comes from the screen point through cam, then the offset is added
            // in local coordinates; Update repeats the same two steps each frame.
            myPointBox.position = cam.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition);
            myPointBox.localPosition = (Vector2)myPointBox.localPosition + objPos;
        }
        myPointBox.gameObject.SetActive(true);

        isInputOver = true;
        // The value is written on every enter, so a changed PointValue appears the next time the
        // pointer enters.
        myPointBox.GetChild(0).GetComponent<Text>().text = PointValue.ToString();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        myPointBox.gameObject.SetActive(false);

        isInputOver = false;
    }

    private void Update()
    {
        if(isInputOver)
        {
            myPointBox.transform.position = cam.ScreenToWorldPoint(Input.mousePosition);
            myPointBox.localPosition = (Vector2)myPointBox.localPosition + objPos;
        }
    }
}
