/*
 * A keyed pool that clones one registered template per key and hands out clones, reusing returned
 * ones before making new ones. Subclasses decide how to copy, how to retire a returned object and
 * how to release one. Each clone is tracked in three places: its key's list of all clones, a map
 * from object to its entry, and its key's unused list. Get and Remove move objects between used
 * and unused, and Clear releases templates and clones and empties every map.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PoolObject<TKey, TValue> where TValue : Object, new()
{
    public TKey Key;
    public TValue Obj;
    /// <summary>
    /// Set to true by Get and back to false by Remove.
    /// </summary>
    public bool IsUsed;
}

public abstract class ObjectPool<TKey, TValue> where TValue : Object, new()
{
    protected abstract void RemoveObject(TValue obj);
    protected abstract void ReleaseObject(TValue obj);
    protected abstract TValue CopyObject(TValue obj);

    public delegate void OnRemoveDelegate(TValue obj);
    public OnRemoveDelegate OnRemove;


    private Dictionary<TKey, List<PoolObject<TKey, TValue>>> _poolObjectListMap = new Dictionary<TKey, List<PoolObject<TKey, TValue>>>();
    private Dictionary<TKey, TValue> _objectTemplateMap = new Dictionary<TKey, TValue>();
    private Dictionary<TValue, PoolObject<TKey, TValue>> _poolObjectMap = new Dictionary<TValue, PoolObject<TKey, TValue>>();

    /// <summary>
    /// Clones free for Get, per key. Each key's list is created by AddTemplate, so Get and
    /// AddObject throw for a key that was never registered.
    /// </summary>
    private Dictionary<TKey, List<TValue>> _unusedList = new Dictionary<TKey, List<TValue>>();
    
    public void AddTemplate(TValue objTemplate, TKey key, int reserveCount = 1)
    {
        // Registering the same key twice throws, because Dictionary.Add rejects duplicate keys.
        _objectTemplateMap.Add(key, objTemplate);
        _unusedList.Add(key, new List<TValue>());

        // A reserveCount of zero or less registers the template without creating any clones ahead
        // of time.
        if( reserveCount > 0 )
        {
            AddObject(key, reserveCount);
        }
    }

    private void AddObject(TKey key, int count)
    {
        for (int i = 0; i < count; ++i)
        {
            AddObject(key);
        }
    }

    private PoolObject<TKey, TValue> AddObject(TKey key)
    {
        var successful = _poolObjectListMap.TryGetValue(key, out var list);
        if ( !successful )
        {
            list = new List<PoolObject<TKey, TValue>>();
            _poolObjectListMap.Add(key, list);
        }

        // Copies the template, so Get never hands out the template itself.
        var obj = CopyObject(_objectTemplateMap[key]);
        var poolObject = new PoolObject<TKey, TValue>() { Key = key, Obj = obj, IsUsed = false };

        list.Add(poolObject);
        _poolObjectMap.Add(obj, poolObject);
        _unusedList[key].Add(obj);

        return poolObject;
    }

    public TValue Get(TKey key)
    {
        var ret = GetInternal(key);
        
        ret.IsUsed = true;

        // Removing the object from the unused list is what marks it as taken; a fresh object is
        // first put there by AddObject and is removed here.
        _unusedList[key].Remove(ret.Obj);
        return ret.Obj;
    }

    private PoolObject<TKey, TValue> GetInternal(TKey key)
    {
        if (_unusedList[key].Count > 0)
        {
            // Reuses the first free clone; the pool grows by one only when no clone is free.
            return _poolObjectMap[_unusedList[key].First()];
        }

        return AddObject(key);
    }

    public void Remove(TValue obj)
    {
        var poolObject = _poolObjectMap[obj];

        // OnRemove runs before the object is retired, while it is still marked as used.
        if (OnRemove != null)
        {
            OnRemove(obj);
        }

        poolObject.IsUsed = false;

        RemoveObject(poolObject.Obj);
        _unusedList[poolObject.Key].Add(poolObject.Obj);
    }

    public void Clear()
    {
        foreach (var obj in _objectTemplateMap)
        {
            // Templates are released too, so each key needs AddTemplate again before the pool can
            // be used for it.
            ReleaseObject(obj.Value);
        }

        foreach (var pair in _poolObjectListMap)
        {
            foreach (var poolObject in pair.Value)
            {
                ReleaseObject(poolObject.Obj);
            }
        }

        _objectTemplateMap.Clear();
        _poolObjectListMap.Clear();
        _unusedList.Clear();
        _poolObjectMap.Clear();
    }
}
