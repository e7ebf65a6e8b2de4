/*
 * Turns pointer events on a UI Button into three UnityEvents. onDown and onUp fire once on press
 * and release, but only while the button is interactable. onPressed fires from Update on every
 * frame that Pressed is true and the button is interactable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class ButtonHelper : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector]
    public bool Pressed;

    public Button Button;
    public UnityEvent onPressed;
    public UnityEvent onDown;
    public UnityEvent onUp;

    public void Awake ()
    {
        if(Button == null) {
            Button = GetComponent<Button> ();
        }
    }

    public void OnPointerDown (PointerEventData eventData)
    {
        if(Button.interactable) {
            onDown.Invoke ();
        }
        // Pressed is set even when the button is not interactable. Update checks interactable
        // every frame, so onPressed starts firing if the button becomes interactable while it is
        // held.
        Pressed = true;
    }

    public void OnPointerEnter (PointerEventData eventData)
    {
        // Entering also sets Pressed, so hovering over the button without pressing it fires
        // onPressed each frame too.
        Pressed = true;
    }

    public void OnPointerExit (PointerEventData eventData)
    {
        Pressed = false;
    }

    public void OnPointerUp (PointerEventData eventData)
    {
        if(Button.interactable) {
            onUp.Invoke ();
        }
        Pressed = false;
    }

    public void Update ()
    {
        if(Pressed && Button.interactable) {
            onPressed.Invoke ();
        }
    }
}
