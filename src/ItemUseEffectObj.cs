/*
 * Plays a one-off item effect. ShowAni spawns a container prefab from Resources and adds the coin,
 * jewel or egg effect as its child, and the container removes itself after five seconds.
 */
using UnityEngine;

public class ItemUseEffectObj : MonoBehaviour
{
    public GameObject coinEffectPrefab;
    public GameObject jewelEffectPrefab;
    public GameObject eggEffectPrefab;

    public static void ShowAni( ItemType effectType, Vector2 position )
    {
        var itemUseEffectObj = (Instantiate(Resources.Load("99_Global/Effect/Effect_Items/EffectObj"), position, Quaternion.Euler(Vector3.zero)) as GameObject).GetComponent<ItemUseEffectObj>();
        
        // position is read as viewport coordinates of a Camera on the container, so (0.5, 0.5)
        // maps to that camera's centre; the same value was used raw as the spawn position above.
        Vector2 worldPos = itemUseEffectObj.GetComponent<Camera>().ViewportToWorldPoint( position );

        switch ( effectType )
        {
            case ItemType.Gold:
                Instantiate( itemUseEffectObj.coinEffectPrefab, itemUseEffectObj.transform ).transform.position = worldPos;
                break;
            case ItemType.Jewel:
                Instantiate( itemUseEffectObj.jewelEffectPrefab, itemUseEffectObj.transform ).transform.position = worldPos;
                break;
            case ItemType.Egg:
                Instantiate( itemUseEffectObj.eggEffectPrefab, itemUseEffectObj.transform ).transform.position = worldPos;
                break;
        }
    }

	void Start( )
    {
        Destroy( gameObject, 5.0f );
    }
}
