/*
 * Keeps one child button enabled at a time: it disables the previously enabled child, enables the
 * child at idx and remembers it. It starts out assuming child 1 is on, and repeating the current
 * idx does nothing.
 */
using UnityEngine;

public class BottomButtonsControllerScript : MonoBehaviour
{
    int lastEnabledButtonIdx = 1;
    public void ButtonChange(int idx)
    {
        if (lastEnabledButtonIdx == idx)
            return;

        transform.GetChild(lastEnabledButtonIdx).GetComponent<BottomButtonScript>().SetEnabled(false);
        transform.GetChild(idx).GetComponent<BottomButtonScript>().SetEnabled(true);
        lastEnabledButtonIdx = idx;
    }
}
