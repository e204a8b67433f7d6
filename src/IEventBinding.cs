/*
 * Holds two callbacks for an event type: one that takes the event, one that takes no data.
 */
using System;

public interface IEventBinding<T> where T : IEvent
{
    Action<T> OnEventWithData { get; set; }
    Action OnEventNoData { get; set; }
}
