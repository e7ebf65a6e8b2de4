/*
 * Dispatches events by their static type. Listeners are stored per type T together with an owner
 * object, and Trigger<T> calls every listener stored under typeof(T), either as a parameterless
 * Action or as Action<T>. UnregisterListener removes Action<T> handlers by delegate equality, and
 * UnregisterListenerAll removes every handler owned by a given target across all types.
 */
using System;
using System.Collections.Generic;

public class EventSystem
{
    private class EventData
    {
        public List<KeyValuePair<object, object>> Handlers;
    }
    private readonly Dictionary<Type, EventData> _eventMap = new Dictionary<Type, EventData>();

    /// <summary>
    /// The owner is the delegate's Target, which is null for a static method. Such handlers group
    /// with other null owners in UnregisterListenerAll.
    /// </summary>
    public void RegisterListener<T>(Action eventHandler)
    {
        this.RegisterListener(typeof(T), eventHandler.Target, eventHandler);
    }

    public void RegisterListener<T>(object target, Action eventHandler)
    {
        this.RegisterListener(typeof(T), target, eventHandler);
    }

    public void RegisterListener<T>(Action<T> eventHandler)
    {
        this.RegisterListener(typeof(T), eventHandler.Target, eventHandler);
    }

    public void RegisterListener<T>(object target, Action<T> eventHandler)
    {
        this.RegisterListener(typeof(T), target, eventHandler);
    }

    private void RegisterListener(Type type, object target, object eventHandler)
    {
        EventData eventData;
        if (!this._eventMap.TryGetValue(type, out eventData))
        {
            eventData = new EventData()
            {
                Handlers = new List<KeyValuePair<object, object>>(),
            };
            this._eventMap.Add(type, eventData);
        }

        // Duplicates aren't checked, so a handler registered twice runs twice on each Trigger.
        eventData.Handlers.Add(new KeyValuePair<object, object>(target, eventHandler));
    }

    /// <summary>
    /// Only Action&lt;T&gt; handlers can be removed here; parameterless ones can be removed only
    /// through UnregisterListenerAll. It throws if the type was never registered or if no entry
    /// matched. Every equal delegate is removed.
    /// </summary>
    public void UnregisterListener<T>(Action<T> eventHandler)
    {
        var type = typeof(T);
        EventData eventData;
        if (!this._eventMap.TryGetValue(type, out eventData))
            throw new InvalidOperationException("No listener: " + eventHandler);

        if (eventData.Handlers.RemoveAll(x => x.Value as Action<T> == eventHandler) == 0)
            throw new InvalidOperationException("No listener: " + eventHandler);
    }

    /// <summary>
    /// Owners are compared by reference. Emptied lists stay in the map, so Trigger finds the type
    /// but calls nothing.
    /// </summary>
    public void UnregisterListenerAll(object target)
    {
        foreach (var pair in this._eventMap)
        {
            pair.Value.Handlers.RemoveAll(x => x.Key == target);
        }
    }

    /// <summary>
    /// Lookup uses the static type T. For example, Trigger&lt;Base&gt;(derivedValue) reaches only
    /// listeners registered under Base, not those under the derived type.
    /// </summary>
    public void Trigger<T>(T value)
    {
        var type = typeof(T);
        EventData eventData;
        if (!this._eventMap.TryGetValue(type, out eventData))
            return;

        // Iterates over a copy, so a handler that registers or unregisters for this same type
        // during Trigger takes effect from the next Trigger.
        foreach (var handler in eventData.Handlers.ToArray())
        {
            // Each stored handler is either an Action or an Action<T>. The parameterless form is
            // tried first and ignores the value.
            var action = handler.Value as Action;
            if (action != null)
            {
                action();
            }
            else
            {
                var actionT = handler.Value as Action<T>;
                if (actionT != null)
                    actionT(value);
            }
        }
    }
}
