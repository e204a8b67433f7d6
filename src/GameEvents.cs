/*
 * Provides a static event bus with one event per event type: raising GameEvents<OnRoundEnd>
 * reaches every handler subscribed to that type anywhere in the game. Handlers may take the event
 * argument or not; no-argument handlers are wrapped, and the wrapper is remembered so it can be
 * removed later. EventBinding<T> separately holds a data and a no-data delegate chain for one
 * listener.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class EventBinding<T> : IEventBinding<T> where T : IEvent
{
    /// <summary>
    /// Both chains start as empty lambdas, so invoking them with nothing added does nothing instead
    /// of hitting a null delegate.
    /// </summary>
    private Action<T> _dataHandlers = _ => { }; 
    private Action _noDataHandlers = () => { };

    public Action<T> OnEventWithData { get => _dataHandlers; set => _dataHandlers = value ?? throw new ArgumentNullException(nameof(value)); }
    public Action OnEventNoData { get => _noDataHandlers; set => _noDataHandlers = value ?? throw new ArgumentNullException(nameof(value)); }

    public EventBinding(Action<T> initialHandler) => OnEventWithData = initialHandler;
    public EventBinding(Action initialHandler) => OnEventNoData = initialHandler;

    public void AddHandler(Action handler) => _noDataHandlers += handler ?? throw new ArgumentNullException(nameof(handler));
    public void RemoveHandler(Action handler) => _noDataHandlers -= handler ?? throw new ArgumentNullException(nameof(handler));
    public void AddHandler(Action<T> handler) => _dataHandlers += handler ?? throw new ArgumentNullException(nameof(handler));
    public void RemoveHandler(Action<T> handler) => _dataHandlers -= handler ?? throw new ArgumentNullException(nameof(handler));
}

public static class GameEvents<T> where T : IEvent
{
    public delegate void EventHandler(T evt);

    public static event EventHandler OnEventRaised;

    /// <summary>
    /// With no subscribers the null-conditional makes raising a no-op; GameManager raises its
    /// events with default.
    /// </summary>
    public static void Invoke([CanBeNull] T evt) => OnEventRaised?.Invoke(evt);

    public static void Subscribe(Action<T> handler)
    {
        if (handler == null) throw new ArgumentNullException(nameof(handler));
        // The wrapper's target is the handler itself, so Unsubscribe with the same handler builds
        // an equal delegate and removes it.
        OnEventRaised += new EventHandler(handler.Invoke);
    }

    public static void Unsubscribe(Action<T> handler)
    {
        if (handler == null) throw new ArgumentNullException(nameof(handler));
        OnEventRaised -= new EventHandler(handler.Invoke);
    }

    static readonly Dictionary<Action, EventHandler> _noArgWrappers = new();

    public static void Subscribe(Action handler)
    {
        if (handler == null) throw new ArgumentNullException(nameof(handler));
        EventHandler wrapper = _ => handler();
        // The stored wrapper is what Unsubscribe removes, since a freshly built lambda there would
        // not compare equal to this one.
        _noArgWrappers[handler] = wrapper;
        OnEventRaised += wrapper;
    }

    public static void Unsubscribe(Action handler)
    {
        if (handler == null) throw new ArgumentNullException(nameof(handler));
        // A handler that was never subscribed is ignored.
        if (_noArgWrappers.TryGetValue(handler, out var wrapper))
        {
            OnEventRaised -= wrapper;
            _noArgWrappers.Remove(handler);
        }
    }


}
