/*
 * Specializes the keyed pool for GameObjects: copies are made with Instantiate, returned objects
 * are deactivated, and released ones are destroyed immediately.
 */
using UnityEngine;

public class GameObjectPool<TKey> : ObjectPool<TKey, GameObject>
{
    protected override void RemoveObject(GameObject obj)
    {
        obj.gameObject.SetActive(false);
    }

    protected override void ReleaseObject(GameObject obj)
    {
        Object.DestroyImmediate(obj);
    }

    protected override GameObject CopyObject(GameObject obj)
    {
        return Object.Instantiate(obj);
    }
}
