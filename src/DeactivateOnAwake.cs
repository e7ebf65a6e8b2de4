/*
 * Sets its GameObject's active state to IsActive on Awake, then removes only this component.
 */
using UnityEngine;

public class DeactivateOnAwake : MonoBehaviour
{
	public bool IsActive;

    protected void Awake()
    {
        gameObject.SetActive(IsActive);

        Destroy(this);
    }
}
